/*
 * A disarm effect that adds one layer to the role's disarm count on activation and interrupts
 * chanting ULTRAACTIVE skill actions; InValidEffect removes the layer.
 */
using Common;
using System;

/// <summary>
/// 缴械作用（只能通过物理攻击解除，宝典技能和念诵技能不可中断）
/// </summary>
[Serializable]
public class SkillEffectDisarm : SkillEffectBase
{
    public SkillEffectDisarm(int iDuringTick, Config_SkillEffect_Object kObject, SKILL_RELEASE_TYPE kSkillReleaseType, Int64 iSkillLogicID, Int64 iLogicID)
       : base(iDuringTick, kObject, kSkillReleaseType, iSkillLogicID, iLogicID)
    {
    }

    public override void ValidEffect(FightRoleSkillItem kRoleSkillItem, Int64 iAttackLogicID, int iCurrentTick, System.Random kRandom)
    {
        if (!CheckCanValid(iCurrentTick, kRandom))
        {
            return;
        }
        // An instance that is already active is not applied twice, so one instance adds at most
        // one layer until InValidEffect runs.
        if (m_bValid)
        {
            return;
        }
        m_bValid = true;
        //标记层数
        kRoleSkillItem.m_iDisarmLayer++;

        //中断技能
        bool bIsBreak = false;
        // Null entries are skipped. If at least one action is interrupted, bIsBreak ends true and
        // the broadcast below carries 1; otherwise it carries -1.
        for (int index = 0; index < kRoleSkillItem.m_kSkillActionItemList.Count; index++)
        {
            FightRoleSkillActionItem kItem = kRoleSkillItem.m_kSkillActionItemList[index];
            if (kItem == null)
                continue;

            // Only chanting ULTRAACTIVE actions are interrupted; ACTIVE actions and non-chanting
            // actions are left as they are.
            if (kItem.m_kObject.iSkillReleaseType != (int)SKILL_RELEASE_TYPE.ULTRAACTIVE
                || !kItem.m_bIsChant)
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
        kRoleSkillItem.m_iDisarmLayer--;
    }
}
