/*
 * UI tests for the main screen that reach Main through Servers, click objects by name, and read
 * Unity Text and Toggle components to check what the player sees. Rows returns the active rows of
 * the rank list's pooled content. OpenRankList waits until the server logs show replies for all
 * three rank tabs before anything is asserted. The tests cover the matching state text, the three
 * rank tabs with sorting, own rank, selection, scrolling and closing, a role missing from the
 * list, and a tab whose reply never came.
 */
using System.Linq;
using Google.Protobuf;
using Protocol;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MainScreenTests
{
    /// <summary>
    /// GameObject.Find only finds active objects, so Text throws once the named object is hidden or
    /// the window is closed.
    /// </summary>
    private static string Text(string kObject) => GameObject.Find(kObject).GetComponent<Text>().text;

    private static GameObject[] Rows()
    {
        Transform kContent = UIManager.Instance.Get<UIMainRankList>().m_kRcScript.Get("ViewContent").transform;
        // Rows are pooled and unused ones are left inactive, so only active children count as
        // shown entries.
        return Enumerable.Range(0, kContent.childCount).Select(i => kContent.GetChild(i).gameObject).Where(g => g.activeSelf).ToArray();
    }

    private static string RowText(GameObject kRow, string kName) => ReferenceCollector.Of(kRow).Get(kName).GetComponent<Text>().text;

    private static void OpenRankList(string kUser)
    {
        Assert.True(Servers.InMain(kUser));
        Servers.Logs.Clear();
        Servers.Click("Button_RankList");
        Assert.True(Pump.Until(() => new[] { "天梯排行榜", "夺冠排行榜", "连胜排行榜" }.All(k => Servers.Logs.Any(l => l.StartsWith(k)))));
    }

    [Fact]
    public void MatchingAndCancelFollowTheServersReplies()
    {
        Assert.True(Servers.InMain("matcher01"));
        Assert.Equal("未匹配", Text("Text_MatchingState"));
        Servers.Click("Button_Matching");
        // The state text changes only once the server's reply arrives, hence the polling; it then
        // shows a count.
        Assert.True(Pump.Until(() => Text("Text_MatchingState") == "匹配中 1"));
        Servers.Click("Button_CancelMatching");
        Assert.True(Pump.Until(() => Text("Text_MatchingState") == "未匹配"));
        Assert.Equal(0, UserManager.Instance.m_kUserAsset.m_iMatchingBattleID);
    }

    [Fact]
    public void RankListShowsSortedTabsOwnRankSelectionAndCloses()
    {
        OpenRankList("ranker01");
        string[] kNames = Rows().Select(r => RowText(r, "Text_PlayerName")).ToArray();
        Assert.Equal(new[] { "游侠阿飞", "剑客老王", "法师小李" }, kNames.Take(3));
        // The first tab lists its rows in the server's order and shows a tier text in the score
        // column.
        Assert.Equal(new[] { "钻石", "黄金", "白银" }, Rows().Take(3).Select(r => RowText(r, "Text_RankScore")));
        // Own rank is the 1-based position of this user's name among the shown rows.
        int iOwn = System.Array.IndexOf(kNames, "ranker01") + 1;
        Assert.Equal("我的排名：" + iOwn, Text("Text_SelfRank"));

        // Turning one tab's toggle on turns the rank-score toggle off, and the rows are refilled
        // from that tab's reply.
        GameObject.Find("Toggle_ChampionList").GetComponent<Toggle>().isOn = true;
        int[] kCounts = Rows().Select(r => int.Parse(RowText(r, "Text_RankScore"))).ToArray();
        // Champion counts must be in descending order, with 7 at the top.
        Assert.Equal(kCounts.OrderByDescending(c => c), kCounts);
        Assert.Equal(7, kCounts[0]);
        Assert.False(GameObject.Find("Toggle_RankScoreList").GetComponent<Toggle>().isOn);
        GameObject.Find("Toggle_WinningList").GetComponent<Toggle>().isOn = true;
        Assert.Equal(new[] { "9", "5", "2" }, Rows().Take(3).Select(r => RowText(r, "Text_RankScore")));

        ReferenceCollector.Of(Rows()[2]).Get("Button_Item").GetComponent<Button>().onClick.Invoke();
        // Clicking the third row marks only that row and loads that role's character skeleton.
        Assert.Equal(new[] { false, false, true, false }, Rows().Take(4).Select(r => ReferenceCollector.Of(r).Get("Image_Select").activeSelf));
        Assert.Equal("spine_mage", GameObject.Find("Spine_Charator").GetComponent<Spine.Unity.SkeletonGraphic>().skeletonDataAsset.name);

        Servers.Click("Button_SelfRank");
        iOwn = System.Array.IndexOf(Rows().Select(r => RowText(r, "Text_PlayerName")).ToArray(), "ranker01") + 1;
        Assert.True(ReferenceCollector.Of(Rows()[iOwn - 1]).Get("Image_Select").activeSelf);
        // Jumping to own rank scrolls by 62.5 per row, capped at the row count × 62.5 − 125. With
        // own rank 5 of 10 rows, that is min(4 × 62.5, 625 − 125) = 250.
        Assert.Equal(System.Math.Min((iOwn - 1) * 62.5f, Rows().Length * 62.5f - 125), GameObject.Find("ViewContent").transform.localPosition.y);

        // Scrolling rebinds pooled rows to other roles: each row then shows and selects its new role.
        GameObject[] kRows = Rows();
        string[] kShown = kRows.Select(r => RowText(r, "Text_PlayerName")).ToArray();
        VirtualList kList = GameObject.Find("ViewContent").GetComponent<VirtualList>();
        // m_kActiveItem binds a pooled row to a list index. Swapping indexes 0 and 2 between the
        // first and third rows swaps their shown names.
        kList.m_kActiveItem.Invoke(kRows[0], 2);
        kList.m_kActiveItem.Invoke(kRows[2], 0);
        Assert.Equal(new[] { kShown[2], kShown[1], kShown[0] }, kRows.Take(3).Select(r => RowText(r, "Text_PlayerName")));
        ReferenceCollector.Of(kRows[0]).Get("Button_Item").GetComponent<Button>().onClick.Invoke();
        // After the rebinding, clicking the first row selects only that row, because the mark
        // follows the role bound to it.
        Assert.Equal(new[] { true, false, false }, kRows.Take(3).Select(r => ReferenceCollector.Of(r).Get("Image_Select").activeSelf));

        Servers.Click("Button_Close");
        // Once closed, ViewContent is no longer found as an active object.
        Assert.Null(GameObject.Find("ViewContent"));
    }

    [Fact]
    public void AbsentFromTheListReadsUnranked()
    {
        OpenRankList("ranker02");
        var kReply = new MG_CG_RLT_SCORE_RACE_RANK();
        // The reply lists one other role only, so this user appears nowhere in it.
        kReply.RoleInfoList.Add(new DB_ROLE_INFO { RoleID = 7, RoleName = "other", DetailedData = new DB_ROLE_DETAILED_DATA { CareerInfo = new DB_CAREER_INFO(), CharacterID = 1, CharacterHeadIconID = 1, CharacterFrameID = 1 } });
        byte[] kBytes = kReply.ToByteArray();
        new AutoGen.GameServer2Client_RltScoreRaceRank().OnReceive(null, kBytes, 0, kBytes.Length);
        Assert.Equal("我的排名：未上榜", Text("Text_SelfRank"));
        // The list is rebuilt from this reply alone, leaving a single row and the unranked text.
        Assert.Single(Rows());
        Servers.Click("Button_Close");
    }

    [Fact]
    public void ATabWhoseReplyHasNotComeShowsNothingNew()
    {
        Assert.True(Servers.InMain("waiting01"));
        // With the game gateway dropped, no rank reply can arrive, so the tab shows no rows and an
        // empty self-rank text.
        NetManager.Instance.NetworkACGameGateway.DisconnectAll();
        Servers.Click("Button_RankList");
        GameObject.Find("Toggle_ChampionList").GetComponent<Toggle>().isOn = true;
        Assert.Empty(Rows());
        Assert.Equal("", Text("Text_SelfRank"));
        Servers.Click("Button_Close");
    }
}
