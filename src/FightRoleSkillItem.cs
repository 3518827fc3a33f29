using System;
using System.Collections.Generic;

public class SkillActionConfig
{
    public int iSkillReleaseType;
}

public class FightRoleSkillActionItem
{
    public SkillActionConfig m_kObject;
    public bool m_bIsChant;
}

/// <summary>
/// A skill on a fight role: its HP and the layers of the effects that act on it.
/// </summary>
public class FightRoleSkillItem
{
    public long m_iLogicID;
    public int m_iConfigID;
    public int m_iStarLevel;
    public int m_iCurrentHP;
    public int m_iSilentLayer;
    public int m_iDisarmLayer;
    public int m_iShacklesLayer;
    public int m_iIncapacitatedLayer;
    public int m_iImmuneLayer;
    public int m_iForbidCureLayer;
    public List<FightRoleSkillActionItem> m_kSkillActionItemList = new List<FightRoleSkillActionItem>();

    public bool IsForbidCure => throw new NotImplementedException("skill effects issue");

    public int CostHP(int iValue) => throw new NotImplementedException("skill effects issue");
}

public abstract class SkillEffectBase
{
    public bool m_bValid;
    public Config_SkillEffect_Object m_kObject;
    public SKILL_RELEASE_TYPE m_kReleaseType;
    public long m_iReleaseLogicID;
    public long m_iLogicID;

    protected SkillEffectBase(int iDuringTick, Config_SkillEffect_Object kObject, SKILL_RELEASE_TYPE kSkillReleaseType, long iSkillLogicID, long iLogicID)
    {
        m_kObject = kObject;
        m_kReleaseType = kSkillReleaseType;
        m_iReleaseLogicID = iSkillLogicID;
        m_iLogicID = iLogicID;
    }

    public int RealEffectValue => throw new NotImplementedException("skill effects issue");

    public bool CheckCanValid(int iCurrentTick, Random kRandom) => throw new NotImplementedException("skill effects issue");

    public abstract void ValidEffect(FightRoleSkillItem kRoleSkillItem, long iAttackLogicID, int iCurrentTick, Random kRandom);

    public abstract void InValidEffect(FightRoleSkillItem kRoleSkillItem);
}
