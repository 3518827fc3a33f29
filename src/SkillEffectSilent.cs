/*
 * A silence effect that adds one layer to the role's silence count on activation and interrupts
 * chanting ACTIVE skill actions. That is a different release type from the ULTRAACTIVE one that
 * disarm and shackles filter on. InValidEffect removes the layer.
 */
using Common;
using System;

/// <summary>
/// 技能效果-沉默作用（只能通过魔法攻击或特殊技能解除，念诵技能不可中断）
/// </summary>
[Serializable]
public class SkillEffectSilent : SkillEffectBase
{
    public SkillEffectSilent(int iDuringTick, Config_SkillEffect_Object kObject, SKILL_RELEASE_TYPE kSkillReleaseType, Int64 iSkillLogicID, Int64 iLogicID)
       : base(iDuringTick, kObject, kSkillReleaseType, iSkillLogicID, iLogicID)
    {
    }

    public override void ValidEffect(FightRoleSkillItem kRoleSkillItem, Int64 iAttackLogicID, int iCurrentTick, System.Random kRandom)
    {
        if (!CheckCanValid(iCurrentTick, kRandom))
        {
            return;
        }
        // An instance that is already active ignores further activations, keeping its contribution
        // to one layer.
        if (m_bValid)
        {
            return;
        }
        m_bValid = true;
        //标记层数
        kRoleSkillItem.m_iSilentLayer++;

        //中断念诵技能
        bool bIsBreak = false;
        // Null entries are skipped, and an ULTRAACTIVE action fails the type check below and keeps
        // chanting.
        for (int index = 0; index < kRoleSkillItem.m_kSkillActionItemList.Count; index++)
        {
            FightRoleSkillActionItem kItem = kRoleSkillItem.m_kSkillActionItemList[index];
            if (kItem == null)
                continue;

            //检查类型
            if (kItem.m_kObject.iSkillReleaseType != (int)SKILL_RELEASE_TYPE.ACTIVE)
            {
                continue;
            }
            //不可打断的检测
            if(!kItem.m_bIsChant)
            {
                continue;
            }

            // This line is reached only for a chanting ACTIVE action, and one such action is
            // enough for the broadcast to carry 1 instead of -1.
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
        kRoleSkillItem.m_iSilentLayer--;
    }
}
