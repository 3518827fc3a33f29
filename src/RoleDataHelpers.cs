/*
 * These static helpers apply server-sent changes to a UserAsset's role data: profile fields,
 * experience and level, asset item counts, owned skill items and finished guides. Each Excute
 * method changes m_kRoleDetailedData in place, and many of them log the new value. Some also
 * broadcast an event carrying a config id, a logic id or a count. ExcuteRoleAsset fills in missing
 * detailed data, CareerInfo and UserSetting, and the other helpers dereference m_kRoleDetailedData
 * without a null check, so it has to run before them. Items and skills are found by a linear
 * search over their lists.
 */
using System;
using System.Collections.Generic;
using Common;
using Protocol;

public static class UserHelper
{
    /// <summary>
    /// Experience a role needs per level: a level-N role needs N times this to reach N + 1.
    /// </summary>
    public static int m_iLevelExp = 100;

    /// <summary>
    /// Takes the role data from the game server; the role's seed drives its lottery draws.
    /// </summary>
    public static void ExcuteRoleAsset(UserAsset kUserAsset, DB_ROLE_INFO kRoleInfo)
    {
        kUserAsset.m_iRoleID = kRoleInfo.RoleID;
        kUserAsset.m_kRoleName = kRoleInfo.RoleName;
        // Missing detailed data, career info or user setting is replaced with an empty object, so
        // later reads need no null checks.
        kUserAsset.m_kRoleDetailedData = kRoleInfo.DetailedData ?? new DB_ROLE_DETAILED_DATA();
        kUserAsset.m_kRoleDetailedData.CareerInfo = kUserAsset.m_kRoleDetailedData.CareerInfo ?? new DB_CAREER_INFO();
        kUserAsset.m_kRoleDetailedData.UserSetting = kUserAsset.m_kRoleDetailedData.UserSetting ?? new DB_USER_SETTING();
        // With a fixed seed, this Random gives the same sequence of values every time it is built.
        kUserAsset.m_kRandomSeed = new Random(kRoleInfo.RandomSeed);
        // The rank is computed here from the stored score.
        kUserAsset.ScoreRaceRank = ScoreRaceHelper.CalScoreRaceRank(kUserAsset.m_kRoleDetailedData.ScoreRaceRankScore);
    }

    public static void ExcuteUpdateRoleExp(UserAsset kUserAsset, int iExp)
    {
        DB_ROLE_DETAILED_DATA kData = kUserAsset.m_kRoleDetailedData;
        // A level below 1 is raised to 1 first, so each step of the loop costs at least
        // m_iLevelExp. A negative iExp lowers Exp but never lowers Level.
        kData.Level = Math.Max(kData.Level, 1);
        kData.Exp += iExp;
        // Leftover experience carries through several levels. Level 2 with 150 exp that gains 300
        // has 450. It pays 200 to reach level 3, and the remaining 250 is below 300, so it stops
        // at level 3 with 250.
        while (kData.Exp >= kData.Level * m_iLevelExp)
        {
            kData.Exp -= kData.Level * m_iLevelExp;
            kData.Level++;
        }
        LoggerLib.Info($"角色等级 {kData.Level} 经验 {kData.Exp}");
    }

    public static void ExcuteChangeRoleName(UserAsset kUserAsset, string kRoleName)
    {
        kUserAsset.m_kRoleName = kRoleName;
        LoggerLib.Info("角色名 " + kRoleName);
    }

    public static void ExcuteChangeCharacterID(UserAsset kUserAsset, int iCharacterID)
    {
        kUserAsset.m_kRoleDetailedData.CharacterID = iCharacterID;
        LoggerLib.Info("角色形象 " + iCharacterID);
    }

    public static void ExcuteCharacterHeadIconID(UserAsset kUserAsset, int iHeadIconID)
    {
        kUserAsset.m_kRoleDetailedData.CharacterHeadIconID = iHeadIconID;
        LoggerLib.Info("头像 " + iHeadIconID);
    }

    public static void ExcuteCharacterFrameID(UserAsset kUserAsset, int iFrameID)
    {
        kUserAsset.m_kRoleDetailedData.CharacterFrameID = iFrameID;
        LoggerLib.Info("头像框 " + iFrameID);
    }

    /// <summary>
    /// Slots before iIndex that were never set read 0.
    /// </summary>
    public static void ExcuteChangeShowAchieveID(UserAsset kUserAsset, int iIndex, int iConfigID)
    {
        // A negative index is logged and the call does nothing.
        if (iIndex < 0)
        {
            LoggerLib.Error("Logic Error! index " + iIndex);
            return;
        }
        var kList = kUserAsset.m_kRoleDetailedData.ShowAchieveIDList;
        // The list is padded with zeros up to iIndex. For example, index 2 on an empty list adds
        // three zeros, and then slot 2 is set.
        while (kList.Count <= iIndex)
            kList.Add(0);
        kList[iIndex] = iConfigID;
        LoggerLib.Info("展示成就 " + string.Join(",", kList));
    }
}

