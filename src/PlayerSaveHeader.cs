/// <summary>
/// Pairs a save version with a gameplay version. The parameterless constructor starts at save
/// version 0 and reads the game version from the BackendManager singleton.
/// </summary>
public class PlayerSaveHeader {
    public int saveVersion { get; private set; }
    public System.Version gameplayVersion { get; private set; }

    public PlayerSaveHeader() {
        saveVersion = 0;
        gameplayVersion = ZalvovexUtils.Singleton<BackendManager>.Instance.gameVersion;
    }

    public PlayerSaveHeader(int saveVersion, System.Version gameplayVersion) {
        this.saveVersion = saveVersion;
        this.gameplayVersion = gameplayVersion;
    }
}
