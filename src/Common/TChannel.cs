/*
 * A TCP channel built on a TcpClient and two Circularbuffers. OnAccepted starts a read loop that
 * fills recvBuffer chunk by chunk and, when a Recv is waiting, asks the TcpPacketParser for a
 * whole packet. Recv first tries the parser on data already buffered; otherwise it leaves a
 * TaskCompletionSource for the loop to complete. Send appends a frame head and the body to
 * sendBuffer and starts a write loop, guarded by isSending, that drains the buffer. Dispose closes
 * the socket and sets an exception on any pending Recv, and both loops check Id so they stop after
 * disposal.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Common
{
    /// <summary>
    /// A TCP connection. Each packet goes out as the frame TcpPacketParser reads: one flag byte
    /// (1 when the length needs 32 bits), the int16 or int32 length, then the body.
    /// </summary>
    public class TChannel : AChannel
    {
        protected readonly TcpClient tcpClient;
        protected readonly Circularbuffer recvBuffer = new Circularbuffer();
        protected readonly Circularbuffer sendBuffer = new Circularbuffer();
        protected BasePacketParser parser;
        private bool isSending;
        private TaskCompletionSource<Packet> recvTcs;

        public TChannel(TcpClient tcpClient, IPEndPoint ipEndPoint, AService service) : base(service, ChannelType.Connect)
        {
            this.tcpClient = tcpClient;
            parser = new TcpPacketParser(recvBuffer);
            RemoteAddress = ipEndPoint;
        }

        public TChannel(TcpClient tcpClient, AService service) : base(service, ChannelType.Accept)
        {
            this.tcpClient = tcpClient;
            parser = new TcpPacketParser(recvBuffer);
            // An accepted channel reads its remote address from the socket; a connecting one keeps
            // the end point it was given.
            RemoteAddress = (IPEndPoint)tcpClient.Client.RemoteEndPoint;
        }

        public override bool IsConnected()
        {
            return tcpClient.Connected;
        }

        public override void OnAccepted()
        {
            StartRecv();
        }

        public override void Dispose()
        {
            if (this.Id == 0)
            {
                return;
            }
            base.Dispose();
            tcpClient.Close();
            // Setting the exception on the pending Recv ends a Session receive loop that is
            // awaiting it.
            recvTcs?.TrySetException(new ObjectDisposedException(nameof(TChannel)));
        }

        public override void Send(byte[] buffer)
        {
            Send(new List<byte[]> { buffer });
        }

        public override void Send(List<byte[]> buffers)
        {
            if (Id == 0)
            {
                LoggerLib.Error("TChannel已经被Dispose, 不能发送消息");
                return;
            }
            // The limit applies to the body only: 8 * 1024 * 1024 = 8388608 bytes is allowed,
            // while one byte more is logged and dropped.
            int size = buffers.Sum(b => b.Length);
            if (size > BaseDefine.NETWORK_MAX_PACKET_SIZE)
            {
                LoggerLib.Error($"Send message size is too big ... buffer.Length: {size}");
                return;
            }
            // Head and body go into sendBuffer together, so a write loop that is already running
            // carries the new frame out after the earlier ones.
            sendBuffer.SendTo(FrameHead(size));
            foreach (byte[] buffer in FrameBody(buffers))
            {
                sendBuffer.SendTo(buffer);
            }
            StartSend();
        }

        protected virtual byte[] FrameHead(int size)
        {
            // A 100-byte body gets a 3-byte head: 0, then 100 as an int16. A 40000-byte body
            // exceeds 32767 and gets a 5-byte head: 1, then the int32. Both use the machine's byte
            // order.
            bool bBig = size > short.MaxValue;
            byte[] kHead = new byte[bBig ? 5 : 3];
            kHead[0] = (byte)(bBig ? 1 : 0);
            (bBig ? BitConverter.GetBytes(size) : BitConverter.GetBytes((short)size)).CopyTo(kHead, 1);
            return kHead;
        }

        protected virtual List<byte[]> FrameBody(List<byte[]> buffers) => buffers;

        private async void StartSend()
        {
            // Only one write loop runs at a time; bytes that Send adds during an await are picked
            // up by the running loop on its next pass.
            if (isSending)
                return;
            isSending = true;
            try
            {
                while (Id != 0 && sendBuffer.Count > 0)
                {
                    // Each write covers at most the rest of the first chunk, because sendBuffer's
                    // chunks are separate arrays.
                    int sendSize = Math.Min(sendBuffer.ChunkSize - sendBuffer.FirstIndex, sendBuffer.Count);
                    await tcpClient.GetStream().WriteAsync(sendBuffer.First, sendBuffer.FirstIndex, sendSize);
                    sendBuffer.FirstIndex += sendSize;
                    if (sendBuffer.FirstIndex == sendBuffer.ChunkSize)
                    {
                        sendBuffer.FirstIndex = 0;
                        sendBuffer.RemoveFirst();
                    }
                }
                isSending = false;
                if (Id != 0)
                    CheckDisconnect();
            }
            catch (Exception e)
            {
                isSending = false;
                if (Id == 0)
                    return;
                LoggerLib.Info(e.Message);
                OnError(this, SocketError.SocketError);
            }
        }

        private async void StartRecv()
        {
            try
            {
                while (Id != 0)
                {
                    // Each read fills only the rest of the last chunk; once that chunk is full, a
                    // new empty chunk is added after it.
                    int size = recvBuffer.ChunkSize - recvBuffer.LastIndex;
                    int n = await tcpClient.GetStream().ReadAsync(recvBuffer.Last, recvBuffer.LastIndex, size);
                    // A read that returns 0 bytes means the remote end closed the stream.
                    if (n == 0)
                    {
                        OnError(this, SocketError.NetworkReset);
                        return;
                    }
                    recvBuffer.LastIndex += n;
                    if (recvBuffer.LastIndex == recvBuffer.ChunkSize)
                    {
                        recvBuffer.AddLast();
                        recvBuffer.LastIndex = 0;
                    }
                    // A packet is handed over only while a Recv is waiting; otherwise the bytes
                    // stay buffered for the next Recv's own Parse. The field is cleared before
                    // SetResult, so a continuation that calls Recv again can store a new one.
                    if (recvTcs != null && parser.Parse())
                    {
                        var tcs = recvTcs;
                        recvTcs = null;
                        tcs.SetResult(parser.GetPacket());
                    }
                }
            }
            catch (Exception e) when (e is ObjectDisposedException || e is IOException || e is InvalidOperationException)
            {
                if (Id != 0)
                    OnError(this, SocketError.NetworkReset);
            }
            catch (Exception e)
            {
                LoggerLib.Info(e.ToString());
                OnError(this, SocketError.SocketError);
            }
        }

        /// <summary>
        /// Only one Recv may be pending at a time.
        /// </summary>
        public override Task<Packet> Recv()
        {
            if (Id == 0)
            {
                throw new Exception("TChannel已经被Dispose, 不能接收消息");
            }
            // Checking the buffer first delivers packets that arrived while no Recv was pending,
            // including a second packet that came in with the same read.
            if (parser.Parse())
            {
                return Task.FromResult(parser.GetPacket());
            }
            recvTcs = new TaskCompletionSource<Packet>();
            return recvTcs.Task;
        }
    }
}
