/*
 * Tests the Network layer over loopback for TCP, WebSocket and HTTP. Listen starts a server on a
 * fresh free port and records every received opcode and payload in m_kServerGot. Client
 * auto-connects to that port with the given callbacks. Both call EngineLoop.Init first, since
 * callbacks are posted to the engine frame context that Pump runs. Each network a test creates
 * goes into m_kNetworks and is disposed in Dispose, which xUnit calls after every test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Common;
using Google.Protobuf;
using Protocol;
using Xunit;

public class NetworkTests : IDisposable
{
    private readonly List<Network> m_kNetworks = new List<Network>();
    private readonly List<(short, byte[])> m_kServerGot = new List<(short, byte[])>();
    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets its own port, recordings and
    /// networks.
    /// </summary>
    private readonly IPEndPoint m_kEndPoint = Pump.FreeEndPoint();

    public void Dispose() => m_kNetworks.ForEach(n => n.Dispose());

    private Network Listen(NetworkProtocol kProtocol, Action<Session> kOnConnect = null, Action<Session, short, byte[]> kOnReceive = null, bool bShort = false)
    {
        // The frame context must be in place before any network call, so the async loops post to it.
        UnityEngine.EngineLoop.Init();
        var kServer = new Network();
        m_kNetworks.Add(kServer);
        kServer.StartListen(AppType.AT_GameServer, AppType.AT_Client, kProtocol, m_kEndPoint, (s, src, tgt, op, bytes, offset, end) =>
        {
            // The [offset, end) range of the receive buffer is copied into its own array before it
            // is recorded.
            byte[] kPayload = bytes.Skip(offset).Take(end - offset).ToArray();
            m_kServerGot.Add((op, kPayload));
            kOnReceive?.Invoke(s, op, kPayload);
        }, kOnConnect, null, bShort);
        return kServer;
    }

    private Network Client(NetworkProtocol kProtocol, Action<Session> kOnConnect, Action<Session> kOnClose = null, Action kOnError = null,
        Action<Session, AppType, AppType, short, byte[], int, int> kOnReceive = null)
    {
        UnityEngine.EngineLoop.Init();
        var kClient = new Network();
        m_kNetworks.Add(kClient);
        // Without a handler, received messages are discarded.
        kClient.AutoConnect(AppType.AT_Client, AppType.AT_GameGateway, kProtocol, m_kEndPoint, kOnReceive ?? ((s, a, b, op, bytes, o, c) => { }), kOnConnect, kOnClose, kOnError);
        return kClient;
    }

    [Fact]
    public void ProtobufMessagesCrossBothWaysThroughSenderAndHandler()
    {
        UserManager.Instance.Start();
        Listen(NetworkProtocol.TCP, null, (s, op, payload) =>
            ASession.Send(s, AppType.AT_GameServer, AppType.AT_Client, 1168, new MG_CG_RLT_MATCHING_FIGHT { BattleID = MG_CG_REQ_LOGIN.Parser.ParseFrom(payload).RoleID + 1 }));
        Client(NetworkProtocol.TCP, s => new AutoGen.Client2GameServer_ReqLogin_Sender { m_kMessage = { RoleID = 41 } }.Send(s),
            kOnReceive: StaticGameServer2ClientMessageHandler.Instance.OnReceive);

        Assert.True(Pump.Until(() => UserManager.Instance.m_kUserAsset.m_iMatchingBattleID == 42));
        // Exactly one message reached the server, carrying opcode 9.
        Assert.Equal(9, m_kServerGot.Single().Item1);
    }

    [Fact]
    public void RefusedConnectRunsTheErrorCallback()
    {
        bool bError = false;
        // Nothing listens on the free port, so the connect fails and the error callback runs.
        Client(NetworkProtocol.TCP, s => { }, kOnError: () => bError = true);
        Assert.True(Pump.Until(() => bError));
    }

    [Fact]
    public void NullSessionIsLoggedNotThrown()
    {
        // The test passes as long as sending on a null session throws nothing.
        new AutoGen.Client2GameServer_ReqHeartBeat_Sender().Send(null);
    }

    [Fact]
    public void ServerClosingASessionRunsTheClientsCloseCallback()
    {
        Listen(NetworkProtocol.TCP, s => s.Disconnect());
        bool bClosed = false;
        Network kClient = Client(NetworkProtocol.TCP, s => { }, s => bClosed = true);
        // The server drops each session as soon as it connects. The client's close callback runs
        // and its auto-connected session becomes null.
        Assert.True(Pump.Until(() => bClosed));
        Assert.Null(kClient.GetAutoConnectedSession());
    }

    [Fact]
    public void DisconnectAllClosesEverySession()
    {
        int iClosed = 0;
        var kServer = Listen(NetworkProtocol.TCP);
        kServer.m_kOnCloseFunc = s => iClosed++;
        bool bClientClosed = false;
        Client(NetworkProtocol.TCP, s => { }, s => bClientClosed = true);
        // Waits until the server has registered the session, so DisconnectAll has something to
        // close.
        Assert.True(Pump.Until(() => kServer.SessionCount == 1));
        kServer.DisconnectAll();
        Assert.True(Pump.Until(() => bClientClosed));
        // The server's close callback runs once for the one session, and its session count drops
        // to 0.
        Assert.Equal(1, iClosed);
        Assert.Equal(0, kServer.SessionCount);
    }

    [Fact]
    public void AutoConnectedSessionComesBackAfterTheServerRestarts()
    {
        int iReconnectTime = Network.m_iReconnectTime;
        // The reconnect delay is static, so it is shortened to 100 here and restored in finally to
        // avoid affecting other tests.
        Network.m_iReconnectTime = 100;
        try
        {
            Network kServer = Listen(NetworkProtocol.TCP);
            int iConnects = 0;
            bool bClosed = false;
            Network kClient = Client(NetworkProtocol.TCP, s => iConnects++, s => bClosed = true);
            Assert.True(Pump.Until(() => iConnects == 1));
            kServer.Dispose();
            Assert.True(Pump.Until(() => bClosed));
            Listen(NetworkProtocol.TCP);
            // Update is called inside the condition so the client makes its reconnect attempts
            // while frames are pumped.
            Assert.True(Pump.Until(() => { kClient.Update(); return iConnects == 2; }));
            Assert.NotNull(kClient.GetAutoConnectedSession());
        }
        finally
        {
            Network.m_iReconnectTime = iReconnectTime;
        }
    }

    [Fact]
    public void WebSocketRoundTrip()
    {
        // The server echoes each message with op + 1 and the bytes reversed; the client keeps only
        // op 8 replies.
        Listen(NetworkProtocol.WEBSOCKET, null, (s, op, payload) => s.Send(AppType.AT_GameServer, AppType.AT_Client, (short)(op + 1), payload.Reverse().ToArray()));
        byte[] kReply = null;
        // 70000 bytes is more than 65535, so this frame needs the WebSocket 64-bit extended length
        // form.
        byte[] kBig = Enumerable.Range(0, 70000).Select(i => (byte)i).ToArray();
        Client(NetworkProtocol.WEBSOCKET, s =>
        {
            s.Send(AppType.AT_Client, AppType.AT_GameServer, 7, new byte[] { 1, 2, 3 });
            s.Send(AppType.AT_Client, AppType.AT_GameServer, 7, kBig);
        }, kOnReceive: (s, src, tgt, op, bytes, offset, end) => { if (op == 8) kReply = bytes.Skip(offset).Take(end - offset).ToArray(); });
        // Waits for both messages at the server and the full-length reply to the big one.
        Assert.True(Pump.Until(() => m_kServerGot.Count == 2 && kReply != null && kReply.Length == kBig.Length));
        Assert.Equal(new byte[] { 1, 2, 3 }, m_kServerGot[0].Item2);
        Assert.Equal(kBig.Reverse(), kReply);
    }

    [Fact]
    public void HttpRequestAndReplyThroughHService()
    {
        Listen(NetworkProtocol.HTTP, null, (s, op, payload) =>
            s.Send(AppType.AT_None, AppType.AT_None, 0, Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 5\r\nConnection: close\r\n\r\nhello")), bShort: true);
        // HttpHelper.Get returns its result directly, so it runs on another task while this thread
        // pumps frames for the listener.
        Task<string> kGet = Task.Run(() => HttpHelper.Get($"http://{m_kEndPoint}/echo", "a=1"));
        Assert.True(Pump.Until(() => kGet.IsCompleted));
        Assert.Equal("hello", kGet.Result);
        // The query string is appended after '?' in the request line.
        Assert.StartsWith("GET /echo?a=1 HTTP/1.1", Encoding.ASCII.GetString(m_kServerGot.Single().Item2));
    }

    [Fact]
    public void HttpConnectionKeepsReceivingAfterTheFirstRequest()
    {
        Listen(NetworkProtocol.HTTP);
        using var kRaw = new TcpClient();
        kRaw.Connect(m_kEndPoint);
        kRaw.GetStream().Write(Encoding.ASCII.GetBytes("GET /a HTTP/1.1\r\n\r\n"));
        Assert.True(Pump.Until(() => m_kServerGot.Count == 1));
        // The second request on the same connection must also be delivered.
        kRaw.GetStream().Write(Encoding.ASCII.GetBytes("GET /b HTTP/1.1\r\n\r\n"));
        Assert.True(Pump.Until(() => m_kServerGot.Count == 2));
        Assert.StartsWith("GET /b", Encoding.ASCII.GetString(m_kServerGot[1].Item2));
    }

    [Fact]
    public void WebSocketClientDropsFragmentedAndMaskedFramesWhole()
    {
        var kBuffer = new Circularbuffer();
        var kParser = new WebSocketClientPacketParser(kBuffer);
        kBuffer.SendTo(new byte[] { 0x02, 2, 9, 9, 0x80, 1, 9, 0x82, 0x81, 1, 2, 3, 4, 9, 0x82, 2, 5, 6 });
        Assert.True(kParser.Parse());
        Packet kPacket = kParser.GetPacket();
        // Only the final plain frame comes out. The fragmented and masked frames before it are
        // skipped whole, not split into bytes.
        Assert.Equal(new byte[] { 5, 6 }, kPacket.Bytes.Take(kPacket.Length));
        // All input is consumed, including the skipped frames.
        Assert.Equal(0, kBuffer.Count);
    }

    [Fact]
    public void SmallBigAndSplitFramesArriveWhole()
    {
        Listen(NetworkProtocol.TCP);
        using var kRaw = new TcpClient();
        kRaw.Connect(m_kEndPoint);
        var kFrames = new List<byte>();
        foreach (int iSize in new[] { 0, 10, 40000 })
        {
            byte[] kBody = Enumerable.Range(0, 4 + iSize).Select(i => (byte)i).ToArray();
            BitConverter.GetBytes((short)7).CopyTo(kBody, 2);
            bool bBig = kBody.Length > short.MaxValue;
            kFrames.Add((byte)(bBig ? 1 : 0));
            // Frame layout: a flag byte, then a 2-byte length (flag 0) or a 4-byte length (flag
            // 1), then the body. The body's first 4 bytes are a header with opcode 7 at offset 2.
            // Body sizes are 4, 14 and 40004; only 40004 exceeds short.MaxValue (32767) and takes
            // the 4-byte form.
            kFrames.AddRange(bBig ? BitConverter.GetBytes(kBody.Length) : BitConverter.GetBytes((short)kBody.Length));
            kFrames.AddRange(kBody);
        }
        // Written in pieces that cut through flag, length and body, each read on its own.
        byte[] kAll = kFrames.ToArray();
        int[] kCuts = { 0, 1, 2, 5, 9, 20, kAll.Length };
        for (int i = 1; i < kCuts.Length; i++)
        {
            kRaw.GetStream().Write(kAll, kCuts[i - 1], kCuts[i] - kCuts[i - 1]);
            // The pause makes each piece arrive as its own read, so the parser must resume across
            // cuts.
            Pump.For(20);
        }
        Assert.True(Pump.Until(() => m_kServerGot.Count == 3));
        Assert.All(m_kServerGot, g => Assert.Equal(7, g.Item1));
        Assert.Equal(new[] { 0, 10, 40000 }, m_kServerGot.Select(g => g.Item2.Length));
        // Payloads are the bodies without their 4-byte header, so the big payload holds byte
        // values starting at 4.
        Assert.Equal(Enumerable.Range(4, 40000).Select(i => (byte)i), m_kServerGot[2].Item2);
    }
}
