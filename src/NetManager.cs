/*
 * Reads a server config text asset from Unity Resources and opens a TCP auto-connecting network to
 * the login gateway at the LoginServer node's DevelopIP on port 2001. ConnectGameGateway stores a
 * game gateway address, login session ID and role ID, then opens a second network whose connect
 * callback sends a login request built from them. ReConnectGameGateway reuses the stored address
 * and sends the role ID with m_iGameSessionID instead. Update must receive elapsed time each frame
 * so heartbeats go out on whichever networks exist, and End disposes both. A lazily created
 * singleton holds all of this state.
 */
using System.Net;
using System.Xml;
using Protocol;

public class NetManager
{
    private const string m_kClientConfigFileName = "Config/ServerConfig";

    /// <summary>
    /// Heartbeat period, counted down by the values passed to Update, so its unit is whatever unit
    /// the caller uses for elapsed time.
    /// </summary>
    public static readonly int HeartBeatInterval = 5000;

    private static NetManager m_kInstance;

    private string m_kGameGatewayIP;
    private int m_iGameGatewayPort;
    public long m_iGameSessionID;
    public long m_iLoginSessionID;
    private long m_iRoleID;
    /// <summary>
    /// Starts at 0, so if Update runs before Start sets it, the first call sends heartbeats at once
    /// on any existing network.
    /// </summary>
    private float m_fHeartBeatCountDownTime = 0f;
    /// <summary>
    /// Tick of the most recent game gateway connect attempt or heartbeat send; NetWorkDelay
    /// subtracts it from the value assigned.
    /// </summary>
    public long m_iReqHeartBeatTime = 0L;
    private long m_iNetWorkDelay = 0L;

    public static NetManager Instance
    {
        // Created on first access; later calls return the same instance.
        get { return m_kInstance ?? (m_kInstance = new NetManager()); }
    }

    public Common.Network NetworkACGameGateway { get; set; } = null;

    public Common.Network NetworkACLoginGateway { get; set; } = null;

    public long NetWorkDelay
    {
        get { return m_iNetWorkDelay; }
        // The setter expects a receive tick, not a delay: with m_iReqHeartBeatTime 1000 and an
        // assigned 1080, the stored delay is 80.
        set { m_iNetWorkDelay = value - m_iReqHeartBeatTime; }
    }

    public void Start()
    {
        object kConfig = UnityEngine.Resources.Load(m_kClientConfigFileName);
        // A missing or non-text resource ends Start silently, leaving both networks null.
        if (kConfig == null)
            return;

        UnityEngine.TextAsset kTextAsset = kConfig as UnityEngine.TextAsset;
        if (kTextAsset == null)
            return;

        XmlDocument kDoc = new XmlDocument();
        // With no resolver, loading does not fetch external entities or DTDs referenced by the
        // XML.
        kDoc.XmlResolver = null;
        kDoc.LoadXml(kTextAsset.text);
        XmlNodeList kNodeList = kDoc.SelectNodes("/Root/LoginServer");
        // Zero nodes and several nodes are both rejected, since only one login address can be
        // used.
        if (kNodeList.Count != 1)
        {
            Common.LoggerLib.Error("xml file node : Server error!");
            return;
        }

        XmlNode kNode = kNodeList[0];
        if (kNode == null)
        {
            Common.LoggerLib.Error("Logic Error!");
            return;
        }

        string kDevelopIP = kNode.Attributes["DevelopIP"].Value;
        string kPublishIP = kNode.Attributes["PublishIP"].Value;
        string kIP = kDevelopIP;
        // Delays the first heartbeat by one full interval after the login connection is started.
        m_fHeartBeatCountDownTime = HeartBeatInterval;
        IPEndPoint kEndPoint = Common.NetworkHelper.ToIPEndPoint(kIP, 2001);
        NetworkACLoginGateway = new Common.Network();
        NetworkACLoginGateway.AutoConnect(Common.AppType.AT_Client, Common.AppType.AT_LoginGateway, Common.NetworkProtocol.TCP, kEndPoint,
            StaticLoginServer2ClientMessageHandler.Instance.OnReceive,
            OnConnectLoginGateway,
            OnCloseLoginGateway,
            OnErrorLoginGateway,
            false);
    }

    public void End()
    {
        shutdownNetWork();
    }

    public void Update(float unscaledDeltaTime)
    {
        trySendHeartBeat(unscaledDeltaTime);
    }

    public void OnConnectLoginGateway(Common.Session kSession)
    {
        AutoGen.Client2LoginServer_ReqConnect_Sender kSender = new AutoGen.Client2LoginServer_ReqConnect_Sender();
        kSender.Send(kSession);
        Common.LoggerLib.Core(string.Format("连接LoginGateway...Session ID:{0}", kSession.Id));
    }

    public void OnCloseLoginGateway(Common.Session kSession)
    {
        Common.LoggerLib.Core(string.Format("断开LoginGateway...Session ID:{0}", kSession.Id));
        // Clearing the reference stops login heartbeats in trySendHeartBeat and keeps
        // shutdownNetWork from disposing this network.
        NetworkACLoginGateway = null;
    }

    public void OnErrorLoginGateway()
    {
        Common.LoggerLib.Core("错误LoginGateway..");
        LogTipsManager.Instance.AddTipsContent("服务器未启动");
    }

