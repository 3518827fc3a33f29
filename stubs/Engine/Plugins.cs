// Stand-ins for the engine's plug-ins: the video player, the Spine runtime (placeholder skeletons),
// the ILRuntime script host and the analytics SDK, which here only log what they are asked.
using System;
using UnityEngine;

namespace UnityEngine.Video
{
    public class VideoPlayer : Behaviour { }
}

namespace Spine
{
    public class TrackEntry { }
}

namespace Spine.Unity
{
    /// <summary>A blank skeleton placeholder: no art is shipped.</summary>
    public class SkeletonDataAsset : UnityEngine.Object { }

    public class SkeletonGraphic : Behaviour
    {
        public SkeletonDataAsset skeletonDataAsset;
        public string initialSkinName;
        public void Initialize(bool overwrite) => Console.WriteLine($"[{gameObject.name}] {skeletonDataAsset?.name}");
    }
}

namespace ILRuntime.Runtime.Intepreter
{
    public class ILTypeInstance { }
}

namespace ILRuntime.Runtime.Enviorment
{
    /// <summary>
    /// Here the scripts run directly, so a registration is only logged.
    /// </summary>
    public class DelegateManager
    {
        private static void log(string kKind, params Type[] kTypes) => Console.WriteLine($"script host: {kKind}<{string.Join(", ", Array.ConvertAll(kTypes, t => t.Name))}>");
        public void RegisterMethodDelegate<T1>() => log("Action", typeof(T1));
        public void RegisterMethodDelegate<T1, T2>() => log("Action", typeof(T1), typeof(T2));
        public void RegisterFunctionDelegate<TResult>() => log("Func", typeof(TResult));
        public void RegisterFunctionDelegate<T1, TResult>() => log("Func", typeof(T1), typeof(TResult));
        public void RegisterFunctionDelegate<T1, T2, TResult>() => log("Func", typeof(T1), typeof(T2), typeof(TResult));
    }

    public class AppDomain
    {
        public DelegateManager DelegateManager { get; } = new DelegateManager();
    }
}

/// <summary>The script host's component: here the scripts run directly, so it only holds the domain.</summary>
public class App : MonoBehaviour
{
    public static App Instance { get; } = new App();
    public ILRuntime.Runtime.Enviorment.AppDomain appdomain = new ILRuntime.Runtime.Enviorment.AppDomain();
}

public class CoroutineAdapter
{
    public class Adaptor { }
}

public class Adapt_IMessage
{
    public class Adaptor { }
}

public static class TalkingDataGA
{
    public static void OnStart(string kAppID, string kChannelID) => Console.WriteLine($"analytics: start {kChannelID}");
}

public class TDGAManager
{
    public static TDGAManager Instance { get; } = new TDGAManager();
    public void Start() => Console.WriteLine("analytics: session start");
    public void End() => Console.WriteLine("analytics: session end");
}
