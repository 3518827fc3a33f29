// Stand-in for the login server and the game server (see Program.cs): accounts and roles in
// memory, a plain reply for each request, and pushed notices for what only a real server starts.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using Common;
using Google.Protobuf;
using Google.Protobuf.Reflection;
using Protocol;

public class GameServerStandIn
{
    private class Account
    {
        public string m_kPassword;
        public long m_iRoleID;
    }

    private readonly Dictionary<string, Account> m_kAccounts = new Dictionary<string, Account>();
    private readonly Dictionary<long, DB_ROLE_INFO> m_kRoles = new Dictionary<long, DB_ROLE_INFO>();
    // Login session id -> account name, and the token handed to the game gateway -> account name.
    private readonly Dictionary<long, string> m_kLoginSessions = new Dictionary<long, string>();
    private readonly Dictionary<long, string> m_kTokens = new Dictionary<long, string>();
    // Game session id -> account name; kept after a close, so a reconnect can name the old one.
    private readonly Dictionary<long, string> m_kGameSessions = new Dictionary<long, string>();
    private readonly Dictionary<long, long> m_kMatching = new Dictionary<long, long>();
    private ST_FIGHT_DATA m_kLastFight;
    // The fight's seeded random, drawn as the client draws it to check each state notice.
    private Random m_kFightRandom;
    private Network m_kLoginNetwork;
    private Network m_kGameNetwork;
    private IPEndPoint m_kGameEndPoint;
    private long m_iNextRoleID = 100001;

    public GameServerStandIn()
    {
        // Roles of other players, so the rank lists have something to sort.
        addRole("剑客老王", 420, 3, 5).DetailedData.CharacterID = 1;
        addRole("法师小李", 180, 7, 2).DetailedData.CharacterID = 2;
        addRole("游侠阿飞", 650, 1, 9).DetailedData.CharacterID = 3;
    }

    /// <summary>
    /// The address the client's Config/ServerConfig names.
    /// </summary>
    public static string ConfigAddress()
    {
        var kDoc = new System.Xml.XmlDocument();
        kDoc.Load(System.IO.Path.Combine(AppContext.BaseDirectory, "Resources", "Config", "ServerConfig.xml"));
        return kDoc.SelectSingleNode("/Root/LoginServer").Attributes["DevelopIP"].Value;
    }

    public void Start(string kIP, int iGamePort, int iLoginPort = 2001)
    {
        m_kGameEndPoint = NetworkHelper.ToIPEndPoint(kIP, iGamePort);
        m_kLoginNetwork = new Network();
        m_kLoginNetwork.StartListen(AppType.AT_LoginServer, AppType.AT_Client, NetworkProtocol.TCP, NetworkHelper.ToIPEndPoint(kIP, iLoginPort), onLoginReceive, s => { }, s => m_kLoginSessions.Remove(s.Id));
        m_kGameNetwork = new Network();
        m_kGameNetwork.StartListen(AppType.AT_GameServer, AppType.AT_Client, NetworkProtocol.TCP, m_kGameEndPoint, onGameReceive, s => { }, s => { });
    }

    public void Stop()
    {
        m_kLoginNetwork.Dispose();
        m_kGameNetwork.Dispose();
    }

    private DB_ROLE_INFO addRole(string kName, int iScore, int iWinFirst, int iWinStreak)
    {
        var kRole = new DB_ROLE_INFO
        {
            RoleID = m_iNextRoleID++,
            RoleName = kName,
            RandomSeed = new Random().Next(),
            DetailedData = new DB_ROLE_DETAILED_DATA
            {
                Level = 1,
                CharacterID = 1,
                CharacterHeadIconID = 1,
                CharacterFrameID = 1,
                ScoreRaceEloScroe = 1000,
                ScoreRaceRankScore = iScore,
                CareerInfo = new DB_CAREER_INFO { ScoreRaceWinFirstCount = iWinFirst, ScoreRaceWinStreakMaxCount = iWinStreak },
                UserSetting = new DB_USER_SETTING(),
            },
        };
        kRole.DetailedData.AssetItemList.Add(new ST_ASSET_ITEM { ConfigID = 1, Count = 1000 });
        kRole.DetailedData.AssetItemList.Add(new ST_ASSET_ITEM { ConfigID = 2, Count = 100 });
        m_kRoles.Add(kRole.RoleID, kRole);
        return kRole;
    }

