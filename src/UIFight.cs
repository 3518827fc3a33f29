/*
 * The fight screens read FightManager's current fight instance and find the local role in its role
 * dictionary by UserManager.RoleLogicID. UIFight rewrites its texts every frame.
 * UIFightAccountLogo counts down, then closes itself and fires its event. UIFightAccount fills in
 * its rank and reward texts once, in Start.
 */
using System.Linq;
using UnityEngine.UI;

/// <summary>
/// Fight screen: the fight's state and countdown, and the local role's gold, level and skills.
/// </summary>
public class UIFight : UIBase
{
    public override void Start(params object[] p)
    {
        base.Start(p);
        Common.EventLib.AddListener(FightEvent.FightAnimStart, onEventCallBack_FightAnimStart);
    }

    /// <summary>
    /// The engine stand-in plays no animation; its start is logged.
    /// </summary>
    private void onEventCallBack_FightAnimStart()
    {
        Common.LoggerLib.Info("战斗动画开始");
    }

    public override void End()
    {
        Common.EventLib.RemoveListener(FightEvent.FightAnimStart, onEventCallBack_FightAnimStart);
        base.End();
    }

    public override void Update(float dt)
    {
        FightInstance kFight = FightManager.Instance.m_kFightInstance;
        if (kFight == null)
            return;
        // The state text reads "current -> next", with a pause mark added while the fight is
        // paused.
        setText("Text_FightState", kFight.m_kFightState.m_kCurrentState + " -> " + kFight.m_kFightState.m_kNextState + (kFight.m_bPause ? " 暂停" : ""));
        // The countdown is divided by 1000 and truncated toward zero, so 2500 shows as 2.
        setText("Text_CuteDown", ((int)(kFight.m_kFightState.m_fCuteDownTime / 1000)).ToString());
        // Without the local role, only the state and the countdown are updated.
        if (!kFight.m_kRoleItemDict.TryGetValue(UserManager.Instance.RoleLogicID, out FightRoleItem kRole))
            return;
        setText("Text_Gold", "金币 " + kRole.m_iGold);
        setText("Text_Level", "等级 " + kRole.m_iLevel + " 经验 " + kRole.m_iExp);
        setText("Text_Shop", "商店 " + string.Join(",", kRole.m_kShopList) + (kRole.m_bLockShop ? " 已锁定" : ""));
        // Each skill shows its config id, followed by @ and its position when it is lined up, for
        // example 1001@3.
        setText("Text_Skills", "技能 " + string.Join(",", kRole.m_kSkillItemList.Select(s => s.m_iConfigID + (s.m_bLineUp ? "@" + s.m_iPos : ""))));
    }

    private void setText(string kName, string kText)
    {
        m_kRcScript.Get(kName).GetComponent<Text>().text = kText;
    }
}

/// <summary>
/// The result logo: shown for a while, then m_kOnComplete.
/// </summary>
public class UIFightAccountLogo : UIBase
{
    public UnityEngine.Events.UnityEvent m_kOnComplete = new UnityEngine.Events.UnityEvent();
    /// <summary>
    /// The show time is in the same units as dt, and dt is subtracted from it on each Update.
    /// </summary>
    private float m_fShowTime = 1500;

    public override void Update(float dt)
    {
        // Once the time is spent, later Updates do nothing, so End and the event fire only once.
        if (m_fShowTime <= 0)
            return;
        m_fShowTime -= dt;
        if (m_fShowTime <= 0)
        {
            // End runs before the event, so listeners see the logo already removed from UIManager.
            End();
            m_kOnComplete.Invoke();
        }
    }
}

/// <summary>
/// Results screen: the local role's rank and its rewards; the button ends the results state.
/// </summary>
public class UIFightAccount : UIBase
{
    public override void Start(params object[] p)
    {
        base.Start(p);
        // The button is wired before the early returns, so the results state can still be ended
        // without any fight or role data.
        m_kRcScript.Get("Button_Confirm").GetComponent<Button>().onClick.AddListener(() => GameManager.Instance.EndGameState());
        FightInstance kFight = FightManager.Instance.m_kFightInstance;
        FightRoleItem kRole = null;
        if (kFight == null || !kFight.m_kRoleItemDict.TryGetValue(UserManager.Instance.RoleLogicID, out kRole))
            return;
        m_kRcScript.Get("Text_Rank").GetComponent<Text>().text = "第" + kRole.m_iRank + "名";
        // FightHelper picks the reward config from the fight and the role.
        Config_FightReward_Object kReward = Config_FightReward.Instance.Get(FightHelper.GetRewardConfigID(kFight, kRole));
        if (kReward == null)
            return;
        string kText = "经验+" + kReward.iExp;
        // kAssetReward holds pairs of an asset config id and a count. The i + 1 bound skips a
        // trailing odd entry, so [5, 10, 7] shows only item 5 with 10. An unknown config id shows
        // an empty name.
        for (int i = 0; kReward.kAssetReward != null && i + 1 < kReward.kAssetReward.Count; i += 2)
            kText += " " + Config_AssetItem.Instance.Get(kReward.kAssetReward[i])?.kName + "+" + kReward.kAssetReward[i + 1];
        m_kRcScript.Get("Text_Reward").GetComponent<Text>().text = kText;
    }
}
