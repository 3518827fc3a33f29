/*
 * A healing effect that adds RealEffectValue to the role's current HP each time it passes
 * CheckCanValid unless the role is under forbid-cure; for example, HP 50 with a value of 20
 * becomes 70.
 */
using Common;
using System;


/// <summary>
/// HP恢复作用（立即生效，生效之后，移除该作用）
/// </summary>
[Serializable]
public class SkillEffectIncreaseHP : SkillEffectBase
{
    public SkillEffectIncreaseHP(int iDuringTick, Config_SkillEffect_Object kObject, SKILL_RELEASE_TYPE kSkillReleaseType, Int64 iSkillLogicID, Int64 iLogicID)
        : base(iDuringTick, kObject, kSkillReleaseType, iSkillLogicID, iLogicID)
    {
    }
    public override void ValidEffect(FightRoleSkillItem kRoleSkillItem, Int64 iAttackLogicID, int iCurrentTick, System.Random kRandom)
    {
        if (!CheckCanValid(iCurrentTick, kRandom))
        {
            return;
        }

        // The flag is set before the forbid-cure check, so the effect counts as active even when
        // the heal is blocked.
        m_bValid = true;

        //判断禁止恢复层数
        if(kRoleSkillItem.IsForbidCure)
        {
            // A blocked heal is recorded as a ForbidCure state event for the role instead of a
            // skill-effect record, and HP stays unchanged.
            EventLib.Broadcast(FightEvent.FightRecord_State, SKILL_EFFECT_TYPE.ForbidCure, kRoleSkillItem.m_iLogicID);
        }
        else
        {
            //增加HP
            kRoleSkillItem.m_iCurrentHP += RealEffectValue;
            //通知效果
            EventLib.Broadcast(FightEvent.FightRecord_VaildSkillEffect, m_iReleaseLogicID, kRoleSkillItem, iAttackLogicID, m_kReleaseType, m_kObject, RealEffectValue);
        }
    }
    public override void InValidEffect(FightRoleSkillItem kRoleSkillItem)
    {
        m_bValid = false;
    }
}
