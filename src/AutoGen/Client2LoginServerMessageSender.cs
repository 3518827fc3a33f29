/*
 * Five senders for client requests to the login server, shaped like the game-server senders: a
 * reusable m_kMessage that the caller fills, and a Send with a fixed opcode.
 */
namespace AutoGen
{
    using Common;
    using Protocol;

    /// <summary>
    /// Requests from the client. Send writes the two AppTypes, the opcode and m_kMessage; a null
    /// session is logged, not thrown.
    /// </summary>
    [MessageSender(AppType.AT_Client, AppType.AT_LoginServer)]
    public class Client2LoginServer_ReqConnect_Sender
    {
        /// <summary>
        /// The connect result arrives as MG_CL_RLT_CONNECT, whose handler copies its SessionID into
        /// the session's UID.
        /// </summary>
        public MG_CL_REQ_CONNECT m_kMessage = new MG_CL_REQ_CONNECT();

        public void Send(ASession kSession)
        {
            ASession.Send(kSession, AppType.AT_Client, AppType.AT_LoginServer, 1086, this.m_kMessage);
        }
    }

    [MessageSender(AppType.AT_Client, AppType.AT_LoginServer)]
    public class Client2LoginServer_ReqHeartBeat_Sender
    {
        public MG_CL_REQ_HEART_BEAT m_kMessage = new MG_CL_REQ_HEART_BEAT();

        public void Send(ASession kSession)
        {
            // No two senders here share an opcode, and none of these opcodes is used by the
            // game-server senders.
            ASession.Send(kSession, AppType.AT_Client, AppType.AT_LoginServer, 1133, this.m_kMessage);
        }
    }

    [MessageSender(AppType.AT_Client, AppType.AT_LoginServer)]
    public class Client2LoginServer_ReqLogin_Sender
    {
        public MG_CL_REQ_LOGIN m_kMessage = new MG_CL_REQ_LOGIN();

        public void Send(ASession kSession)
        {
            // Its result type, MG_CL_RLT_LOGIN, is rebroadcast through EventLib by
            // LoginServer2Client_RltLogin.
            ASession.Send(kSession, AppType.AT_Client, AppType.AT_LoginServer, 4, this.m_kMessage);
        }
    }

    [MessageSender(AppType.AT_Client, AppType.AT_LoginServer)]
    public class Client2LoginServer_ReqRegister_Sender
    {
        public MG_CL_REQ_REGISTER m_kMessage = new MG_CL_REQ_REGISTER();

        public void Send(ASession kSession)
        {
            ASession.Send(kSession, AppType.AT_Client, AppType.AT_LoginServer, 1125, this.m_kMessage);
        }
    }

    [MessageSender(AppType.AT_Client, AppType.AT_LoginServer)]
    public class Client2LoginServer_ReqEnterGameServer_Sender
    {
        public MG_CL_REQ_ENTER_GAME_SERVER m_kMessage = new MG_CL_REQ_ENTER_GAME_SERVER();

        public void Send(ASession kSession)
        {
            // The reply MG_CL_RLT_ENTER_GAME_SERVER carries the IP, port, session ID and role ID
            // that its handler passes to ConnectGameGateway.
            ASession.Send(kSession, AppType.AT_Client, AppType.AT_LoginServer, 208, this.m_kMessage);
        }
    }
}
