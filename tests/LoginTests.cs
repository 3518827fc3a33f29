/*
 * End-to-end login tests that start the servers through Servers, type into login-screen input
 * fields and click buttons by object name, then use Pump.Until to wait for tips, state changes or
 * server log lines. They cover the login gateway's heartbeat delay, registration through to the
 * main state with its local save, client-side and server-side refusals, and the reconnect watchdog
 * driven by UserManager's flags and last heartbeat time. The last test checks which heartbeat
 * reply refreshes that time.
 */
using System.Linq;
using Common;
using Google.Protobuf;
using Protocol;
using Xunit;

public class LoginTests
{
    [Fact]
    public void LoginGatewayConnectsAndHeartbeatsMeasureTheDelay()
    {
        Servers.Started();
        Session kSession = NetManager.Instance.NetworkACLoginGateway.GetAutoConnectedSession();
        // Waits until the session has a non-zero UID, so the heartbeat below goes over a
        // connection that has finished connecting.
        Assert.True(Pump.Until(() => kSession.UID != 0));
        // Logs are cleared first so the delay line found below comes from the heartbeat that this
        // full interval of Update triggers.
        Servers.Logs.Clear();
        NetManager.Instance.Update(NetManager.HeartBeatInterval);
        Assert.True(Pump.Until(() => Servers.Logs.Any(l => l.Contains("网络延迟"))));
        Assert.InRange(NetManager.Instance.NetWorkDelay, 0, 1000);
    }

    [Fact]
    public void RegisterOnTheLoginScreenCreatesTheRoleAndReachesMain()
    {
        Assert.True(Servers.InMain("newhero1"));
        Assert.Equal("newhero1", LocalSave.Instance.m_kSaveData.m_kUser.m_UserName);
        string kSave = System.IO.Path.Combine(Client.SaveFolder, "localsave.txt");
        // The save file is polled because it is written after the state change. The text secret1
        // must be absent from it.
        Assert.True(Pump.Until(() => System.IO.File.ReadAllText(kSave).Contains("newhero1")));
        Assert.DoesNotContain("secret1", System.IO.File.ReadAllText(kSave));
        Assert.Equal("newhero1", UserManager.Instance.m_kUserAsset.m_kRoleName);
        Assert.NotEqual(0, UserManager.Instance.m_kUserAsset.m_iRoleID);
        // A newly created role is expected at score race rank 1 and with a non-zero game session.
        Assert.Equal(1, UserManager.Instance.m_kUserAsset.ScoreRaceRank);
        Assert.NotEqual(0, NetManager.Instance.m_iGameSessionID);
    }

    [Theory]
    [InlineData("", "secret1", "secret1", "Button_Login", "请输入用户名")]
    [InlineData("player9", "", "", "Button_Login", "请输入密码")]
    [InlineData("abc", "secret1", "", "Button_Login", "用户名长度为6-11位")]
    [InlineData("abc_def1", "secret1", "", "Button_Login", "用户名只能为字母或数字")]
    [InlineData("player9", "abc", "", "Button_Login", "密码长度为6-11位")]
    [InlineData("player9", "secret1", "", "Button_Register", "请二次输入密码")]
    [InlineData("player9", "secret1", "secret2", "Button_Register", "两次密码不一致")]
    [InlineData("nobody99", "secret1", "", "Button_Login", "账号不存在，请核实后重新登录")]
    public void LoginScreenChecksAndServerErrorsShowTheirTips(string kName, string kPassword, string kConfirm, string kButton, string kTip)
    {
        Servers.Started();
        GameManager.Instance.ChangeGameState(GAME_STATE.Login, true);
        Servers.Type("InputField_UserName", kName);
        Servers.Type("InputField_Password", kPassword);
        Servers.Type("InputField_ConfirmPassword", kConfirm);
        Servers.Click(kButton);
        Assert.True(Servers.Tipped(kTip));
        // Whether the check fails on the client or on the server, the game stays in the Login
        // state.
        Assert.Equal(GAME_STATE.Login, GameManager.Instance.CurrentGameState);
    }

