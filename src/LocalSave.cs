/*
 * Keeps the player's local save in memory and writes it to a JSON file from a background thread.
 * Start loads localsave.txt into m_kSaveData and starts the writer thread. Callers mark the data
 * dirty with DoThreadSave, and the thread writes it out when it next wakes, which it does every
 * two seconds. OnApplicationQuit sets a flag that makes the thread exit. SaveData groups the asset
 * bundle hashes, account info, settings and cache that make up the file.
 */
using Common;
using System;
using System.IO;
using System.Threading;

public class LocalSave
{
    private static LocalSave _instance = new LocalSave();
    /// <summary>
    /// Both flags are volatile so that values set on the main thread are seen by the writer thread.
    /// </summary>
    private volatile bool m_bThreadSave = false;
    private volatile bool m_bQuit = false;

    string m_kLocalPath = null;
    public SaveData m_kSaveData;

    public static LocalSave Instance { get => _instance; }

    string LocalPath
    {
        get
        {
            if (string.IsNullOrEmpty(m_kLocalPath))
            {
                // The path is resolved on first use and cached after that.
                m_kLocalPath = Path.Combine(PathHelper.LocalFilePath, "localsave.txt");
            }
            return m_kLocalPath;
        }
    }

    public void Start()
    {
        m_kSaveData = FileUtils.ReadJsonFile<SaveData>(LocalPath,true);
        _createThread();
    }

    private void _threadSaveRun()
    {
        while (true)
        {
            // The save check comes before the quit check, so a save requested just before quit is
            // still written on the next wake before the thread returns.
            if(m_bThreadSave)
            {
                m_bThreadSave = false;
                FileUtils.WriteJsonThread<SaveData>(LocalPath, m_kSaveData,true);
            }
            if (m_bQuit)
            {
                return;
            }
            Thread.Sleep(2000);
        }
    }

    void _createThread()
    {
        new Thread(_threadSaveRun).Start();
    }

    public void DoThreadSave()
    {
        m_bThreadSave = true;
    }

    public void OnApplicationQuit()
    {
        m_bQuit = true;
    }
}

[Serializable]
public abstract class LocalSaveBase
{
    protected LocalSaveBase()
    {
    }
}

[Serializable]
public class SaveData
{
    public System.Collections.Generic.List<int> m_kLocalAssetBundleHash = new System.Collections.Generic.List<int>();
    public UserInfo m_kUser = new UserInfo();
    public UserSetting m_kUserSetting = new UserSetting();
    public UserCache m_kUserCache = new UserCache();

    public SaveData() { }
}

[Serializable]
public class UserSetting : LocalSaveBase
{
    /// <summary>
    /// These are the default volumes used when the save file gives no other value.
    /// </summary>
    public int m_iMusic = 60;
    public int m_iSound = 75;
    public int m_iDefaultResoleveQuality = 0;
    public int m_iDefaultOwnerSkillSort = 1;
    public UserSetting() { }
}

[Serializable]
public class UserInfo : LocalSaveBase
{
    public string m_UserName;
    // Kept for this run only: the password is never written to the save file.
    [NonSerialized]
    public string m_Password;
    public int m_iDefaultGatewayID = 1;
    public UserInfo()
    { }
}

[Serializable]
public class UserCache : LocalSaveBase
{
    //缓存玩家选择角色ID
    public System.Collections.Generic.List<int> m_kSelectedCharacterId = new System.Collections.Generic.List<int>();
    public UserCache()
    { }
}
