using Protocol;

/// <summary>
/// The logged-in user's data: the role data from the game server and the client's own state.
/// </summary>
public class UserAsset
{
    public long m_iRoleID;
    public string m_kRoleName;
    public DB_ROLE_DETAILED_DATA m_kRoleDetailedData = new DB_ROLE_DETAILED_DATA { CareerInfo = new DB_CAREER_INFO(), UserSetting = new DB_USER_SETTING() };
    /// <summary>
    /// Seeded from the role data, so lottery draws match the server's.
    /// </summary>
    public System.Random m_kRandomSeed = new System.Random();
    public long m_iLastHeartRltBeatTime;
    public long m_iMatchingBattleID;
    public long m_iFightLogicID;

    public int ScoreRaceRank { get; set; }
}
