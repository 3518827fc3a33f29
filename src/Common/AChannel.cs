/*
 * Base class for network channels. Each channel takes a unique Id from IDGenerater.NextID when it
 * is built and belongs to an AService, which Dispose tells to drop that Id. Subclasses supply
 * sending, receiving and connection state, and report failures through OnError to the handlers
 * added with ErrorCallback. For short connections, CheckDisconnect lets a subclass close the
 * attached Session once its outgoing data is sent.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace Common
{
    public abstract class AChannel : IDisposable
    {
        public long Id { get; set; }
        public ChannelType ChannelType { get; }
        public IPEndPoint RemoteAddress { get; protected set; }

        public NetworkProtocol CurrentNetworkProtocol { get; set; } = NetworkProtocol.NONE;

        /// <summary>
        /// Handler that OnConnect passes the new Session to; a null handler is skipped.
        /// </summary>
        public Action<Session> m_kOnConnectFunc = null;

        public Session CurrentSession = null;

        public bool ShortConnectionFlag { get; set; } = false;
        private event Action<AChannel, SocketError> errorCallback;

        protected AService service;

        protected AChannel(AService service, ChannelType channelType)
        {
            Id = IDGenerater.NextID();
            this.ChannelType = channelType;
            this.service = service;
        }

        public event Action<AChannel, SocketError> ErrorCallback
        {
            add
            {
                this.errorCallback += value;
            }
            remove
            {
                this.errorCallback -= value;
            }
        }

        /// <summary>
        /// Does nothing for long-lived channels; a short connection must have CurrentSession set by
        /// the time this runs, otherwise it only logs.
        /// </summary>
        public void CheckDisconnect()
        {
            if (!ShortConnectionFlag)
                return;

            if (CurrentSession == null)
            {
                LoggerLib.Error("Logic Error!");
                return;
            }

            CurrentSession.Disconnect();
        }

        public virtual void OnConnect(Session kSession)
        {
            m_kOnConnectFunc?.Invoke(kSession);
        }

        public virtual bool IsValid()
        {
            LoggerLib.Error("Logic Error!");
            return true;
        }

        /// <summary>
        /// An Id of 0 marks the channel as disposed. Zeroing it before service.Remove makes a
        /// second Dispose a no-op, and subclasses check it to refuse further work.
        /// </summary>
        public virtual void Dispose()
        {
            if (this.Id == 0)
                return;

            long id = this.Id;
            this.Id = 0;
            this.service.Remove(id);
        }

        public abstract void Send(byte[] buffer);
        public abstract void Send(List<byte[]> buffers);
        public virtual void OnAccepted()
        {
            LoggerLib.Error("Logic Error!");

        }
        public abstract bool IsConnected();
        public abstract Task<Packet> Recv();

        protected void OnError(AChannel channel, SocketError e)
        {
            this.errorCallback?.Invoke(channel, e);
        }
    }
}
