/// <summary>
/// Paired check and apply steps for two user settings: each Check returns true only when the
/// requested value differs from the stored one, and each Excute writes the value and always returns
/// true.
/// </summary>
public static class SettingHelper
{
    public static bool CheckAutoLineUp(UserAsset kUserAsset, bool bIsChoose)
    {
        return kUserAsset.m_kRoleDetailedData.UserSetting.IsAutoLineUp != bIsChoose;
    }

    public static bool ExcuteAutoLineUp(UserAsset kUserAsset, bool bIsChoose)
    {
        kUserAsset.m_kRoleDetailedData.UserSetting.IsAutoLineUp = bIsChoose;
        return true;
    }

    public static bool CheckAutoOpenReport(UserAsset kUserAsset, bool bIsChoose)
    {
        return kUserAsset.m_kRoleDetailedData.UserSetting.IsAutoOpenReport != bIsChoose;
    }

    public static bool ExcuteAutoOpenReport(UserAsset kUserAsset, bool bIsChoose)
    {
        kUserAsset.m_kRoleDetailedData.UserSetting.IsAutoOpenReport = bIsChoose;
        return true;
    }
}
