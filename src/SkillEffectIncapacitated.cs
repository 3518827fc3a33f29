/*
 * An incapacitation effect that adds one layer to the role's incapacitated count and interrupts
 * every chanting skill action, whatever its release type; InValidEffect removes the layer.
 */
using Common;
using System;

/// <summary>
/// 无能作用（有效的则停止自动释放技能，战斗结束之后，自动解除无能状态）
/// </summary>
[Serializable]
public class SkillEffectIncapacitated : SkillEffectBase
{
    public SkillEffectIncapacitated(int iDuringTick, Config_SkillEffect_Object kObject, SKILL_RELEASE_TYPE kSkillReleaseType, Int64 iSkillLogicID, Int64 iLogicID)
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
        //标记层数
        kRoleSkillItem.m_iIncapacitatedLayer++;

        //中断念诵技能
        bool bIsBreak = false;
        // Null slots are skipped. The broadcast sends 1 when at least one chant was interrupted
        // and -1 otherwise, so two chanting actions give 1 and none gives -1.
        for (int index = 0; index < kRoleSkillItem.m_kSkillActionItemList.Count; index++)
        {
            FightRoleSkillActionItem kItem = kRoleSkillItem.m_kSkillActionItemList[index];
            if (kItem == null)
                continue;

            // Unlike disarm, shackles and silence, this effect applies no release-type filter, so
            // any chanting action is stopped.
            if (!kItem.m_bIsChant)
            {
                continue;
            }

            bIsBreak = true;
            kItem.m_bIsChant = false;
        }

        //通知效果
        EventLib.Broadcast(FightEvent.FightRecord_VaildSkillEffect, m_iReleaseLogicID, kRoleSkillItem, iAttackLogicID, m_kReleaseType, m_kObject, bIsBreak ? 1 : -1);
    }
    public override void InValidEffect(FightRoleSkillItem kRoleSkillItem)
    {
        m_bValid = false;
        //标记层数
        kRoleSkillItem.m_iIncapacitatedLayer--;
    }
}
