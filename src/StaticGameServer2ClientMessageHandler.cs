/// <summary>
/// Singleton dispatcher for messages arriving on the game gateway network, which NetManager passes
/// to AutoConnect as the receive callback. OnReceive first reduces count by offset, so offset 4 and
/// count 20 pass 16 onward. It then switches on the opcode and hands the bytes to a new object of
/// the matching message type for each message. Any opcode without a case is logged with the
/// session's UID and PlayerID, and the session is disconnected. A new server message needs its own
/// opcode case here, and a duplicate case label would not compile.
/// </summary>
public class StaticGameServer2ClientMessageHandler
{
    private static StaticGameServer2ClientMessageHandler m_kInstance;

    public static StaticGameServer2ClientMessageHandler Instance
    {
        get { return m_kInstance ?? (m_kInstance = new StaticGameServer2ClientMessageHandler()); }
    }

    public void OnReceive(Common.ASession kSession, Common.AppType kSourceAppType, Common.AppType kTargetAppType, short kOpCode, byte[] messageBytes, int offset, int count)
    {
        count -= offset;
        switch (kOpCode)
        {
            case 1141:
                new AutoGen.GameServer2Client_NotifyGameServerError().OnReceive(kSession, messageBytes, offset, count);
                break;
            case 10:
                new AutoGen.GameServer2Client_RltLogin().OnReceive(kSession, messageBytes, offset, count);
                break;
            case 1132:
                new AutoGen.GameServer2Client_RltHeartBeat().OnReceive(kSession, messageBytes, offset, count);
                break;
            case 1139:
                new AutoGen.GameServer2Client_RltCreatorRole().OnReceive(kSession, messageBytes, offset, count);
                break;
            case 1204:
                new AutoGen.GameServer2Client_RltReConnect().OnReceive(kSession, messageBytes, offset, count);
                break;
            case 1140:
                new AutoGen.GameServer2Client_NotifyRoleAsset().OnReceive(kSession, messageBytes, offset, count);
                break;
            case 1196:
                new AutoGen.GameServer2Client_RltReconnectFight().OnReceive(kSession, messageBytes, offset, count);
                break;
            case 1168:
                new AutoGen.GameServer2Client_RltMatchingFight().OnReceive(kSession, messageBytes, offset, count);
                break;
            case 1169:
                new AutoGen.GameServer2Client_RltCancelMatchingFight().OnReceive(kSession, messageBytes, offset, count);
                break;
            case 1154:
                new AutoGen.GameServer2Client_NotifyFightStart().OnReceive(kSession, messageBytes, offset, count);
                break;
            case 1156:
                new AutoGen.GameServer2Client_NotifyEnterNextFightState().OnReceive(kSession, messageBytes, offset, count);
                break;
            case 1161:
                new AutoGen.GameServer2Client_NotifyUpdateShopList().OnReceive(kSession, messageBytes, offset, count);
                break;
            case 1149:
                new AutoGen.GameServer2Client_NotifyEnhanceExp().OnReceive(kSession, messageBytes, offset, count);
                break;
            case 1162:
                new AutoGen.GameServer2Client_NotifyPaySkillItem().OnReceive(kSession, messageBytes, offset, count);
                break;
            case 1163:
                new AutoGen.GameServer2Client_NotifyUpdateSkillPos().OnReceive(kSession, messageBytes, offset, count);
                break;
            case 1164:
                new AutoGen.GameServer2Client_NotifySellSkill().OnReceive(kSession, messageBytes, offset, count);
                break;
            case 1153:
                new AutoGen.GameServer2Client_NotifySwitchLockShop().OnReceive(kSession, messageBytes, offset, count);
                break;
            case 1173:
                new AutoGen.GameServer2Client_NotifyUserExitFight().OnReceive(kSession, messageBytes, offset, count);
                break;
            case 1171:
                new AutoGen.GameServer2Client_NotifyExitFight().OnReceive(kSession, messageBytes, offset, count);
                break;
            case 1170:
                new AutoGen.GameServer2Client_RltExitFight().OnReceive(kSession, messageBytes, offset, count);
                break;
            case 1231:
                new AutoGen.GameServer2Client_RltPauseFight().OnReceive(kSession, messageBytes, offset, count);
                break;
            case 1172:
                new AutoGen.GameServer2Client_NotifyFightReStart().OnReceive(kSession, messageBytes, offset, count);
                break;
            case 1180:
                new AutoGen.GameServer2Client_RltFightRecord().OnReceive(kSession, messageBytes, offset, count);
                break;
            case 1187:
                new AutoGen.GameServer2Client_RltChangeRoleName().OnReceive(kSession, messageBytes, offset, count);
                break;
            case 1188:
                new AutoGen.GameServer2Client_RltChangeCharacterID().OnReceive(kSession, messageBytes, offset, count);
                break;
            case 1193:
                new AutoGen.GameServer2Client_RltChangeCharacterHeadIconID().OnReceive(kSession, messageBytes, offset, count);
                break;
            case 1194:
                new AutoGen.GameServer2Client_RltChangeCharacterFrameID().OnReceive(kSession, messageBytes, offset, count);
                break;
            case 1237:
                new AutoGen.GameServer2Client_RltChangeShowAchieveID().OnReceive(kSession, messageBytes, offset, count);
                break;
            case 1198:
                new AutoGen.GameServer2Client_RltCompleteGuide().OnReceive(kSession, messageBytes, offset, count);
                break;
            case 1201:
                new AutoGen.GameServer2Client_RltAutoLineUp().OnReceive(kSession, messageBytes, offset, count);
                break;
            case 1202:
                new AutoGen.GameServer2Client_RltAutoOpenReport().OnReceive(kSession, messageBytes, offset, count);
                break;
            case 1217:
                new AutoGen.GameServer2Client_RltChangeAutoResolveLotterySkill().OnReceive(kSession, messageBytes, offset, count);
                break;
            case 1206:
                new AutoGen.GameServer2Client_RltScoreRaceRank().OnReceive(kSession, messageBytes, offset, count);
                break;
            case 1234:
                new AutoGen.GameServer2Client_RltWinningStreakRank().OnReceive(kSession, messageBytes, offset, count);
                break;
            case 1235:
                new AutoGen.GameServer2Client_RltWinFirstRank().OnReceive(kSession, messageBytes, offset, count);
                break;
            case 1212:
                new AutoGen.GameServer2Client_RltUpdateSkillExp().OnReceive(kSession, messageBytes, offset, count);
                break;
            case 1223:
                new AutoGen.GameServer2Client_RltUpdateSkillLevel().OnReceive(kSession, messageBytes, offset, count);
                break;
            case 1213:
                new AutoGen.GameServer2Client_RltUpdateSKillStage().OnReceive(kSession, messageBytes, offset, count);
                break;
            case 1214:
                new AutoGen.GameServer2Client_RltDecomposeSkill().OnReceive(kSession, messageBytes, offset, count);
                break;
            case 1225:
                new AutoGen.GameServer2Client_RltResolveSkill().OnReceive(kSession, messageBytes, offset, count);
                break;
            case 1239:
                new AutoGen.GameServer2Client_RltLockSkill().OnReceive(kSession, messageBytes, offset, count);
                break;
            case 1215:
                new AutoGen.GameServer2Client_RltLotteryDrawSkill().OnReceive(kSession, messageBytes, offset, count);
                break;
            case 1220:
                new AutoGen.GameServer2Client_RltBuyGold().OnReceive(kSession, messageBytes, offset, count);
                break;
            case 1221:
                new AutoGen.GameServer2Client_RltBuyDiamond().OnReceive(kSession, messageBytes, offset, count);
                break;
            case 1227:
                new AutoGen.GameServer2Client_RltAcceptAchieveReward().OnReceive(kSession, messageBytes, offset, count);
                break;
            default:
                Common.LoggerLib.Error("Logic Error! OpCode: " + kOpCode + " UID:" + kSession.UID + " PlayerID: " + kSession.PlayerID);
                kSession.Disconnect();
                break;
        }
    }
}