    [Fact]
    public void WrongPasswordAndTakenNameAreRefused()
    {
        Assert.True(Servers.InMain("takenname"));
        GameManager.Instance.ChangeGameState(GAME_STATE.Login, true);
        // Only the password is typed, so the test relies on the name field still holding the name
        // used by InMain.
        Servers.Type("InputField_Password", "secret2");
        Servers.Click("Button_Login");
        Assert.True(Servers.Tipped("账号密码错误，请核实后重新登录"));
        // Registering again with that name is refused by the server with the already-registered
        // tip.
        Servers.Type("InputField_ConfirmPassword", "secret2");
        Servers.Click("Button_Register");
        Assert.True(Servers.Tipped("该账号已被注册，请核实后重新注册"));
    }

    [Fact]
    public void WatchdogReconnectsWithReqReConnect()
    {
        Assert.True(Servers.InMain("reconnect1"));
        long iOldSession = NetManager.Instance.m_iGameSessionID;
        UserManager.Instance.m_bNeedReConnect = true;
        // Raising the flag starts the watchdog. Success shows as the flag cleared and a new game
        // session ID, with the retry count back at 0 and the game still in Main.
        Assert.True(Pump.Until(() => !UserManager.Instance.m_bNeedReConnect && NetManager.Instance.m_iGameSessionID != iOldSession));
        Assert.Equal(0, UserManager.Instance.m_iReConnectCount);
        Assert.Equal(GAME_STATE.Main, GameManager.Instance.CurrentGameState);
    }

    [Fact]
    public void MissingHeartbeatsReconnectElevenTimesThenLogin()
    {
        Assert.True(Servers.InMain("watchdog1"));
        Servers.Stop();
        Servers.Logs.Clear();
        // With the servers stopped, backdating the last heartbeat reply by three intervals makes
        // the watchdog treat the link as lost, and every reconnect attempt fails.
        UserManager.Instance.m_kUserAsset.m_iLastHeartRltBeatTime = TimerManager.Instance.Tick - 3 * NetManager.HeartBeatInterval;
        // The timeout is 20 s, not the default 5 s, because eleven failed attempts take longer.
        // Only after them does the client fall back to Login.
        Assert.True(Pump.Until(() => GameManager.Instance.CurrentGameState == GAME_STATE.Login, 20000));
        Assert.Equal(11, Servers.Logs.Count(l => l.Contains("连接GameGateway失败")));
    }

    [Fact]
    public void WatchdogWaitsInTheLoginState()
    {
        Servers.Started();
        GameManager.Instance.ChangeGameState(GAME_STATE.Login, true);
        UserManager.Instance.m_bNeedReConnect = true;
        // In the Login state a raised flag must cause no attempt, so the count is still 0 after
        // half a second of frames.
        Pump.For(500);
        Assert.Equal(0, UserManager.Instance.m_iReConnectCount);
        // The flag is cleared again because UserManager is a singleton shared with later tests.
        UserManager.Instance.m_bNeedReConnect = false;
    }

    [Fact]
    public void OnlyTheGameHeartbeatReplyProvesTheGameLink()
    {
        Client.Started();
        // 1 serves as a marker value: a reply that doesn't count leaves it unchanged.
        UserManager.Instance.m_kUserAsset.m_iLastHeartRltBeatTime = 1;
        byte[] kLogin = new MG_CL_RLT_HEART_BEAT { TickTime = 5 }.ToByteArray();
        // The handlers are called directly with a null session and the whole encoded message as
        // the byte range.
        new AutoGen.LoginServer2Client_RltHeartBeat().OnReceive(null, kLogin, 0, kLogin.Length);
        Assert.Equal(1, UserManager.Instance.m_kUserAsset.m_iLastHeartRltBeatTime);
        byte[] kGame = new MG_CG_RLT_HEART_BEAT { TickTime = 5 }.ToByteArray();
        new AutoGen.GameServer2Client_RltHeartBeat().OnReceive(null, kGame, 0, kGame.Length);
        // The game server's reply sets the time to the current tick, so it falls within the last
        // second.
        Assert.InRange(UserManager.Instance.m_kUserAsset.m_iLastHeartRltBeatTime, TimerManager.Instance.Tick - 1000, TimerManager.Instance.Tick);
    }
}