    public void ConnectGameGateway(string kIP, int iPort, long iSessionID, long iRoleID)
    {
        m_kGameGatewayIP = kIP;
        m_iGameGatewayPort = iPort;
        // The login session ID and role ID are sent back by OnConnectGameGateway once the socket
        // connects.
        m_iLoginSessionID = iSessionID;
        m_iRoleID = iRoleID;
        UserManager.Instance.m_kUserAsset.m_iRoleID = iRoleID;
        IPEndPoint kEndPoint = Common.NetworkHelper.ToIPEndPoint(kIP, iPort);
        NetworkACGameGateway = new Common.Network();
        NetworkACGameGateway.AutoConnect(Common.AppType.AT_Client, Common.AppType.AT_GameGateway, Common.NetworkProtocol.TCP, kEndPoint,
            StaticGameServer2ClientMessageHandler.Instance.OnReceive,
            OnConnectGameGateway,
            OnCloseGameGateway,
            OnErrorGameGateway,
            false);
        // Stamped when the connection is started, so a NetWorkDelay assignment made before any
        // heartbeat measures from this moment.
        m_iReqHeartBeatTime = Common.TimerManager.Instance.Tick;
    }

    private void OnConnectGameGateway(Common.Session kSession)
    {
        AutoGen.Client2GameServer_ReqLogin_Sender kSender = new AutoGen.Client2GameServer_ReqLogin_Sender();
        kSender.m_kMessage.RoleID = m_iRoleID;
        kSender.m_kMessage.SessionID = m_iLoginSessionID;
        kSender.Send(kSession);
        Common.LoggerLib.Info(string.Format("连接GameGateway...Session ID:{0}", kSession.Id));
        UserManager.Instance.m_kUserAsset.m_iLastHeartRltBeatTime = Common.TimerManager.Instance.Tick;
    }

    private void OnCloseGameGateway(Common.Session kSession)
    {
        Common.LoggerLib.Info(string.Format("断开GameGateway...Session ID:{0}", kSession.Id));
    }

    private void OnErrorGameGateway()
    {
        Common.LoggerLib.Info("连接GameGateway失败");
    }

    public void ReConnectGameGateway()
    {
        // Disposing first releases the old connection before the reference is overwritten.
        if (NetworkACGameGateway != null)
            NetworkACGameGateway.Dispose();

        IPEndPoint kEndPoint = Common.NetworkHelper.ToIPEndPoint(m_kGameGatewayIP, m_iGameGatewayPort);
        NetworkACGameGateway = new Common.Network();
        // Same setup as ConnectGameGateway except the connect callback, which sends a reconnect
        // request instead of a login.
        NetworkACGameGateway.AutoConnect(Common.AppType.AT_Client, Common.AppType.AT_GameGateway, Common.NetworkProtocol.TCP, kEndPoint,
            StaticGameServer2ClientMessageHandler.Instance.OnReceive,
            OnReConnectGameGateway,
            OnCloseGameGateway,
            OnErrorGameGateway,
            false);
        m_iReqHeartBeatTime = Common.TimerManager.Instance.Tick;
    }

    private void OnReConnectGameGateway(Common.Session kSession)
    {
        AutoGen.Client2GameServer_ReqReConnect_Sender kSender = new AutoGen.Client2GameServer_ReqReConnect_Sender();
        kSender.m_kMessage.RoleID = m_iRoleID;
        // The reconnect request carries m_iGameSessionID as the old session, not the login session
        // ID.
        kSender.m_kMessage.OldSessionID = m_iGameSessionID;
        kSender.Send(kSession);
        Common.LoggerLib.Info(string.Format("连接GameGateway...Session ID:{0}", kSession.Id));
        Common.EventLib.Broadcast("ReConnectingGameGateway");
        UserManager.Instance.m_kUserAsset.m_iLastHeartRltBeatTime = Common.TimerManager.Instance.Tick;
        // A successful reconnect clears the user manager's reconnect flag and attempt count.
        UserManager.Instance.m_bNeedReConnect = false;
        UserManager.Instance.m_iReConnectCount = 0;
        LogTipsManager.Instance.Debug("重连成功");
    }

    private void trySendHeartBeat(float unscaledDeltaTime)
    {
        m_fHeartBeatCountDownTime -= unscaledDeltaTime;
        if (m_fHeartBeatCountDownTime > 0f)
            return;

        // Resets to the full interval without carrying over the overshoot: with 10 left and a 16
        // step the countdown reaches -6 and is set back to 5000, not 4994.
        m_fHeartBeatCountDownTime = HeartBeatInterval;
        if (NetworkACLoginGateway != null)
        {
            AutoGen.Client2LoginServer_ReqHeartBeat_Sender kLoginSender = new AutoGen.Client2LoginServer_ReqHeartBeat_Sender();
            kLoginSender.Send(NetworkACLoginGateway.GetAutoConnectedSession());
            m_iReqHeartBeatTime = Common.TimerManager.Instance.Tick;
        }

        // No game heartbeat is sent while the game state is Login, even if the game network
        // exists.
        if (NetworkACGameGateway != null && GameManager.Instance.CurrentGameState != GAME_STATE.Login)
        {
            AutoGen.Client2GameServer_ReqHeartBeat_Sender kGameSender = new AutoGen.Client2GameServer_ReqHeartBeat_Sender();
            kGameSender.Send(NetworkACGameGateway.GetAutoConnectedSession());
            // When both heartbeats go out in one call, this later stamp is the one NetWorkDelay
            // subtracts.
            m_iReqHeartBeatTime = Common.TimerManager.Instance.Tick;
        }
    }

    private void shutdownNetWork()
    {
        if (NetworkACLoginGateway != null)
            NetworkACLoginGateway.Dispose();

        if (NetworkACGameGateway != null)
            NetworkACGameGateway.Dispose();
    }
}
