/*
 * A shackle effect that adds one layer to the role's shackle count on activation and interrupts
 * chanting ULTRAACTIVE skill actions; InValidEffect removes the layer.
 */
using Common;
using System;

/// <summary>
/// 束缚作用（只能通过物攻解除，念诵技能可被打断）
/// </summary>
[Serializable]
public class SkillEffectShackles : SkillEffectBase
{
    public SkillEffectShackles(int iDuringTick, Config_SkillEffect_Object kObject, SKILL_RELEASE_TYPE kSkillReleaseType, Int64 iSkillLogicID, Int64 iLogicID)
       : base(iDuringTick, kObject, kSkillReleaseType, iSkillLogicID, iLogicID)
    {
    }
    public override void ValidEffect(FightRoleSkillItem kRoleSkillItem, Int64 iAttackLogicID, int iCurrentTick, System.Random kRandom)
    {
        if (!CheckCanValid(iCurrentTick, kRandom))
        {
            return;
        }
        // A repeat activation while the effect is active returns early, so one instance never adds
        // more than one layer.
        if (m_bValid)
        {
            return;
        }
        m_bValid = true;
        //标记层数
        kRoleSkillItem.m_iShacklesLayer++;

        //中断念诵技能
        bool bIsBreak = false;
        // bIsBreak turns true on the first interrupted action, and the broadcast then carries 1;
        // with no interrupted action it carries -1.
        for (int index = 0; index < kRoleSkillItem.m_kSkillActionItemList.Count; index++)
        {
            FightRoleSkillActionItem kItem = kRoleSkillItem.m_kSkillActionItemList[index];
            if (kItem == null)
                continue;

            // This is the same filter as disarm: only chanting ULTRAACTIVE actions are stopped,
            // and ACTIVE actions keep chanting.
            if (kItem.m_kObject.iSkillReleaseType != (int)SKILL_RELEASE_TYPE.ULTRAACTIVE
                || !kItem.m_bIsChant)
            {
                continue;
            }

            kItem.m_bIsChant = false;
            bIsBreak = true;
        }

        //通知效果
        EventLib.Broadcast(FightEvent.FightRecord_VaildSkillEffect, m_iReleaseLogicID, kRoleSkillItem, iAttackLogicID, m_kReleaseType, m_kObject, bIsBreak ? 1 : -1);
    }
    public override void InValidEffect(FightRoleSkillItem kRoleSkillItem)
    {
        m_bValid = false;

        //标记层数
        kRoleSkillItem.m_iShacklesLayer--;
    }
}
