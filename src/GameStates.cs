/*
 * Each game state names itself (m_kCurrentState) and the state that follows it (m_kNextState) in
 * its constructor, then works through Start, Update and End. The states are ended through
 * GameManager.EndGameState or ChangeGameState. The chain runs Launch, Login, Loading, Main,
 * FightLoading, Fight, and FightPlayBack returns to Main. Login adds three server-reply listeners
 * in Start and removes them in End, so a reply that arrives after Login has ended is not handled
 * here. Launch and FightLoading end themselves inside Start, and their Update and End do nothing.
 */
using System;
using System.Linq;
using Common;
using Protocol;

public class GameStateLaunch : GameStateBase
{
    public GameStateLaunch()
    {
        m_kCurrentState = GAME_STATE.Launch;
        m_kNextState = GAME_STATE.Login;
    }

    /// <summary>
    /// Starts the managers and the login connection, then moves on to Login on the next frame.
    /// </summary>
    public override void Start()
    {
        LogTipsManager.Instance.Start();
        UserManager.Instance.Start();
        LotterySkillPool.InitSkillQualityDict();
        NetManager.Instance.Start();
        // Launch ends inside its own Start, after every manager above has been started.
        GameManager.Instance.EndGameState();
    }

    public override void Update(float dt)
    {
    }

    public override void End()
    {
    }
}

public class GameStateLogin : GameStateBase
{
    public GameStateLogin()
    {
        m_kCurrentState = GAME_STATE.Login;
        m_kNextState = GAME_STATE.Loading;
    }

    public override void Start()
    {
        // A new login starts with fresh user data, no pending reconnect and no old game link.
        UserManager.Instance.Start();
        // Dispose is skipped when no game link exists. The field is cleared afterwards so that a
        // later null check sees no game link.
        NetManager.Instance.NetworkACGameGateway?.Dispose();
        NetManager.Instance.NetworkACGameGateway = null;
        // The login gateway is started only when it is missing, so one left from Launch is kept
        // rather than started again.
        if (NetManager.Instance.NetworkACLoginGateway == null)
            NetManager.Instance.Start();
        // Screens left from an earlier state are ended first, so UIManager.Get<UILogin> finds only
        // the screen created next.
        UIManager.Instance.Clear();
        UIManager.Instance.CreateUI<UILogin>(UI_LAYOUT.Normal);
        // Each listener added here is removed in End with the same handler reference.
        EventLib.AddListener<MG_CL_RLT_LOGIN>(GameManager_Event.LoginServer2Client_RltLogin, onEventCallBack_RltLogin);
        EventLib.AddListener<MG_CL_RLT_REGISTER>(GameManager_Event.LoginServer2Client_RltRegister, onEventCallBack_RltRegister);
        EventLib.AddListener<MG_CG_RLT_LOGIN>(GameManager_Event.GameServer2Client_RltLogin, onEventCallBack_GameRltLogin);
    }

    /// <summary>
    /// The account is kept for the next start, then the game server is asked for.
    /// </summary>
    private void onEventCallBack_RltLogin(MG_CL_RLT_LOGIN kMessage)
    {
        // If the login screen is gone, nothing is saved, but the request for the game server still
        // goes out.
        UILogin kUILogin = UIManager.Instance.Get<UILogin>();
        if (kUILogin != null)
        {
            LocalSave.Instance.m_kSaveData.m_kUser.m_UserName = kUILogin.UserName;
            LocalSave.Instance.m_kSaveData.m_kUser.m_Password = kUILogin.Password;
            LocalSave.Instance.DoThreadSave();
        }
        AutoGen.Client2LoginServer_ReqEnterGameServer_Sender kSender = new AutoGen.Client2LoginServer_ReqEnterGameServer_Sender();
        // The gateway id comes from the local save, not from the reply.
        kSender.m_kMessage.GatewayID = LocalSave.Instance.m_kSaveData.m_kUser.m_iDefaultGatewayID;
        kSender.Send(NetManager.Instance.NetworkACLoginGateway?.GetAutoConnectedSession());
    }

    private void onEventCallBack_RltRegister(MG_CL_RLT_REGISTER kMessage)
    {
        // The login handler never reads its message, so a register reply is passed on as a login
        // reply that carries only its SessionID.
        onEventCallBack_RltLogin(new MG_CL_RLT_LOGIN { SessionID = kMessage.SessionID });
    }

    /// <summary>
    /// An account with no role creates one named after the account; the role data follows.
    /// </summary>
    private void onEventCallBack_GameRltLogin(MG_CG_RLT_LOGIN kMessage)
    {
        // The create-role request is sent and the state changes at once, without waiting for the
        // create reply.
        if (!kMessage.HasRole)
        {
            AutoGen.Client2GameServer_ReqCreatorRole_Sender kSender = new AutoGen.Client2GameServer_ReqCreatorRole_Sender();
            // A null saved user name sends an empty role name.
            kSender.m_kMessage.RoleName = LocalSave.Instance.m_kSaveData.m_kUser.m_UserName ?? "";
            kSender.Send(NetHelper.GetGameServerSession());
        }
        // This change to Loading happens whether or not a role had to be created.
        GameManager.Instance.ChangeGameState(GAME_STATE.Loading, true);
    }

