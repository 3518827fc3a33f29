/*
 * Drives LogTipsManager through its public calls and reads its private list of waiting texts by
 * reflection to see exactly what got queued. Every test begins with Fresh, which starts the client
 * and empties that list, so earlier tests' tips don't leak in. The tests check four things: codes
 * from several enum tables map to their texts, codes that share a text queue it only once, Update
 * puts at most one text on screen per second, and hint events broadcast through EventLib also land
 * in the queue.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Protocol;
using Xunit;

public class LogTipsTests
{
    /// <summary>
    /// The field is looked up by name with non-public instance binding, so renaming m_kContentList
    /// makes GetField return null and every test using Queue fails with a NullReferenceException.
    /// The result is the singleton's live list, so adds made afterwards show up in it.
    /// </summary>
    private static List<string> Queue() => (List<string>)typeof(LogTipsManager).GetField("m_kContentList", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(LogTipsManager.Instance);

    private static List<string> Fresh()
    {
        Client.Started();
        Queue().Clear();
        // The same list reference is returned, so a test that keeps it sees every later add
        // without reading the field again.
        return Queue();
    }

    [Fact]
    public void EachCodeTableGivesItsText()
    {
        List<string> kQueue = Fresh();
        LogTipsManager.Instance.AddTipsContent(LoginError.LePasswordWrong);
        LogTipsManager.Instance.AddTipsContent(LoginError.LeOtherLogin);
        LogTipsManager.Instance.AddTipsContent(GameError.GeRoleNameExist);
        LogTipsManager.Instance.AddTipsContent(GameError.GeRecordMiss);
        LogTipsManager.Instance.AddTipsContent(CLIENT_TIP.LoginSuccess);
        LogTipsManager.Instance.AddTipsContent(CLIENT_TIP.ReConnect);
        LogTipsManager.Instance.AddTipsContent(CLIENT_ERROR.UserNameLengthError);
        LogTipsManager.Instance.AddTipsContent(CLIENT_ERROR.ConfirmPasswordError);
        // Expected order is call order, one text per add. Eight codes give eight texts because no
        // two of these codes share a text.
        Assert.Equal(new[] { "账号密码错误，请核实后重新登录", "该账号在其他设备已登录", "角色名已存在", "战报已过期", "登录成功", "申请重新连接", "用户名长度为6-11位", "两次密码不一致" }, kQueue);
    }

    [Fact]
    public void CodesWithTheSameTextQueueOnce()
    {
        List<string> kQueue = Fresh();
        LogTipsManager.Instance.AddTipsContent(CLIENT_ERROR.LoginDisConnect);
        LogTipsManager.Instance.AddTipsContent(CLIENT_ERROR.GameDisConnect);
        LogTipsManager.Instance.AddTipsContent(GameError.GeUnknown);
        LogTipsManager.Instance.AddTipsContent(LoginError.LeUnknown);
        // Four adds but only two texts: the two disconnect codes share one text and the two
        // unknown-error codes share another. A text already waiting in the queue is not appended a
        // second time.
        Assert.Equal(new[] { "断开连接", "未知错误" }, kQueue);
    }

    [Fact]
    public void OneTipScreenPerSecondReplacingTheLast()
    {
        Fresh();
        // A full second passes before anything is queued, so the first Update after the adds may
        // show a tip at once.
        LogTipsManager.Instance.Update(1000);
        LogTipsManager.Instance.AddTipsContent("甲");
        LogTipsManager.Instance.AddTipsContent("乙");
        // Trace of the timing: after 16 ms the first text shows. At 16 + 900 = 916 ms it is still
        // shown. At 916 + 100 = 1016 ms a second has passed, and the next text replaces it,
        // leaving one tip object.
        LogTipsManager.Instance.Update(16);
        Assert.Equal("甲", Client.TipText(Client.Tips().Last()));
        LogTipsManager.Instance.Update(900);
        Assert.Equal("甲", Client.TipText(Client.Tips().Last()));
        LogTipsManager.Instance.Update(100);
        Assert.Equal(new[] { "乙" }, Client.Tips().Select(Client.TipText));
    }

    [Fact]
    public void AssetShortageAndNormalHintEventsQueueTips()
    {
        List<string> kQueue = Fresh();
        // NormalHint carries the text itself.
        Common.EventLib.Broadcast(UserAsset_Event.NormalHint, "卡包已满");
        // AssetItemHint carries an asset config ID instead, and the queued text is built from it,
        // as the second expected string shows.
        Common.EventLib.Broadcast(AssetItemsHelper_Event.AssetItemHint, 1);
        Assert.Equal(new[] { "卡包已满", "金币 不足" }, kQueue);
    }
}
