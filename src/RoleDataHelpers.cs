using System;
using System.Collections.Generic;
using Protocol;

public static class UserHelper
{
    /// <summary>
    /// Takes the role data from the game server; the role's seed drives its lottery draws.
    /// </summary>
    public static void ExcuteRoleAsset(UserAsset kUserAsset, DB_ROLE_INFO kRoleInfo)
    {
        kUserAsset.m_iRoleID = kRoleInfo.RoleID;
        kUserAsset.m_kRoleName = kRoleInfo.RoleName;
        kUserAsset.m_kRoleDetailedData = kRoleInfo.DetailedData ?? new DB_ROLE_DETAILED_DATA();
        kUserAsset.m_kRoleDetailedData.CareerInfo = kUserAsset.m_kRoleDetailedData.CareerInfo ?? new DB_CAREER_INFO();
        kUserAsset.m_kRoleDetailedData.UserSetting = kUserAsset.m_kRoleDetailedData.UserSetting ?? new DB_USER_SETTING();
        kUserAsset.m_kRandomSeed = new Random(kRoleInfo.RandomSeed);
        kUserAsset.ScoreRaceRank = ScoreRaceHelper.CalScoreRaceRank(kUserAsset.m_kRoleDetailedData.ScoreRaceRankScore);
    }
    public static void ExcuteUpdateRoleExp(UserAsset kUserAsset, int iExp) => throw new NotImplementedException("role data messages issue");
    public static void ExcuteChangeRoleName(UserAsset kUserAsset, string kRoleName) => throw new NotImplementedException("role data messages issue");
    public static void ExcuteChangeCharacterID(UserAsset kUserAsset, int iCharacterID) => throw new NotImplementedException("role data messages issue");
    public static void ExcuteCharacterHeadIconID(UserAsset kUserAsset, int iHeadIconID) => throw new NotImplementedException("role data messages issue");
    public static void ExcuteCharacterFrameID(UserAsset kUserAsset, int iFrameID) => throw new NotImplementedException("role data messages issue");
    public static void ExcuteChangeShowAchieveID(UserAsset kUserAsset, int iIndex, int iConfigID) => throw new NotImplementedException("role data messages issue");
}

public static class AssetItemsHelper
{
    public static bool CheckAssetItemIsEnough(UserAsset kUserAsset, int iConfigID, int iCount, bool bHint) => throw new NotImplementedException("role data messages issue");
    public static void ExcuteReduceAssetItem(UserAsset kUserAsset, int iConfigID, int iCount) => throw new NotImplementedException("role data messages issue");
    public static void ExcuteAddAssetItemCount(UserAsset kUserAsset, int iConfigID, int iCount) => throw new NotImplementedException("role data messages issue");
}

public static class SkillItemsHelper
{
    public static int m_iMaxSkillList = 200;
    public static bool CheckIsSkillItemOwn(UserAsset kUserAsset, int iSkillConfigID) => throw new NotImplementedException("role data messages issue");
    public static bool CheckIsSkillGroupImportant(UserAsset kUserAsset, List<int> kGroup, int iSkillConfigID) => throw new NotImplementedException("role data messages issue");
    public static ST_ROLE_SKILL_ITEM ExcuteLotteryDrawSkillItem(UserAsset kUserAsset, int iSkillConfigID) => throw new NotImplementedException("role data messages issue");
    public static void ExcuteUpdateSkillItemExp(UserAsset kUserAsset, long iSkillLogicID, int iExp) => throw new NotImplementedException("role data messages issue");
    public static void ExcuteUpdateSkillItemLevel(UserAsset kUserAsset, long iSkillLogicID) => throw new NotImplementedException("role data messages issue");
    public static void ExcuteUpdateSkillItemStage(UserAsset kUserAsset, long iSkillLogicID) => throw new NotImplementedException("role data messages issue");
    public static void ExcuteDecomposeSkillItem(UserAsset kUserAsset, long iSkillLogicID, int iCount) => throw new NotImplementedException("role data messages issue");
    public static void ExcuteResolveSkillItem(UserAsset kUserAsset, IList<long> kSkillLogicIDList) => throw new NotImplementedException("role data messages issue");
    public static void ExcuteLockSkillItem(UserAsset kUserAsset, long iSkillLogicID, bool bIsLock) => throw new NotImplementedException("role data messages issue");
}

public static class GuideHelper
{
    public static bool CheckIsCompleteGuide(UserAsset kUserAsset, USER_GUIDE_TYPE kGuideType) => throw new NotImplementedException("role data messages issue");
    public static void ExcuteCompleteGuide(UserAsset kUserAsset, USER_GUIDE_TYPE kGuideType) => throw new NotImplementedException("role data messages issue");
}
