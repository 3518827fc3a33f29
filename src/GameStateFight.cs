/*
 * The in-fight game state. On entry it clears the UI and opens the fight screen, and each frame it
 * ticks the shared managers and the fight with unscaled milliseconds. Server fight messages arrive
 * through the Notify overrides. Each override passes UtilsLib.InvokeDelay a callback that forwards
 * the message to the matching Execute method on the current fight instance. Entering the next
 * fight phase also checks the client's fight random generator against the server's value, and on a
 * mismatch it ends the fight and asks the game server to reconnect it.
 */
using UnityEngine;
using Common;
using Protocol;
using UnityEngine.Events;

public class GameStateFight : GameStateBase
{
    public GameStateFight():base()
    {
        m_kCurrentState = GAME_STATE.Fight;
        // This is the default successor when the state is marked destroyed; ChangeGameState can
        // overwrite it.
        m_kNextState = GAME_STATE.FightAccount;
    }

    public override void Start()
    {
        UIManager.Instance.Clear();
        UIManager.Instance.CreateUI<UIFight>(UI_LAYOUT.Normal);
    }

    public override void Update(float unscaledDeltaTime)
    {
        NetManager.Instance.Update(unscaledDeltaTime);
        UserManager.Instance.Update(unscaledDeltaTime);
        AchievementManager.Instance.Update(unscaledDeltaTime);
        AudioManager.Instance.Update(unscaledDeltaTime);
        UIManager.Instance.Update(unscaledDeltaTime);
        EffectManager.Instance.Update(unscaledDeltaTime);
        LogTipsManager.Instance.Update(unscaledDeltaTime);

        // The fight advances with the same elapsed value in both arguments. It runs after the UI
        // and effect managers and before TimerManager in the fixed per-frame order.
        FightManager.Instance.Update(unscaledDeltaTime, unscaledDeltaTime);
        TimerManager.Instance.Update(unscaledDeltaTime);
    }
    public override void End()
    {
        
    }

    /// <summary>
    /// 消息-通知进入下一个战斗状态
    /// </summary>
    public override void NotifyEnterNextFightState(MG_CG_NOTIFY_NEXT_FIGHT_STATE kMessage)
    {
        // The animation-start event is broadcast at once, outside the InvokeDelay callback, and
        // only when the fight's pending next state is Action.
        if(FightManager.Instance.m_kFightInstance.m_kFightState.m_kNextState==FIGHT_STATE.Action)
        {
            EventLib.Broadcast(FightEvent.FightAnimStart);
        }

        UtilsLib.InvokeDelay(() =>
        {
            //随机数校对-避免消息顺序颠倒
            int iCheckRandomSeed = FightManager.Instance.m_kFightInstance.m_kRandomSeed.Next(0, 10000);
            // Drawing the check value advances the shared fight generator, so the client stays in
            // step with the server only while both sides draw the same values in the same order.
            // For example, if this draw yields 4821 the message must also carry 4821, and any
            // other value aborts the update.
            if (iCheckRandomSeed != kMessage.NextRandomSeed)
            {
                //提示重新连接战斗
                LogTipsManager.Instance.AddTipsContent("数据不匹配");
                // The local fight is ended before the reconnect request is sent, and nothing from
                // this message is applied.
                FightManager.Instance.End();

                //发送请求重连战斗
                AutoGen.Client2GameServer_ReqReconnectFight_Sender kSender = new AutoGen.Client2GameServer_ReqReconnectFight_Sender();
                kSender.Send(NetHelper.GetGameServerSession());
                return;
            }

            // The phase change is applied first; the countdown sync that follows passes the local
            // timer tick and the server's TickTime to FightManager.
            FightManager.Instance.m_kFightInstance.ExcuteEnterNextState(kMessage);
            //校对倒计时-避免消息延迟
            FightManager.Instance.SynFightStateCuteDownTime(TimerManager.Instance.Tick, kMessage.TickTime);
        });
    }
    /// <summary>
    /// 消息-通知更新商店列表
    /// </summary>
    public override void NotifyUpdateShopList(MG_CG_NOTIFY_UPDATE_SHOP_LIST kMessage)
    {
        // Like every handler below, this forwards the message unchanged inside an InvokeDelay
        // callback, taking the same path as the phase change above but without the random check.
        UtilsLib.InvokeDelay(() =>
        {
            FightManager.Instance.m_kFightInstance.ExecuteUpdateShopList(kMessage);
        });
    }
    /// <summary>
    /// 消息-通知提升经验
    /// </summary>
    public override void NotifyEnhanceExp(MG_CG_NOTIFY_ENHANCE_ROLE_EXP kMessage)
    {
        UtilsLib.InvokeDelay(() =>
        {
            FightManager.Instance.m_kFightInstance.ExecuteEnhanceExp(kMessage);
        });
    }
    /// <summary>
    /// 消息-通知支付技能道具
    /// </summary>
    public override void NotifyPaySkillItem(MG_CG_NOTIFY_PAY_SKILL_ITEM kMessage)
    {
        UtilsLib.InvokeDelay(() =>
        {
            FightManager.Instance.m_kFightInstance.ExecutePaySkillItem(kMessage);
        });
    }
    /// <summary>
    /// 消息-通知更新技能道具位置
    /// </summary>
    public override void NotifyUpdateSkillPos(MG_CG_NOTIFY_UPDATE_SKILL_POS kMessage)
    {
        UtilsLib.InvokeDelay(() =>
        {
            FightManager.Instance.m_kFightInstance.ExecuteUpdateSkillPos(kMessage);
        });
    }
    /// <summary>
    /// 消息-通知出售技能
    /// </summary>
    public override void NotifySellSkill(MG_CG_NOTIFY_SELL_SKILL kMessage)
    {
        UtilsLib.InvokeDelay(() =>
        {
            FightManager.Instance.m_kFightInstance.ExecuteSellSkill(kMessage);
        });
    }
    /// <summary>
    /// 消息-通知开关锁定商店
    /// </summary>
    public override void NotifySwitchLockShop(MG_CG_NOTIFY_SWITCH_LOCK_SHOP kMessage)
    {
        UtilsLib.InvokeDelay(() =>
        {
            FightManager.Instance.m_kFightInstance.ExecuteSwitchLockShop(kMessage);
        });
    }
    /// <summary>
    /// 消息-用户退出战斗通知
    /// </summary>
    public override void NotifyUserExitFight(MG_CG_NOTIFY_USER_EXIT_FIGHT kMessage)
    {
        UtilsLib.InvokeDelay(() =>
        {
            FightManager.Instance.m_kFightInstance.ExecuteUserExitFight(kMessage);
        });
    }
    /// <summary>
    /// 消息-通知暂停战斗
    /// </summary>
    public override void NotifyUserPauseFight(MG_CG_RLT_PAUSE_FIGHT kMessage)
    {
        UtilsLib.InvokeDelay(() =>
        {
            FightManager.Instance.m_kFightInstance.ExecuteUserPauseFight(kMessage);
        });
    }
}
