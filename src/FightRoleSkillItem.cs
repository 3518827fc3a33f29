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
    public int m_iPos;
    public bool m_bLineUp;
    public int m_iCurrentHP;
    public int m_iSilentLayer;
    public int m_iDisarmLayer;
    public int m_iShacklesLayer;
    public int m_iIncapacitatedLayer;
    public int m_iImmuneLayer;
    public int m_iForbidCureLayer;
    public List<FightRoleSkillActionItem> m_kSkillActionItemList = new List<FightRoleSkillActionItem>();

    public FightRoleSkillItem()
    {
    }

    public FightRoleSkillItem(Protocol.ST_FIGHT_SKILL_ITEM kSkill)
    {
        m_iLogicID = kSkill.LogicID;
        m_iConfigID = kSkill.ConfigID;
        m_iStarLevel = kSkill.StarLevel;
        m_iPos = kSkill.Pos;
        m_bLineUp = kSkill.IsLineUp;
    }

    /// <summary>
    /// Any forbid-cure layer blocks healing.
    /// </summary>
    public bool IsForbidCure => m_iForbidCureLayer > 0;

    /// <summary>
    /// Takes up to iValue HP, never below zero, and returns what was really taken.
    /// </summary>
    public int CostHP(int iValue)
    {
        int iCost = Math.Max(0, Math.Min(iValue, m_iCurrentHP));
        m_iCurrentHP -= iCost;
        return iCost;
    }
}

/// <summary>
/// An effect of a skill on a fight role's skill item. It lasts up to the tick it is given
/// (iDuringTick) and takes hold with its config's chance out of 10000 (iProp).
/// </summary>
public abstract class SkillEffectBase
{
    public int m_iDuringTick;
    public bool m_bValid;
    public Config_SkillEffect_Object m_kObject;
    public SKILL_RELEASE_TYPE m_kReleaseType;
    public long m_iReleaseLogicID;
    public long m_iLogicID;

    protected SkillEffectBase(int iDuringTick, Config_SkillEffect_Object kObject, SKILL_RELEASE_TYPE kSkillReleaseType, long iSkillLogicID, long iLogicID)
    {
        m_iDuringTick = iDuringTick;
        m_kObject = kObject;
        m_kReleaseType = kSkillReleaseType;
        m_iReleaseLogicID = iSkillLogicID;
        m_iLogicID = iLogicID;
    }

    public int RealEffectValue => m_kObject.iEffectValue;

    /// <summary>
    /// Past its last tick the effect no longer takes hold; within it, one draw decides the chance.
    /// </summary>
    public bool CheckCanValid(int iCurrentTick, Random kRandom)
    {
        if (iCurrentTick > m_iDuringTick)
            return false;
        return kRandom.Next(0, 10000) < m_kObject.iProp;
    }

    public abstract void ValidEffect(FightRoleSkillItem kRoleSkillItem, long iAttackLogicID, int iCurrentTick, Random kRandom);

    public abstract void InValidEffect(FightRoleSkillItem kRoleSkillItem);
}