    private static void send(Session kSession, AppType kFrom, short iOpCode, IMessage kMessage)
    {
        if (kMessage == null)
            kSession.Send(kFrom, AppType.AT_Client, iOpCode, new byte[0]);
        else
            ASession.Send(kSession, kFrom, AppType.AT_Client, iOpCode, kMessage);
    }

    private static void loginError(Session kSession, LoginError kError) => send(kSession, AppType.AT_LoginServer, 1118, new MG_CL_NOTIFY_LOGIN_SERVER_ERROR { Error = kError });

    private static void gameError(Session kSession, GameError kError) => send(kSession, AppType.AT_GameServer, 1141, new MG_CG_NOTIFY_GAME_SERVER_ERROR { Error = kError });

    private void onLoginReceive(Session kSession, AppType kFrom, AppType kTo, short iOpCode, byte[] kBytes, int iOffset, int iEnd)
    {
        CodedInputStream kInput = new CodedInputStream(kBytes, iOffset, iEnd - iOffset);
        Console.WriteLine($"login <- {iOpCode}");
        switch (iOpCode)
        {
            case 1086:
                send(kSession, AppType.AT_LoginServer, 1087, new MG_CL_RLT_CONNECT { SessionID = kSession.Id });
                break;
            case 1133:
                send(kSession, AppType.AT_LoginServer, 1134, new MG_CL_RLT_HEART_BEAT { TickTime = TimerManager.Instance.Tick });
                break;
            case 1125:
            {
                var kReq = MG_CL_REQ_REGISTER.Parser.ParseFrom(kInput);
                if (m_kAccounts.ContainsKey(kReq.UserName))
                {
                    loginError(kSession, LoginError.LeUsernameExist);
                    break;
                }
                m_kAccounts.Add(kReq.UserName, new Account { m_kPassword = kReq.Password });
                m_kLoginSessions[kSession.Id] = kReq.UserName;
                send(kSession, AppType.AT_LoginServer, 1126, new MG_CL_RLT_REGISTER { SessionID = kSession.Id });
                break;
            }
            case 4:
            {
                var kReq = MG_CL_REQ_LOGIN.Parser.ParseFrom(kInput);
                if (!m_kAccounts.TryGetValue(kReq.UserName, out Account kAccount))
                    loginError(kSession, LoginError.LeUsernameNotFound);
                else if (kAccount.m_kPassword != kReq.Password)
                    loginError(kSession, LoginError.LePasswordWrong);
                else
                {
                    m_kLoginSessions[kSession.Id] = kReq.UserName;
                    send(kSession, AppType.AT_LoginServer, 5, new MG_CL_RLT_LOGIN { SessionID = kSession.Id });
                }
                break;
            }
            case 208:
            {
                if (!m_kLoginSessions.TryGetValue(kSession.Id, out string kName))
                {
                    loginError(kSession, LoginError.LeUnknown);
                    break;
                }
                long iToken = IDGenerater.NextID();
                m_kTokens[iToken] = kName;
                send(kSession, AppType.AT_LoginServer, 209, new MG_CL_RLT_ENTER_GAME_SERVER
                {
                    IP = m_kGameEndPoint.Address.ToString(),
                    Port = m_kGameEndPoint.Port,
                    SessionID = iToken,
                    RoleID = m_kAccounts[kName].m_iRoleID,
                });
                break;
            }
            default:
                Console.WriteLine($"login: unknown opcode {iOpCode}");
                break;
        }
    }

