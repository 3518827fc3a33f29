/*
 * An effect that only marks itself active and records RealEffectValue when it passes
 * CheckCanValid; it changes no role counter, and InValidEffect only clears the flag.
 */
using Common;
using System;


/// <summary>
/// 发动率作用（立即生效）
/// </summary>
[Serializable]
public class SkillEffectIntervene : SkillEffectBase
{
    public SkillEffectIntervene(int iDuringTick, Config_SkillEffect_Object kObject, SKILL_RELEASE_TYPE kSkillReleaseType, Int64 iSkillLogicID, Int64 iLogicID)
       : base(iDuringTick, kObject, kSkillReleaseType, iSkillLogicID, iLogicID)
    {
    }
    public override void ValidEffect(FightRoleSkillItem kRoleSkillItem, Int64 iAttackLogicID, int iCurrentTick, System.Random kRandom)
    {
        if (!CheckCanValid(iCurrentTick, kRandom))
        {
            return;
        }
        // Further activations of an instance that is already active are ignored, so each
        // activation broadcasts the record once.
        if (m_bValid)
        {
            return;
        }
        m_bValid = true;

        EventLib.Broadcast(FightEvent.FightRecord_VaildSkillEffect, m_iReleaseLogicID, kRoleSkillItem, iAttackLogicID, m_kReleaseType, m_kObject, RealEffectValue);
    }
    public override void InValidEffect(FightRoleSkillItem kRoleSkillItem)
    {
        m_bValid = false;
    }
}
