/*
 * Eleven sender classes for requests from the client to the game server, all built alike. Each
 * carries a MessageSender attribute naming AT_Client and AT_GameServer, owns one protobuf message
 * in the public m_kMessage, and has a Send that hands that message to the static ASession.Send
 * with a fixed opcode. ASession.Send serializes the message and calls the session's own Send,
 * which for a non-HTTP Session puts the two AppType bytes and the 16-bit opcode in front of it. A
 * caller fills m_kMessage first and then calls Send.
 */
namespace AutoGen
{
    using Common;
    using Protocol;

    [MessageSender(AppType.AT_Client, AppType.AT_GameServer)]
    public class Client2GameServer_ReqLogin_Sender
    {
        /// <summary>
        /// Created once with the sender and never replaced here, so values set for one Send remain
        /// in the next Send from the same instance unless they are overwritten.
        /// </summary>
        public MG_CG_REQ_LOGIN m_kMessage = new MG_CG_REQ_LOGIN();

        public void Send(ASession kSession)
        {
            // For a Session, a login request whose serialized payload is 3 bytes goes out as a
            // 7-byte body: 1 (AT_Client), 5 (AT_GameServer), the two bytes of 9, then the payload.
            ASession.Send(kSession, AppType.AT_Client, AppType.AT_GameServer, 9, this.m_kMessage);
        }
    }

    [MessageSender(AppType.AT_Client, AppType.AT_GameServer)]
    public class Client2GameServer_ReqReConnect_Sender
    {
        public MG_CG_REQ_RECONNECT m_kMessage = new MG_CG_REQ_RECONNECT();

        public void Send(ASession kSession)
        {
            ASession.Send(kSession, AppType.AT_Client, AppType.AT_GameServer, 1203, this.m_kMessage);
        }
    }

    [MessageSender(AppType.AT_Client, AppType.AT_GameServer)]
    public class Client2GameServer_ReqHeartBeat_Sender
    {
        public MG_CG_REQ_HEART_BEAT m_kMessage = new MG_CG_REQ_HEART_BEAT();

        public void Send(ASession kSession)
        {
            // The int literal converts to the short opcode parameter only because it is a constant
            // in range; any opcode here must fit in 16 bits.
            ASession.Send(kSession, AppType.AT_Client, AppType.AT_GameServer, 1131, this.m_kMessage);
        }
    }

    [MessageSender(AppType.AT_Client, AppType.AT_GameServer)]
    public class Client2GameServer_ReqCreatorRole_Sender
    {
        public MG_CG_REQ_CREATOR_ROLE m_kMessage = new MG_CG_REQ_CREATOR_ROLE();

        public void Send(ASession kSession)
        {
            ASession.Send(kSession, AppType.AT_Client, AppType.AT_GameServer, 1138, this.m_kMessage);
        }
    }

    [MessageSender(AppType.AT_Client, AppType.AT_GameServer)]
    public class Client2GameServer_ReqReconnectFight_Sender
    {
        public MG_CG_REQ_RECONNECT_FIGHT m_kMessage = new MG_CG_REQ_RECONNECT_FIGHT();

        public void Send(ASession kSession)
        {
            ASession.Send(kSession, AppType.AT_Client, AppType.AT_GameServer, 1195, this.m_kMessage);
        }
    }

    [MessageSender(AppType.AT_Client, AppType.AT_GameServer)]
    public class Client2GameServer_ReqCompleteGuide_Sender
    {
        public MG_CG_REQ_COMPLETE_GUIDE m_kMessage = new MG_CG_REQ_COMPLETE_GUIDE();

        public void Send(ASession kSession)
        {
            ASession.Send(kSession, AppType.AT_Client, AppType.AT_GameServer, 1197, this.m_kMessage);
        }
    }

    [MessageSender(AppType.AT_Client, AppType.AT_GameServer)]
    public class Client2GameServer_ReqScoreRaceRank_Sender
    {
        public MG_CG_REQ_SCORE_RACE_RANK m_kMessage = new MG_CG_REQ_SCORE_RACE_RANK();

        public void Send(ASession kSession)
        {
            ASession.Send(kSession, AppType.AT_Client, AppType.AT_GameServer, 1205, this.m_kMessage);
        }
    }

    [MessageSender(AppType.AT_Client, AppType.AT_GameServer)]
    public class Client2GameServer_ReqWinningStreakRank_Sender
    {
        public MG_CG_REQ_WINNINGSTREAK_RANK m_kMessage = new MG_CG_REQ_WINNINGSTREAK_RANK();

        public void Send(ASession kSession)
        {
            ASession.Send(kSession, AppType.AT_Client, AppType.AT_GameServer, 1232, this.m_kMessage);
        }
    }

    [MessageSender(AppType.AT_Client, AppType.AT_GameServer)]
    public class Client2GameServer_ReqWinFirstRank_Sender
    {
        public MG_CG_REQ_WINFIRST_RANK m_kMessage = new MG_CG_REQ_WINFIRST_RANK();

        public void Send(ASession kSession)
        {
            ASession.Send(kSession, AppType.AT_Client, AppType.AT_GameServer, 1233, this.m_kMessage);
        }
    }

    [MessageSender(AppType.AT_Client, AppType.AT_GameServer)]
    public class Client2GameServer_ReqMatchingFight_Sender
    {
        public MG_CG_REQ_MATCHING_FIGHT m_kMessage = new MG_CG_REQ_MATCHING_FIGHT();

        public void Send(ASession kSession)
        {
            // No two senders in this file share an opcode.
            ASession.Send(kSession, AppType.AT_Client, AppType.AT_GameServer, 1166, this.m_kMessage);
        }
    }

    [MessageSender(AppType.AT_Client, AppType.AT_GameServer)]
    public class Client2GameServer_ReqCancelMatchingFight_Sender
    {
        public MG_CG_REQ_CANCEL_MATCHING_FIGHT m_kMessage = new MG_CG_REQ_CANCEL_MATCHING_FIGHT();

        public void Send(ASession kSession)
        {
            ASession.Send(kSession, AppType.AT_Client, AppType.AT_GameServer, 1167, this.m_kMessage);
        }
    }
}
