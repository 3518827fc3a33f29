/*
 * A dodge effect that, on activation, loads a dodge count from its config object and records that
 * count; InValidEffect clears only the active flag.
 */
using Common;
using System;

/// <summary>
/// 闪避作用（满足条件的才闪避）
/// </summary>
[Serializable]
public class SkillEffectDodge : SkillEffectBase
{
    public int m_iDodgeTimes;//可闪避的次数

    public SkillEffectDodge(int iDuringTick, Config_SkillEffect_Object kObject, SKILL_RELEASE_TYPE kSkillReleaseType, Int64 iSkillLogicID, Int64 iLogicID)
       : base(iDuringTick, kObject, kSkillReleaseType, iSkillLogicID, iLogicID)
    {
    }

    public override void ValidEffect(FightRoleSkillItem kRoleSkillItem, Int64 iAttackLogicID, int iCurrentTick, System.Random kRandom)
    {
        if (!CheckCanValid(iCurrentTick, kRandom))
        {
            return;
        }
        if (m_bValid)
        {
            return;
        }
        m_bValid = true;
        // The count is reset from iAppendEffectValue on every fresh activation, so a config value
        // of 2 gives 2 whatever was left before; nothing in this class decrements it.
        m_iDodgeTimes = m_kObject.iAppendEffectValue;
        
        EventLib.Broadcast(FightEvent.FightRecord_VaildSkillEffect, m_iReleaseLogicID, kRoleSkillItem, iAttackLogicID, m_kReleaseType, m_kObject, m_iDodgeTimes);

    }
    public override void InValidEffect(FightRoleSkillItem kRoleSkillItem)
    {
        m_bValid = false;
    }
}
