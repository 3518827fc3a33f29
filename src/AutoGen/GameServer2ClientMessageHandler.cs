/*
 * Turns each game-server message into a change on the client, with one handler class per message
 * number. OnReceive parses the given byte range with the class's protobuf parser into m_kMessage,
 * then calls run. run applies the message to process-wide singletons: the current game state
 * object, the user asset (through the helper classes), the net and fight managers, or event
 * broadcasts. m_kMessage is overwritten on each receive, so run always reads the message just
 * parsed. Three handlers (numbers 1169, 1170 and 1171) skip parsing and ignore the bytes entirely.
 */
namespace AutoGen
{
    using Common;
    using Google.Protobuf;
    using Protocol;
    using System;

    /// <summary>
    /// The active game state decides what an enhance-exp notice does. This handler only parses and
    /// forwards, so the effect depends on which state is current when the message arrives.
    /// </summary>
    [MessageHandler(AppType.AT_GameServer, AppType.AT_Client, 1149)]
    public class GameServer2Client_NotifyEnhanceExp : IMessageHandler
    {
        /// <summary>
        /// The empty instance from the initializer is replaced on every OnReceive before run can
        /// read it.
        /// </summary>
        private MG_CG_NOTIFY_ENHANCE_ROLE_EXP m_kMessage = new MG_CG_NOTIFY_ENHANCE_ROLE_EXP();

        /// <summary>
        /// The session argument is unused here. The work goes through the GameManager singleton
        /// rather than the session that delivered the message.
        /// </summary>
        private void run(ASession kSession)
        {
            GameManager.Instance.m_kGameState.NotifyEnhanceExp(this.m_kMessage);
        }

