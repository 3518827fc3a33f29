/// <summary>
/// 客户端提示
/// </summary>
public enum CLIENT_TIP
{
    LoginSuccess,
    ReConnect,
}

/// <summary>
/// 客户端错误
/// </summary>
public enum CLIENT_ERROR
{
    /// <summary>
    /// Unnumbered members count up from 0, so LoginDisConnect is 0 and ConfirmPasswordError is 9;
    /// inserting a member renumbers every member after it.
    /// </summary>
    LoginDisConnect,
    GameDisConnect,
    UserNameEmpty,
    PasswordEmpty,
    ConfirmPasswordEmpty,
    UserNameLengthError,
    PasswordLengthError,
    UserNameFormatError,
    PasswordFormatError,
    ConfirmPasswordError,
}

/// <summary>
/// UI层级，对应 App/Canvas/Root_{层级}
/// </summary>
public enum UI_LAYOUT
{
    /// <summary>
    /// Program.cs creates one child of Canvas for each value, named Root_ plus the number, so these
    /// values give Root_0, Root_1 and Root_2; adding a layer adds a root.
    /// </summary>
    Normal = 0,
    Top = 1,
    Tip = 2,
}

/// <summary>
/// 技能释放类型
/// </summary>
public enum SKILL_RELEASE_TYPE
{
    PASSIVE = 0,
    ACTIVE = 1,
    ULTRAACTIVE = 2,
}

/// <summary>
/// 技能效果类型
/// </summary>
public enum SKILL_EFFECT_TYPE
{
    /// <summary>
    /// Starting at 1, the following members count up to Intervene at 11; no member is 0.
    /// </summary>
    DecreaseHP = 1,
    IncreaseHP,
    Dodge,
    Silent,
    Disarm,
    Shackles,
    Incapacitated,
    Immune,
    ForbidCure,
    Taunt,
    Intervene,
}

/// <summary>
/// 用户数据消息定义
/// </summary>
public static class UserAsset_Event
{
    /// <summary>
    /// These strings are EventLib keys; a broadcaster and a listener meet only if they use the same
    /// name.
    /// </summary>
    public static string NormalHint = "NormalHint";
    public static string ScoreRaceRankChange = "ScoreRaceRankChange";
}

public static class AssetItemsHelper_Event
{
    public static string AssetItemHint = "AssetItemHint";
}

public static class UserManagerEvent
{
    public static string CacheFightRecord = "CacheFightRecord";
}

public static class UIMainRankList_Event
{
    public static string RefreshSelect = "RefreshSelect";
    public static string RltScoreRaceRank = "RltScoreRaceRank";
    public static string RltWinningStreakRank = "RltWinningStreakRank";
    public static string RltWinFirstRank = "RltWinFirstRank";
}

public static class FightEvent
{
    public static string FightAnimStart = "FightAnimStart";
    public static string FightRecord_State = "FightRecord_State";
    public static string FightRecord_VaildSkillEffect = "FightRecord_VaildSkillEffect";
}
