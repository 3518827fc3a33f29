/*
 * The session layer over a channel. ASession adds player and session IDs to Disposer, plus a
 * static Send that serializes a protobuf message and forwards it to the instance Send. Session
 * binds a Network and an AChannel. Start copies the network's protocol and callbacks onto the
 * channel and starts a receive loop that awaits one packet at a time, splits off the 4-byte head
 * and calls the receive callback; Send builds the same head in front of outgoing payloads.
 * Disconnect and Dispose both depend on Id, which Dispose sets to 0, so each does its work once
 * and the receive loop stops quietly.
 */
using System;
using Google.Protobuf;

namespace Common
{
    public abstract class ASession : Disposer
    {
        public long PlayerID { get; set; }
        public long UID { get; set; }

        public virtual void Disconnect()
        {
        }

        public abstract void Send(AppType kSourceAppType, AppType kTargetAppType, short iOpCode, byte[] kPayload);

        /// <summary>
        /// How the senders write a message; a null session is logged, not thrown.
        /// </summary>
        public static void Send(ASession kSession, AppType kSourceAppType, AppType kTargetAppType, short iOpCode, IMessage kMessage)
        {
            if (kSession == null)
            {
                LoggerLib.Error("Logic Error! session is null, OpCode: " + iOpCode);
                return;
            }
            kSession.Send(kSourceAppType, kTargetAppType, iOpCode, kMessage.ToByteArray());
        }
    }

    /// <summary>
    /// One connection of a Network. A packet body is the source AppType byte, the target AppType
    /// byte, the int16 opcode and the payload; the receive callback gets the payload's offset and
    /// its end position. HTTP bytes go through as they are.
    /// </summary>
    public class Session : ASession
    {
        /// <summary>
        /// Two AppType bytes plus the 16-bit opcode.
        /// </summary>
        public const int HEAD_SIZE = 4;

        private Network m_kNetwork;
        private AChannel m_kChannel;
        private Action<Session, AppType, AppType, short, byte[], int, int> m_kOnReceive;

        public Session(Network kNetwork, AChannel kChannel)
        {
            m_kNetwork = kNetwork;
            m_kChannel = kChannel;
        }

        public ChannelType ChannelType => m_kChannel.ChannelType;

        private bool IsHttp => m_kChannel.CurrentNetworkProtocol == NetworkProtocol.HTTP || m_kChannel.CurrentNetworkProtocol == NetworkProtocol.HTTPS;

        public bool IsValid()
        {
            return Id != 0 && m_kChannel != null && m_kChannel.Id != 0 && m_kChannel.IsConnected();
        }

        public void ResetOnReceiveFunction(Action<Session, AppType, AppType, short, byte[], int, int> kOnReceive)
        {
            m_kOnReceive = kOnReceive;
        }

        public void Start(Network kNetwork, AChannel kChannel, Action<Session, AppType, AppType, short, byte[], int, int> kOnReceive)
        {
            m_kNetwork = kNetwork;
            m_kChannel = kChannel;
            m_kOnReceive = kOnReceive;
            kChannel.CurrentSession = this;
            kChannel.CurrentNetworkProtocol = kNetwork.CurrentNetworkProtocol;
            kChannel.ShortConnectionFlag = kNetwork.CurrentShortConnectionFlag;
            kChannel.m_kOnConnectFunc = kNetwork.m_kOnConnectFunc;
            // Any channel error ends in Disconnect, which runs the network's close callback and
            // removes the session.
            kChannel.ErrorCallback += (c, e) => Disconnect();
            // Called only after the fields above are set; for a TChannel this starts reading the
            // socket, for accepted and connected channels alike.
            kChannel.OnAccepted();
            kChannel.OnConnect(this);
            StartRecv();
        }

        private async void StartRecv()
        {
            while (Id != 0)
            {
                Packet kPacket;
                try
                {
                    kPacket = await m_kChannel.Recv();
                }
                catch (Exception e)
                {
                    if (Id != 0)
                        LoggerLib.Error(e.Message);
                    return;
                }
                // The session may have been disposed while the await was pending.
                if (Id == 0)
                    return;
                if (IsHttp)
                {
                    // HTTP carries no head: the callback gets what arrived, from offset 0.
                    m_kOnReceive?.Invoke(this, AppType.AT_None, AppType.AT_None, 0, kPacket.Bytes, 0, kPacket.Length);
                    continue;
                }
                if (kPacket.Length < HEAD_SIZE)
                {
                    LoggerLib.Error($"Logic Error! packet too short: {kPacket.Length}");
                    continue;
                }
                byte[] kBytes = kPacket.Bytes;
                try
                {
                    // The last two arguments are the payload offset and the packet length: a
                    // 10-byte packet gives 4 and 10, which is a 6-byte payload. A callback that
                    // throws is logged, and the loop goes on.
                    m_kOnReceive?.Invoke(this, (AppType)kBytes[0], (AppType)kBytes[1], BitConverter.ToInt16(kBytes, 2), kBytes, HEAD_SIZE, kPacket.Length);
                }
                catch (Exception e)
                {
                    LoggerLib.Error(e.ToString());
                }
            }
        }

        public override void Send(AppType kSourceAppType, AppType kTargetAppType, short iOpCode, byte[] kPayload)
        {
            if (Id == 0)
            {
                LoggerLib.Error("Logic Error! session is disposed, OpCode: " + iOpCode);
                return;
            }
            if (IsHttp)
            {
                // Over HTTP only the payload is sent; the AppTypes and the opcode are not written.
                m_kChannel.Send(kPayload);
                return;
            }
            byte[] kBody = new byte[HEAD_SIZE + kPayload.Length];
            kBody[0] = (byte)kSourceAppType;
            kBody[1] = (byte)kTargetAppType;
            // BitConverter writes the opcode in the machine's byte order, and StartRecv reads it
            // back with ToInt16 in that same order.
            BitConverter.GetBytes(iOpCode).CopyTo(kBody, 2);
            kPayload.CopyTo(kBody, HEAD_SIZE);
            m_kChannel.Send(kBody);
        }

        /// <summary>
        /// Closes the connection: the close callback runs once and the network forgets the session.
        /// </summary>
        public override void Disconnect()
        {
            if (Id == 0)
                return;
            // The close callback runs while Id is still set, before the removal and the Dispose.
            m_kNetwork.m_kOnCloseFunc?.Invoke(this);
            m_kNetwork.Remove(Id);
            Dispose();
        }

        public override void Dispose()
        {
            if (Id == 0)
                return;
            // Id is cleared before the channel is disposed, so the receive loop's checks see 0 and
            // return without logging the exception raised by the closing channel.
            base.Dispose();
            m_kChannel.Dispose();
        }
    }
}
