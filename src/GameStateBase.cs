/*
 * Base class for the client's game states. GameManager calls Start once on entry, Update each
 * frame with elapsed milliseconds, and End on exit, and reads m_kCurrentState, m_kNextState and
 * m_bDestroy to decide when to switch and to which state. Every virtual method here only logs an
 * error, so a state must override each method it is driven through.
 */
using Common;
using Protocol;
public class GameStateBase
{
    /// <summary>
    /// 当前游戏节点
    /// </summary>
    public GAME_STATE m_kCurrentState;
    /// <summary>
    /// 下一个游戏节点
    /// </summary>
    public GAME_STATE m_kNextState;
    /// <summary>
    /// 是否结束
    /// </summary>
    public bool m_bDestroy {get;set;}

    public GameStateBase()
    {
        // A new state starts live; GameManager ends and replaces it only after m_bDestroy is set
        // to true.
        m_bDestroy = false;
    }

    public virtual void Start()
    {
        // This line runs only when a subclass leaves Start unoverridden; every other virtual
        // method below falls back to the same error log.
        LoggerLib.Error("Logic Error");
    }
    public virtual void Update(float dt)
    {
        LoggerLib.Error("Logic Error");
    }
    public virtual void End()
    {
        LoggerLib.Error("Logic Error");
    }


    /// <summary>
    /// 消息-通知进入下一个战斗状态
    /// </summary>
    public virtual void NotifyEnterNextFightState(MG_CG_NOTIFY_NEXT_FIGHT_STATE kMessage)
    {
        // GameStateFight overrides this and the other message handlers and GameStateFightAcount
        // does not, so a fight message handed to the account state only logs the error.
        LoggerLib.Error("Logic Error");
    }
    /// <summary>
    /// 消息-通知更新商店列表
    /// </summary>
    public virtual void NotifyUpdateShopList(MG_CG_NOTIFY_UPDATE_SHOP_LIST kMessage)
    {
        LoggerLib.Error("Logic Error");
    }
    /// <summary>
    /// 消息-通知提升经验
    /// </summary>
    public virtual void NotifyEnhanceExp(MG_CG_NOTIFY_ENHANCE_ROLE_EXP kMessage)
    {
        LoggerLib.Error("Logic Error");
    }
    /// <summary>
    /// 消息-通知支付技能道具
    /// </summary>
    public virtual void NotifyPaySkillItem(MG_CG_NOTIFY_PAY_SKILL_ITEM kMessage)
    {
        LoggerLib.Error("Logic Error");
    }
    /// <summary>
    /// 消息-通知更新技能道具位置
    /// </summary>
    public virtual void NotifyUpdateSkillPos(MG_CG_NOTIFY_UPDATE_SKILL_POS kMessage)
    {
        LoggerLib.Error("Logic Error");
    }
    /// <summary>
    /// 消息-通知出售技能
    /// </summary>
    public virtual void NotifySellSkill(MG_CG_NOTIFY_SELL_SKILL kMessage)
    {
        LoggerLib.Error("Logic Error");
    }
    /// <summary>
    /// 消息-通知开关锁定商店
    /// </summary>
    public virtual void NotifySwitchLockShop(MG_CG_NOTIFY_SWITCH_LOCK_SHOP kMessage)
    {
        LoggerLib.Error("Logic Error");
    }
    /// <summary>
    /// 消息-用户退出战斗通知
    /// </summary>
    public virtual void NotifyUserExitFight(MG_CG_NOTIFY_USER_EXIT_FIGHT kMessage)
    {
        LoggerLib.Error("Logic Error");
    }
    /// <summary>
    /// 消息-通知暂停战斗
    /// </summary>
    public virtual void NotifyUserPauseFight(MG_CG_RLT_PAUSE_FIGHT kMessage)
    {
        LoggerLib.Error("Logic Error");
    }
}
