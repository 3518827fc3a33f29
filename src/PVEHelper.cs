/// <summary>
/// Grants the experience from the fight reward config with the given ID, then walks its asset
/// reward list two entries at a time, passing each pair to ExcuteAddAssetItemCount. Returns false
/// on a missing config, on a null list after experience is granted, or on an odd-length list.
/// </summary>
public static class PVEHelper
{
    public static bool ExcuteExitPVE(UserAsset kUserAsset, FightRoleItem kRoleItem, int iRewardConfigID)
    {
        Config_FightReward_Object kConfig = Config_FightReward.Instance.Get(iRewardConfigID);
        if (kConfig == null)
        {
            Common.LoggerLib.Error(string.Format("配置缺失 Config_FightReward{0}", iRewardConfigID));
            return false;
        }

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
}
