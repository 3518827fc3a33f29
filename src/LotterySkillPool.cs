/*
 * Implements the client-side skill-card lottery against a player's UserAsset. CheckLotteyDraw
 * validates a request: bag space, pool config, the discount counter and currency. ExcuteLotteyDraw
 * charges the cost, advances the discount and replacement counters, and draws. RealLotteyDraw uses
 * a random roll from 0 to 9999 to pick either a featured skill or a quality tier.
 * TryGetQuailtySkillItem then picks a skill of that tier from the table built by
 * InitSkillQualityDict, which must be called first, and may redraw if the skill belongs to
 * important groups. Per-pool counters live in the LotterySkillItemList entries fetched or created
 * by TryGetLotterySkillItem.
 */
using Protocol;
using System.Collections.Generic;
using Common;
using UnityEngine;

public static class LotterySkillPool
{
    /// <summary>
    /// Skill IDs grouped by quality; this stays null until InitSkillQualityDict runs.
    /// </summary>
    private static Dictionary<FIGHT_SKILL_QUALITY, List<int>> m_kQualitySkillDict;

    /// <summary>
    /// Returns the stored counter entry for the pool, or appends a new entry holding only the pool
    /// ID. It returns true in both cases.
    /// </summary>
    public static bool TryGetLotterySkillItem(UserAsset kUserAsset, int iPoolID, out ST_LOTTERY_SKILL_ITEM kOutLotterySkillItem)
    {
        //获取当前对应的卡池
        for (int i = 0; i < kUserAsset.m_kRoleDetailedData.LotterySkillItemList.Count; i++)
        {
            if (kUserAsset.m_kRoleDetailedData.LotterySkillItemList[i].PoolID == iPoolID)
            {
                kOutLotterySkillItem = kUserAsset.m_kRoleDetailedData.LotterySkillItemList[i];
                return true;
            }
        }
        kOutLotterySkillItem = new ST_LOTTERY_SKILL_ITEM();
        kOutLotterySkillItem.PoolID = iPoolID;
        kUserAsset.m_kRoleDetailedData.LotterySkillItemList.Add(kOutLotterySkillItem);
        return true;
    }

    /// <summary>
    /// 初始化技能品质字典
    /// </summary>
    public static void InitSkillQualityDict()
    {
        m_kQualitySkillDict = new Dictionary<FIGHT_SKILL_QUALITY, List<int>>();
        foreach (var kObject in Config_Skill.Instance.m_kAllObject)
        {
            List<int> kOutSkillIdList;
            // Each skill's iQuality is cast to the enum. Skills are appended in the order
            // Config_Skill enumerates them, and that order fixes the indices
            // TryGetQuailtySkillItem draws from.
            if (!m_kQualitySkillDict.TryGetValue((FIGHT_SKILL_QUALITY)kObject.Value.iQuality, out kOutSkillIdList))
            {
                kOutSkillIdList = new List<int>();
                kOutSkillIdList.Add(kObject.Value.iID);
                m_kQualitySkillDict.Add((FIGHT_SKILL_QUALITY)kObject.Value.iQuality, kOutSkillIdList);
            }
            else
            {
                kOutSkillIdList.Add(kObject.Value.iID);
            }
        }
    }

