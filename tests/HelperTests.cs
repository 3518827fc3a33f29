/*
 * Calls the client's helper library directly, with no server involved: command, XML and
 * account-name checks, MD5, byte masking, deep copies and shuffles, HTTP against a local
 * HttpListener, endpoint parsing, ID generation, assembly loading, action events, the message
 * tracker and logging. Several helpers keep static state, so the ID test sets the app id back to 0
 * and restores the private _lastTimestamp field in a finally block, which keeps later ID calls in
 * the run working. The MD5 test reads a /sys path, so that test needs a Linux host.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using Common;
using Google.Protobuf;
using UnityEngine;
using Xunit;

public class HelperTests
{
    /// <summary>
    /// Its only field is static, which lets the deep-copy check show that DeepCopy leaves static
    /// fields alone.
    /// </summary>
    public class WithStatic
    {
        public static List<int> s_kShared = new List<int> { 1 };
    }

    [Fact]
    public void StringHelperReadsCommandPairsConfigXmlAndChecksAccounts()
    {
        var kRet = new Dictionary<string, string>();
        // Keys lose the leading "--", and both keys and values are trimmed.
        string[] kArgs = { "--port=80", " name = x " };
        Assert.True(StringHelper.ParserCommand(ref kArgs, ref kRet));
        Assert.Equal(new Dictionary<string, string> { ["port"] = "80", ["name"] = "x" }, kRet);
        kArgs = new[] { "a=1", "b" };
        Assert.False(StringHelper.ParserCommand(ref kArgs, ref kRet));
        // Only "a" remains. The "port" and "name" entries from the previous call are gone, so each
        // call starts from an empty dictionary, and "b", which has no '=', fails the call without
        // being added.
        Assert.Equal(new[] { "a" }, kRet.Keys);

        string kPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
        File.WriteAllText(kPath, "<Root><Gate ExternalIP=\"127.0.0.1\" InteriorIP=\"127.0.0.2\" Port=\"2001\" /><Two /><Two /></Root>");
        XmlDocument kDoc = StringHelper.ParserXmlFile(kPath);
        Assert.Equal("127.0.0.1:2001", StringHelper.ParserExternalIPEndPoint(kDoc, "Gate").ToString());
        Assert.Equal("127.0.0.2:2001", StringHelper.ParserInteriorIPEndPoint(kDoc, "Gate").ToString());
        // Two appears twice and has no address attributes, and the parser returns null for it.
        Assert.Null(StringHelper.ParserExternalIPEndPoint(kDoc, "Two"));
        Assert.Null(StringHelper.ParserXmlFile(kPath + ".none"));
        // The expected path is the app base directory with backslashes turned into forward
        // slashes, followed by "/" and the file name.
        Assert.Equal(AppContext.BaseDirectory.Replace("\\", "/") + "/x.xml", StringHelper.ParserServerConfigFilePath("x.xml"));

        // Names of 5 and 12 characters are rejected and names of 6 and 11 are accepted. A
        // 12-character password passes when the flag is true.
        Assert.Equal(new[] { false, true, true, false, true }, new[] { "abcde", "abcdef", "abcdefghijk", "abcdefghijkl" }.Select(n => StringHelper.CheckUserNameSize(n)).Append(StringHelper.CheckPasswordSize("abcdefghijkl", true)));
        // An underscore fails, lower-case "selectme" fails while "SELECTME" passes, and an empty
        // name fails.
        Assert.Equal(new[] { true, false, false, true, false }, new[] { "abc123", "abc_12", "selectme", "SELECTME", "" }.Select(StringHelper.CheckUserNameFormat));
        Assert.False(StringHelper.CheckPasswordFormat("inserted1"));
    }

    [Fact]
    public void MD5HelperHashesStringsBytesAndFiles()
    {
        // These are the standard lowercase hex MD5 digests, so a file holding "abc" hashes the
        // same as the string "abc".
        Assert.Equal("900150983cd24fb0d6963f7d28e17f72", MD5Helper.GetMD5HashFromString("abc"));
        Assert.Equal("d41d8cd98f00b204e9800998ecf8427e", MD5Helper.GetMD5HashFromByte(new byte[0]));
        string kPath = Path.GetTempFileName();
        File.WriteAllText(kPath, "abc");
        Assert.Equal("900150983cd24fb0d6963f7d28e17f72", MD5Helper.GetMD5HashFromFile(kPath));
        // A missing file and null bytes give null rather than an exception.
        Assert.Null(MD5Helper.GetMD5HashFromFile(kPath + ".none"));
        Assert.Null(MD5Helper.GetMD5HashFromByte(null));
        // A file that may be read but not written, even by root.
        string kReadOnly = "/sys/devices/system/cpu/online";
        Assert.Equal(MD5Helper.GetMD5HashFromString(File.ReadAllText(kReadOnly)), MD5Helper.GetMD5HashFromFile(kReadOnly));
    }

    [Fact]
    public void MiscHelperMasksCopiesShufflesAndReadsVectors()
    {
        byte[] kKey = { 1, 2, 3, 4 };
        byte[] kData = Enumerable.Range(0, 10).Select(i => (byte)i).ToArray();
        // The data is split 3 + 7, so masking the parts in sequence only matches whole-array
        // masking if the key position carries over from one part to the next: byte 3 starts the
        // second part but still uses key[3].
        var kParts = new List<byte[]> { kData.Take(3).ToArray(), kData.Skip(3).ToArray() };
        byte[] kMasked = (byte[])kData.Clone();
        MiscHelper.Mask(kKey, kMasked);
        MiscHelper.Mask(kKey, kParts);
        Assert.Equal(kMasked, kParts.SelectMany(p => p));
        // Byte 4 uses key[4 % 4] = 1, giving 4 ^ 1 = 5.
        Assert.Equal(4 ^ 1, kMasked[4]);
        // Masking the first four bytes again restores them, because XOR with the same key undoes
        // itself.
        MiscHelper.Mask(kKey, kMasked, 4);
        Assert.Equal(kData.Take(4), kMasked.Take(4));
        Assert.False(MiscHelper.IsBytesEquals(null, null));
        Assert.True(MiscHelper.IsGoogleBytesEquals(ByteString.CopyFrom(1, 2), ByteString.CopyFrom(1, 2)));

        var kSave = new SaveData();
        kSave.m_kUser.m_UserName = "copy1";
        kSave.m_kUserCache.m_kSelectedCharacterId.Add(3);
        SaveData kCopy = MiscHelper.DeepCopy(kSave);
        Assert.NotSame(kSave.m_kUser, kCopy.m_kUser);
        Assert.Equal("copy1", kCopy.m_kUser.m_UserName);
        Assert.NotSame(kSave.m_kUserCache.m_kSelectedCharacterId, kCopy.m_kUserCache.m_kSelectedCharacterId);
        Assert.Equal(new[] { 3 }, kCopy.m_kUserCache.m_kSelectedCharacterId);
        Assert.Equal(new[] { "a", null }, MiscHelper.DeepCopy(new List<string> { "a", null }));
        List<int> kShared = WithStatic.s_kShared;
        MiscHelper.DeepCopy(new WithStatic());
        // The static list reference is unchanged after DeepCopy.
        Assert.Same(kShared, WithStatic.s_kShared);

        var kList = Enumerable.Range(0, 50).ToList();
        // Only checks that the result is a permutation of the same 50 numbers, not how it is
        // ordered.
        Assert.Equal(kList, MiscHelper.RandomSort(kList).OrderBy(i => i));

        Assert.True(MiscHelper.ConvertStringToVector3List("1|2|3;-4|5|6", out List<UT_Vec3> kVectors));
        Assert.Equal(new[] { 1, 2, 3, -4, 5, 6 }, kVectors.SelectMany(v => new[] { v.x, v.y, v.z }));
        // The empty entry after the trailing ';' makes the call fail, but the vector parsed before
        // it stays in the out list.
        Assert.False(MiscHelper.ConvertStringToVector3List("1|2|3;", out kVectors));
        Assert.Single(kVectors);
        // Year, month and day are joined by '|', with the month and day taking one or two digits.
        Assert.Matches(@"^\d{4}\|\d{1,2}\|\d{1,2}$", MiscHelper.GetUniqueDateFlag());
    }

    [Fact]
    public void HttpHelperGetsAndPostsToALocalListener()
    {
        int iPort = Pump.FreeEndPoint().Port;
        using var kListener = new HttpListener();
        kListener.Prefixes.Add($"http://127.0.0.1:{iPort}/");
        kListener.Start();
        // Serves exactly two requests, one per helper call, and echoes the method, the query and
        // the body separated by spaces.
        Task kServe = Task.Run(() =>
        {
            for (int i = 0; i < 2; i++)
            {
                HttpListenerContext kContext = kListener.GetContext();
                string kBody = new StreamReader(kContext.Request.InputStream).ReadToEnd();
                byte[] kReply = Encoding.UTF8.GetBytes(kContext.Request.HttpMethod + " " + kContext.Request.Url.Query + " " + kBody);
                kContext.Response.OutputStream.Write(kReply, 0, kReply.Length);
                kContext.Response.Close();
            }
        });
        // Get sends its parameter string as the query, and the empty body leaves a trailing space.
        Assert.Equal("GET ?a=1 ", HttpHelper.Get($"http://127.0.0.1:{iPort}/", "a=1"));
        // Post sends its string as the body, and the empty query leaves two spaces. The non-ASCII
        // text comes back unchanged through UTF-8.
        Assert.Equal("POST  名字=值", HttpHelper.Post($"http://127.0.0.1:{iPort}/", "名字=值"));
        // Waiting on the task surfaces any exception thrown while serving.
        kServe.Wait();
    }

    [Fact]
    public void NetworkHelperParsesEndPointsAndResolvesNames()
    {
        Assert.Equal(new IPEndPoint(IPAddress.Loopback, 2001), NetworkHelper.ToIPEndPoint("127.0.0.1:2001"));
        // localhost may resolve to either the IPv4 or the IPv6 loopback address.
        Assert.Contains(NetworkHelper.GetIPByDomain("http://localhost"), new[] { "127.0.0.1", "::1" });
        Assert.All(NetworkHelper.GetAddressIPs(), a => Assert.Equal(System.Net.Sockets.AddressFamily.InterNetwork, IPAddress.Parse(a).AddressFamily));
    }

    [Fact]
    public void IDGeneraterLaysOutIdsChecksAppIdsAndWrapsLogicIds()
    {
        IDGenerater.SetAppID(5);
        long iID = IDGenerater.NextID();
        IDGenerater.SetAppID(0);
        // The app id occupies 12 bits starting at bit 10, so 5 reads back through (id >> 10) &
        // 4095, and 4096, which needs 13 bits, is refused below.
        Assert.Equal(5, (iID >> 10) & 4095);
        // The bits above TimestampLeftShift plus Twepoch give back the millisecond tick at which
        // the id was made.
        Assert.InRange((iID >> IDGenerater.TimestampLeftShift) + IDGenerater.Twepoch, TimerManager.Instance.Tick - 1000, TimerManager.Instance.Tick);
        Assert.Throws<ArgumentException>(() => IDGenerater.SetAppID(4096));
        IDGenerater.SetAppID(0);
        // 3000 ids are more than the 1024 values that fit below bit 10, so this also covers
        // running out of values within a single tick.
        long[] kIDs = Enumerable.Range(0, 3000).Select(i => IDGenerater.NextID()).ToArray();
        Assert.Equal(kIDs.OrderBy(i => i), kIDs);
        Assert.Equal(kIDs.Length, kIDs.Distinct().Count());
        // A clock that steps back is refused until it has caught up.
        FieldInfo kLast = typeof(IDGenerater).GetField("_lastTimestamp", BindingFlags.NonPublic | BindingFlags.Static);
        object kBefore = kLast.GetValue(null);
        // Setting the last timestamp a minute ahead of the clock makes the clock look as if it
        // stepped back.
        kLast.SetValue(null, TimerManager.Instance.Tick + 60000);
        try
        {
            Assert.Throws<InvalidOperationException>(() => IDGenerater.NextID());
        }
        finally
        {
            kLast.SetValue(null, kBefore);
        }

        PropertyInfo kIndex = typeof(IDGenerater).GetProperty("LogicIDIndex", BindingFlags.NonPublic | BindingFlags.Static);
        kIndex.SetValue(null, 9999997);
        // With the index at 9999997, the next call returns 9999998, and the call after that wraps
        // to 1 instead of returning 9999999.
        Assert.Equal(new[] { 9999998, 1 }, new[] { IDGenerater.GetLogicID(), IDGenerater.GetLogicID() });

        var kDynamic = new DynamicIDGenerater();
        // A fresh instance returns 2 on its first call.
        Assert.Equal(new[] { 2, 3 }, new[] { kDynamic.GetLogicID(), kDynamic.GetLogicID() });
        typeof(DynamicIDGenerater).GetProperty("LogicIDIndex", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(kDynamic, int.MaxValue);
        // At int.MaxValue the next id wraps to 1 instead of overflowing.
        Assert.Equal(1, kDynamic.GetLogicID());
    }

    [Fact]
    public async Task DllDebugAndAsyncHelpers()
    {
        string kDll = typeof(GameObject).Assembly.Location;
        Assembly kLoaded = DllHelper.GetAssembly(File.ReadAllBytes(kDll), File.ReadAllBytes(Path.ChangeExtension(kDll, ".pdb")));
        Assert.Equal("Engine", kLoaded.GetName().Name);
        Assert.NotNull(kLoaded.GetType("UnityEngine.GameObject"));
        Assert.Null(DllHelper.GetAssembly(new byte[0], new byte[1]));
        // Empty bytes give null, while unreadable bytes throw a plain Exception. Assert.Throws
        // requires that exact type.
        Assert.Throws<Exception>(() => DllHelper.GetAssembly(new byte[] { 1 }, new byte[] { 1 }));
        Assert.Contains("HelperTests", DebugHelper.GetStackTrace());
        var kClock = System.Diagnostics.Stopwatch.StartNew();
        Assert.Equal(7, await AsyncHelper.DelayResult(7, TimeSpan.FromMilliseconds(50)));
        // Allows 45 ms instead of 50 to cover timer granularity.
        Assert.True(kClock.ElapsedMilliseconds >= 45);
    }

    [Fact]
    public void ActionEventsKeepOneSubscriptionAndCheckTheArgumentCount()
    {
        int iCalls = 0;
        Action<int, int, int, int, int> kHandler = (a, b, c, d, e) => iCalls += a + e;
        var kEvent = new ActionEvent<int, int, int, int, int>();
        kEvent += kHandler;
        kEvent += kHandler;
        kEvent.Invoke(1, 0, 0, 0, 2);
        kEvent.Invoke(1, 2);
        // The handler was added twice but ran once (1 + 2 = 3), and Invoke with only two arguments
        // did not call it.
        Assert.Equal(3, iCalls);
        kEvent.Dispose((Action<int>)(a => { }));
        // Disposing a handler of a different delegate type leaves the five-argument handler in
        // place, so this call adds 1 and brings the count to 4.
        kEvent.Invoke(1, 0, 0, 0, 0);
        kEvent -= kHandler;
        kEvent.Invoke(1, 0, 0, 0, 0);
        Assert.Equal(4, iCalls);
        var kSeven = new ActionEvent<int, int, int, int, int, int, int>();
        kSeven += (a, b, c, d, e, f, g) => iCalls = g;
        kSeven.Invoke(0, 0, 0, 0, 0, 0, 9);
        Assert.Equal(9, iCalls);
        // A string where an int is expected throws InvalidCastException.
        Assert.Throws<InvalidCastException>(() => kSeven.Invoke(0, 0, 0, 0, 0, 0, "x"));
    }

    [Fact]
    public void NetworkMessageTrackerCountsSizesAndKeepsTheTopTen()
    {
        var kTracker = new NetworkMessageTracker();
        for (int i = 1; i <= 12; i++)
            for (int j = 0; j < i; j++)
                kTracker.Add(i, 100 * j + (13 - i));
        kTracker.Sort();
        kTracker.GetTopMesageCount(out List<MessageTrackerInfo> kByCount);
        kTracker.GetTopMesagePBSize(out List<MessageTrackerInfo> kBySize);
        Assert.Equal(Enumerable.Range(3, 10).Reverse(), kByCount.Select(m => m.ID));
        Assert.Equal(12, kByCount[0].Count);
        Assert.Equal(1101, kBySize[0].MaxPBSize);
        Assert.Equal(10, kBySize.Count);
    }

    [Fact]
    public void LoggerLibWritesEachLevelToTheEnginesLog()
    {
        var kLogs = new List<(LogType, string)>();
        Application.LogCallback kCallback = (kText, kStack, kType) => kLogs.Add((kType, kText));
        Application.logMessageReceived += kCallback;
        LoggerLib.Core("c");
        LoggerLib.Debug("d");
        LoggerLib.Info(this, "i");
        LoggerLib.Error("e");
        LoggerLib.Fatal("f");
        Application.logMessageReceived -= kCallback;
        // Core maps to Warning, Debug and Info to Log, Error to Error, and Fatal to Assert.
        Assert.Equal(new[] { LogType.Warning, LogType.Log, LogType.Log, LogType.Error, LogType.Assert }, kLogs.Select(l => l.Item1));
        // Core prefixes the text with the calling class, the method and a line number.
        Assert.Matches(@"^Core:\[HelperTests\.LoggerLibWritesEachLevelToTheEnginesLog:\d+\] - c$", kLogs[0].Item2);
        Assert.StartsWith("Debug[HelperTests.", kLogs[1].Item2);
        Assert.StartsWith("[.HelperTests.", kLogs[2].Item2);
    }
}