    private void onGameReceive(Session kSession, AppType kFrom, AppType kTo, short iOpCode, byte[] kBytes, int iOffset, int iEnd)
    {
        CodedInputStream kInput = new CodedInputStream(kBytes, iOffset, iEnd - iOffset);
        Console.WriteLine($"game <- {iOpCode}");
        Account kAccount = m_kGameSessions.TryGetValue(kSession.Id, out string kAccountName) ? m_kAccounts[kAccountName] : null;
        long iRoleID = kAccount?.m_iRoleID ?? 0;
        m_kRoles.TryGetValue(iRoleID, out DB_ROLE_INFO kRole);
        switch (iOpCode)
        {
            case 9:
            {
                var kReq = MG_CG_REQ_LOGIN.Parser.ParseFrom(kInput);
                if (!m_kTokens.TryGetValue(kReq.SessionID, out string kName))
                {
                    gameError(kSession, GameError.GeOpearTimeout);
                    break;
                }
                kAccount = m_kAccounts[kName];
                m_kGameSessions[kSession.Id] = kName;
                send(kSession, AppType.AT_GameServer, 10, new MG_CG_RLT_LOGIN { SessionID = kSession.Id, HasRole = kAccount.m_iRoleID != 0 });
                if (kAccount.m_iRoleID != 0)
                    send(kSession, AppType.AT_GameServer, 1140, new MG_CG_NOTIFY_ROLE_ASSET { RoleInfo = m_kRoles[kAccount.m_iRoleID] });
                break;
            }
            case 1138:
            {
                var kReq = MG_CG_REQ_CREATOR_ROLE.Parser.ParseFrom(kInput);
                if (kAccount == null || kRole != null)
                {
                    gameError(kSession, GameError.GeUnknown);
                    break;
                }
                if (m_kRoles.Values.Any(r => r.RoleName == kReq.RoleName))
                {
                    gameError(kSession, GameError.GeRoleNameExist);
                    break;
                }
                kRole = addRole(kReq.RoleName, 0, 0, 0);
                kAccount.m_iRoleID = kRole.RoleID;
                send(kSession, AppType.AT_GameServer, 1139, new MG_CG_RLT_CREATOR_ROLE { RoleID = kRole.RoleID });
                send(kSession, AppType.AT_GameServer, 1140, new MG_CG_NOTIFY_ROLE_ASSET { RoleInfo = kRole });
                break;
            }
            case 1131:
                send(kSession, AppType.AT_GameServer, 1132, new MG_CG_RLT_HEART_BEAT { TickTime = TimerManager.Instance.Tick });
                break;
            case 1203:
            {
                var kReq = MG_CG_REQ_RECONNECT.Parser.ParseFrom(kInput);
                if (!m_kGameSessions.TryGetValue(kReq.OldSessionID, out kAccountName) || (kReq.RoleID != 0 && m_kAccounts[kAccountName].m_iRoleID != kReq.RoleID))
                {
                    gameError(kSession, GameError.GeOpearTimeout);
                    break;
                }
                m_kGameSessions[kSession.Id] = kAccountName;
                send(kSession, AppType.AT_GameServer, 1204, new MG_CG_RLT_RECONNECT { SessionID = kSession.Id });
                break;
            }
            case 1195:
                if (m_kLastFight == null)
                    gameError(kSession, GameError.GeRecordMiss);
                else
                {
                    m_kFightRandom = new Random(m_kLastFight.RandomSeed);
                    send(kSession, AppType.AT_GameServer, 1196, new MG_CG_RLT_RECONNECT_FIGHT { FightData = m_kLastFight });
                }
                break;
            case 1197:
            {
                var kReq = MG_CG_REQ_COMPLETE_GUIDE.Parser.ParseFrom(kInput);
                if (kRole != null && !kRole.DetailedData.CompleteGuideList.Contains(kReq.GuideType))
                    kRole.DetailedData.CompleteGuideList.Add(kReq.GuideType);
                send(kSession, AppType.AT_GameServer, 1198, new MG_CG_RLT_COMPLETE_GUIDE { GuideType = kReq.GuideType });
                break;
            }
            case 1205:
                send(kSession, AppType.AT_GameServer, 1206, withRoles(new MG_CG_RLT_SCORE_RACE_RANK(), m => m.RoleInfoList));
                break;
            case 1232:
                send(kSession, AppType.AT_GameServer, 1234, withRoles(new MG_CG_RLT_WINNINGSTREAK_RANK(), m => m.RoleInfoList));
                break;
            case 1233:
                send(kSession, AppType.AT_GameServer, 1235, withRoles(new MG_CG_RLT_WINFIRST_RANK(), m => m.RoleInfoList));
                break;
            case 1166:
                if (m_kMatching.ContainsKey(iRoleID))
                {
                    gameError(kSession, GameError.GeMatchingRepeat);
                    break;
                }
                m_kMatching[iRoleID] = 1;
                send(kSession, AppType.AT_GameServer, 1168, new MG_CG_RLT_MATCHING_FIGHT { BattleID = m_kMatching[iRoleID] });
                break;
            case 1167:
                m_kMatching.Remove(iRoleID);
                send(kSession, AppType.AT_GameServer, 1169, null);
                break;
            default:
                Console.WriteLine($"game: unknown opcode {iOpCode}");
                break;
        }
    }

