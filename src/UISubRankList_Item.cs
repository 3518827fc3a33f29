/*
 * Fills one pooled leaderboard row with a role's name, rank, board-specific score, head icon and
 * frame, and handles the row's selection. Start caches the row's components and joins the
 * RefreshSelect event; SetBaseInfo runs again each time the row is bound to data. A click
 * broadcasts the row index so listening rows update their highlight, then asks the owning
 * UIMainRankList to change the Spine preview.
 */
using AutoGen;
using Config;
using Protocol;
using UnityEngine;
using UnityEngine.UI;
using Google.Protobuf;

public class UISubRankList_Item : UISubBase
{
    private UIMainRankList m_kuiMainRankList;
    private Button m_kButton_Item;
    private Text m_kText_RankScore;
    private Image m_kImage_RankIcon;
    private Image m_kImage_HeadIcon;
    private Image m_kImage_Frame;
    private Text m_kText_PlayerName;
    private Text m_kText_Ranking;
    private Text m_kText_RankLabel;
    private GameObject m_kImage_Select;

    private DB_ROLE_INFO m_kRoleBasInfo;
    /// <summary>
    /// 0-based index of the bound row in its list; it is displayed as index + 1.
    /// </summary>
    private int m_iRank;
    /// <summary>
    /// Index from the last RefreshSelect broadcast seen since Start, and 0 before any broadcast. It
    /// is kept across rebinding, so the highlight follows the index when the row is reused.
    /// </summary>
    private int m_iSelectRank;
    public override void Start(params object[] p)
    {
        base.Start(p);

        // p[0] must be the owning UIMainRankList, which OnActiveItem passes as this.
        m_kuiMainRankList = (UIMainRankList)p[0];
        m_kButton_Item = m_kRcScript.Get("Button_Item").GetComponent<Button>();
        m_kText_RankScore = m_kRcScript.Get("Text_RankScore").GetComponent<Text>();
        m_kImage_RankIcon = m_kRcScript.Get("Image_RankIcon").GetComponent<Image>();
        m_kImage_HeadIcon = m_kRcScript.Get("Image_HeadIcon").GetComponent<Image>();
        m_kImage_Frame = m_kRcScript.Get("Image_Frame").GetComponent<Image>();
        m_kText_PlayerName = m_kRcScript.Get("Text_PlayerName").GetComponent<Text>();
        m_kText_Ranking = m_kRcScript.Get("Text_Ranking").GetComponent<Text>();
        m_kText_RankLabel = m_kRcScript.Get("Text_RankLabel").GetComponent<Text>();
        m_kImage_Select = m_kRcScript.Get("Image_Select");
        Common.EventLib.AddListener<int>(UIMainRankList_Event.RefreshSelect, onEventRefreshSelectCallback);
    }

    private void onEventRefreshSelectCallback(int iRank)
    {
        m_iSelectRank = iRank;
        // Each row compares the broadcast index with its own, so only the row at that index shows
        // Image_Select.
        m_kImage_Select.SetActive(m_iRank == m_iSelectRank);
    }

    public override void End()
    {
        m_kButton_Item.onClick.RemoveAllListeners();
        // The owner ends a row whenever it replaces it or rebuilds the list, so removing this
        // listener stops stale rows from reacting to later broadcasts.
        Common.EventLib.RemoveListener<int>(UIMainRankList_Event.RefreshSelect, onEventRefreshSelectCallback);
    }

    public void SetBaseInfo(DB_ROLE_INFO kRecordInfo, int iRank,int iRankType)
    {
        AddComponentLinsteners();
        m_iRank = iRank;
        m_kRoleBasInfo = kRecordInfo;
        string kText_RankScore = "";
        m_kText_PlayerName.text = m_kRoleBasInfo.RoleName;
        m_kText_Ranking.text = (iRank + 1).ToString();

        string kText_RankLabel = "";
        switch (iRankType)
        {
            case 1:
                kText_RankLabel = "段位：";
                // The tier is derived from this role's score through
                // ScoreRaceHelper.CalScoreRaceRank before the config lookup.
                var rankObj = Config_ScoreRaceRank.Instance.Get(ScoreRaceHelper.CalScoreRaceRank(m_kRoleBasInfo.DetailedData.ScoreRaceRankScore));
                m_kImage_RankIcon.sprite = UIManager.Instance.GetImageSprite(rankObj.kSmallIcon, "dynui_common");
                kText_RankScore = rankObj.kSmallName;
                break;
            case 2:
                kText_RankLabel = "夺冠：";
                kText_RankScore = m_kRoleBasInfo.DetailedData.CareerInfo.ScoreRaceWinFirstCount.ToString();
                break;
            case 3:
                kText_RankLabel = "连胜：";
                kText_RankScore = m_kRoleBasInfo.DetailedData.CareerInfo.ScoreRaceWinStreakMaxCount.ToString();
                break;
        }
        m_kText_RankLabel.text = kText_RankLabel;
        m_kImage_RankIcon.gameObject.SetActive(iRankType == 1);
        m_kText_RankScore.text = kText_RankScore;

        Config_PlayerCharacterAsset_HeadIcon_Object objhead = Config_PlayerCharacterAsset_HeadIcon.Instance.Get(m_kRoleBasInfo.DetailedData.CharacterHeadIconID);
        Sprite sprite = UIManager.Instance.GetImageSprite(objhead.kAssetName, "dynui_playerpic");
        m_kImage_HeadIcon.sprite = sprite;

        Config_PlayerCharacterAsset_Frame_Object objectFrame = Config_PlayerCharacterAsset_Frame.Instance.Get(m_kRoleBasInfo.DetailedData.CharacterFrameID);
        sprite = UIManager.Instance.GetImageSprite(objectFrame.kAssetName, "dynui_playerpic");
        m_kImage_Frame.sprite = sprite;

        // Restores the highlight for the new index. For example, a row reused for index 4 after
        // index 4 was clicked shows as selected.
        m_kImage_Select.SetActive(m_iRank == m_iSelectRank);
    }
    private void AddComponentLinsteners()
    {
        // Clearing first keeps repeated bindings from stacking click handlers.
        m_kButton_Item.onClick.RemoveAllListeners();
        m_kButton_Item.onClick.AddListener(onClickButtonRefreshSpine);
    }

    public void onClickButtonRefreshSpine()
    {
        // The index is broadcast rather than set locally, so the previously selected row clears
        // its highlight too.
        Common.EventLib.Broadcast(UIMainRankList_Event.RefreshSelect, m_iRank);
        m_kuiMainRankList.ChangePlayerSpine(m_kRoleBasInfo.DetailedData.CharacterID);
    }

}
