using System;
using System.Collections.Generic;
using Common;
using Protocol;

/// <summary>
/// Holds the fight the user is in, built from the server's fight data, and counts its state's
/// countdown.
/// </summary>
public class FightManager
{
    private static FightManager m_kInstance;
    public static FightManager Instance
    {
        get { return m_kInstance ?? (m_kInstance = new FightManager()); }
    }

    public FightInstance m_kFightInstance;

    public FightManager()
    {
        // The reply to a fight reconnect rebuilds the fight.
        EventLib.AddListener<MG_CG_RLT_RECONNECT_FIGHT>(GameManager_Event.GameServer2Client_RltReconnectFight, kMessage => Start(kMessage.FightData));
    }

    public void Start(ST_FIGHT_DATA kFightData)
    {
        m_kFightInstance = new FightInstance(kFightData);
        UserManager.Instance.m_kUserAsset.m_iFightLogicID = kFightData.FightLogicID;
        UserManager.Instance.m_kUserAsset.m_iMatchingBattleID = 0;
    }

    /// <summary>
    /// dt in milliseconds; the countdown stops at zero and not while the fight is paused.
    /// </summary>
    public void Update(float dt, float unscaledDt)
    {
        if (m_kFightInstance == null || m_kFightInstance.m_bPause)
            return;
        FightState kState = m_kFightInstance.m_kFightState;
        kState.m_fCuteDownTime = Math.Max(0f, kState.m_fCuteDownTime - dt);
    }

    public void End()
    {
        m_kFightInstance = null;
    }

    /// <summary>
    /// The countdown was set when the message arrived; the time it took on the way is taken off.
    /// </summary>
    public void SynFightStateCuteDownTime(long iClientTick, long iServerTick)
    {
        if (m_kFightInstance == null)
            return;
        long iDelay = Math.Max(0L, iClientTick - iServerTick);
        FightState kState = m_kFightInstance.m_kFightState;
        kState.m_fCuteDownTime = Math.Max(0f, kState.m_fCuteDownTime - iDelay);
    }
}

public static class FightHelper
{
    /// <summary>
    /// Reward rows: a score race's rank N is row N, a PVE fight's is row 100 + N.
    /// </summary>
    public static int GetRewardConfigID(FightInstance kFightInstance, FightRoleItem kRoleItem)
    {
        return (kFightInstance.m_kFightType == FIGHT_TYPE.Pve ? 100 : 0) + kRoleItem.m_iRank;
    }

    /// <summary>
    /// Applies the local role's result to the user's data and clears the user's fight id.
    /// </summary>
    public static void ExcuteExitFight(UserAsset kUserAsset, FightInstance kFightInstance)
    {
        FightRoleItem kRoleItem;
        if (!kFightInstance.m_kRoleItemDict.TryGetValue(kUserAsset.m_iRoleID, out kRoleItem))
        {
            LoggerLib.Error("找不到战斗角色 " + kUserAsset.m_iRoleID);
        }
        else if (kFightInstance.m_kFightType == FIGHT_TYPE.Pve)
        {
            PVEHelper.ExcuteExitPVE(kUserAsset, kRoleItem, GetRewardConfigID(kFightInstance, kRoleItem));
        }
        else
        {
            ScoreRaceHelper.ExcuteExitScoreRace(kUserAsset, kFightInstance, kRoleItem, GetRewardConfigID(kFightInstance, kRoleItem));
        }
        kUserAsset.m_iFightLogicID = 0;
    }
}

public class FightState
{
    public FIGHT_STATE m_kCurrentState;
    public FIGHT_STATE m_kNextState;
    /// <summary>
    /// Milliseconds left in the current state.
    /// </summary>
    public float m_fCuteDownTime;
}

/// <summary>
/// One fight: its state, its seeded random (drawn once per state message to check the order),
/// and its roles, to which each notice is applied.
/// </summary>
public class FightInstance
{
    public long m_iFightLogicID;
    public int m_iBattleID;
    public FIGHT_TYPE m_kFightType;
    public int m_iEloScore;
    public bool m_bPause;
    public Random m_kRandomSeed;
    public FightState m_kFightState = new FightState();
    public Dictionary<long, FightRoleItem> m_kRoleItemDict = new Dictionary<long, FightRoleItem>();

    public FightInstance(ST_FIGHT_DATA kData)
    {
        m_iFightLogicID = kData.FightLogicID;
        m_iBattleID = kData.BattleID;
        m_kFightType = kData.FightType;
        m_iEloScore = kData.EloScore;
        m_kRandomSeed = new Random(kData.RandomSeed);
        m_kFightState.m_kCurrentState = kData.CurrentState;
        m_kFightState.m_kNextState = kData.NextState;
        m_kFightState.m_fCuteDownTime = kData.CuteDownTime;
        foreach (ST_FIGHT_ROLE_ITEM kRole in kData.RoleItemList)
            m_kRoleItemDict[kRole.RoleID] = new FightRoleItem(kRole);
    }

    private FightRoleItem role(long iRoleID)
    {
        if (!m_kRoleItemDict.TryGetValue(iRoleID, out FightRoleItem kRoleItem))
            LoggerLib.Error("找不到战斗角色 " + iRoleID);
        return kRoleItem;
    }

    public void ExcuteEnterNextState(MG_CG_NOTIFY_NEXT_FIGHT_STATE kMessage)
    {
        m_kFightState.m_kCurrentState = kMessage.CurrentState;
        m_kFightState.m_kNextState = kMessage.NextState;
        m_kFightState.m_fCuteDownTime = kMessage.CuteDownTime;
    }

