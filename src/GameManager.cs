/*
 * Runs the client's top-level game state machine from a Unity MonoBehaviour. Start publishes the
 * singleton, starts local save data and enters the launch state. Each frame, Update either ticks
 * the current GameStateBase or, once that state has set m_bDestroy, replaces it. A switch runs End
 * on the old state, builds the state named by its m_kNextState, then runs Start on the new one.
 * EndGameState and ChangeGameState only mark the current state, and with bForce they perform the
 * swap at once instead of on the next Update.
 */
using Common;
using UnityEngine;
using Protocol;

/// <summary>
/// 游戏管理消息定义
/// </summary>
public static class GameManager_Event
{
    /// <summary>
    /// 登录服通知-请求注册结果
    /// </summary>
    public static string LoginServer2Client_RltRegister="LoginServer2Client_RltRegister";
    /// <summary>
    /// 登录服通知-请求登录结果
    /// </summary>
    public static string LoginServer2Client_RltLogin = "LoginServer2Client_RltLogin";

    /// <summary>
    /// 逻辑服通知-请求登录结果
    /// </summary>
    public static string GameServer2Client_RltLogin = "GameServer2Client_RltLogin";
    /// <summary>
    /// 逻辑服通知-请求重连战斗结果
    /// </summary>
    public static string GameServer2Client_RltReconnectFight = "GameServer2Client_RltReconnectFight";    
    /// <summary>
    /// 逻辑服通知-请求匹配结果
    /// </summary>
    public static string GameServer2Client_RltMatchingFight = "GameServer2Client_RltMatchingFight";
    /// <summary>
    /// 逻辑服通知-请求退出匹配结果
    /// </summary>
    public static string GameServer2Client_RltCancelMatchingFight = "GameServer2Client_RltCancelMatchingFight";
}

/// <summary>
/// 游戏管理器
/// </summary>
public class GameManager : MonoBehaviour
{
    /// <summary>
    /// 游戏状态机
    /// </summary>
    public GameStateBase m_kGameState;    
    /// <summary>
    /// 计算时间间隔
    /// </summary>
    private float m_fUnScaledDeltaTime;


    public static GameManager Instance { get; private set; }

    void Start()
	{
        // Instance is assigned only here in Start, so reading GameManager.Instance before this
        // MonoBehaviour has started gives null.
        Instance = this;
        Debug.Log("Unity SDK  init begin ");
        TalkingDataGA.OnStart("YOUR_TALKINGDATA_APP_ID", "TalkingData");
        Debug.Log("Unity SDK  init completed ");

        // Local save starts before the launch state is created and its Start runs.
        LocalSave.Instance.Start();

        m_kGameState = new GameStateLaunch();
        m_kGameState.Start();

        // The listener is added after the first state has started; a ReConnectingGameGateway
        // broadcast only queues a reconnect tip and does not change the game state.
        EventLib.AddListener("ReConnectingGameGateway", onEventCallBack_ReConnectingGameGateway);
    }

    private void onEventCallBack_ReConnectingGameGateway()
    {
        LogTipsManager.Instance.AddTipsContent(CLIENT_TIP.ReConnect);
    }

    void Update()
    {
        if (m_kGameState == null)
            return;
        if (m_kGameState.m_bDestroy == false)
        {
            // This is real elapsed time in milliseconds and ignores Time.timeScale: a 0.016 s
            // frame gives 16.
            m_fUnScaledDeltaTime = Time.unscaledDeltaTime * 1000;


            m_kGameState.Update(m_fUnScaledDeltaTime);

        }
        else
        {
            // A state marked destroyed is not ticked again; the swap happens in this frame, and
            // the new state gets its first Update on the next frame.
            CheckSwitchState();
        }
    }

    /// <summary>
    /// 检测切换状态
    /// </summary>
    GameStateBase CheckSwitchState()
    {
        // End runs on the outgoing state before its replacement is built, so that state's cleanup
        // runs while it is still m_kGameState.
        m_kGameState.End();
        switch (m_kGameState.m_kNextState)
        {
            case GAME_STATE.Launch: m_kGameState = new GameStateLaunch(); break;
            case GAME_STATE.Login: m_kGameState = new GameStateLogin(); break;
            case GAME_STATE.Loading: m_kGameState = new GameStateLoading(); break;
            case GAME_STATE.Main: m_kGameState = new GameStateMain(); break;
            case GAME_STATE.Fight: m_kGameState = new GameStateFight(); break;
            case GAME_STATE.FightAccount: m_kGameState = new GameStateFightAcount(); break;
            case GAME_STATE.FightPlayBack: m_kGameState = new GameStateFightPlayBack(); break;
            case GAME_STATE.FightLoading: m_kGameState = new GameStateFightLoading(); break;
        }
        Debug.Log("GameState: " + m_kGameState.m_kCurrentState);
        m_kGameState.Start();
        return m_kGameState;
    }

	void LateUpdate ()
    {

    }

    public GAME_STATE CurrentGameState
    {
        get { return m_kGameState.m_kCurrentState; }
    }

    /// <summary>
    /// 结束当前游戏状态
    /// </summary>
    public void EndGameState(bool bForce=false)
    {
       // Without bForce this only sets the flag, and Update later switches to the state's own
       // m_kNextState, for example FightAccount when leaving a fight.
       m_kGameState.m_bDestroy = true;
        if (!bForce)
            return;
        CheckSwitchState();
    }


    /// <summary>
    /// 改变游戏场景到目标场景
    /// </summary>
    public GameStateBase ChangeGameState(GAME_STATE kTargetState, bool bForce=false)
    {
        // The target overwrites the state's default successor before the destroy flag is set;
        // without bForce the caller gets null and the new state is created on the next Update.
        m_kGameState.m_kNextState = kTargetState;
        m_kGameState.m_bDestroy = true;
        if (!bForce)
            return null;
        return CheckSwitchState();
    }
}
