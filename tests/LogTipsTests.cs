using System.Collections.Generic;
using System.Reflection;
using Xunit;

public class LogTipsTests
{
    private static List<string> Queue() => (List<string>)typeof(LogTipsManager).GetField("m_kContentList", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(LogTipsManager.Instance);

    [Fact]
    public void LoginErrorCodeQueuesItsText()
    {
        Scene.Build();
        LogTipsManager.Instance.Start();
        LogTipsManager.Instance.AddTipsContent(Protocol.LoginError.LePasswordWrong);
        Assert.Equal(new[] { "账号密码错误，请核实后重新登录" }, Queue());
    }
}
