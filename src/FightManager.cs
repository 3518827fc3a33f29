using System;
using System.Collections.Generic;
using Protocol;

public class FightManager
{
    private static FightManager m_kInstance;
    public static FightManager Instance
    {
        get { return m_kInstance ?? (m_kInstance = new FightManager()); }
    }

    public FightInstance m_kFightInstance;

    public void Start(ST_FIGHT_DATA kFightData) => throw new NotImplementedException("fight issue");

    public void Update(float dt, float unscaledDt) => throw new NotImplementedException("fight issue");
    public void End() => throw new NotImplementedException("fight issue");
    public void SynFightStateCuteDownTime(long iClientTick, long iServerTick) => throw new NotImplementedException("fight issue");
}

public static class FightHelper
{
    public static void ExcuteExitFight(UserAsset kUserAsset, FightInstance kFightInstance) => throw new NotImplementedException("fight issue");
}

public class FightState
{
    public FIGHT_STATE m_kCurrentState;
    public FIGHT_STATE m_kNextState;
}

public class FightInstance
{
    public long m_iFightLogicID;
    public int m_iBattleID;
    public int m_iEloScore;
    public Random m_kRandomSeed;
    public FightState m_kFightState = new FightState();
    public Dictionary<long, FightRoleItem> m_kRoleItemDict = new Dictionary<long, FightRoleItem>();

    public void ExcuteEnterNextState(MG_CG_NOTIFY_NEXT_FIGHT_STATE kMessage) => throw new NotImplementedException("fight issue");
    public void ExecuteUpdateShopList(MG_CG_NOTIFY_UPDATE_SHOP_LIST kMessage) => throw new NotImplementedException("fight issue");
    public void ExecuteEnhanceExp(MG_CG_NOTIFY_ENHANCE_ROLE_EXP kMessage) => throw new NotImplementedException("fight issue");
    public void ExecutePaySkillItem(MG_CG_NOTIFY_PAY_SKILL_ITEM kMessage) => throw new NotImplementedException("fight issue");
    public void ExecuteUpdateSkillPos(MG_CG_NOTIFY_UPDATE_SKILL_POS kMessage) => throw new NotImplementedException("fight issue");
    public void ExecuteSellSkill(MG_CG_NOTIFY_SELL_SKILL kMessage) => throw new NotImplementedException("fight issue");
    public void ExecuteSwitchLockShop(MG_CG_NOTIFY_SWITCH_LOCK_SHOP kMessage) => throw new NotImplementedException("fight issue");
    public void ExecuteUserExitFight(MG_CG_NOTIFY_USER_EXIT_FIGHT kMessage) => throw new NotImplementedException("fight issue");
    public void ExecuteUserPauseFight(MG_CG_RLT_PAUSE_FIGHT kMessage) => throw new NotImplementedException("fight issue");
}

public class FightRoleItem
{
    public long m_iRoleID;
    public int m_iRank;
    public bool m_bAutoLineUp;
    public Dictionary<int, ST_ROLE_SKILL_ITEM> m_kMaxPropSkillItemDict = new Dictionary<int, ST_ROLE_SKILL_ITEM>();
    public List<FightRoleSkillItem> LineUpRoleSkillItemList = new List<FightRoleSkillItem>();
}