    public override void Update(float dt)
    {
        // Login ticks the network, the screens and the tips, but it does not tick the user data.
        NetManager.Instance.Update(dt);
        UIManager.Instance.Update(dt);
        LogTipsManager.Instance.Update(dt);
    }

    public override void End()
    {
        EventLib.RemoveListener<MG_CL_RLT_LOGIN>(GameManager_Event.LoginServer2Client_RltLogin, onEventCallBack_RltLogin);
        EventLib.RemoveListener<MG_CL_RLT_REGISTER>(GameManager_Event.LoginServer2Client_RltRegister, onEventCallBack_RltRegister);
        EventLib.RemoveListener<MG_CG_RLT_LOGIN>(GameManager_Event.GameServer2Client_RltLogin, onEventCallBack_GameRltLogin);
        // Clearing here ends the login screen before the next state builds its own.
        UIManager.Instance.Clear();
    }
}

/// <summary>
/// Waits for the role data (NotifyRoleAsset ends it), then Main.
/// </summary>
public class GameStateLoading : GameStateBase
{
    public GameStateLoading()
    {
        m_kCurrentState = GAME_STATE.Loading;
        m_kNextState = GAME_STATE.Main;
    }

    public override void Start()
    {
    }

    public override void Update(float dt)
    {
        // Loading has no screen, so only the network, the user data and the tips are ticked until
        // something outside this state ends it.
        NetManager.Instance.Update(dt);
        UserManager.Instance.Update(dt);
        LogTipsManager.Instance.Update(dt);
    }

    public override void End()
    {
    }
}

public class GameStateMain : GameStateBase
{
    public GameStateMain()
    {
        m_kCurrentState = GAME_STATE.Main;
        m_kNextState = GAME_STATE.FightLoading;
    }

    public override void Start()
    {
        // Screens left from Loading or from a finished fight are ended before the main screen is
        // created.
        UIManager.Instance.Clear();
        UIManager.Instance.CreateUI<UIMain>(UI_LAYOUT.Normal);
    }

    public override void Update(float dt)
    {
        // Of these states, only Main ticks audio and timers.
        NetManager.Instance.Update(dt);
        UserManager.Instance.Update(dt);
        AudioManager.Instance.Update(dt);
        UIManager.Instance.Update(dt);
        LogTipsManager.Instance.Update(dt);
        TimerManager.Instance.Update(dt);
    }

    public override void End()
    {
    }
}

/// <summary>
/// Shows the fight once its data is in (NotifyFightStart, or ReStart with NotifyFightReStart).
/// </summary>
public class GameStateFightLoading : GameStateBase
{
    public GameStateFightLoading()
    {
        m_kCurrentState = GAME_STATE.FightLoading;
        m_kNextState = GAME_STATE.Fight;
    }

    public override void Start()
    {
        UIManager.Instance.Clear();
        // The state ends itself right after clearing the screens.
        GameManager.Instance.EndGameState();
    }

    public void ReStart(MG_CG_NOTIFY_FIGHT_RE_START kMessage)
    {
        // ReStart hands the resent fight data to FightManager.Start. It is called from outside and
        // does not change the state itself.
        FightManager.Instance.Start(kMessage.FightData);
    }

    public override void Update(float dt)
    {
    }

    public override void End()
    {
    }
}

/// <summary>
/// Plays back the latest cached fight record until its state's countdown is over, then Main.
/// </summary>
public class GameStateFightPlayBack : GameStateBase
{
    public GameStateFightPlayBack()
    {
        m_kCurrentState = GAME_STATE.FightPlayBack;
        m_kNextState = GAME_STATE.Main;
    }

    public override void Start()
    {
        // Screens are cleared before the record lookup, so a missing record leaves no screen
        // behind when the state ends.
        UIManager.Instance.Clear();
        // This takes the last value the cache enumerates. An empty cache gives null.
        ST_FIGHT_RECORD_DETAILED_DATA kRecord = UserManager.Instance.m_kFightRecordCacheDic.Values.LastOrDefault();
        // A null record, or a record without fight data, shows the missing-record tip and ends
        // this state at once.
        if (kRecord?.FightData == null)
        {
            LogTipsManager.Instance.AddTipsContent(GameError.GeRecordMiss);
            GameManager.Instance.EndGameState();
            return;
        }
        // The instance is set directly, without FightManager.Start. UIFight reads it from
        // FightManager every frame.
        FightManager.Instance.m_kFightInstance = new FightInstance(kRecord.FightData);
        UIManager.Instance.CreateUI<UIFight>(UI_LAYOUT.Normal);
    }

    public override void Update(float dt)
    {
        NetManager.Instance.Update(dt);
        UserManager.Instance.Update(dt);
        UIManager.Instance.Update(dt);
        LogTipsManager.Instance.Update(dt);
        // The same dt is passed for both arguments.
        FightManager.Instance.Update(dt, dt);
        // With no fight instance, the null-conditional gives null, the comparison is false and the
        // state does not end. A countdown at or below zero ends it.
        if (FightManager.Instance.m_kFightInstance?.m_kFightState.m_fCuteDownTime <= 0)
            GameManager.Instance.EndGameState();
    }

    public override void End()
    {
        // The fight is released here whichever way Start finished, including the early return for
        // a missing record.
        FightManager.Instance.End();
    }
}
