using System;
using System.Collections;
using UnityEngine;

public static class UtilsLib
{
    /// <summary>
    /// Runs kAction on the frame thread: on the next frame, or once kWait is over.
    /// </summary>
    public static void InvokeDelay(Action kAction, YieldInstruction kWait = null)
    {
        GameManager.Instance.StartCoroutine(delay(kAction, kWait));
    }

    private static IEnumerator delay(Action kAction, YieldInstruction kWait)
    {
        yield return kWait;
        kAction();
    }

    public static NetworkReachability GetNetWorkSignal()
    {
        return Application.internetReachability;
    }
}

public static class NetHelper
{
    public static Common.Session GetGameServerSession()
    {
        return NetManager.Instance.NetworkACGameGateway?.GetAutoConnectedSession();
    }
}

public static class PathHelper
{
    public static string LocalFilePath => Application.persistentDataPath;
}

public static class FileUtils
{
    /// <summary>
    /// bCreate: a missing file is written with a new T, which is returned.
    /// </summary>
    public static T ReadJsonFile<T>(string kPath, bool bCreate) where T : new()
    {
        if (System.IO.File.Exists(kPath))
            return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(System.IO.File.ReadAllText(kPath));
        if (!bCreate)
            return default;
        T kData = new T();
        WriteJsonThread(kPath, kData, true);
        return kData;
    }

    /// <summary>
    /// Called from the save thread. bCreate: the folder is made when missing.
    /// </summary>
    public static void WriteJsonThread<T>(string kPath, T kData, bool bCreate)
    {
        if (bCreate)
            System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(kPath));
        System.IO.File.WriteAllText(kPath, Newtonsoft.Json.JsonConvert.SerializeObject(kData, Newtonsoft.Json.Formatting.Indented));
    }
}
