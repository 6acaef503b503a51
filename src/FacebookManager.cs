using static ZalvovexUtils;

public class FacebookManager : Singleton<CharacterControl>
{
    void Awake()
    {
    }
}