    /// <summary>
    /// Returns true only when every check passes and the pool entry's DiscountCount equals
    /// iDiscountCount. If the counts differ, it logs an error and returns false even when the funds
    /// are enough.
    /// </summary>
    public static bool CheckLotteyDraw(UserAsset kUserAsset, int iPoolID, int iCount, int iDiscountCount)
    {
        if (kUserAsset.m_kRoleDetailedData.SkillItemList.Count + iCount > SkillItemsHelper.m_iMaxSkillList)
        {
            //提示卡背包已满 并无法抽卡
            EventLib.Broadcast(UserAsset_Event.NormalHint, "卡包已满");
            return false;
        }
        Config_LotterySkillPool_Object kObject = Config_LotterySkillPool.Instance.Get(iPoolID);
        if (kObject == null)
        {
            LoggerLib.Error(string.Format("配置缺失 Config_LotterySkillPool{0}", iPoolID));
            return false;
        }
        ST_LOTTERY_SKILL_ITEM kOutLotterySkillItem;
        TryGetLotterySkillItem(kUserAsset, iPoolID, out kOutLotterySkillItem);
        bool bOutInvalidCall = false;
        if (kOutLotterySkillItem.DiscountCount == iDiscountCount) //防止多次重复调用
        {
            bOutInvalidCall = true;
        }
        //检测当前货币是否足够
        if (kObject.kCostAsset != null)
        {
            // Batches of five or more cost m_fRabate times the base price. For example, with a
            // price of 100 and ten draws, 100 * 0.95 * 10 = 950 is checked.
            float fRate = iCount >= 5 ? m_fRabate : 1;
            if (iCount == 1)
            {
                if (kObject.kDiscountRatio != null && kObject.kDiscountRatio.Count > 0)
                {
                    // A discount window that has ended (a nonzero end tick already reached) resets
                    // the discount counter before the rate is looked up.
                    if (kOutLotterySkillItem.LastUpdateDiscountTime > 0 && kOutLotterySkillItem.LastUpdateDiscountTime <= TimerManager.Instance.Tick)
                    {
                        kOutLotterySkillItem.LastUpdateDiscountTime = 0;
                        kOutLotterySkillItem.DiscountCount = 0;
                    }
                    if (kOutLotterySkillItem.DiscountCount < kObject.kDiscountRatio.Count)
                    {
                        // A single draw is scaled by the next ratio, read as a percentage. For
                        // example, ratios [50, 80] with DiscountCount 0 give a rate of 0.5, so a
                        // price of 100 needs 50. Once DiscountCount reaches the list length, the
                        // full price applies.
                        fRate *= kObject.kDiscountRatio[kOutLotterySkillItem.DiscountCount] / 100f;
                    }
                }
            }

            // kCostAsset is a flat list of (asset ID, amount) pairs, so an odd length is rejected.
            if (kObject.kCostAsset.Count % 2 != 0)
            {
                LoggerLib.Error(string.Format("配置错误 Config_LotterySkillPool kCostAsset{0}", iPoolID));
                return false;
            }
            for (int i = 0; i < kObject.kCostAsset.Count; i += 2)
            {
                // The required amount is truncated toward zero when it is passed as an int.
                float fOutNum = kObject.kCostAsset[i + 1] * fRate * iCount;
                //检测抽取所消耗的货币是否足够
                if (!AssetItemsHelper.CheckAssetItemIsEnough(kUserAsset, kObject.kCostAsset[i], (int)fOutNum, true))
                {
                    return false;
                }
            }
        }
        if (kOutLotterySkillItem.DiscountCount == iDiscountCount) //防止多次重复调用
        {
            bOutInvalidCall = true;
        }
        if (!bOutInvalidCall)
        {
            LoggerLib.Error(string.Format("抽卡次数异常 iDiscountCount {0}", iDiscountCount));
        }
        return bOutInvalidCall;
    }
    /// <summary>
    /// Charges one draw's cost, advances the pool's counters and returns the drawn item, or null if
    /// the pool config is missing. It does not repeat CheckLotteyDraw's bag-space or funds checks.
    /// </summary>
    public static ST_ROLE_SKILL_ITEM ExcuteLotteyDraw(UserAsset kUserAsset, int iPoolID, int iCount)
    {
        Config_LotterySkillPool_Object kObject = Config_LotterySkillPool.Instance.Get(iPoolID);
        if (kObject == null)
        {
            LoggerLib.Error(string.Format("配置缺失 Config_LotterySkillPool{0}", iPoolID));
            return null;
        }
        ST_LOTTERY_SKILL_ITEM kOutLotterySkillItem;
        TryGetLotterySkillItem(kUserAsset, iPoolID, out kOutLotterySkillItem);
        //扣除消耗的货币
        if (kObject.kCostAsset != null)
        {
            float fRate = iCount >= 5 ? m_fRabate : 1;
            if (iCount == 1)
            {
                if (kObject.kDiscountRatio != null && kObject.kDiscountRatio.Count > 0)
                {
                    if (kOutLotterySkillItem.DiscountCount < kObject.kDiscountRatio.Count)
                    {
                        fRate *= kObject.kDiscountRatio[kOutLotterySkillItem.DiscountCount] / 100f;
                    }
                }
                // The first single draw of a discount cycle opens the window, ending
                // iDiscountDuring * 60000 ticks from now. CheckLotteyDraw clears the counter once
                // that tick has passed.
                if (kObject.kDiscountRatio != null && kOutLotterySkillItem.DiscountCount == 0)//检测当前如果为第一次抽取需要重置时间.
                {
                    kOutLotterySkillItem.LastUpdateDiscountTime = TimerManager.Instance.Tick + kObject.iDiscountDuring * 60000;
                }
                // This counts every single draw, including those past the end of the ratio list.
                kOutLotterySkillItem.DiscountCount++;
            }

            for (int i = 0; i < kObject.kCostAsset.Count; i += 2)
            {
                // The amount deducted per asset is price times rate, truncated to an int; for
                // example, a price of 100 at a rate of 0.5 deducts 50.
                float fOutNum = kObject.kCostAsset[i + 1] * fRate;
                //扣除抽取所消耗的货币
                AssetItemsHelper.ExcuteReduceAssetItem(kUserAsset, kObject.kCostAsset[i], (int)fOutNum);
            }
        }
        // Every iReplaceCount-th draw from this pool comes from pool iReplaceID instead. For
        // example, with iReplaceCount 10, draws one to nine use this pool, and the tenth resets
        // the counter and uses the replacement pool.
        if (kObject.iReplaceCount > 0)
        {
            kOutLotterySkillItem.ReplaceCount++;
            if (kOutLotterySkillItem.ReplaceCount >= kObject.iReplaceCount)
            {
                kOutLotterySkillItem.ReplaceCount = 0; //重置替代次数
                return RealLotteyDraw(kUserAsset, kObject.iReplaceID);
            }
        }
        return RealLotteyDraw(kUserAsset, kObject);
    }
    /// <summary>
    /// Draws from another pool by ID without charging anything or changing that pool's counters.
    /// </summary>
    public static ST_ROLE_SKILL_ITEM RealLotteyDraw(UserAsset kUserAsset, int iPoolID)
    {
        Config_LotterySkillPool_Object kObject = Config_LotterySkillPool.Instance.Get(iPoolID);
        if (kObject == null)
        {
            LoggerLib.Error(string.Format("配置缺失 Config_LotterySkillPool{0}", iPoolID));
            return null;
        }
        return RealLotteyDraw(kUserAsset, kObject);
    }
    public static ST_ROLE_SKILL_ITEM RealLotteyDraw(UserAsset kUserAsset, Config_LotterySkillPool_Object kObject)
    {
        //抽取卡片
        int iProp = kUserAsset.m_kRandomSeed.Next(0, 10000);
        if (kObject.kSpecialSkillUpProp != null)
        {
            // kSpecialSkillUpProp holds (skill ID, cumulative upper bound) pairs, and each range
            // starts where the previous one ended. For example, [101, 50, 102, 150] gives skill
            // 101 for rolls 0-49 and skill 102 for rolls 50-149.
            if (kObject.kSpecialSkillUpProp.Count % 2 != 0)
            {
                LoggerLib.Error(string.Format("配置错误 Config_LotterySkillPool kSpecialSkillUpProp{0}", kObject.iID));
                return null;
            }
            int iMinProp = 0;
            for (int i = 0; i < kObject.kSpecialSkillUpProp.Count; i += 2)
            {
                int iSkillId = kObject.kSpecialSkillUpProp[i];
                int iMaxProp = kObject.kSpecialSkillUpProp[i + 1];
                if (iProp >= iMinProp && iProp < iMaxProp) //在区间内 则立刻返回
                {
                    return SkillItemsHelper.ExcuteLotteryDrawSkillItem(kUserAsset, iSkillId);
                }
                iMinProp = iMaxProp; //修改最小值
            }
            // With no featured hit, a fresh roll is used for the tier choice, so the featured
            // ranges do not shift the tier odds.
            iProp = kUserAsset.m_kRandomSeed.Next(0, 10000);
        }
        // Tier thresholds are cumulative and inclusive, checked from orange down. For example,
        // with orange at 100 and purple at 600, rolls 0-100 give orange and 101-600 give purple;
        // any roll above the white threshold gives gray.
        if (iProp <= kObject.iOrangeSkillProp)
        {
            return TryGetQuailtySkillItem(kUserAsset, FIGHT_SKILL_QUALITY.Orange);
        }
        else if (iProp <= kObject.iPurpleSkillProp)
        {
            return TryGetQuailtySkillItem(kUserAsset, FIGHT_SKILL_QUALITY.Purple);
        }
        else if (iProp <= kObject.iBlueSkillProp)
        {
            return TryGetQuailtySkillItem(kUserAsset, FIGHT_SKILL_QUALITY.Blue);
        }
        else if (iProp <= kObject.iGreenSkillProp)
        {
            return TryGetQuailtySkillItem(kUserAsset, FIGHT_SKILL_QUALITY.Green);
        }
        else if (iProp <= kObject.iWhiteSkillProp)
        {
            return TryGetQuailtySkillItem(kUserAsset, FIGHT_SKILL_QUALITY.White);
        }
        else
        {
            return TryGetQuailtySkillItem(kUserAsset, FIGHT_SKILL_QUALITY.Gray);
        }
    }
    public static ST_ROLE_SKILL_ITEM TryGetQuailtySkillItem(UserAsset kUserAsset, FIGHT_SKILL_QUALITY kQuailty)
    {
        List<int> kOutSkillIdList;
        // A tier with no configured skills logs an error and yields null.
        if (!m_kQualitySkillDict.TryGetValue(kQuailty, out kOutSkillIdList))
        {
            LoggerLib.Error(string.Format("配置错误 没有{0}卡", kQuailty));
            return null;
        }
        int iProp = kUserAsset.m_kRandomSeed.Next(0, 10000);
        // The index is the roll modulo the list size; for example, a roll of 1234 with 7 skills
        // picks index 2.
        int iIndex = iProp % kOutSkillIdList.Count;
        int iSkillId = kOutSkillIdList[iIndex];
        if (!SkillItemsHelper.CheckIsSkillItemOwn(kUserAsset, iSkillId))//如果玩家已拥有该卡片 则无需判定 并按照原本概率进行插入
        {
            // For an unowned skill, each of up to four groups that SkillItemsHelper marks as
            // important subtracts its weight from the roll. If the roll falls to zero or below,
            // the whole pick is redone recursively. For example, a roll of 1234 with iProp1 2000
            // leaves -766, so a new skill is drawn.
            Config_SkillGroup_Object kObject = Config_SkillGroup.Instance.Get(iSkillId);
            if (kObject == null)
            {
                LoggerLib.Error(string.Format("配置缺失 Config_SkillGroup:{0}", iSkillId));
                return null;
            }
            if (SkillItemsHelper.CheckIsSkillGroupImportant(kUserAsset, kObject.kGroup1, iSkillId))
            {
                iProp -= kObject.iProp1;
                if (iProp <= 0)
                {
                    return TryGetQuailtySkillItem(kUserAsset, kQuailty);
                }
            }
            if (SkillItemsHelper.CheckIsSkillGroupImportant(kUserAsset, kObject.kGroup2, iSkillId))
            {
                iProp -= kObject.iProp2;
                if (iProp <= 0)
                {
                    return TryGetQuailtySkillItem(kUserAsset, kQuailty);
                }
            }
            if (SkillItemsHelper.CheckIsSkillGroupImportant(kUserAsset, kObject.kGroup3, iSkillId))
            {
                iProp -= kObject.iProp3;
                if (iProp <= 0)
                {
                    return TryGetQuailtySkillItem(kUserAsset, kQuailty);
                }
            }
            if (SkillItemsHelper.CheckIsSkillGroupImportant(kUserAsset, kObject.kGroup4, iSkillId))
            {
                iProp -= kObject.iProp4;
                if (iProp <= 0)
                {
                    return TryGetQuailtySkillItem(kUserAsset, kQuailty);
                }
            }
        }
        // Owned skills, and unowned ones whose roll stays above zero after every subtraction, are
        // granted here.
        return SkillItemsHelper.ExcuteLotteryDrawSkillItem(kUserAsset, iSkillId);
    }
    /// <summary>
    /// Multiplier for batches of five or more draws. It is public and static, so changing it
    /// affects both the check and the charge.
    /// </summary>
    public static float  m_fRabate = 0.95f;
}
