/// <summary>
/// Dispatches messages from the login gateway network, which NetManager registers as its receive
/// callback, using the same pattern as the game handler: count is reduced by offset (offset 4 and
/// count 20 pass 16), the opcode picks which message type is created to parse the bytes, and any
/// other opcode is logged with the session's UID and PlayerID before the session is disconnected.
/// The instance is created lazily on first access.
/// </summary>
public class StaticLoginServer2ClientMessageHandler
{
    private static StaticLoginServer2ClientMessageHandler m_kInstance;

    public static StaticLoginServer2ClientMessageHandler Instance
    {
        get { return m_kInstance ?? (m_kInstance = new StaticLoginServer2ClientMessageHandler()); }
    }

    public void OnReceive(Common.ASession kSession, Common.AppType kSourceAppType, Common.AppType kTargetAppType, short kOpCode, byte[] messageBytes, int offset, int count)
    {
        count -= offset;
        switch (kOpCode)
        {
            case 1118:
                new AutoGen.LoginServer2Client_NotifyLoginServerError().OnReceive(kSession, messageBytes, offset, count);
                break;
            case 1087:
                new AutoGen.LoginServer2Client_RltConnect().OnReceive(kSession, messageBytes, offset, count);
                break;
            case 5:
                new AutoGen.LoginServer2Client_RltLogin().OnReceive(kSession, messageBytes, offset, count);
                break;
            case 1126:
                new AutoGen.LoginServer2Client_RltRegister().OnReceive(kSession, messageBytes, offset, count);
                break;
            case 209:
                new AutoGen.LoginServer2Client_RltEnterGameServer().OnReceive(kSession, messageBytes, offset, count);
                break;
            case 1076:
                new AutoGen.LoginServer2Client_NotifyGameGatewayChange().OnReceive(kSession, messageBytes, offset, count);
                break;
            case 1134:
                new AutoGen.LoginServer2Client_RltHeartBeat().OnReceive(kSession, messageBytes, offset, count);
                break;
            default:
                Common.LoggerLib.Error("Logic Error! OpCode: " + kOpCode + " UID:" + kSession.UID + " PlayerID: " + kSession.PlayerID);
                kSession.Disconnect();
                break;
        }
    }
}
