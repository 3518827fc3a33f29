using System;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// The client started once for the test run, as the example host starts it; its local save goes
/// to a fresh folder.
/// </summary>
public static class Client
{
    public static readonly string SaveFolder = Path.Combine(Path.GetTempPath(), "hotfix-tests-" + Guid.NewGuid().ToString("N"));

    /// <summary>
    /// Whether, starting with no server, the login state showed the tip that the server is down.
    /// </summary>
    public static bool ServerDownTipShown { get; private set; }

    public static void Started()
    {
        Scene.Build();
        if (GameManager.Instance != null)
            return;
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", SaveFolder);
        Launch.Start();
        ServerDownTipShown = Pump.Until(() => GameManager.Instance != null && GameManager.Instance.CurrentGameState == Protocol.GAME_STATE.Login
            && Tips().Any(t => TipText(t) == "服务器未启动"));
    }

    public static GameObject[] Tips()
    {
        Transform kRoot = GameObject.Find("App/Canvas/Root_1").transform;
        var kTips = new System.Collections.Generic.List<GameObject>();
        for (int i = 0; i < kRoot.childCount; i++)
            if (kRoot.GetChild(i).gameObject.name == "UISubTips_Log")
                kTips.Add(kRoot.GetChild(i).gameObject);
        return kTips.ToArray();
    }

    public static string TipText(GameObject kTip) => ReferenceCollector.Of(kTip).Get("Text_Tip").GetComponent<UnityEngine.UI.Text>().text;
}