public static class AssetItemsHelper
{
    public static int GetAssetItemCount(UserAsset kUserAsset, int iConfigID)
    {
        // The first item with this config id decides the result, and 0 is returned when there is
        // none.
        foreach (ST_ASSET_ITEM kItem in kUserAsset.m_kRoleDetailedData.AssetItemList)
        {
            if (kItem.ConfigID == iConfigID)
                return kItem.Count;
        }
        return 0;
    }

    /// <summary>
    /// Short with bHint broadcasts AssetItemHint with the item's config id.
    /// </summary>
    public static bool CheckAssetItemIsEnough(UserAsset kUserAsset, int iConfigID, int iCount, bool bHint)
    {
        // A requested count of zero or less is always enough.
        if (GetAssetItemCount(kUserAsset, iConfigID) >= iCount)
            return true;
        if (bHint)
            EventLib.Broadcast(AssetItemsHelper_Event.AssetItemHint, iConfigID);
        return false;
    }

    public static void ExcuteReduceAssetItem(UserAsset kUserAsset, int iConfigID, int iCount)
    {
        // The amount removed is capped at the current count, so removing 5 from 3 removes 3. An
        // item that is not held gets a new entry with count 0 through the add below.
        ExcuteAddAssetItemCount(kUserAsset, iConfigID, -Math.Min(iCount, GetAssetItemCount(kUserAsset, iConfigID)));
    }

    public static void ExcuteAddAssetItemCount(UserAsset kUserAsset, int iConfigID, int iCount)
    {
        var kList = kUserAsset.m_kRoleDetailedData.AssetItemList;
        ST_ASSET_ITEM kItem = null;
        // The loop keeps the last entry with this config id. A new entry is added only when none
        // exists.
        foreach (ST_ASSET_ITEM kOne in kList)
        {
            if (kOne.ConfigID == iConfigID)
                kItem = kOne;
        }
        if (kItem == null)
        {
            kItem = new ST_ASSET_ITEM { ConfigID = iConfigID };
            kList.Add(kItem);
        }
        // A negative iCount lowers the count. ExcuteReduceAssetItem is the path that caps the
        // amount.
        kItem.Count += iCount;
        // The log shows the config's name, or the bare id when no config is found.
        LoggerLib.Info($"{Config_AssetItem.Instance.Get(iConfigID)?.kName ?? iConfigID.ToString()} {kItem.Count}");
    }
}

public static class SkillItemsHelper
{
    public static int m_iMaxSkillList = 200;

    /// <summary>
    /// Returns the first skill with this logic id, or logs an error and returns null. Every caller
    /// below returns early or skips the id on null.
    /// </summary>
    private static ST_ROLE_SKILL_ITEM find(UserAsset kUserAsset, long iSkillLogicID)
    {
        foreach (ST_ROLE_SKILL_ITEM kItem in kUserAsset.m_kRoleDetailedData.SkillItemList)
        {
            if (kItem.LogicID == iSkillLogicID)
                return kItem;
        }
        LoggerLib.Error("找不到技能 " + iSkillLogicID);
        return null;
    }

    private static void logSkill(string kWhat, ST_ROLE_SKILL_ITEM kItem)
    {
        LoggerLib.Info($"{kWhat} {kItem.ConfigID} 等级{kItem.Level} 阶{kItem.Stage} 经验{kItem.Exp} 数量{kItem.Count}{(kItem.IsLock ? " 锁定" : "")}");
    }

    public static bool CheckIsSkillItemOwn(UserAsset kUserAsset, int iSkillConfigID)
    {
        foreach (ST_ROLE_SKILL_ITEM kItem in kUserAsset.m_kRoleDetailedData.SkillItemList)
        {
            if (kItem.ConfigID == iSkillConfigID)
                return true;
        }
        return false;
    }

    /// <summary>
    /// A group matters to a drawn skill when the user owns another skill of that group.
    /// </summary>
    public static bool CheckIsSkillGroupImportant(UserAsset kUserAsset, List<int> kGroup, int iSkillConfigID)
    {
        if (kGroup == null)
            return false;
        foreach (int iConfigID in kGroup)
        {
            // The drawn skill's own id is skipped, so owning only that skill does not make its
            // group matter.
            if (iConfigID != iSkillConfigID && CheckIsSkillItemOwn(kUserAsset, iConfigID))
                return true;
        }
        return false;
    }

