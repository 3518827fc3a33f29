/*
 * Carries HTTP traffic over a TcpClient. Incoming bytes fill a chunked circular buffer that an
 * HttpPacketParser reads packets from. Outgoing bytes are queued in a second circular buffer that
 * a single async write loop drains. Accepted channels start their read loop in OnAccepted;
 * outgoing channels are marked connected from the constructor. Recv either returns a packet the
 * parser can already build or leaves a TaskCompletionSource that the read loop completes. An Id of
 * 0, set by Dispose, stops both loops at their next check.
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
    public class HChannel : AChannel
    {
        private readonly TcpClient tcpClient;
        /// <summary>
        /// Shared with the parser: the read loop appends at Last/LastIndex and the parser consumes
        /// what has been written.
        /// </summary>
        private readonly Circularbuffer recvBuffer = new Circularbuffer(BaseDefine.MAX_MSG_LENGTH);
        /// <summary>
        /// Send appends here; StartSend drains from First/FirstIndex.
        /// </summary>
        private readonly Circularbuffer sendBuffer = new Circularbuffer();
        public override bool IsConnected()
        {
            return tcpClient.Connected;
        }
        /// <summary>
        /// True while a StartSend loop is running, so later Send calls only enqueue and do not
        /// start a second writer.
        /// </summary>
        private bool isSending;
        private bool isConnected = false;
        private byte[] tempReceiveMsg = new byte[BaseDefine.MAX_MSG_LENGTH];

        /// <summary>
        /// Non-null only while a Recv caller is waiting for a packet.
        /// </summary>
        private TaskCompletionSource<Packet> recvTcs = null;

        private BasePacketParser parser;

        public HChannel(TcpClient tcpClient, IPEndPoint ipEndPoint, HService service) : base(service, ChannelType.Connect)
        {
            this.tcpClient = tcpClient;
            parser = new HttpPacketParser(recvBuffer);

            RemoteAddress = ipEndPoint;
            // Marks the channel connected, so that Send starts writing at once.
            ConnectAsync(ipEndPoint);
        }

        public HChannel(TcpClient tcpClient, HService service) : base(service, ChannelType.Accept)
        {
            this.tcpClient = tcpClient;
            parser = new HttpPacketParser(recvBuffer);

            // The remote end point of a TCP socket is an IPEndPoint, so the cast holds for
            // accepted clients.
            IPEndPoint endpoint = (IPEndPoint) this.tcpClient.Client.RemoteEndPoint;
            RemoteAddress = endpoint;
        }

        protected void ConnectAsync(IPEndPoint ipEndPoint)
        {
            try
            {
                isConnected = true;
            }
            catch (SocketException e)
            {
                LoggerLib.Info($"connect IP: {ipEndPoint} error: {e.SocketErrorCode}");
                OnError(this, e.SocketErrorCode);
            }
            catch (Exception e)
            {
                LoggerLib.Info($"connect IP: {ipEndPoint} error: {e}");
                OnError(this, SocketError.SocketError);
            }
        }

        /// <summary>
        /// The early return stops a second Dispose from closing the client again. base.Dispose
        /// zeroes Id before the client closes, so both loops stop at their next check.
        /// </summary>
        public override void Dispose()
        {
            if (this.Id == 0)
            {
                return;
            }
            base.Dispose();
            if (tcpClient.Connected)
            {
                tcpClient.GetStream().Close();
            }
            tcpClient.Close();
        }

        public override void OnAccepted()
        {
            isConnected = true;
            this.StartRecv();
        }

        public override void Send(byte[] buffer)
        {
            if (Id == 0)
            {
                LoggerLib.Error("HChannel已经被Dispose, 不能发送消息");
                return;
            }

            // A buffer exactly MAX_MSG_LENGTH long is rejected as well.
            if (BaseDefine.MAX_MSG_LENGTH <= buffer.Length)
            {
                LoggerLib.Error($"Send message size is too big ... buffer.Length: {buffer.Length}");
                return;
            }

            // Data is queued even before the channel counts as connected; it goes out on a later
            // StartSend.
            sendBuffer.SendTo(buffer);

            if (isConnected)
            {
                this.StartSend();
            }
        }

        public override void Send(List<byte[]> buffers)
        {
            if (Id == 0)
            {
                LoggerLib.Error("HChannel已经被Dispose, 不能发送消息");
                return;
            }

            // The whole batch is checked against one limit, so either every buffer is queued or
            // none is.
            int size = buffers.Select(b => b.Length).Sum();
            if (size >= BaseDefine.NETWORK_MAX_PACKET_SIZE)
            {
                LoggerLib.Error($"Send message size is too big ... buffer.Length: {size}");
                return;
            }
            
            foreach (byte[] buffer in buffers)
            {
                this.sendBuffer.SendTo(buffer);
            }

            if (isConnected)
            {
                this.StartSend();
            }
        }

        /// <summary>
        /// Being async void, the method catches every error itself and reports it through OnError
        /// instead of throwing to the caller.
        /// </summary>
        private async void StartSend() {
            try
            {
                if (this.Id == 0)
                {
                    return;
                }

                if (isSending)
                    return;

                while (true)
                {
                    if (this.Id == 0)
                    {
                        return;
                    }

                    // The queue is empty, so the short-connection check runs only after all data
                    // is written; isSending is cleared so the next Send can start a new loop.
                    if (sendBuffer.Count == 0) {
                        this.CheckDisconnect();
                        this.isSending = false;
                        return;
                    }

                    this.isSending = true;

                    // Writes only up to the end of the current chunk. For example, with ChunkSize
                    // 100, FirstIndex 40 and Count 80, 60 bytes are written, FirstIndex reaches
                    // 100, the chunk is removed, and the next pass writes the last 20 from the
                    // next chunk.
                    int sendSize = sendBuffer.ChunkSize - sendBuffer.FirstIndex;
                    if (sendSize > sendBuffer.Count)
                    {
                        sendSize = sendBuffer.Count;
                    }

                    // isSending stays true across this await, so Send calls made during the write
                    // only add to the queue.
                    await tcpClient.GetStream().WriteAsync(sendBuffer.First, sendBuffer.FirstIndex, sendSize);
                    sendBuffer.FirstIndex += sendSize;
                    if (sendBuffer.FirstIndex == sendBuffer.ChunkSize)
                    {
                        sendBuffer.FirstIndex = 0;
                        sendBuffer.RemoveFirst();
                    }
                }
            }
            catch (Exception e)
            {
                LoggerLib.Info(e.ToString());
                OnError(this, SocketError.SocketError);
            }
        }

        private async void StartRecv()
        {
            try
            {
                // Reads go on until the channel is disposed or the peer closes, so a request that
                // comes in pieces, or a second one on the same connection, is received too.
                while (true)
                {
                    if (this.Id == 0)
                    {
                        return;
                    }

                    // Reads only into the free tail of the last chunk, so one read never crosses a
                    // chunk boundary.
                    int size = recvBuffer.ChunkSize - recvBuffer.LastIndex;
                    int n = await tcpClient.GetStream().ReadAsync(recvBuffer.Last, recvBuffer.LastIndex, size);
                    // A zero-byte read means the peer closed the connection.
                    if (n == 0)
                    {
                        this.OnError(this, SocketError.NetworkReset);
                        return;
                    }

                    recvBuffer.LastIndex += n;
                    // A full chunk is followed by a fresh one, and writing resumes at its start.
                    if (recvBuffer.LastIndex == recvBuffer.ChunkSize)
                    {
                        recvBuffer.AddLast();
                        recvBuffer.LastIndex = 0;
                    }

                    // Parsing happens only while a Recv caller waits; otherwise bytes pile up
                    // until the next Recv parses them itself.
                    if (this.recvTcs != null)
                    {
                        bool isOK = parser.Parse();
                        if (isOK)
                        {
                            var message = parser.GetPacket();
                            var tcs = this.recvTcs;
                            // recvTcs is cleared before SetResult, because the continuation may
                            // call Recv right away and set a new recvTcs that a later clear would
                            // wipe out.
                            this.recvTcs = null;
                            tcs.SetResult(message);
                        }
                    }
                }
            }
            catch (ObjectDisposedException)
            {
                // Dispose closed the stream under a pending read, so the loop ends without calling
                // the error handlers.
                return;
            }
            catch (IOException)
            {
                // A reset by the peer closes the channel as a close does.
                this.OnError(this, SocketError.NetworkReset);
            }
            catch (Exception e)
            {
                LoggerLib.Info(e.ToString());
                this.OnError(this, SocketError.SocketError);
            }
        }
        
        public override Task<Packet> Recv()
        {
            if (Id == 0)
            {
                throw new Exception("HChannel已经被Dispose, 不能接收消息");
            }
            // Data already buffered may hold a whole packet, so the parser is tried before
            // waiting.
            bool isOK = this.parser.Parse();
            if (isOK)
            {
                Packet message = this.parser.GetPacket();
                return Task.FromResult(message);
            }
            
            recvTcs = new TaskCompletionSource<Packet>();
            return this.recvTcs.Task;
        }

    }
}
