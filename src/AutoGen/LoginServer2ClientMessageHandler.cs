/*
 * Handlers for messages the login server sends to the client. Each class is registered by a
 * MessageHandler attribute with AT_LoginServer, AT_Client and an opcode, and overrides OnReceive:
 * it parses the protobuf payload from the given byte slice, stores it in m_kMessage and, on a
 * non-null result, calls run, which acts on it. The actions are showing an error tip, recording
 * the session UID, rebroadcasting login and register results through EventLib, connecting to the
 * game gateway, saving the default gateway ID locally, and updating the measured network delay.
 * The field is replaced before run is called, so run reads the message just received.
 */
namespace AutoGen
{
    using Common;
    using Protocol;

    [MessageHandler(AppType.AT_LoginServer, AppType.AT_Client, 1118)]
    public class LoginServer2Client_NotifyLoginServerError : IMessageHandler
    {
        /// <summary>
        /// Replaced by each OnReceive; run is only reached after a parse, so this initial empty
        /// instance is never read by run.
        /// </summary>
        private MG_CL_NOTIFY_LOGIN_SERVER_ERROR m_kMessage = new MG_CL_NOTIFY_LOGIN_SERVER_ERROR();

        private void run(ASession kSession)
        {
            LogTipsManager.Instance.AddTipsContent(this.m_kMessage.Error);
        }

        public override void OnReceive(ASession kSession, byte[] messageBytes, int offset, int count)
        {
            // ParseFrom reads exactly count bytes starting at offset, so the value given as count
            // has to be the payload length, not an end position.
            this.m_kMessage = MG_CL_NOTIFY_LOGIN_SERVER_ERROR.Parser.ParseFrom(messageBytes, offset, count);
            if (this.m_kMessage == null)
            {
                LoggerLib.Error("Logic Error!");
            }
            else
            {
                this.run(kSession);
            }
        }
    }

    [MessageHandler(AppType.AT_LoginServer, AppType.AT_Client, 1087)]
    public class LoginServer2Client_RltConnect : IMessageHandler
    {
        private MG_CL_RLT_CONNECT m_kMessage = new MG_CL_RLT_CONNECT();

        private void run(ASession kSession)
        {
            // The UID comes from the connect result and is set on the session the result arrived
            // on.
            kSession.UID = this.m_kMessage.SessionID;
        }

        public override void OnReceive(ASession kSession, byte[] messageBytes, int offset, int count)
        {
            this.m_kMessage = MG_CL_RLT_CONNECT.Parser.ParseFrom(messageBytes, offset, count);
            if (this.m_kMessage == null)
            {
                LoggerLib.Error("Logic Error!");
            }
            else
            {
                this.run(kSession);
            }
        }
    }

    [MessageHandler(AppType.AT_LoginServer, AppType.AT_Client, 5)]
    public class LoginServer2Client_RltLogin : IMessageHandler
    {
        private MG_CL_RLT_LOGIN m_kMessage = new MG_CL_RLT_LOGIN();

        private void run(ASession kSession)
        {
            // Listeners on this event name receive the parsed message as the only element of the
            // broadcast array.
            EventLib.Broadcast(GameManager_Event.LoginServer2Client_RltLogin, this.m_kMessage);
        }

        public override void OnReceive(ASession kSession, byte[] messageBytes, int offset, int count)
        {
            this.m_kMessage = MG_CL_RLT_LOGIN.Parser.ParseFrom(messageBytes, offset, count);
            if (this.m_kMessage == null)
            {
                LoggerLib.Error("Logic Error!");
            }
            else
            {
                this.run(kSession);
            }
        }
    }

    [MessageHandler(AppType.AT_LoginServer, AppType.AT_Client, 1126)]
    public class LoginServer2Client_RltRegister : IMessageHandler
    {
        private MG_CL_RLT_REGISTER m_kMessage = new MG_CL_RLT_REGISTER();

        private void run(ASession kSession)
        {
            // Same pattern as the login result, under the register event name.
            EventLib.Broadcast(GameManager_Event.LoginServer2Client_RltRegister, this.m_kMessage);
        }

        public override void OnReceive(ASession kSession, byte[] messageBytes, int offset, int count)
        {
            this.m_kMessage = MG_CL_RLT_REGISTER.Parser.ParseFrom(messageBytes, offset, count);
            if (this.m_kMessage == null)
            {
                LoggerLib.Error("Logic Error!");
            }
            else
            {
                this.run(kSession);
            }
        }
    }

    [MessageHandler(AppType.AT_LoginServer, AppType.AT_Client, 209)]
    public class LoginServer2Client_RltEnterGameServer : IMessageHandler
    {
        private MG_CL_RLT_ENTER_GAME_SERVER m_kMessage = new MG_CL_RLT_ENTER_GAME_SERVER();

        private void run(ASession kSession)
        {
            // The gateway address, session ID and role ID all come from this reply; kSession, the
            // login connection, is not passed on.
            NetManager.Instance.ConnectGameGateway(this.m_kMessage.IP, this.m_kMessage.Port, this.m_kMessage.SessionID, this.m_kMessage.RoleID);
        }

        public override void OnReceive(ASession kSession, byte[] messageBytes, int offset, int count)
        {
            this.m_kMessage = MG_CL_RLT_ENTER_GAME_SERVER.Parser.ParseFrom(messageBytes, offset, count);
            if (this.m_kMessage == null)
            {
                LoggerLib.Error("Logic Error!");
            }
            else
            {
                this.run(kSession);
            }
        }
    }

    [MessageHandler(AppType.AT_LoginServer, AppType.AT_Client, 1076)]
    public class LoginServer2Client_NotifyGameGatewayChange : IMessageHandler
    {
        private MG_CL_NOTIFY_GAME_GATEWAY_CHANGE m_kMessage = new MG_CL_NOTIFY_GAME_GATEWAY_CHANGE();

        private void run(ASession kSession)
        {
            // The field is set before DoThreadSave is called, so the save includes the new gateway
            // ID.
            LocalSave.Instance.m_kSaveData.m_kUser.m_iDefaultGatewayID = this.m_kMessage.GatewayID;
            LocalSave.Instance.DoThreadSave();
        }

        public override void OnReceive(ASession kSession, byte[] messageBytes, int offset, int count)
        {
            this.m_kMessage = MG_CL_NOTIFY_GAME_GATEWAY_CHANGE.Parser.ParseFrom(messageBytes, offset, count);
            if (this.m_kMessage == null)
            {
                LoggerLib.Error("Logic Error!");
            }
            else
            {
                this.run(kSession);
            }
        }
    }

    [MessageHandler(AppType.AT_LoginServer, AppType.AT_Client, 1134)]
    public class LoginServer2Client_RltHeartBeat : IMessageHandler
    {
        private MG_CL_RLT_HEART_BEAT m_kMessage = new MG_CL_RLT_HEART_BEAT();

        private void run(ASession kSession)
        {
            // The setter turns the arrival tick into the time since the request.
            NetManager.Instance.NetWorkDelay = TimerManager.Instance.Tick;
            // Logged after the setter has run, so the message shows the computed delay in
            // milliseconds rather than the raw tick.
            LoggerLib.Debug($"网络延迟 {NetManager.Instance.NetWorkDelay}ms");
        }

        public override void OnReceive(ASession kSession, byte[] messageBytes, int offset, int count)
        {
            this.m_kMessage = MG_CL_RLT_HEART_BEAT.Parser.ParseFrom(messageBytes, offset, count);
            if (this.m_kMessage == null)
            {
                LoggerLib.Error("Logic Error!");
            }
            else
            {
                this.run(kSession);
            }
        }
    }
}
