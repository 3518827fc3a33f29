/*
 * A skill effect that takes HP from the target role and broadcasts a fight-record event each time
 * it passes CheckCanValid.
 */
using Common;
using System;


/// <summary>
/// 扣除HP作用（有效的则移除，无效的继续）
/// </summary>
[Serializable]
public class SkillEffectDecreaseHP : SkillEffectBase
{
    public SkillEffectDecreaseHP(int iDuringTick, Config_SkillEffect_Object kObject, SKILL_RELEASE_TYPE kSkillReleaseType, Int64 iSkillLogicID, Int64 iLogicID)
       : base(iDuringTick, kObject, kSkillReleaseType, iSkillLogicID, iLogicID)
    {
    }
    public override void ValidEffect(FightRoleSkillItem kRoleSkillItem, Int64 iAttackLogicID, int iCurrentTick, System.Random kRandom)
    {
        if (!CheckCanValid(iCurrentTick, kRandom))
        {
            return;
        }
        // Unlike the status effects, this one has no m_bValid early return, so every call that
        // passes CheckCanValid takes HP again.
        m_bValid = true;
        int iRealyDecreaseHP = kRoleSkillItem.CostHP(RealEffectValue);

        // The recorded amount is CostHP's return value rather than RealEffectValue.
        EventLib.Broadcast(FightEvent.FightRecord_VaildSkillEffect, m_iReleaseLogicID, kRoleSkillItem, iAttackLogicID, m_kReleaseType, m_kObject, iRealyDecreaseHP);
    }
    public override void InValidEffect(FightRoleSkillItem kRoleSkillItem)
    {
        m_bValid = false;
    }
}
