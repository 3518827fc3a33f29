using System;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The scene objects the example host builds: App and App/Canvas/Root_* for each UI layout.
/// </summary>
public static class Scene
{
    public static void Build()
    {
        EngineLoop.Init();
        if (GameObject.Find("App/Canvas/Root_0") != null)
            return;
        var kApp = new GameObject("App");
        var kCanvas = new GameObject("Canvas");
        kCanvas.transform.SetParent(kApp.transform);
        foreach (UI_LAYOUT kLayout in Enum.GetValues(typeof(UI_LAYOUT)))
            new GameObject("Root_" + (int)kLayout).transform.SetParent(kCanvas.transform);
    }
}