    /// <summary>
    /// A rank reply lists every role; the client sorts them.
    /// </summary>
    private T withRoles<T>(T kMessage, Func<T, Google.Protobuf.Collections.RepeatedField<DB_ROLE_INFO>> kList) where T : IMessage
    {
        kList(kMessage).Add(m_kRoles.Values);
        return kMessage;
    }

    /// <summary>
    /// The messages the client handles, by opcode: the server that sends it and its type (null
    /// where the notice has no payload), read off the client's handler classes.
    /// </summary>
    private static readonly Dictionary<short, (AppType, Type)> m_kPushTypes = typeof(Session).Assembly.GetTypes()
        .Select(t => (t, a: t.GetCustomAttribute<MessageHandlerAttribute>()))
        .Where(x => x.a != null)
        .ToDictionary(x => x.a.m_iMessgeID, x => (x.a.m_kSourceAppType, x.t.GetField("m_kMessage", BindingFlags.Instance | BindingFlags.NonPublic)?.FieldType));

    public string Command(string kLine)
    {
        string[] kWords = kLine.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
        if (kWords.Length < 2 || kWords[0] != "push" || !short.TryParse(kWords[1], out short iOpCode))
            return "commands: push <opcode> <json> | quit";
        if (!m_kPushTypes.TryGetValue(iOpCode, out (AppType, Type) kPush))
            return "unknown opcode " + iOpCode;
        IMessage kMessage = null;
        string kJson = kWords.Length > 2 ? kWords[2] : "{}";
        try
        {
            if (kPush.Item2 != null)
                kMessage = JsonParser.Default.Parse(kJson, (MessageDescriptor)kPush.Item2.GetProperty("Descriptor").GetValue(null));
        }
        catch (Exception e)
        {
            return "bad json: " + e.Message;
        }
        if (kMessage is MG_CG_NOTIFY_FIGHT_START kStart)
            m_kLastFight = kStart.FightData;
        else if (kMessage is MG_CG_NOTIFY_FIGHT_RE_START kReStart)
            m_kLastFight = kReStart.FightData;
        if (kMessage is MG_CG_NOTIFY_FIGHT_START || kMessage is MG_CG_NOTIFY_FIGHT_RE_START)
            m_kFightRandom = new Random(m_kLastFight?.RandomSeed ?? 0);
        // A state notice that names no seed gets the fight's next draw, and the time it is sent.
        if (kMessage is MG_CG_NOTIFY_NEXT_FIGHT_STATE kNext)
        {
            if (!kJson.Contains("extRandomSeed") && m_kFightRandom != null)
                kNext.NextRandomSeed = m_kFightRandom.Next(0, 10000);
            if (kNext.TickTime == 0)
                kNext.TickTime = TimerManager.Instance.Tick;
        }
        Network kNetwork = kPush.Item1 == AppType.AT_LoginServer ? m_kLoginNetwork : m_kGameNetwork;
        foreach (Session kSession in kNetwork.GetAllSession().Values.ToArray())
            send(kSession, kPush.Item1, iOpCode, kMessage);
        return $"pushed {iOpCode} to {kNetwork.SessionCount} client(s)";
    }
}