        /// <summary>
        /// Only the count bytes starting at offset are parsed, so a buffer shared by several frames
        /// works as long as offset and count frame this message. Malformed bytes make
        /// Google.Protobuf's ParseFrom throw, and the exception leaves OnReceive before the null
        /// check.
        /// </summary>
        public override void OnReceive(ASession kSession, byte[] messageBytes, int offset, int count)
        {
            this.m_kMessage = MG_CG_NOTIFY_ENHANCE_ROLE_EXP.Parser.ParseFrom(messageBytes, offset, count);
            // On a null result the message is logged and dropped, and run is not called.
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

    /// <summary>
    /// Forwards the pay-skill-item notice to whichever game state is active.
    /// </summary>
    [MessageHandler(AppType.AT_GameServer, AppType.AT_Client, 1162)]
    public class GameServer2Client_NotifyPaySkillItem : IMessageHandler
    {
        private MG_CG_NOTIFY_PAY_SKILL_ITEM m_kMessage = new MG_CG_NOTIFY_PAY_SKILL_ITEM();

        /// <summary>
        /// The current state object's NotifyPaySkillItem handles the message, so the outcome
        /// depends on the state at arrival time.
        /// </summary>
        private void run(ASession kSession)
        {
            GameManager.Instance.m_kGameState.NotifyPaySkillItem(this.m_kMessage);
        }

        /// <summary>
        /// Parses the byte window into the field first, because run reads the field, not a
        /// parameter.
        /// </summary>
        public override void OnReceive(ASession kSession, byte[] messageBytes, int offset, int count)
        {
            this.m_kMessage = MG_CG_NOTIFY_PAY_SKILL_ITEM.Parser.ParseFrom(messageBytes, offset, count);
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

    /// <summary>
    /// Passes a skill position update to the active game state.
    /// </summary>
    [MessageHandler(AppType.AT_GameServer, AppType.AT_Client, 1163)]
    public class GameServer2Client_NotifyUpdateSkillPos : IMessageHandler
    {
        private MG_CG_NOTIFY_UPDATE_SKILL_POS m_kMessage = new MG_CG_NOTIFY_UPDATE_SKILL_POS();

        /// <summary>
        /// The message is forwarded whole; this handler reads none of its fields.
        /// </summary>
        private void run(ASession kSession)
        {
            GameManager.Instance.m_kGameState.NotifyUpdateSkillPos(this.m_kMessage);
        }

        public override void OnReceive(ASession kSession, byte[] messageBytes, int offset, int count)
        {
            this.m_kMessage = MG_CG_NOTIFY_UPDATE_SKILL_POS.Parser.ParseFrom(messageBytes, offset, count);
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

    /// <summary>
    /// Sends the sell-skill notice on to the active game state, which applies it.
    /// </summary>
    [MessageHandler(AppType.AT_GameServer, AppType.AT_Client, 1164)]
    public class GameServer2Client_NotifySellSkill : IMessageHandler
    {
        private MG_CG_NOTIFY_SELL_SKILL m_kMessage = new MG_CG_NOTIFY_SELL_SKILL();

        private void run(ASession kSession)
        {
            GameManager.Instance.m_kGameState.NotifySellSkill(this.m_kMessage);
        }

        /// <summary>
        /// Same parse-then-run sequence as the other handlers; a null parse result only logs.
        /// </summary>
        public override void OnReceive(ASession kSession, byte[] messageBytes, int offset, int count)
        {
            this.m_kMessage = MG_CG_NOTIFY_SELL_SKILL.Parser.ParseFrom(messageBytes, offset, count);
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

    /// <summary>
    /// Hands the shop lock toggle to the current game state.
    /// </summary>
    [MessageHandler(AppType.AT_GameServer, AppType.AT_Client, 1153)]
    public class GameServer2Client_NotifySwitchLockShop : IMessageHandler
    {
        private MG_CG_NOTIFY_SWITCH_LOCK_SHOP m_kMessage = new MG_CG_NOTIFY_SWITCH_LOCK_SHOP();

        /// <summary>
        /// Nothing is stored on the user asset here; any lock flag lives wherever the state's
        /// NotifySwitchLockShop keeps it.
        /// </summary>
        private void run(ASession kSession)
        {
            GameManager.Instance.m_kGameState.NotifySwitchLockShop(this.m_kMessage);
        }

        public override void OnReceive(ASession kSession, byte[] messageBytes, int offset, int count)
        {
            this.m_kMessage = MG_CG_NOTIFY_SWITCH_LOCK_SHOP.Parser.ParseFrom(messageBytes, offset, count);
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

    /// <summary>
    /// Routes the pause-fight result to the game state's NotifyUserPauseFight, not to a method
    /// named after this message.
    /// </summary>
    [MessageHandler(AppType.AT_GameServer, AppType.AT_Client, 1231)]
    public class GameServer2Client_RltPauseFight : IMessageHandler
    {
        private MG_CG_RLT_PAUSE_FIGHT m_kMessage = new MG_CG_RLT_PAUSE_FIGHT();

        private void run(ASession kSession)
        {
            GameManager.Instance.m_kGameState.NotifyUserPauseFight(this.m_kMessage);
        }

        public override void OnReceive(ASession kSession, byte[] messageBytes, int offset, int count)
        {
            this.m_kMessage = MG_CG_RLT_PAUSE_FIGHT.Parser.ParseFrom(messageBytes, offset, count);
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

    /// <summary>
    /// Publishes the reconnect-fight result as an event instead of calling the game state, so any
    /// listener registered for that key receives it.
    /// </summary>
    [MessageHandler(AppType.AT_GameServer, AppType.AT_Client, 1196)]
    public class GameServer2Client_RltReconnectFight : IMessageHandler
    {
        private MG_CG_RLT_RECONNECT_FIGHT m_kMessage = new MG_CG_RLT_RECONNECT_FIGHT();

        /// <summary>
        /// The parsed message goes out as the event payload, and listeners get this same object. A
        /// later receive assigns a new object to the field rather than changing this one.
        /// </summary>
        private void run(ASession kSession)
        {
            EventLib.Broadcast(GameManager_Event.GameServer2Client_RltReconnectFight, this.m_kMessage);
        }

        public override void OnReceive(ASession kSession, byte[] messageBytes, int offset, int count)
        {
            this.m_kMessage = MG_CG_RLT_RECONNECT_FIGHT.Parser.ParseFrom(messageBytes, offset, count);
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

    /// <summary>
    /// Records the matched battle and then tells listeners that matching succeeded.
    /// </summary>
    [MessageHandler(AppType.AT_GameServer, AppType.AT_Client, 1168)]
    public class GameServer2Client_RltMatchingFight : IMessageHandler
    {
        private MG_CG_RLT_MATCHING_FIGHT m_kMessage = new MG_CG_RLT_MATCHING_FIGHT();

        /// <summary>
        /// The battle ID is written to the user asset before the broadcast, which carries no
        /// payload. Listeners that need the ID must read it from m_iMatchingBattleID, so the write
        /// has to come first.
        /// </summary>
        private void run(ASession kSession)
        {
            UserManager.Instance.m_kUserAsset.m_iMatchingBattleID = this.m_kMessage.BattleID;
            EventLib.Broadcast(GameManager_Event.GameServer2Client_RltMatchingFight);
        }

        public override void OnReceive(ASession kSession, byte[] messageBytes, int offset, int count)
        {
            this.m_kMessage = MG_CG_RLT_MATCHING_FIGHT.Parser.ParseFrom(messageBytes, offset, count);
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

    /// <summary>
    /// Has no message field and never parses the bytes; the message's arrival alone is the signal.
    /// </summary>
    [MessageHandler(AppType.AT_GameServer, AppType.AT_Client, 1169)]
    public class GameServer2Client_RltCancelMatchingFight : IMessageHandler
    {
        /// <summary>
        /// Resetting m_iMatchingBattleID to 0 clears the value the matching handler stored. The
        /// broadcast comes second, so listeners already see the cleared ID.
        /// </summary>
        private void run(ASession kSession)
        {
            UserManager.Instance.m_kUserAsset.m_iMatchingBattleID = 0L;
            EventLib.Broadcast(GameManager_Event.GameServer2Client_RltCancelMatchingFight);
        }

        public override void OnReceive(ASession kSession, byte[] messageBytes, int offset, int count)
        {
            this.run(kSession);
        }
    }

    /// <summary>
    /// Handles the reply to this client's own fight exit without reading the message body.
    /// </summary>
    [MessageHandler(AppType.AT_GameServer, AppType.AT_Client, 1170)]
    public class GameServer2Client_RltExitFight : IMessageHandler
    {
        /// <summary>
        /// With no fight instance, only an error is logged ("fight instance not found") and the
        /// game state stays as it is.
        /// </summary>
        private void run(ASession kSession)
        {
            if (FightManager.Instance.m_kFightInstance == null)
            {
                LoggerLib.Error("找不到战斗实例");
            }
            else
            {
                // The exit is first applied to the user asset together with the fight instance.
                FightHelper.ExcuteExitFight(UserManager.Instance.m_kUserAsset, FightManager.Instance.m_kFightInstance);
                // The server reply carries no exit data, so the client builds its own notice: the
                // local role's logic ID stamped with the current timer tick.
                MG_CG_NOTIFY_USER_EXIT_FIGHT message = new MG_CG_NOTIFY_USER_EXIT_FIGHT
                {
                    RoleID = UserManager.Instance.RoleLogicID,
                    TickTime = TimerManager.Instance.Tick
                };
                // The synthesized notice is run through the fight instance, as a remote player's
                // exit would be.
                FightManager.Instance.m_kFightInstance.ExecuteUserExitFight(message);
                // The game state ends last, after both fight-side steps have used FightManager's
                // instance.
                GameManager.Instance.EndGameState(false);
            }
        }

        public override void OnReceive(ASession kSession, byte[] messageBytes, int offset, int count)
        {
            this.run(kSession);
        }
    }

    /// <summary>
    /// Ends the fight when the server announces it, again without parsing the bytes.
    /// </summary>
    [MessageHandler(AppType.AT_GameServer, AppType.AT_Client, 1171)]
    public class GameServer2Client_NotifyExitFight : IMessageHandler
    {
        /// <summary>
        /// Like the exit-reply handler but without the synthesized per-user notice. It applies the
        /// exit to the user asset, then ends the game state, and only when a fight instance exists.
        /// </summary>
        private void run(ASession kSession)
        {
            if (FightManager.Instance.m_kFightInstance == null)
            {
                LoggerLib.Error("找不到战斗实例");
            }
            else
            {
                FightHelper.ExcuteExitFight(UserManager.Instance.m_kUserAsset, FightManager.Instance.m_kFightInstance);
                GameManager.Instance.EndGameState(false);
            }
        }

        public override void OnReceive(ASession kSession, byte[] messageBytes, int offset, int count)
        {
            this.run(kSession);
        }
    }

    /// <summary>
    /// Carries another player's exit from a running fight. The active game state decides how the
    /// departure is shown.
    /// </summary>
    [MessageHandler(AppType.AT_GameServer, AppType.AT_Client, 1173)]
    public class GameServer2Client_NotifyUserExitFight : IMessageHandler
    {
        private MG_CG_NOTIFY_USER_EXIT_FIGHT m_kMessage = new MG_CG_NOTIFY_USER_EXIT_FIGHT();

        private void run(ASession kSession)
        {
            GameManager.Instance.m_kGameState.NotifyUserExitFight(this.m_kMessage);
        }

        public override void OnReceive(ASession kSession, byte[] messageBytes, int offset, int count)
        {
            this.m_kMessage = MG_CG_NOTIFY_USER_EXIT_FIGHT.Parser.ParseFrom(messageBytes, offset, count);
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

    /// <summary>
    /// Restarts fight loading with the data in the restart message.
    /// </summary>
    [MessageHandler(AppType.AT_GameServer, AppType.AT_Client, 1172)]
    public class GameServer2Client_NotifyFightReStart : IMessageHandler
    {
        private MG_CG_NOTIFY_FIGHT_RE_START m_kMessage = new MG_CG_NOTIFY_FIGHT_RE_START();

        /// <summary>
        /// ChangeGameState returns the new state object. The `as` cast yields null if that object
        /// is not a GameStateFightLoading, and in that case ReStart is skipped without logging.
        /// </summary>
        private void run(ASession kSession)
        {
            GameStateFightLoading loading = GameManager.Instance.ChangeGameState(GAME_STATE.FightLoading, true) as GameStateFightLoading;
            if (loading != null)
            {
                loading.ReStart(this.m_kMessage);
            }
        }

        public override void OnReceive(ASession kSession, byte[] messageBytes, int offset, int count)
        {
            this.m_kMessage = MG_CG_NOTIFY_FIGHT_RE_START.Parser.ParseFrom(messageBytes, offset, count);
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

    /// <summary>
    /// Hands a requested fight record to the user manager's cache through an event.
    /// </summary>
    [MessageHandler(AppType.AT_GameServer, AppType.AT_Client, 1180)]
    public class GameServer2Client_RltFightRecord : IMessageHandler
    {
        private MG_CG_RLT_FIGHT_RECORD m_kMessage = new MG_CG_RLT_FIGHT_RECORD();

        /// <summary>
        /// The event carries two values: the record's FightLogicID and its detailed data. When
        /// DetailedData is absent, an empty ST_FIGHT_RECORD_DETAILED_DATA is sent instead, so cache
        /// listeners never get a null detail object.
        /// </summary>
        private void run(ASession kSession)
        {
            EventLib.Broadcast(UserManagerEvent.CacheFightRecord, this.m_kMessage.FightRecordInfo.FightLogicID, this.m_kMessage.FightRecordInfo.DetailedData ?? new ST_FIGHT_RECORD_DETAILED_DATA());
        }

        public override void OnReceive(ASession kSession, byte[] messageBytes, int offset, int count)
        {
            this.m_kMessage = MG_CG_RLT_FIGHT_RECORD.Parser.ParseFrom(messageBytes, offset, count);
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

    /// <summary>
    /// Applies a confirmed role rename and may report that the first-rename guide step is done.
    /// </summary>
    [MessageHandler(AppType.AT_GameServer, AppType.AT_Client, 1187)]
    public class GameServer2Client_RltChangeRoleName : IMessageHandler
    {
        private MG_CG_RLT_CHANGE_ROLE_NAME m_kMessage = new MG_CG_RLT_CHANGE_ROLE_NAME();

        /// <summary>
        /// The name is applied before the guide check. The completion request goes out on the game
        /// server session from NetHelper, not on kSession, and only while CheckIsCompleteGuide says
        /// the UgtFirstChangename guide is unfinished. Once the check passes, later renames send
        /// nothing.
        /// </summary>
        private void run(ASession kSession)
        {
            UserHelper.ExcuteChangeRoleName(UserManager.Instance.m_kUserAsset, this.m_kMessage.RoleName);
            if (!GuideHelper.CheckIsCompleteGuide(UserManager.Instance.m_kUserAsset, USER_GUIDE_TYPE.UgtFirstChangename))
            {
                new Client2GameServer_ReqCompleteGuide_Sender { m_kMessage = { GuideType = USER_GUIDE_TYPE.UgtFirstChangename } }.Send(NetHelper.GetGameServerSession());
            }
        }

        public override void OnReceive(ASession kSession, byte[] messageBytes, int offset, int count)
        {
            this.m_kMessage = MG_CG_RLT_CHANGE_ROLE_NAME.Parser.ParseFrom(messageBytes, offset, count);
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

    /// <summary>
    /// Writes the confirmed character ID into the user asset through UserHelper.
    /// </summary>
    [MessageHandler(AppType.AT_GameServer, AppType.AT_Client, 1188)]
    public class GameServer2Client_RltChangeCharacterID : IMessageHandler
    {
        private MG_CG_RLT_CHANGE_CHARACTER_ID m_kMessage = new MG_CG_RLT_CHANGE_CHARACTER_ID();

        private void run(ASession kSession)
        {
            UserHelper.ExcuteChangeCharacterID(UserManager.Instance.m_kUserAsset, this.m_kMessage.CharacterID);
        }

        public override void OnReceive(ASession kSession, byte[] messageBytes, int offset, int count)
        {
            this.m_kMessage = MG_CG_RLT_CHANGE_CHARACTER_ID.Parser.ParseFrom(messageBytes, offset, count);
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

    /// <summary>
    /// Writes the confirmed head icon ID into the user asset.
    /// </summary>
    [MessageHandler(AppType.AT_GameServer, AppType.AT_Client, 1193)]
    public class GameServer2Client_RltChangeCharacterHeadIconID : IMessageHandler
    {
        private MG_CG_RLT_CHANGE_CHARACTER_HEADICON_ID m_kMessage = new MG_CG_RLT_CHANGE_CHARACTER_HEADICON_ID();

        private void run(ASession kSession)
        {
            UserHelper.ExcuteCharacterHeadIconID(UserManager.Instance.m_kUserAsset, this.m_kMessage.CharacterHeadIconID);
        }

        public override void OnReceive(ASession kSession, byte[] messageBytes, int offset, int count)
        {
            this.m_kMessage = MG_CG_RLT_CHANGE_CHARACTER_HEADICON_ID.Parser.ParseFrom(messageBytes, offset, count);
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

    /// <summary>
    /// Writes the confirmed avatar frame ID into the user asset.
    /// </summary>
    [MessageHandler(AppType.AT_GameServer, AppType.AT_Client, 1194)]
    public class GameServer2Client_RltChangeCharacterFrameID : IMessageHandler
    {
        private MG_CG_RLT_CHANGE_CHARACTER_FRAME_ID m_kMessage = new MG_CG_RLT_CHANGE_CHARACTER_FRAME_ID();

        private void run(ASession kSession)
        {
            UserHelper.ExcuteCharacterFrameID(UserManager.Instance.m_kUserAsset, this.m_kMessage.CharacterFrameID);
        }

        public override void OnReceive(ASession kSession, byte[] messageBytes, int offset, int count)
        {
            this.m_kMessage = MG_CG_RLT_CHANGE_CHARACTER_FRAME_ID.Parser.ParseFrom(messageBytes, offset, count);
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

    /// <summary>
    /// Updates one displayed-achievement slot on the user asset.
    /// </summary>
    [MessageHandler(AppType.AT_GameServer, AppType.AT_Client, 1237)]
    public class GameServer2Client_RltChangeShowAchieveID : IMessageHandler
    {
        private MG_CG_RLT_CHANGE_SHOWACHIEVE_ID m_kMessage = new MG_CG_RLT_CHANGE_SHOWACHIEVE_ID();

        /// <summary>
        /// Index selects the slot and ConfigID is the value placed in it. Both come straight from
        /// the message, with no range check in this handler.
        /// </summary>
        private void run(ASession kSession)
        {
            UserHelper.ExcuteChangeShowAchieveID(UserManager.Instance.m_kUserAsset, this.m_kMessage.Index, this.m_kMessage.ConfigID);
        }

        public override void OnReceive(ASession kSession, byte[] messageBytes, int offset, int count)
        {
            this.m_kMessage = MG_CG_RLT_CHANGE_SHOWACHIEVE_ID.Parser.ParseFrom(messageBytes, offset, count);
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

    /// <summary>
    /// Marks the given guide type as complete on the user asset; this is the state
    /// GuideHelper.CheckIsCompleteGuide reads in the rename handler.
    /// </summary>
    [MessageHandler(AppType.AT_GameServer, AppType.AT_Client, 1198)]
    public class GameServer2Client_RltCompleteGuide : IMessageHandler
    {
        private MG_CG_RLT_COMPLETE_GUIDE m_kMessage = new MG_CG_RLT_COMPLETE_GUIDE();

        private void run(ASession kSession)
        {
            GuideHelper.ExcuteCompleteGuide(UserManager.Instance.m_kUserAsset, this.m_kMessage.GuideType);
        }

        public override void OnReceive(ASession kSession, byte[] messageBytes, int offset, int count)
        {
            this.m_kMessage = MG_CG_RLT_COMPLETE_GUIDE.Parser.ParseFrom(messageBytes, offset, count);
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

    /// <summary>
    /// Applies the auto-lineup setting and, during a fight, copies it onto the local role's fight
    /// entry.
    /// </summary>
    [MessageHandler(AppType.AT_GameServer, AppType.AT_Client, 1201)]
    public class GameServer2Client_RltAutoLineUp : IMessageHandler
    {
        private MG_CG_RLT_AUTO_LINEUP m_kMessage = new MG_CG_RLT_AUTO_LINEUP();

        /// <summary>
        /// The &amp;&amp; chain short-circuits left to right. A FightLogicID of 0 or below stops it
        /// before the fight instance is touched, and a null instance stops it before the dictionary
        /// lookup. So outside a fight only the saved setting changes, and inside a fight the flag
        /// is copied only if the local role has an entry in m_kRoleItemDict.
        /// </summary>
        private void run(ASession kSession)
        {
            SettingHelper.ExcuteAutoLineUp(UserManager.Instance.m_kUserAsset, this.m_kMessage.IsChoose);
            if (UserManager.Instance.m_kUserAsset.m_iFightLogicID > 0L && FightManager.Instance.m_kFightInstance != null && FightManager.Instance.m_kFightInstance.m_kRoleItemDict.TryGetValue(UserManager.Instance.RoleLogicID, out FightRoleItem item))
            {
                item.m_bAutoLineUp = this.m_kMessage.IsChoose;
            }
        }

        public override void OnReceive(ASession kSession, byte[] messageBytes, int offset, int count)
        {
            this.m_kMessage = MG_CG_RLT_AUTO_LINEUP.Parser.ParseFrom(messageBytes, offset, count);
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

    /// <summary>
    /// Stores the auto-open-report choice through SettingHelper. Unlike auto-lineup, nothing is
    /// copied into a running fight.
    /// </summary>
    [MessageHandler(AppType.AT_GameServer, AppType.AT_Client, 1202)]
    public class GameServer2Client_RltAutoOpenReport : IMessageHandler
    {
        private MG_CG_RLT_AUTO_OPEN_REPORT m_kMessage = new MG_CG_RLT_AUTO_OPEN_REPORT();

        private void run(ASession kSession)
        {
            SettingHelper.ExcuteAutoOpenReport(UserManager.Instance.m_kUserAsset, this.m_kMessage.IsChoose);
        }

        public override void OnReceive(ASession kSession, byte[] messageBytes, int offset, int count)
        {
            this.m_kMessage = MG_CG_RLT_AUTO_OPEN_REPORT.Parser.ParseFrom(messageBytes, offset, count);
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

    /// <summary>
    /// Passes the score-race ranking list to the main rank list UI as an event payload.
    /// </summary>
    [MessageHandler(AppType.AT_GameServer, AppType.AT_Client, 1206)]
    public class GameServer2Client_RltScoreRaceRank : IMessageHandler
    {
        private MG_CG_RLT_SCORE_RACE_RANK m_kMessage = new MG_CG_RLT_SCORE_RACE_RANK();

        /// <summary>
        /// The role info list goes out exactly as received; any sorting or trimming is left to the
        /// listeners.
        /// </summary>
        private void run(ASession kSession)
        {
            EventLib.Broadcast(UIMainRankList_Event.RltScoreRaceRank, this.m_kMessage.RoleInfoList);
        }

        public override void OnReceive(ASession kSession, byte[] messageBytes, int offset, int count)
        {
            this.m_kMessage = MG_CG_RLT_SCORE_RACE_RANK.Parser.ParseFrom(messageBytes, offset, count);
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

    /// <summary>
    /// Win-streak ranking, delivered the same way as the score ranking but under its own event key.
    /// </summary>
    [MessageHandler(AppType.AT_GameServer, AppType.AT_Client, 1234)]
    public class GameServer2Client_RltWinningStreakRank : IMessageHandler
    {
        private MG_CG_RLT_WINNINGSTREAK_RANK m_kMessage = new MG_CG_RLT_WINNINGSTREAK_RANK();

        private void run(ASession kSession)
        {
            EventLib.Broadcast(UIMainRankList_Event.RltWinningStreakRank, this.m_kMessage.RoleInfoList);
        }

        public override void OnReceive(ASession kSession, byte[] messageBytes, int offset, int count)
        {
            this.m_kMessage = MG_CG_RLT_WINNINGSTREAK_RANK.Parser.ParseFrom(messageBytes, offset, count);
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

    /// <summary>
    /// First-win ranking, likewise broadcast to the rank list UI under a separate key.
    /// </summary>
    [MessageHandler(AppType.AT_GameServer, AppType.AT_Client, 1235)]
    public class GameServer2Client_RltWinFirstRank : IMessageHandler
    {
        private MG_CG_RLT_WINFIRST_RANK m_kMessage = new MG_CG_RLT_WINFIRST_RANK();

        private void run(ASession kSession)
        {
            EventLib.Broadcast(UIMainRankList_Event.RltWinFirstRank, this.m_kMessage.RoleInfoList);
        }

        public override void OnReceive(ASession kSession, byte[] messageBytes, int offset, int count)
        {
            this.m_kMessage = MG_CG_RLT_WINFIRST_RANK.Parser.ParseFrom(messageBytes, offset, count);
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

    /// <summary>
    /// Sets the experience of one skill item, found by its logic ID, to the value in the message.
    /// </summary>
    [MessageHandler(AppType.AT_GameServer, AppType.AT_Client, 1212)]
    public class GameServer2Client_RltUpdateSkillExp : IMessageHandler
    {
        private MG_CG_RLT_UPDATE_SKILL_EXP m_kMessage = new MG_CG_RLT_UPDATE_SKILL_EXP();

        private void run(ASession kSession)
        {
            SkillItemsHelper.ExcuteUpdateSkillItemExp(UserManager.Instance.m_kUserAsset, this.m_kMessage.SkillLogicID, this.m_kMessage.Exp);
        }

        public override void OnReceive(ASession kSession, byte[] messageBytes, int offset, int count)
        {
            this.m_kMessage = MG_CG_RLT_UPDATE_SKILL_EXP.Parser.ParseFrom(messageBytes, offset, count);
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

    /// <summary>
    /// Updates the level of the skill item with the given logic ID. The message supplies only the
    /// ID, so SkillItemsHelper works out the level change itself.
    /// </summary>
    [MessageHandler(AppType.AT_GameServer, AppType.AT_Client, 1223)]
    public class GameServer2Client_RltUpdateSkillLevel : IMessageHandler
    {
        private MG_CG_RLT_UPDATE_SKILL_LEVEL m_kMessage = new MG_CG_RLT_UPDATE_SKILL_LEVEL();

        private void run(ASession kSession)
        {
            SkillItemsHelper.ExcuteUpdateSkillItemLevel(UserManager.Instance.m_kUserAsset, this.m_kMessage.SkillLogicID);
        }
        /// <summary>
        /// Same parse, null check and dispatch as every other parsed handler.
        /// </summary>
        public override void OnReceive(ASession kSession, byte[] messageBytes, int offset, int count)
        {
            this.m_kMessage = MG_CG_RLT_UPDATE_SKILL_LEVEL.Parser.ParseFrom(messageBytes, offset, count);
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

    /// <summary>
    /// Shows a server-side error text to the player as a tip.
    /// </summary>
    [MessageHandler(AppType.AT_GameServer, AppType.AT_Client, 1141)]
    public class GameServer2Client_NotifyGameServerError : IMessageHandler
    {
        private MG_CG_NOTIFY_GAME_SERVER_ERROR m_kMessage = new MG_CG_NOTIFY_GAME_SERVER_ERROR();

        /// <summary>
        /// The Error field is passed through unchanged, so the player sees whatever text the server
        /// sent.
        /// </summary>
        private void run(ASession kSession)
        {
            LogTipsManager.Instance.AddTipsContent(this.m_kMessage.Error);
        }

        public override void OnReceive(ASession kSession, byte[] messageBytes, int offset, int count)
        {
            this.m_kMessage = MG_CG_NOTIFY_GAME_SERVER_ERROR.Parser.ParseFrom(messageBytes, offset, count);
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

    /// <summary>
    /// Completes the login handshake on the client side.
    /// </summary>
    [MessageHandler(AppType.AT_GameServer, AppType.AT_Client, 10)]
    public class GameServer2Client_RltLogin : IMessageHandler
    {
        private MG_CG_RLT_LOGIN m_kMessage = new MG_CG_RLT_LOGIN();

        /// <summary>
        /// The server's session ID is stored before the success tip and the broadcast, so listeners
        /// reacting to the event already see the new m_iGameSessionID. The whole message is the
        /// event payload.
        /// </summary>
        private void run(ASession kSession)
        {
            NetManager.Instance.m_iGameSessionID = this.m_kMessage.SessionID;
            LogTipsManager.Instance.AddTipsContent(CLIENT_TIP.LoginSuccess);
            EventLib.Broadcast(GameManager_Event.GameServer2Client_RltLogin, this.m_kMessage);
        }

        public override void OnReceive(ASession kSession, byte[] messageBytes, int offset, int count)
        {
            this.m_kMessage = MG_CG_RLT_LOGIN.Parser.ParseFrom(messageBytes, offset, count);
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

    /// <summary>
    /// Records that a heartbeat reply arrived and logs the network delay.
    /// </summary>
    [MessageHandler(AppType.AT_GameServer, AppType.AT_Client, 1132)]
    public class GameServer2Client_RltHeartBeat : IMessageHandler
    {
        private MG_CG_RLT_HEART_BEAT m_kMessage = new MG_CG_RLT_HEART_BEAT();

        /// <summary>
        /// The same Tick reading goes into both the user asset's last-reply time and
        /// NetManager.NetWorkDelay. The debug line ("network delay") then logs NetWorkDelay as read
        /// back after that assignment, in milliseconds.
        /// </summary>
        private void run(ASession kSession)
        {
            UserManager.Instance.m_kUserAsset.m_iLastHeartRltBeatTime = TimerManager.Instance.Tick;
            NetManager.Instance.NetWorkDelay = TimerManager.Instance.Tick;
            LoggerLib.Debug($"网络延迟 {NetManager.Instance.NetWorkDelay}ms");
        }

        public override void OnReceive(ASession kSession, byte[] messageBytes, int offset, int count)
        {
            this.m_kMessage = MG_CG_RLT_HEART_BEAT.Parser.ParseFrom(messageBytes, offset, count);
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

    /// <summary>
    /// Stores the role ID the server assigned on role creation; nothing else is updated or
    /// broadcast.
    /// </summary>
    [MessageHandler(AppType.AT_GameServer, AppType.AT_Client, 1139)]
    public class GameServer2Client_RltCreatorRole : IMessageHandler
    {
        private MG_CG_RLT_CREATOR_ROLE m_kMessage = new MG_CG_RLT_CREATOR_ROLE();

        private void run(ASession kSession)
        {
            UserManager.Instance.m_kUserAsset.m_iRoleID = this.m_kMessage.RoleID;
        }

        public override void OnReceive(ASession kSession, byte[] messageBytes, int offset, int count)
        {
            this.m_kMessage = MG_CG_RLT_CREATOR_ROLE.Parser.ParseFrom(messageBytes, offset, count);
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

    /// <summary>
    /// After a reconnect, only the session ID is replaced. Unlike login, no tip is shown and no
    /// event is broadcast.
    /// </summary>
    [MessageHandler(AppType.AT_GameServer, AppType.AT_Client, 1204)]
    public class GameServer2Client_RltReConnect : IMessageHandler
    {
        private MG_CG_RLT_RECONNECT m_kMessage = new MG_CG_RLT_RECONNECT();

        private void run(ASession kSession)
        {
            NetManager.Instance.m_iGameSessionID = this.m_kMessage.SessionID;
        }

        public override void OnReceive(ASession kSession, byte[] messageBytes, int offset, int count)
        {
            this.m_kMessage = MG_CG_RLT_RECONNECT.Parser.ParseFrom(messageBytes, offset, count);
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

    /// <summary>
    /// Loads the full role data into the user asset and may leave the loading screen.
    /// </summary>
    [MessageHandler(AppType.AT_GameServer, AppType.AT_Client, 1140)]
    public class GameServer2Client_NotifyRoleAsset : IMessageHandler
    {
        private MG_CG_NOTIFY_ROLE_ASSET m_kMessage = new MG_CG_NOTIFY_ROLE_ASSET();

        /// <summary>
        /// The asset is written before any state change, so the next state starts with the new
        /// data. In any state other than Loading, the asset is updated and the game state stays
        /// unchanged.
        /// </summary>
        private void run(ASession kSession)
        {
            UserHelper.ExcuteRoleAsset(UserManager.Instance.m_kUserAsset, this.m_kMessage.RoleInfo);
            // The role data is what the loading state waits for.
            if (GameManager.Instance.CurrentGameState == GAME_STATE.Loading)
            {
                GameManager.Instance.EndGameState(false);
            }
        }

        public override void OnReceive(ASession kSession, byte[] messageBytes, int offset, int count)
        {
            this.m_kMessage = MG_CG_NOTIFY_ROLE_ASSET.Parser.ParseFrom(messageBytes, offset, count);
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

    /// <summary>
    /// Starts a fight from the server's fight data and switches to fight loading.
    /// </summary>
    [MessageHandler(AppType.AT_GameServer, AppType.AT_Client, 1154)]
    public class GameServer2Client_NotifyFightStart : IMessageHandler
    {
        private MG_CG_NOTIFY_FIGHT_START m_kMessage = new MG_CG_NOTIFY_FIGHT_START();

        /// <summary>
        /// FightManager.Start runs before the state change, so the fight data is already in place
        /// when FightLoading is entered.
        /// </summary>
        private void run(ASession kSession)
        {
            FightManager.Instance.Start(this.m_kMessage.FightData);
            GameManager.Instance.ChangeGameState(GAME_STATE.FightLoading);
        }

        public override void OnReceive(ASession kSession, byte[] messageBytes, int offset, int count)
        {
            this.m_kMessage = MG_CG_NOTIFY_FIGHT_START.Parser.ParseFrom(messageBytes, offset, count);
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

    /// <summary>
    /// Moves the running fight to its next phase through the active game state.
    /// </summary>
    [MessageHandler(AppType.AT_GameServer, AppType.AT_Client, 1156)]
    public class GameServer2Client_NotifyEnterNextFightState : IMessageHandler
    {
        private MG_CG_NOTIFY_NEXT_FIGHT_STATE m_kMessage = new MG_CG_NOTIFY_NEXT_FIGHT_STATE();

        private void run(ASession kSession)
        {
            GameManager.Instance.m_kGameState.NotifyEnterNextFightState(this.m_kMessage);
        }

        public override void OnReceive(ASession kSession, byte[] messageBytes, int offset, int count)
        {
            this.m_kMessage = MG_CG_NOTIFY_NEXT_FIGHT_STATE.Parser.ParseFrom(messageBytes, offset, count);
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

    /// <summary>
    /// Delivers a refreshed shop list to the active game state.
    /// </summary>
    [MessageHandler(AppType.AT_GameServer, AppType.AT_Client, 1161)]
    public class GameServer2Client_NotifyUpdateShopList : IMessageHandler
    {
        private MG_CG_NOTIFY_UPDATE_SHOP_LIST m_kMessage = new MG_CG_NOTIFY_UPDATE_SHOP_LIST();

        private void run(ASession kSession)
        {
            GameManager.Instance.m_kGameState.NotifyUpdateShopList(this.m_kMessage);
        }

        public override void OnReceive(ASession kSession, byte[] messageBytes, int offset, int count)
        {
            this.m_kMessage = MG_CG_NOTIFY_UPDATE_SHOP_LIST.Parser.ParseFrom(messageBytes, offset, count);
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

    /// <summary>
    /// Stores the auto-resolve choice for lottery skills directly on the user setting, without a
    /// helper call or event, so nothing is told that the value changed.
    /// </summary>
    [MessageHandler(AppType.AT_GameServer, AppType.AT_Client, 1217)]
    public class GameServer2Client_RltChangeAutoResolveLotterySkill : IMessageHandler
    {
        private MG_CG_RLT_CHANGE_AUTO_RESOLVE_LOTTERY_SKILL m_kMessage = new MG_CG_RLT_CHANGE_AUTO_RESOLVE_LOTTERY_SKILL();

        private void run(ASession kSession)
        {
            UserManager.Instance.m_kUserAsset.m_kRoleDetailedData.UserSetting.IsAutoResolveLotterySkill = this.m_kMessage.IsChoose;
        }

        public override void OnReceive(ASession kSession, byte[] messageBytes, int offset, int count)
        {
            this.m_kMessage = MG_CG_RLT_CHANGE_AUTO_RESOLVE_LOTTERY_SKILL.Parser.ParseFrom(messageBytes, offset, count);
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

    /// <summary>
    /// Advances the stage of one skill item, identified only by its logic ID.
    /// </summary>
    [MessageHandler(AppType.AT_GameServer, AppType.AT_Client, 1213)]
    public class GameServer2Client_RltUpdateSKillStage : IMessageHandler
    {
        private MG_CG_RLT_UPDATE_SKILL_STAGE m_kMessage = new MG_CG_RLT_UPDATE_SKILL_STAGE();

        private void run(ASession kSession)
        {
            SkillItemsHelper.ExcuteUpdateSkillItemStage(UserManager.Instance.m_kUserAsset, this.m_kMessage.SkillLogicID);
        }

        public override void OnReceive(ASession kSession, byte[] messageBytes, int offset, int count)
        {
            this.m_kMessage = MG_CG_RLT_UPDATE_SKILL_STAGE.Parser.ParseFrom(messageBytes, offset, count);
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

    /// <summary>
    /// Decomposes Count copies of the skill item with the given logic ID, as applied by
    /// SkillItemsHelper.
    /// </summary>
    [MessageHandler(AppType.AT_GameServer, AppType.AT_Client, 1214)]
    public class GameServer2Client_RltDecomposeSkill : IMessageHandler
    {
        private MG_CG_RLT_DECOMPOSE_SKILL m_kMessage = new MG_CG_RLT_DECOMPOSE_SKILL();

        private void run(ASession kSession)
        {
            SkillItemsHelper.ExcuteDecomposeSkillItem(UserManager.Instance.m_kUserAsset, this.m_kMessage.SkillLogicID, this.m_kMessage.Count);
        }

        public override void OnReceive(ASession kSession, byte[] messageBytes, int offset, int count)
        {
            this.m_kMessage = MG_CG_RLT_DECOMPOSE_SKILL.Parser.ParseFrom(messageBytes, offset, count);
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

    /// <summary>
    /// Resolves every skill listed in SkillLogicIDList in a single helper call. Handling of the
    /// list, including an empty one, is up to ExcuteResolveSkillItem.
    /// </summary>
    [MessageHandler(AppType.AT_GameServer, AppType.AT_Client, 1225)]
    public class GameServer2Client_RltResolveSkill : IMessageHandler
    {
        private MG_CG_RLT_RESOLVE_SKILL m_kMessage = new MG_CG_RLT_RESOLVE_SKILL();

        private void run(ASession kSession)
        {
            SkillItemsHelper.ExcuteResolveSkillItem(UserManager.Instance.m_kUserAsset, this.m_kMessage.SkillLogicIDList);
        }

        public override void OnReceive(ASession kSession, byte[] messageBytes, int offset, int count)
        {
            this.m_kMessage = MG_CG_RLT_RESOLVE_SKILL.Parser.ParseFrom(messageBytes, offset, count);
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

    /// <summary>
    /// Sets or clears the lock flag on one skill item according to IsLock.
    /// </summary>
    [MessageHandler(AppType.AT_GameServer, AppType.AT_Client, 1239)]
    public class GameServer2Client_RltLockSkill : IMessageHandler
    {
        private MG_CG_RLT_LOCK_SKILL m_kMessage = new MG_CG_RLT_LOCK_SKILL();

        private void run(ASession kSession)
        {
            SkillItemsHelper.ExcuteLockSkillItem(UserManager.Instance.m_kUserAsset, this.m_kMessage.SkillLogicID, this.m_kMessage.IsLock);
        }

        public override void OnReceive(ASession kSession, byte[] messageBytes, int offset, int count)
        {
            this.m_kMessage = MG_CG_RLT_LOCK_SKILL.Parser.ParseFrom(messageBytes, offset, count);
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

    /// <summary>
    /// Replays a confirmed lottery draw locally.
    /// </summary>
    [MessageHandler(AppType.AT_GameServer, AppType.AT_Client, 1215)]
    public class GameServer2Client_RltLotteryDrawSkill : IMessageHandler
    {
        private MG_CG_RLT_LOTTERY_DRAW_SKILL m_kMessage = new MG_CG_RLT_LOTTERY_DRAW_SKILL();

        /// <summary>
        /// CheckLotteyDraw sees the pool, the count and the discount count before anything changes.
        /// If it returns false, the whole draw is skipped with no log.
        /// </summary>
        private void run(ASession kSession)
        {
            // The draws run on the role's seeded random, so they match the server's.
            if (!LotterySkillPool.CheckLotteyDraw(UserManager.Instance.m_kUserAsset, this.m_kMessage.PoolID, this.m_kMessage.Count, this.m_kMessage.DiscountCount))
                return;
            // One draw per unit of Count: a Count of 10 makes ten calls, and a Count of 0 makes
            // none.
            for (int i = 0; i < this.m_kMessage.Count; i++)
            {
                // Every call receives the same PoolID and the full Count, not the loop index.
                LotterySkillPool.ExcuteLotteyDraw(UserManager.Instance.m_kUserAsset, this.m_kMessage.PoolID, this.m_kMessage.Count);
            }
        }

        public override void OnReceive(ASession kSession, byte[] messageBytes, int offset, int count)
        {
            this.m_kMessage = MG_CG_RLT_LOTTERY_DRAW_SKILL.Parser.ParseFrom(messageBytes, offset, count);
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

    /// <summary>
    /// Applies a gold purchase by spending the cost item and then adding the bought item.
    /// </summary>
    [MessageHandler(AppType.AT_GameServer, AppType.AT_Client, 1220)]
    public class GameServer2Client_RltBuyGold : IMessageHandler
    {
        private MG_CG_RLT_BUY_GOLD m_kMessage = new MG_CG_RLT_BUY_GOLD();

        /// <summary>
        /// The cost is taken first (CostCount of CostConfigID), then Count of ConfigID is added.
        /// Both amounts come from the server message, not from a local price table.
        /// </summary>
        private void run(ASession kSession)
        {
            AssetItemsHelper.ExcuteReduceAssetItem(UserManager.Instance.m_kUserAsset, this.m_kMessage.CostConfigID, this.m_kMessage.CostCount);
            AssetItemsHelper.ExcuteAddAssetItemCount(UserManager.Instance.m_kUserAsset, this.m_kMessage.ConfigID, this.m_kMessage.Count);
        }

        public override void OnReceive(ASession kSession, byte[] messageBytes, int offset, int count)
        {
            this.m_kMessage = MG_CG_RLT_BUY_GOLD.Parser.ParseFrom(messageBytes, offset, count);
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

    /// <summary>
    /// Only adds the bought item. No cost is deducted in this handler.
    /// </summary>
    [MessageHandler(AppType.AT_GameServer, AppType.AT_Client, 1221)]
    public class GameServer2Client_RltBuyDiamond : IMessageHandler
    {
        private MG_CG_RLT_BUY_DIAMOND m_kMessage = new MG_CG_RLT_BUY_DIAMOND();

        private void run(ASession kSession)
        {
            AssetItemsHelper.ExcuteAddAssetItemCount(UserManager.Instance.m_kUserAsset, this.m_kMessage.ConfigID, this.m_kMessage.Count);
        }

        public override void OnReceive(ASession kSession, byte[] messageBytes, int offset, int count)
        {
            this.m_kMessage = MG_CG_RLT_BUY_DIAMOND.Parser.ParseFrom(messageBytes, offset, count);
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

    /// <summary>
    /// Credits every reward item from an accepted achievement.
    /// </summary>
    [MessageHandler(AppType.AT_GameServer, AppType.AT_Client, 1227)]
    public class GameServer2Client_RltAcceptAchieveReward : IMessageHandler
    {
        private MG_CG_RLT_ACCEPT_ACHIEVE_REWARD m_kMessage = new MG_CG_RLT_ACCEPT_ACHIEVE_REWARD();

        /// <summary>
        /// Each list entry causes its own add call, so two entries with the same ConfigID make two
        /// calls. An empty RewardList changes nothing.
        /// </summary>
        private void run(ASession kSession)
        {
            foreach (ST_ASSET_ITEM kReward in this.m_kMessage.RewardList)
            {
                AssetItemsHelper.ExcuteAddAssetItemCount(UserManager.Instance.m_kUserAsset, kReward.ConfigID, kReward.Count);
            }
        }

        public override void OnReceive(ASession kSession, byte[] messageBytes, int offset, int count)
        {
            this.m_kMessage = MG_CG_RLT_ACCEPT_ACHIEVE_REWARD.Parser.ParseFrom(messageBytes, offset, count);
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
