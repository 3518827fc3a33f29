/*
 * Shows three server-provided leaderboards, switched by toggles, in a virtual scrolling list with
 * a Spine preview of the selected player. Start wires the buttons, toggles and list callback,
 * selects the first board and sends all three requests at once. Each reply is copied, sorted in
 * descending order and drawn only if its board is the current one. Refresh rebuilds the header and
 * rows for the current board, and OnActiveItem creates or reuses one UISubRankList_Item per
 * activated row, kept in m_kUISubItemDic. Rows report a selection back through ChangePlayerSpine,
 * and End removes the listeners and ends all rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Google.Protobuf.Collections;
using Protocol;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using AutoGen;

public class UIMainRankList : UIBase
{
    public GameObject m_kButtonClose { get; private set; }
    private List<DB_ROLE_INFO> m_kScoreRaceRankList;
    private List<DB_ROLE_INFO> m_kWinFirstRankList;
    private List<DB_ROLE_INFO> m_kWinningStreakRankList;
    private GameObject m_kScroll_View;
    private SkeletonGraphic m_kSpine_Charator;
    private GameObject m_kToggle_RankScoreList;
    private GameObject m_kToggle_ChampionList;
    private GameObject m_kToggle_WinningList;
    private GameObject m_kViewContent;
    private VirtualList m_kVirtualList;
    /// <summary>
    /// Current board: 1 for the score-race list, 2 for the win-first list and 3 for the win-streak
    /// list. It picks both the header text and which cached list OnActiveItem reads.
    /// </summary>
    private int m_iRankType;
    private GameObject m_kButton_SelfRank;
    /// <summary>
    /// 1-based position of the local role in the current board. It is -1 when the role is absent,
    /// and 0 until the first Refresh that reaches InTheRankingList.
    /// </summary>
    private int m_iMyRanking;
    public override void Start(params object[] p)
    {
        base.Start(p);


        // These listeners are registered before the requests sent at the end of Start, so every
        // reply has a handler; End removes the same three.
        Common.EventLib.AddListener<RepeatedField<DB_ROLE_INFO>>(UIMainRankList_Event.RltScoreRaceRank, onEventScoreRaceRankCallback);
        Common.EventLib.AddListener<RepeatedField<DB_ROLE_INFO>>(UIMainRankList_Event.RltWinningStreakRank, onEventWinningStreakRankCallback);
        Common.EventLib.AddListener<RepeatedField<DB_ROLE_INFO>>(UIMainRankList_Event.RltWinFirstRank, onEventWinFirstRankCallback);

        m_kButtonClose = m_kRcScript.Get("Button_Close");
        m_kButtonClose.GetComponent<Button>().onClick.AddListener(onClickButtonReturn);

        m_kButton_SelfRank = m_kRcScript.Get("Button_SelfRank");
        m_kButton_SelfRank.GetComponent<Button>().onClick.AddListener(onClickButton_SelfRank);

        m_kViewContent = m_kRcScript.Get("ViewContent");
        m_kVirtualList = m_kViewContent.GetComponent<VirtualList>();
        m_kVirtualList.m_kActiveItem.AddListener(OnActiveItem);

        m_kScroll_View = m_kRcScript.Get("Scroll View");

        m_kSpine_Charator = m_kRcScript.Get("Spine_Charator").GetComponent<SkeletonGraphic>();
        // The preview and the list stay hidden until the reply for the current board arrives and
        // its callback turns them on.
        m_kRcScript.Get("Spine_Charator").SetActive(false);

        m_kViewContent.SetActive(false);

        m_kToggle_RankScoreList = m_kRcScript.Get("Toggle_RankScoreList");
        m_kToggle_ChampionList = m_kRcScript.Get("Toggle_ChampionList");
        m_kToggle_WinningList = m_kRcScript.Get("Toggle_WinningList");
        // Each toggle fires when it turns on and when it turns off. Refresh ignores the off call,
        // so switching boards rebuilds only once.
        m_kToggle_RankScoreList.GetComponent<Toggle>().onValueChanged.AddListener((bool bIsOn) => {
            Refresh(bIsOn, 1);
        });
        m_kToggle_ChampionList.GetComponent<Toggle>().onValueChanged.AddListener((bool bIsOn) =>
        {
            Refresh(bIsOn, 2);
        });
        m_kToggle_WinningList.GetComponent<Toggle>().onValueChanged.AddListener((bool bIsOn) =>
        {
            Refresh(bIsOn, 3);
        });
        // Setting isOn to true raises onValueChanged, which calls Refresh(true, 1) and so also
        // sets m_iRankType to 1. With no list cached yet, that Refresh stops at the null list
        // check before InitData.
        if (m_kToggle_RankScoreList.GetComponent<Toggle>().isOn)
            m_iRankType = 1;
        else
            m_kToggle_RankScoreList.GetComponent<Toggle>().isOn = true;
        ReqScoreRaceRank();
    }

    private void onClickButton_SelfRank()
    {
        // -1 means the role is not on the board and 0 means no board has been drawn yet; either
        // way there is no row to scroll to.
        if (m_iMyRanking <= 0)
            return;
        RectTransform content_rect = m_kViewContent.GetComponent<RectTransform>();
        float view_y = m_kScroll_View.GetComponent<RectTransform>().sizeDelta.y;
        if (content_rect.sizeDelta.y > view_y)
        {
            // The offset is 62.5 per rank above this one, clamped to the furthest scroll (content
            // height minus viewport height). For example, rank 10 gives 562.5, while rank 30 with
            // a 2000 content and a 600 viewport gives 1812.5, which is clamped to 1400.
            float pos_y = (m_iMyRanking-1) * 62.5f;
            pos_y = pos_y > (content_rect.sizeDelta.y - view_y) ? content_rect.sizeDelta.y - view_y : pos_y;
            content_rect.localPosition = new Vector3(0, pos_y);
        }
            
                
        UISubRankList_Item uISubRankList_Item;
        // The row is selected only if it currently has an item, and items exist only for rows the
        // virtual list has activated. The dictionary keys are RoleIDs, matched here against
        // RoleLogicID.
        m_kUISubItemDic.TryGetValue(UserManager.Instance.RoleLogicID, out uISubRankList_Item);
        if (uISubRankList_Item != null)
        {
            uISubRankList_Item.onClickButtonRefreshSpine();
        }

    }

    /// <summary>
    /// All three boards are requested together. Each reply arrives through its own event and is
    /// cached even while another board is showing, so later toggle switches draw from the cache.
    /// </summary>
    private void ReqScoreRaceRank()
    {
        Client2GameServer_ReqScoreRaceRank_Sender kSender = new Client2GameServer_ReqScoreRaceRank_Sender();
        kSender.Send(NetHelper.GetGameServerSession());

        Client2GameServer_ReqWinningStreakRank_Sender kSender1 = new Client2GameServer_ReqWinningStreakRank_Sender();
        kSender1.Send(NetHelper.GetGameServerSession());

        Client2GameServer_ReqWinFirstRank_Sender kSender2 = new Client2GameServer_ReqWinFirstRank_Sender();
        kSender2.Send(NetHelper.GetGameServerSession());
    }

    private void onEventScoreRaceRankCallback(RepeatedField<DB_ROLE_INFO> kScoreRaceRankList)
    {
        Debug.Log($"天梯排行榜 {kScoreRaceRankList.Count}");
        // The reply is copied into a List so it can be sorted and indexed by OnActiveItem. The
        // sort puts the highest ScoreRaceRankScore first, which makes list position equal to rank.
        m_kScoreRaceRankList = new List<DB_ROLE_INFO>(kScoreRaceRankList);
        m_kScoreRaceRankList.Sort((a, b) => b.DetailedData.ScoreRaceRankScore.CompareTo(a.DetailedData.ScoreRaceRankScore));
        // A reply for a board that is not showing is only cached.
        if (m_iRankType != 1)
            return;
        Refresh(true, 1);     
        m_kRcScript.Get("Spine_Charator").SetActive(true);
        m_kRcScript.Get("ViewContent").SetActive(true);
    }
    private void onEventWinFirstRankCallback(RepeatedField<DB_ROLE_INFO> kWinFirstRankList)
    {
        Debug.Log($"夺冠排行榜 {kWinFirstRankList.Count}");
        m_kWinFirstRankList = new List<DB_ROLE_INFO>(kWinFirstRankList);
        m_kWinFirstRankList.Sort((a, b) => b.DetailedData.CareerInfo.ScoreRaceWinFirstCount.CompareTo(a.DetailedData.CareerInfo.ScoreRaceWinFirstCount));
        if (m_iRankType != 2)
            return;
        Refresh(true, 2);  
        m_kRcScript.Get("Spine_Charator").SetActive(true);
        m_kRcScript.Get("ViewContent").SetActive(true);
    }
    private void onEventWinningStreakRankCallback(RepeatedField<DB_ROLE_INFO> kWinningStreakRankList)
    {
        Debug.Log($"连胜排行榜 {kWinningStreakRankList.Count}");
        m_kWinningStreakRankList = new List<DB_ROLE_INFO>(kWinningStreakRankList);
        m_kWinningStreakRankList.Sort((a, b) => b.DetailedData.CareerInfo.ScoreRaceWinStreakMaxCount.CompareTo(a.DetailedData.CareerInfo.ScoreRaceWinStreakMaxCount));
        if (m_iRankType != 3)
            return;
        Refresh(true, 3); 
        m_kRcScript.Get("Spine_Charator").SetActive(true);
        m_kRcScript.Get("ViewContent").SetActive(true);
    }

    private void Refresh(bool bRefresh, int itype)
    {
        // A false value comes from a toggle being turned off; the toggle that turns on calls in
        // separately.
        if (!bRefresh)
            return;
        m_iRankType = itype;

        AudioManager.Instance.PlayAudioEffect("Yinxiao_ui03", 0);
        // Old rows are ended and dropped before the board changes, so rows from the previous list
        // stop listening for selection.
        foreach (var ui in m_kUISubItemDic)
        {
            ui.Value.End();
        }
        m_kUISubItemDic.Clear();
        List<DB_ROLE_INFO> kRoleList = null;
        string kText_RankLabel;
        string kText_RankScore;
        switch (m_iRankType)
        {
            case 1:
                kText_RankLabel = "段位：";
                kRoleList = m_kScoreRaceRankList;
                // The header shows the local user's own tier from their asset, whereas rows
                // compute each role's tier from its score.
                var rankObj = Config_ScoreRaceRank.Instance.Get(UserManager.Instance.m_kUserAsset.ScoreRaceRank);
                Sprite rankIcon = UIManager.Instance.GetImageSprite(rankObj.kSmallIcon, "dynui_common");
                m_kRcScript.Get("Image_RankIcon").GetComponent<Image>().sprite = rankIcon;
                kText_RankScore = rankObj.kSmallName;
                break;
            case 2:
                kText_RankLabel = "夺冠：";
                kRoleList = m_kWinFirstRankList;
                kText_RankScore = UserManager.Instance.m_kUserAsset.m_kRoleDetailedData.CareerInfo.ScoreRaceWinFirstCount.ToString();
                break;
            case 3:
                kText_RankLabel = "连胜：";
                kRoleList = m_kWinningStreakRankList;
                kText_RankScore = UserManager.Instance.m_kUserAsset.m_kRoleDetailedData.CareerInfo.ScoreRaceWinStreakMaxCount.ToString();
                break;
            default:
                kText_RankLabel = "";
                kText_RankScore = "";
                break;
        }
        // If this board's reply has not arrived yet, the text labels, list and rank are left as
        // they were until the board's callback calls Refresh again.
        if (kRoleList == null)
            return;
        m_kVirtualList.InitData(kRoleList);
        // Items are added only in OnActiveItem, so a non-empty dictionary means InitData led to
        // rows being activated. One of them is then selected to load the preview.
        if (m_kUISubItemDic.Count != 0)
        {
            m_kSpine_Charator.gameObject.SetActive(true);
            m_kUISubItemDic.First().Value.onClickButtonRefreshSpine();
        }
        else
        {
            m_kSpine_Charator.gameObject.SetActive(false);
        }

        // The rank is computed from the same sorted list the rows show, so it matches the row
        // numbers (index + 1).
        m_iMyRanking = InTheRankingList(kRoleList);
        m_kRcScript.Get("Text_RankLabel").GetComponent<Text>().text = kText_RankLabel;
        m_kRcScript.Get("Image_RankIcon").gameObject.SetActive(m_iRankType == 1);
        m_kRcScript.Get("Text_SelfRank").GetComponent<Text>().text = "我的排名：" + (m_iMyRanking == -1 ? "未上榜" : m_iMyRanking.ToString());
        m_kRcScript.Get("Text_RankScore").GetComponent<Text>().text = kText_RankScore;

    }

    public override void Update(float dt)
    {
        base.Update(dt);
    }

    private int InTheRankingList(List<DB_ROLE_INFO> list)
    {
        if (list == null)
            return -1;
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].RoleID == UserManager.Instance.RoleLogicID)
            {
                // The position is 1-based: the role at index 0 is rank 1.
                return i+1;
            }
        }
        return -1;
    }

    public override void End()
    {
        // The list, toggle and event listeners are removed before base.End, so a late reply or
        // toggle change does not call Refresh on an ended screen.
        m_kVirtualList.m_kActiveItem.RemoveAllListeners();
        m_kToggle_RankScoreList.GetComponent<Toggle>().onValueChanged.RemoveAllListeners();
        m_kToggle_ChampionList.GetComponent<Toggle>().onValueChanged.RemoveAllListeners();
        m_kToggle_WinningList.GetComponent<Toggle>().onValueChanged.RemoveAllListeners();
        Common.EventLib.RemoveListener<RepeatedField<DB_ROLE_INFO>>(UIMainRankList_Event.RltScoreRaceRank, onEventScoreRaceRankCallback);
        Common.EventLib.RemoveListener<RepeatedField<DB_ROLE_INFO>>(UIMainRankList_Event.RltWinningStreakRank, onEventWinningStreakRankCallback);
        Common.EventLib.RemoveListener<RepeatedField<DB_ROLE_INFO>>(UIMainRankList_Event.RltWinFirstRank, onEventWinFirstRankCallback);
        // The row items go with the screen, so their select listeners do not outlive its objects.
        foreach (var ui in m_kUISubItemDic)
        {
            ui.Value.End();
        }
        m_kUISubItemDic.Clear();
        base.End();
    }
    private void onClickButtonReturn()
    {
        // Closing goes through End, which also ends every row item.
        End();
    }

    /// <summary>
    /// One item per RoleID and per pooled object. A duplicate RoleID in a list keeps only the item
    /// of its last row.
    /// </summary>
    private Dictionary<long, UISubRankList_Item> m_kUISubItemDic = new Dictionary<long, UISubRankList_Item>();
    private void OnActiveItem(GameObject go, int index)
    {
        // Row data is looked up in the cached list of the current board, and index is the row's
        // position in that list.
        List<DB_ROLE_INFO> kRoleList = null;
        switch (m_iRankType)
        {
            case 1:
                kRoleList = m_kScoreRaceRankList;
                break;
            case 2:
                kRoleList = m_kWinFirstRankList;
                break;
            case 3:
                kRoleList = m_kWinningStreakRankList;
                break;
        }
        if (kRoleList == null)
            return;
        DB_ROLE_INFO kRoleBaseInfo = kRoleList[index];
        UISubRankList_Item uiSubItem = null;
        // A new item is needed when the role has none, or when its item sits on another pooled
        // object. For example, object A moving from role 5 to role 9 finds no entry for 9, ends
        // role 5's item on A and starts a fresh one.
        if (!m_kUISubItemDic.TryGetValue(kRoleBaseInfo.RoleID, out uiSubItem) || uiSubItem.m_kGameObject != go)
        {
            // A pooled object rebound to this role ends the items still keyed to it or to the role.
            foreach (var kPair in m_kUISubItemDic.Where(k => k.Value.m_kGameObject == go || k.Key == kRoleBaseInfo.RoleID).ToList())
            {
                // The matches were copied with ToList so that removing entries here does not
                // modify the dictionary while it is being enumerated.
                kPair.Value.End();
                m_kUISubItemDic.Remove(kPair.Key);
            }
            uiSubItem = new UISubRankList_Item();
            uiSubItem.Creator(go);
            uiSubItem.Start(this);
            m_kUISubItemDic.Add(kRoleBaseInfo.RoleID, uiSubItem);
        }
        // This runs on every activation, so a reused item still gets the current row's data, index
        // and board.
        uiSubItem.SetBaseInfo(kRoleBaseInfo, index, m_iRankType);


    }
    public void ChangePlayerSpine(int iCharatorID)
    {
        Config_PlayerCharacter_Object obj = Config_PlayerCharacter.Instance.Get(iCharatorID);
        // The asset comes from the character config's model name. Initialize(true) rebuilds the
        // skeleton so the new asset and the default skin replace the current ones.
        m_kSpine_Charator.skeletonDataAsset = UIManager.Instance.GetSkeletonDataAsset(obj.kModel, "spineassets");
        m_kSpine_Charator.initialSkinName = "default";
        m_kSpine_Charator.Initialize(true);
    }

}
