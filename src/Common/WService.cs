/*
 * Adds the WebSocket opening handshake to the TCP service and sends each packet as one binary
 * WebSocket frame. On accept, the HTTP upgrade request is read up to its blank line, its
 * Sec-WebSocket-Key is hashed into the accept value, and a 101 reply is sent. On connect, a random
 * key is sent, and the reply's accept value must match the one computed locally. WChannel builds
 * frame heads and masks outgoing payloads on the connecting side. WebSocketServerPacketParser cuts
 * masked client frames out of the receive buffer and unmasks them.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace Common
{
    /// <summary>
    /// WebSocket over TCP: the opening handshake on connect and on accept, then WChannels.
    /// </summary>
    public class WService : TService
    {
        /// <summary>
        /// Fixed string that the WebSocket handshake appends to the client key before hashing; both
        /// sides must use the same one or the accept values differ.
        /// </summary>
        private const string m_kAcceptGuid = "258EAFA5-E914-47DA-95CA-C5AB0DC85B11";

        public WService()
        {
        }

        public WService(IPEndPoint ipEndPoint, Func<string, bool> kCanConnectFunc) : base(ipEndPoint, kCanConnectFunc)
        {
        }

        protected override async Task<AChannel> CreateAcceptChannel(TcpClient kClient)
        {
            try
            {
                // A failed read, a missing key or a failed write is caught below, so a bad client
                // is closed and the base accept loop moves on to the next connection.
                string kRequest = await ReadHead(kClient.GetStream());
                string kKey = HeadValue(kRequest, "Sec-WebSocket-Key");
                if (kKey == null)
                    throw new Exception("not a websocket request");
                byte[] kReply = Encoding.ASCII.GetBytes("HTTP/1.1 101 Switching Protocols\r\nUpgrade: websocket\r\nConnection: Upgrade\r\nSec-WebSocket-Accept: " + AcceptKey(kKey) + "\r\n\r\n");
                await kClient.GetStream().WriteAsync(kReply, 0, kReply.Length);
                return new WChannel(kClient, this);
            }
            catch (Exception e)
            {
                LoggerLib.Info("websocket handshake error: " + e.Message);
                kClient.Close();
                return null;
            }
        }

        /// <summary>
        /// Unlike the accept side, errors here are not caught; they propagate to
        /// TService.ConnectChannel, which logs them, closes the socket and returns null.
        /// </summary>
        protected override async Task<AChannel> CreateConnectChannel(TcpClient kClient, IPEndPoint ipEndPoint)
        {
            byte[] kNonce = new byte[16];
            new Random().NextBytes(kNonce);
            string kKey = Convert.ToBase64String(kNonce);
            byte[] kRequest = Encoding.ASCII.GetBytes($"GET / HTTP/1.1\r\nHost: {ipEndPoint}\r\nUpgrade: websocket\r\nConnection: Upgrade\r\nSec-WebSocket-Key: {kKey}\r\nSec-WebSocket-Version: 13\r\n\r\n");
            await kClient.GetStream().WriteAsync(kRequest, 0, kRequest.Length);
            string kReply = await ReadHead(kClient.GetStream());
            // A reply passes only with status 101 and the accept value derived from the key just
            // sent; for example, a server that echoes the key unhashed fails the comparison.
            if (!kReply.StartsWith("HTTP/1.1 101") || HeadValue(kReply, "Sec-WebSocket-Accept") != AcceptKey(kKey))
                throw new Exception("websocket handshake refused");
            return new WChannel(kClient, ipEndPoint, this);
        }

        /// <summary>
        /// Base64 of the SHA-1 of the key plus the constant; the 16-byte nonce gives a 24-character
        /// key, and the 20-byte hash gives a 28-character accept value.
        /// </summary>
        private static string AcceptKey(string kKey)
        {
            using (SHA1 kSha1 = SHA1.Create())
                return Convert.ToBase64String(kSha1.ComputeHash(Encoding.ASCII.GetBytes(kKey + m_kAcceptGuid)));
        }

        private static string HeadValue(string kHead, string kName)
        {
            // Header names match case-insensitively and the first matching line wins; status and
            // request lines have no colon after a name and are skipped, and null is returned when
            // no line carries the name.
            foreach (string kLine in kHead.Split(new[] { "\r\n" }, StringSplitOptions.None))
            {
                int iColon = kLine.IndexOf(':');
                if (iColon > 0 && kLine.Substring(0, iColon).Trim().Equals(kName, StringComparison.OrdinalIgnoreCase))
                    return kLine.Substring(iColon + 1).Trim();
            }
            return null;
        }

        /// <summary>
        /// Reads byte by byte up to the blank line, so no frame bytes are taken.
        /// </summary>
        private static async Task<string> ReadHead(NetworkStream kStream)
        {
            var kHead = new List<byte>();
            byte[] kByte = new byte[1];
            // The loop ends once the last byte and the third-to-last byte are both line feeds,
            // which is true right after the CR LF CR LF that ends the head; with fewer than four
            // bytes it cannot end.
            while (kHead.Count < 4 || kHead[kHead.Count - 1] != '\n' || kHead[kHead.Count - 3] != '\n')
            {
                // A closed stream, or a head longer than BaseDefine.MAX_MSG_LENGTH bytes, aborts
                // the handshake with an exception.
                if (await kStream.ReadAsync(kByte, 0, 1) == 0 || kHead.Count > BaseDefine.MAX_MSG_LENGTH)
                    throw new Exception("websocket handshake closed");
                kHead.Add(kByte[0]);
            }
            return Encoding.ASCII.GetString(kHead.ToArray());
        }
    }

    /// <summary>
    /// A WebSocket connection carrying one binary frame per packet. The connecting side masks its
    /// frames and reads the server's with WebSocketClientPacketParser; the accepting side reads
    /// masked frames and sends plain ones.
    /// </summary>
    public class WChannel : TChannel
    {
        /// <summary>
        /// Per-channel generator for the masking keys.
        /// </summary>
        private readonly Random m_kRandom = new Random();

        public WChannel(TcpClient tcpClient, IPEndPoint ipEndPoint, AService service) : base(tcpClient, ipEndPoint, service)
        {
            parser = new WebSocketClientPacketParser(recvBuffer);
        }

        public WChannel(TcpClient tcpClient, AService service) : base(tcpClient, service)
        {
            parser = new WebSocketServerPacketParser(recvBuffer);
        }

        /// <summary>
        /// Mask chosen by the latest FrameHead call and used by the next FrameBody, so the two must
        /// run in that order for each frame; it stays null on the accepting side.
        /// </summary>
        private byte[] m_kMask;

        protected override byte[] FrameHead(int size)
        {
            // Only the connecting side masks its frames, as WebSocket clients must.
            bool bMask = ChannelType == ChannelType.Connect;
            // 0x82 sets FIN and the binary opcode, so each packet goes out as one complete frame.
            var kHead = new List<byte> { 0x82 };
            byte bMaskBit = (byte)(bMask ? 0x80 : 0);
            // Under 126, the length fits in the second byte; up to 65535, marker 126 is followed
            // by two big-endian bytes; larger lengths use marker 127 and eight bytes. For example,
            // a 300-byte payload on the connecting side gives 0x82, 0xFE, 0x01, 0x2C, then four
            // mask bytes.
            if (size < 126)
            {
                kHead.Add((byte)(bMaskBit | size));
            }
            else if (size <= ushort.MaxValue)
            {
                kHead.Add((byte)(bMaskBit | 126));
                kHead.Add((byte)(size >> 8));
                kHead.Add((byte)size);
            }
            else
            {
                kHead.Add((byte)(bMaskBit | 127));
                for (int i = 7; i >= 0; i--)
                    kHead.Add((byte)((long)size >> (8 * i)));
            }
            m_kMask = null;
            if (bMask)
            {
                m_kMask = new byte[4];
                m_kRandom.NextBytes(m_kMask);
                kHead.AddRange(m_kMask);
            }
            return kHead.ToArray();
        }

        protected override List<byte[]> FrameBody(List<byte[]> buffers)
        {
            if (m_kMask == null)
                return buffers;
            // The buffers are cloned before masking, so the arrays passed in keep their plain
            // bytes.
            List<byte[]> kCopy = buffers.ConvertAll(b => (byte[])b.Clone());
            MiscHelper.Mask(m_kMask, kCopy);
            return kCopy;
        }
    }

    /// <summary>
    /// Reads the client's frames: FIN, opcode, the masked 7, 16 or 64 bit length, the masking key
    /// and the payload, which it unmasks.
    /// </summary>
    class WebSocketServerPacketParser : BasePacketParser
    {
        private readonly Circularbuffer buffer;
        /// <summary>
        /// Room for the largest head: 2 bytes, 8 length bytes and a 4-byte mask.
        /// </summary>
        private readonly byte[] head = new byte[14];
        /// <summary>
        /// Reused for every frame, and replaced by a larger one only when a payload exceeds its
        /// size.
        /// </summary>
        private Packet packet = new Packet(short.MaxValue);
        /// <summary>
        /// Set when a frame is decoded and cleared by GetPacket, so repeated Parse calls report the
        /// same frame until it is taken.
        /// </summary>
        private bool isOK;

        public WebSocketServerPacketParser(Circularbuffer buffer)
        {
            this.buffer = buffer;
        }

        public override bool Parse()
        {
            if (isOK)
                return true;
            if (buffer.Count < 2)
                return false;
            int iPeek = buffer.Peek(head, head.Length);
            // A frame without the mask bit is logged and left in the buffer, and Parse reports no
            // packet.
            if ((head[1] & 0x80) == 0)
            {
                LoggerLib.Error("Client msg have no mask");
                return false;
            }
            int iLen = head[1] & 0x7f;
            // The head size counts the mask: 2+4 for short lengths, 2+2+4 with marker 126, and
            // 2+8+4 with marker 127.
            int iHeadSize = iLen == 126 ? 8 : iLen == 127 ? 14 : 6;
            if (iPeek < iHeadSize)
                return false;
            long lLen = iLen;
            // For example, bytes 0x01 0x2C after marker 126 give 300; with marker 127 the loop
            // shifts in eight bytes, big-endian.
            if (iLen == 126)
                lLen = (head[2] << 8) | head[3];
            else if (iLen == 127)
                for (int i = 2, j = 0; j < 8; i++, j++)
                    lLen = (j == 0 ? 0 : lLen << 8) | head[i];
            if (lLen > BaseDefine.NETWORK_MAX_PACKET_SIZE)
            {
                LoggerLib.Error($"Client msg length error, size: {lLen}");
                return false;
            }
            // Nothing is consumed until the head and the whole payload are buffered, so a partial
            // frame is parsed again from the start on the next call.
            if (buffer.Count < iHeadSize + lLen)
                return false;
            byte[] kMask = new byte[4];
            // The mask is always the last four bytes of the head.
            Array.Copy(head, iHeadSize - 4, kMask, 0, 4);
            // The head is read into a throwaway array only to drop it from the buffer.
            buffer.RecvFrom(new byte[iHeadSize], iHeadSize);
            if (packet.Bytes.Length < lLen)
                packet = new Packet((int)lLen);
            buffer.RecvFrom(packet.Bytes, (int)lLen);
            packet.Length = (int)lLen;
            MiscHelper.Mask(kMask, packet.Bytes, packet.Length);
            isOK = true;
            return true;
        }

        public override Packet GetPacket()
        {
            isOK = false;
            return packet;
        }
    }
}