    public void ExecuteUpdateShopList(MG_CG_NOTIFY_UPDATE_SHOP_LIST kMessage)
    {
        FightRoleItem kRoleItem = role(kMessage.RoleID);
        if (kRoleItem == null)
            return;
        kRoleItem.m_kShopList.Clear();
        kRoleItem.m_kShopList.AddRange(kMessage.ShopList);
    }

    public void ExecuteEnhanceExp(MG_CG_NOTIFY_ENHANCE_ROLE_EXP kMessage)
    {
        FightRoleItem kRoleItem = role(kMessage.RoleID);
        if (kRoleItem == null)
            return;
        kRoleItem.m_iExp = kMessage.Exp;
        kRoleItem.m_iLevel = kMessage.Level;
        kRoleItem.m_iGold = kMessage.Gold;
    }

    /// <summary>
    /// The bought skill leaves the shop slot and joins the role's skills.
    /// </summary>
    public void ExecutePaySkillItem(MG_CG_NOTIFY_PAY_SKILL_ITEM kMessage)
    {
        FightRoleItem kRoleItem = role(kMessage.RoleID);
        if (kRoleItem == null)
            return;
        if (kMessage.ShopIndex >= 0 && kMessage.ShopIndex < kRoleItem.m_kShopList.Count)
            kRoleItem.m_kShopList.RemoveAt(kMessage.ShopIndex);
        kRoleItem.m_kSkillItemList.Add(new FightRoleSkillItem(kMessage.SkillItem ?? new ST_FIGHT_SKILL_ITEM()));
        kRoleItem.m_iGold = kMessage.Gold;
    }

    public void ExecuteUpdateSkillPos(MG_CG_NOTIFY_UPDATE_SKILL_POS kMessage)
    {
        FightRoleSkillItem kSkillItem = role(kMessage.RoleID)?.m_kSkillItemList.Find(s => s.m_iLogicID == kMessage.SkillLogicID);
        if (kSkillItem == null)
            return;
        kSkillItem.m_iPos = kMessage.Pos;
        kSkillItem.m_bLineUp = kMessage.IsLineUp;
    }

    public void ExecuteSellSkill(MG_CG_NOTIFY_SELL_SKILL kMessage)
    {
        FightRoleItem kRoleItem = role(kMessage.RoleID);
        if (kRoleItem == null)
            return;
        kRoleItem.m_kSkillItemList.RemoveAll(s => s.m_iLogicID == kMessage.SkillLogicID);
        kRoleItem.m_iGold = kMessage.Gold;
    }

    public void ExecuteSwitchLockShop(MG_CG_NOTIFY_SWITCH_LOCK_SHOP kMessage)
    {
        FightRoleItem kRoleItem = role(kMessage.RoleID);
        if (kRoleItem != null)
            kRoleItem.m_bLockShop = kMessage.IsLock;
    }

    /// <summary>
    /// A rank of 0 (the client's own notice) keeps the rank the role has.
    /// </summary>
    public void ExecuteUserExitFight(MG_CG_NOTIFY_USER_EXIT_FIGHT kMessage)
    {
        FightRoleItem kRoleItem = role(kMessage.RoleID);
        if (kRoleItem == null)
            return;
        kRoleItem.m_bExit = true;
        kRoleItem.m_iExitTick = kMessage.TickTime;
        if (kMessage.Rank > 0)
            kRoleItem.m_iRank = kMessage.Rank;
    }

    public void ExecuteUserPauseFight(MG_CG_RLT_PAUSE_FIGHT kMessage)
    {
        m_bPause = kMessage.IsPause;
    }
}

public class FightRoleItem
{
    public long m_iRoleID;
    public string m_kRoleName;
    public int m_iLevel;
    public int m_iExp;
    public int m_iGold;
    public int m_iHP;
    public int m_iRank;
    public bool m_bLockShop;
    public bool m_bAutoLineUp;
    public bool m_bExit;
    public long m_iExitTick;
    public List<int> m_kShopList = new List<int>();
    public List<FightRoleSkillItem> m_kSkillItemList = new List<FightRoleSkillItem>();
    public Dictionary<int, ST_ROLE_SKILL_ITEM> m_kMaxPropSkillItemDict = new Dictionary<int, ST_ROLE_SKILL_ITEM>();

    public FightRoleItem()
    {
    }

    public FightRoleItem(ST_FIGHT_ROLE_ITEM kRole)
    {
        m_iRoleID = kRole.RoleID;
        m_kRoleName = kRole.RoleName;
        m_iLevel = kRole.Level;
        m_iExp = kRole.Exp;
        m_iGold = kRole.Gold;
        m_iHP = kRole.HP;
        m_iRank = kRole.Rank;
        m_bLockShop = kRole.IsLockShop;
        m_bAutoLineUp = kRole.IsAutoLineUp;
        m_kShopList.AddRange(kRole.ShopList);
        foreach (ST_FIGHT_SKILL_ITEM kSkill in kRole.SkillItemList)
            m_kSkillItemList.Add(new FightRoleSkillItem(kSkill));
        foreach (ST_ROLE_SKILL_ITEM kSkill in kRole.MaxPropSkillItemList)
            m_kMaxPropSkillItemDict[kSkill.ConfigID] = kSkill;
    }

    /// <summary>
    /// The skills on the line-up, the rest being in hand.
    /// </summary>
    public List<FightRoleSkillItem> LineUpRoleSkillItemList => m_kSkillItemList.FindAll(s => s.m_bLineUp);
}
