/// <summary>
/// Records a finished score race, updates the player's ratings, then grants rewards. A fight record
/// listing the lineup skills, with level and stage taken from m_kMaxPropSkillItemDict when present,
/// is appended first. Elo uses the expected-score formula: fight Elo 1600 against own 1400 gives
/// 1/(1+10^0.5)≈0.24, so a config Elo of 32 adds (int)(32×0.76)=24; both scores are floored at 0.
/// CalScoreRaceRank returns the ID of the last threshold reached in m_kAllObject.Values order, or
/// 0, and the change event is sent before the rank is stored. Experience and paired asset rewards
/// follow, and a false return leaves earlier updates in place.
/// </summary>
public static class ScoreRaceHelper
{
    public static bool ExcuteExitScoreRace(UserAsset kUserAsset, FightInstance kFightInstance, FightRoleItem kRoleItem, int iRewardConfigID)
    {
        Config_FightReward_Object kConfig = Config_FightReward.Instance.Get(iRewardConfigID);
        if (kConfig == null)
        {
            Common.LoggerLib.Error(string.Format("配置缺失 Config_FightReward{0}", iRewardConfigID));
            return false;
        }

        Protocol.ST_ROLE_FIGHT_RECORD_ITEM kRecord = new Protocol.ST_ROLE_FIGHT_RECORD_ITEM();
        kRecord.FightLogicID = kFightInstance.m_iFightLogicID;
        kRecord.FightConfigID = kFightInstance.m_iBattleID;
        kRecord.Rank = kRoleItem.m_iRank;
        kRecord.TickTime = Common.TimerManager.Instance.Tick;
        foreach (FightRoleSkillItem kSkillItem in kRoleItem.LineUpRoleSkillItemList)
        {
            Protocol.ST_SKILL_RECORD_ITEM kSkillRecord = new Protocol.ST_SKILL_RECORD_ITEM();
            kSkillRecord.ConfigID = kSkillItem.m_iConfigID;
            kSkillRecord.StarLevel = kSkillItem.m_iStarLevel;
            Protocol.ST_ROLE_SKILL_ITEM kMaxPropSkill;
            if (kRoleItem.m_kMaxPropSkillItemDict.TryGetValue(kSkillRecord.ConfigID, out kMaxPropSkill))
            {
                kSkillRecord.Level = kMaxPropSkill.Level;
                kSkillRecord.Stage = kMaxPropSkill.Stage;
            }
            kRecord.SkillRecordList.Add(kSkillRecord);
        }
        kUserAsset.m_kRoleDetailedData.ScoreRaceRecordItemList.Add(kRecord);

        double dExpected = (kFightInstance.m_iEloScore - kUserAsset.m_kRoleDetailedData.ScoreRaceEloScroe) / 400d;
        dExpected = 1d + System.Math.Pow(10d, dExpected);
        dExpected = 1d / dExpected;
        int iEloChange = (int)(kConfig.iEloScore * (1d - dExpected));
        kUserAsset.m_kRoleDetailedData.ScoreRaceEloScroe = System.Math.Max(iEloChange + kUserAsset.m_kRoleDetailedData.ScoreRaceEloScroe, 0);
        kUserAsset.m_kRoleDetailedData.ScoreRaceRankScore = System.Math.Max(kConfig.iRankScore + kUserAsset.m_kRoleDetailedData.ScoreRaceRankScore, 0);

        int iRank = CalScoreRaceRank(kUserAsset.m_kRoleDetailedData.ScoreRaceRankScore);
        Common.EventLib.Broadcast(UserAsset_Event.ScoreRaceRankChange, kUserAsset.m_kRoleDetailedData.ScoreRaceRankScore, iRank, iRank - kUserAsset.ScoreRaceRank);
        kUserAsset.ScoreRaceRank = iRank;

        UserHelper.ExcuteUpdateRoleExp(kUserAsset, kConfig.iExp);
        if (kConfig.kAssetReward == null)
            return false;

        if (kConfig.kAssetReward.Count % 2 != 0)
        {
            Common.LoggerLib.Error(string.Format("配置错误 Config_FightReward kAssetReward{0}", iRewardConfigID));
            return false;
        }

        for (int i = 0; i < kConfig.kAssetReward.Count; i += 2)
        {
            AssetItemsHelper.ExcuteAddAssetItemCount(kUserAsset, kConfig.kAssetReward[i], kConfig.kAssetReward[i + 1]);
        }
        return true;
    }

    public static int CalScoreRaceRank(int iRankScore)
    {
        int iRank = 0;
        foreach (Config_ScoreRaceRank_Object kRankConfig in Config_ScoreRaceRank.Instance.m_kAllObject.Values)
        {
            if (iRankScore < kRankConfig.iScore)
                return iRank;
            iRank = kRankConfig.iID;
        }
        return iRank;
    }
}
