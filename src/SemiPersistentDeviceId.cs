/*
 * Supplies a device ID that lasts between sessions, either from PlayerPrefs or, when
 * UseDeviceIdFromFile is set, from an ID preloaded from a config file under StreamingAssets.
 * Reading DeviceId returns the saved ID, or if it is missing or empty, creates and saves a new
 * GUID string. Preloading is asynchronous: PreloadUserIdFromConfig starts a coroutine on the
 * BackendManager singleton for each matching file, and preloadedUserId is set only once that file
 * has been read.
 */
using UnityEngine;
using System.Collections;
using System.IO;

public class SemiPersistentDeviceId
{
	public static string preloadedUserId;
	public static string applicationConfigPath = "UserIds/config";
	public static string applicationConfigFolderPath = "UserIds";
	const string UserPref = "SavedDeviceId";
	public static bool UseDeviceIdFromFile = false;

	public static string DeviceId
	{
		get
		{
			string deviceId = GetSavedDeviceId();
			if (deviceId != null && deviceId.Length > 0)
			{
				return deviceId;
			}
			else
			{
				deviceId = NewDeviceId();
				SaveDeviceId(deviceId);

				return deviceId;
			}
		}
	}

	public static void GenerateNewDeviceID()
	{
		SaveDeviceId(NewDeviceId());
	}

	private static string GetSavedDeviceId()
	{
		return (UseDeviceIdFromFile) ? preloadedUserId : PlayerPrefs.GetString(UserPref);
	}

	private static void SaveDeviceId(string deviceId)
	{
		// File mode reads the preloaded ID, so a new ID is kept there too.
		if (UseDeviceIdFromFile)
			preloadedUserId = deviceId;

		if (deviceId != null && deviceId.Length > 0)
		{
			PlayerPrefs.SetString(UserPref, deviceId);
		}
		else
		{
			PlayerPrefs.DeleteKey(UserPref);
		}
	}

	private static string NewDeviceId()
	{
		return System.Guid.NewGuid().ToString();
	}

	public static void PreloadUserIdFromConfig()
	{
		DirectoryInfo configDirectory = new DirectoryInfo(string.Format("{0}/{1}",Application.streamingAssetsPath, applicationConfigFolderPath));
		FileInfo[] fileInfo = configDirectory.GetFiles("*.*");

		for (int i = 0, max = fileInfo.Length; i < max; i++)
		{
			FileInfo playerFile = fileInfo[i];
			// Files are matched by a name that contains config anywhere.
			if (playerFile.Name.Contains("config"))
			{
				ZalvovexUtils.Singleton<BackendManager>.Instance.StartCoroutine(_LoadApplicationConfig(playerFile));
			}
		}
	}

	static IEnumerator _LoadApplicationConfig(FileInfo playerFile)
	{
		// Files whose names also contain meta are skipped.
		if (playerFile.Name.Contains("meta"))
			yield break;

		string wwwConfigFilePath = "file://" + playerFile.FullName;

		WWW www = new WWW(wwwConfigFilePath);
		yield return www;

		var configItems = www.text.Split('\r', '\n');
		// Only the first line is used; an empty file gives an empty string, which DeviceId then
		// replaces with a new GUID.
		preloadedUserId = (configItems.Length > 0) ? configItems[0] : string.Empty;
		www.Dispose();
	}
}