    /// <summary>
    /// A skill already owned is counted to that item; a new one becomes a level 1 item.
    /// </summary>
    public static ST_ROLE_SKILL_ITEM ExcuteLotteryDrawSkillItem(UserAsset kUserAsset, int iSkillConfigID)
    {
        // Ownership is matched by config id, so repeated draws raise Count on one item and never
        // add a second item for the same config.
        foreach (ST_ROLE_SKILL_ITEM kOwn in kUserAsset.m_kRoleDetailedData.SkillItemList)
        {
            if (kOwn.ConfigID == iSkillConfigID)
            {
                kOwn.Count++;
                logSkill("技能", kOwn);
                return kOwn;
            }
        }
        // A new item gets a fresh logic id from IDGenerater and starts at level 1, stage 1, with
        // one copy.
        var kItem = new ST_ROLE_SKILL_ITEM { LogicID = IDGenerater.NextID(), ConfigID = iSkillConfigID, Level = 1, Stage = 1, Count = 1 };
        kUserAsset.m_kRoleDetailedData.SkillItemList.Add(kItem);
        logSkill("新技能", kItem);
        return kItem;
    }

    public static void ExcuteUpdateSkillItemExp(UserAsset kUserAsset, long iSkillLogicID, int iExp)
    {
        ST_ROLE_SKILL_ITEM kItem = find(kUserAsset, iSkillLogicID);
        if (kItem == null)
            return;
        // Experience is only added here. Levelling up is the separate ExcuteUpdateSkillItemLevel.
        kItem.Exp += iExp;
        logSkill("技能经验", kItem);
    }

    public static void ExcuteUpdateSkillItemLevel(UserAsset kUserAsset, long iSkillLogicID)
    {
        ST_ROLE_SKILL_ITEM kItem = find(kUserAsset, iSkillLogicID);
        if (kItem == null)
            return;
        kItem.Level++;
        logSkill("技能升级", kItem);
        // The event carries the skill's logic id. The stage event below does the same.
        EventLib.Broadcast(SkillItemsHelper_Event.SkillLevelUp, iSkillLogicID);
    }

    public static void ExcuteUpdateSkillItemStage(UserAsset kUserAsset, long iSkillLogicID)
    {
        ST_ROLE_SKILL_ITEM kItem = find(kUserAsset, iSkillLogicID);
        if (kItem == null)
            return;
        kItem.Stage++;
        logSkill("技能升阶", kItem);
        EventLib.Broadcast(SkillItemsHelper_Event.SkillStageUp, iSkillLogicID);
    }

    /// <summary>
    /// Takes iCount copies off the item; the item goes when none is left.
    /// </summary>
    public static void ExcuteDecomposeSkillItem(UserAsset kUserAsset, long iSkillLogicID, int iCount)
    {
        ST_ROLE_SKILL_ITEM kItem = find(kUserAsset, iSkillLogicID);
        if (kItem == null)
            return;
        // Decomposing more copies than are held still removes the item: 3 copies minus 5 gives -2,
        // and the item goes.
        kItem.Count -= iCount;
        logSkill("技能分解", kItem);
        if (kItem.Count <= 0)
            kUserAsset.m_kRoleDetailedData.SkillItemList.Remove(kItem);
    }

    public static void ExcuteResolveSkillItem(UserAsset kUserAsset, IList<long> kSkillLogicIDList)
    {
        // Each listed skill is removed whole, whatever its Count. Ids that are not found are
        // logged by find and skipped.
        foreach (long iSkillLogicID in kSkillLogicIDList)
        {
            ST_ROLE_SKILL_ITEM kItem = find(kUserAsset, iSkillLogicID);
            if (kItem != null)
            {
                kUserAsset.m_kRoleDetailedData.SkillItemList.Remove(kItem);
                logSkill("技能分解", kItem);
            }
        }
        // The event carries the number of ids requested, including any that were not found.
        EventLib.Broadcast(SkillItemsHelper_Event.SkillResolve, kSkillLogicIDList.Count);
    }

    public static void ExcuteLockSkillItem(UserAsset kUserAsset, long iSkillLogicID, bool bIsLock)
    {
        ST_ROLE_SKILL_ITEM kItem = find(kUserAsset, iSkillLogicID);
        if (kItem == null)
            return;
        kItem.IsLock = bIsLock;
        logSkill("技能锁定", kItem);
    }
}

public static class GuideHelper
{
    public static bool CheckIsCompleteGuide(UserAsset kUserAsset, USER_GUIDE_TYPE kGuideType)
    {
        return kUserAsset.m_kRoleDetailedData.CompleteGuideList.Contains(kGuideType);
    }

    public static void ExcuteCompleteGuide(UserAsset kUserAsset, USER_GUIDE_TYPE kGuideType)
    {
        // Completing a guide twice adds it only once, but it is logged both times.
        if (!CheckIsCompleteGuide(kUserAsset, kGuideType))
            kUserAsset.m_kRoleDetailedData.CompleteGuideList.Add(kGuideType);
        LoggerLib.Info("完成引导 " + kGuideType);
    }
}
