/*
 * Bootstraps the game on the host side and shuts it down on exit. Start applies frame-rate and
 * screen-sleep settings and registers delegate signatures with the ILRuntime domain held by
 * App.Instance. It then keeps the scene object named App alive across scene loads, attaches
 * GameManager to it and starts TDGAManager. OnApplicationQuit stops NetManager and TDGAManager and
 * asks LocalSave to end its save thread.
 */
using UnityEngine;
using Common;
using ILRuntime.Runtime.Enviorment;
using ILRuntime.Runtime.Intepreter;
using Protocol;
using System.Net.Sockets;
using Spine;
using UnityEngine.Video;

/// <summary>
/// C#脚本启动器
/// </summary>
public class Launch
{
    /// <summary>
    /// 启动游戏逻辑
    /// </summary>
    public static void Start()
    {
        Debug.Log("===============GameStart===============");
        //设置垂直同步：每两个垂直空白同步一次
        QualitySettings.vSyncCount = 2;
        //禁止屏幕休眠
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        //注册ILRuntime类型
        ILRuntimeRegisterDelegate();
        //遍历游戏物体，名字为App，找到后设置成不可销毁
        GameObject kApp = GameObject.Find("App");
        // If no object named App exists, GameManager is never attached, but delegate registration
        // has already run and TDGA still starts.
        if (kApp != null)
        {
            GameObject.DontDestroyOnLoad(kApp);
            kApp.AddComponent<GameManager>();
            GameObject.DontDestroyOnLoad(kApp);
        }
        //启动TDGA
        TDGAManager.Instance.Start();
    }

    /// <summary>
    /// 注册ILRuntime类型
    /// </summary>
    static void ILRuntimeRegisterDelegate()
    {
        // ILRuntime can only turn interpreted methods into host delegate types whose signatures
        // are registered here, so this must run before any interpreted code passes such a delegate
        // to host code.
        AppDomain appdomain = App.Instance.appdomain;

        // Method delegates return void, like Action; the listed types are only their parameters.
        appdomain.DelegateManager.RegisterMethodDelegate<bool>();
        appdomain.DelegateManager.RegisterMethodDelegate<int>();
        appdomain.DelegateManager.RegisterMethodDelegate<string>();
        appdomain.DelegateManager.RegisterMethodDelegate<float>();
        appdomain.DelegateManager.RegisterMethodDelegate<TrackEntry>();
        appdomain.DelegateManager.RegisterMethodDelegate<UnityEngine.Vector2>();
        appdomain.DelegateManager.RegisterMethodDelegate<VideoPlayer>();       
        appdomain.DelegateManager.RegisterMethodDelegate<UnityEngine.GameObject, int>();
        appdomain.DelegateManager.RegisterMethodDelegate<CoroutineAdapter.Adaptor, SocketError>();

        // Function delegates follow Func order, so the last type argument is the return type; for
        // example <ILTypeInstance, ILTypeInstance, int> covers a two-argument method that returns
        // an int.
        appdomain.DelegateManager.RegisterFunctionDelegate<float>();
        appdomain.DelegateManager.RegisterFunctionDelegate<System.Delegate, System.Delegate>();
        appdomain.DelegateManager.RegisterFunctionDelegate<byte[], int>();
        appdomain.DelegateManager.RegisterFunctionDelegate<int, int>();
        appdomain.DelegateManager.RegisterFunctionDelegate<int, int, int>();
        appdomain.DelegateManager.RegisterFunctionDelegate<ILTypeInstance, ILTypeInstance, int>();
        appdomain.DelegateManager.RegisterFunctionDelegate<ILTypeInstance, int>();
        appdomain.DelegateManager.RegisterFunctionDelegate<Adapt_IMessage.Adaptor>();
        appdomain.DelegateManager.RegisterFunctionDelegate<Adapt_IMessage.Adaptor, int>();
        appdomain.DelegateManager.RegisterFunctionDelegate<Adapt_IMessage.Adaptor, Adapt_IMessage.Adaptor>();
        appdomain.DelegateManager.RegisterFunctionDelegate<Adapt_IMessage.Adaptor, Adapt_IMessage.Adaptor, int>();
        // These shapes take a dictionary entry or a LINQ grouping and return a key, count or flag,
        // as used with selectors and predicates over those collections.
        appdomain.DelegateManager.RegisterFunctionDelegate<System.Collections.Generic.KeyValuePair<int, int>, int>();
        appdomain.DelegateManager.RegisterFunctionDelegate<System.Collections.Generic.KeyValuePair<long, int>, int>();
        appdomain.DelegateManager.RegisterFunctionDelegate<System.Collections.Generic.KeyValuePair<long, int>, long>();
        appdomain.DelegateManager.RegisterFunctionDelegate<System.Collections.Generic.KeyValuePair<int, ILTypeInstance>, int>();
        appdomain.DelegateManager.RegisterFunctionDelegate<System.Collections.Generic.KeyValuePair<long, ILTypeInstance>, long>();
        appdomain.DelegateManager.RegisterFunctionDelegate<System.Collections.Generic.KeyValuePair<long, ILTypeInstance>, int>();
        appdomain.DelegateManager.RegisterFunctionDelegate<System.Collections.Generic.KeyValuePair<int, ILTypeInstance>, ILTypeInstance>();
        appdomain.DelegateManager.RegisterFunctionDelegate<System.Collections.Generic.KeyValuePair<long, ILTypeInstance>, ILTypeInstance>();
        appdomain.DelegateManager.RegisterFunctionDelegate<System.Linq.IGrouping<int, int>, int>();
        appdomain.DelegateManager.RegisterFunctionDelegate<System.Linq.IGrouping<int, ILTypeInstance>, bool>();
        appdomain.DelegateManager.RegisterFunctionDelegate<System.Linq.IGrouping<int, ILTypeInstance>, int>();
    }

    /// <summary>
    /// 退出游戏
    /// </summary>
    public static void OnApplicationQuit()
    {
        Debug.Log("===============Application Quit===============");
        // Network shutdown runs first. LocalSave only gets a quit flag here, and its thread may
        // still write one pending save before it exits.
        NetManager.Instance.End();
        TDGAManager.Instance.End();
        LocalSave.Instance.OnApplicationQuit();
    }
}
