/*
 * Writes and reads one player profile with BinaryFormatter under a Save folder in
 * Application.persistentDataPath, creating the folder when it is missing. Each save carries two
 * serialization headers, saveVersion and gameplayVersion. Loading reads them back and refuses a
 * file whose save version is not newer than the backend's, or whose game version is older than the
 * BackendManager's current one.
 */
using System;
using System.IO;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

public static class SaveManager
{
    const string SAVE_FOLDER_NAME = "Save";
    const string SAVE_EXTENSION = ".dat";

    public static void SaveProfile(PlayerProfileData playerData, bool increaseVersionNumber = true)
    {
        var folderPath = Path.Combine(Application.persistentDataPath, SAVE_FOLDER_NAME);
        if (!Directory.Exists(folderPath))
        {
            Directory.CreateDirectory(folderPath);
        }

        // The file name is fixed, so each save overwrites the one before it.
        var dataPath = Path.Combine(folderPath, string.Format("PlayerData{0}", SAVE_EXTENSION));

        SaveProfile(playerData, dataPath, increaseVersionNumber);
    }

    public static PlayerProfileData LoadProfile(int backendSaveVersion = -1)
    {
        // Only the first file in the folder is read, whatever its name.
        var files = GetFilePaths();
        if (files.Length > 0)
        {
            var binaryFormatter = new BinaryFormatter();
            using(FileStream stream = File.Open(files[0], FileMode.Open))
            {
                PlayerSaveHeader header = null;
                // The header handler runs during Deserialize and copies both header values into
                // header for the check below.
                var playerState = (PlayerProfileData)binaryFormatter.Deserialize(stream, (headers) => {
                    if (headers != null)
                    {
                        var saveVersion = 0;
                        Version gameplayVersion = null;

                        foreach(Header h in headers)
                        {
                            if (h.Name.Equals("saveVersion"))
                            {
                                saveVersion = (int)h.Value;
                            }
                            else if(h.Name.Equals("gameplayVersion"))
                            {
                                gameplayVersion = (Version)h.Value;
                            }
                        }

                        header = new PlayerSaveHeader(saveVersion, gameplayVersion);

                    }
                    return null;
                });

                // With the default backendSaveVersion of -1, any saved version of 0 or more passes
                // the first test; with a current game version of 1.4, a file saved at 1.3 fails on
                // Minor and loads as null.
                if(header == null || header.saveVersion <= backendSaveVersion ||
                    header.gameplayVersion.Major < ZalvovexUtils.Singleton<BackendManager>.Instance.gameVersion.Major || 
                    header.gameplayVersion.Minor < ZalvovexUtils.Singleton<BackendManager>.Instance.gameVersion.Minor)
                {
                    return null;
                }

                return playerState;
            }
        }

        Debug.Log("File not found!");
        return null;
    }


    static void SaveProfile(PlayerProfileData playerData, string dataPath, bool increaseVersionNumber = true)
    {
        if (increaseVersionNumber)
        {
            // Incremented before the header is built, so the header and the serialized field
            // agree; a profile at version 4 is written as 5.
            playerData.saveVersion++;
        }
        var binaryFormatter = new BinaryFormatter();
        var header = new PlayerSaveHeader(playerData.saveVersion, ZalvovexUtils.Singleton<BackendManager>.Instance.gameVersion);

        var saveVersionHeader = new Header("saveVersion", header.saveVersion);
        var versionHeader = new Header("gameplayVersion", header.gameplayVersion);

        // FileMode.Create replaces any existing file at this path.
        using (var file = File.Open(dataPath, FileMode.Create))
        {
            binaryFormatter.Serialize(file, playerData, new Header[] {saveVersionHeader , versionHeader });
        }
    }

    static string[] GetFilePaths()
    {
        var folderPath = Path.Combine(Application.persistentDataPath, SAVE_FOLDER_NAME);
        if (!Directory.Exists(folderPath))
        {
            Directory.CreateDirectory(folderPath);
        }

        return Directory.GetFiles(folderPath);
    }
}
