/*
 * A forbid-cure effect that adds one layer to the role's forbid-cure count while active and
 * removes it in InValidEffect; SkillEffectIncreaseHP checks IsForbidCure before it heals.
 */
using Common;
using System;

/// <summary>
/// 禁止恢复作用（有效则触发）
/// </summary>
[Serializable]
public class SkillEffectForbidCure : SkillEffectBase
{
    public SkillEffectForbidCure(int iDuringTick, Config_SkillEffect_Object kObject, SKILL_RELEASE_TYPE kSkillReleaseType, Int64 iSkillLogicID, Int64 iLogicID)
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
        // Because of the m_bValid guard, one instance contributes at most one layer, while two
        // active instances give a count of 2.
        kRoleSkillItem.m_iForbidCureLayer++;

        EventLib.Broadcast(FightEvent.FightRecord_VaildSkillEffect, m_iReleaseLogicID, kRoleSkillItem, iAttackLogicID, m_kReleaseType, m_kObject, RealEffectValue);
    }
    public override void InValidEffect(FightRoleSkillItem kRoleSkillItem)
    {
        m_bValid = false;
        // This pairs with the single increment made in ValidEffect.
        kRoleSkillItem.m_iForbidCureLayer--;
    }
}
