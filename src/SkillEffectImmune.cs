/*
 * An immunity effect that adds one layer to the role's immune count while active, records the
 * activation with RealEffectValue, and removes the layer in InValidEffect.
 */
using Common;
using System;

/// <summary>
/// 技能效果-免疫作用（有效则触发）
/// </summary>
[Serializable]
public class SkillEffectImmune : SkillEffectBase
{
    public SkillEffectImmune(int iDuringTick, Config_SkillEffect_Object kObject, SKILL_RELEASE_TYPE kSkillReleaseType, Int64 iSkillLogicID, Int64 iLogicID)
       : base(iDuringTick, kObject, kSkillReleaseType, iSkillLogicID, iLogicID)
    {
    }
    public override void ValidEffect(FightRoleSkillItem kRoleSkillItem, Int64 iAttackLogicID, int iCurrentTick, System.Random kRandom)
    {
        if (!CheckCanValid(iCurrentTick, kRandom))
        {
            return;
        }
        // Without this guard, a second activation of the same instance would add a second layer
        // that one InValidEffect call would not remove.
        if (m_bValid)
        {
            return;
        }
        m_bValid = true;
        kRoleSkillItem.m_iImmuneLayer++;
        EventLib.Broadcast(FightEvent.FightRecord_VaildSkillEffect, m_iReleaseLogicID, kRoleSkillItem, iAttackLogicID, m_kReleaseType, m_kObject, RealEffectValue);
    }
    public override void InValidEffect(FightRoleSkillItem kRoleSkillItem)
    {
        m_bValid = false;
        // This lowers the count by one, matching the single layer this instance added.
        kRoleSkillItem.m_iImmuneLayer--;
    }
}
