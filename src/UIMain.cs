/*
 * The main screen wires three buttons and keeps a matching-state text in step with the user asset.
 * The matching and cancel replies both trigger the same refresh, which reads m_iMatchingBattleID
 * from the user asset rather than from the reply.
 */
using Common;
using UnityEngine.UI;

/// <summary>
/// Main screen: opens the rank list, requests and cancels matching, and shows the matching state.
/// </summary>
public class UIMain : UIBase
{
    private Text m_kTextMatchingState;

    public override void Start(params object[] p)
    {
        base.Start(p);
        m_kTextMatchingState = m_kRcScript.Get("Text_MatchingState").GetComponent<Text>();
        m_kRcScript.Get("Button_RankList").GetComponent<Button>().onClick.AddListener(onClickButton_RankList);
        m_kRcScript.Get("Button_Matching").GetComponent<Button>().onClick.AddListener(onClickButton_Matching);
        m_kRcScript.Get("Button_CancelMatching").GetComponent<Button>().onClick.AddListener(onClickButton_CancelMatching);
        EventLib.AddListener(GameManager_Event.GameServer2Client_RltMatchingFight, onEventCallBack_MatchingChange);
        EventLib.AddListener(GameManager_Event.GameServer2Client_RltCancelMatchingFight, onEventCallBack_MatchingChange);
        // This is called once at start so the text is right before any reply arrives.
        onEventCallBack_MatchingChange();
    }

    /// <summary>
    /// A battle id on the user asset means a match is being looked for.
    /// </summary>
    private void onEventCallBack_MatchingChange()
    {
        long iBattleID = UserManager.Instance.m_kUserAsset.m_iMatchingBattleID;
        // A zero or negative id counts as not matching.
        m_kTextMatchingState.text = iBattleID > 0 ? "匹配中 " + iBattleID : "未匹配";
        LoggerLib.Info(m_kTextMatchingState.text);
    }

    private void onClickButton_RankList()
    {
        UIManager.Instance.CreateUI<UIMainRankList>(UI_LAYOUT.Normal);
    }

    private void onClickButton_Matching()
    {
        // The request carries no fields, and the text changes only when a reply event fires.
        new AutoGen.Client2GameServer_ReqMatchingFight_Sender().Send(NetHelper.GetGameServerSession());
    }

    private void onClickButton_CancelMatching()
    {
        new AutoGen.Client2GameServer_ReqCancelMatchingFight_Sender().Send(NetHelper.GetGameServerSession());
    }

    public override void End()
    {
        // Both listeners are removed before base.End destroys the view.
        EventLib.RemoveListener(GameManager_Event.GameServer2Client_RltMatchingFight, onEventCallBack_MatchingChange);
        EventLib.RemoveListener(GameManager_Event.GameServer2Client_RltCancelMatchingFight, onEventCallBack_MatchingChange);
        base.End();
    }
}
