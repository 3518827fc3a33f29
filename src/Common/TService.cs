/*
 * Accepts and opens TCP connections, wraps each one in a channel, and registers that channel by
 * its Id until Remove or Dispose. AcceptChannel waits on the listener, drops refused or failed
 * connections, and loops until it has made one channel. ConnectChannel dials out and returns null
 * on any failure. Channels are built through two virtual factories, so a subclass can add a
 * handshake and return its own channel type while keeping the registration done here.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Common
{
    /// <summary>
    /// TCP: listens when built with an end point (kCanConnectFunc may refuse a remote address) and
    /// connects TChannels.
    /// </summary>
    public class TService : AService
    {
        /// <summary>
        /// Null when the parameterless constructor is used; then only ConnectChannel can work, and
        /// Dispose skips stopping the listener.
        /// </summary>
        protected readonly TcpListener m_kListener;
        private readonly Func<string, bool> m_kCanConnectFunc;
        protected readonly Dictionary<long, AChannel> m_kChannels = new Dictionary<long, AChannel>();
        private bool m_bDisposed;

        public TService()
        {
        }

        public TService(IPEndPoint ipEndPoint, Func<string, bool> kCanConnectFunc)
        {
            m_kCanConnectFunc = kCanConnectFunc;
            m_kListener = new TcpListener(ipEndPoint);
            m_kListener.Start();
        }

        public override async Task<AChannel> AcceptChannel()
        {
            while (true)
            {
                TcpClient kClient = await m_kListener.AcceptTcpClientAsync();
                // A connection taken just before Dispose is closed, not handed on.
                if (m_bDisposed)
                {
                    kClient.Close();
                    throw new ObjectDisposedException(nameof(TService));
                }
                string kAddress = ((IPEndPoint)kClient.Client.RemoteEndPoint).Address.ToString();
                // A null filter admits every address; the filter is given the remote IP as text,
                // without the port.
                if (m_kCanConnectFunc != null && !m_kCanConnectFunc(kAddress))
                {
                    LoggerLib.Info("refused connect from " + kAddress);
                    kClient.Close();
                    continue;
                }
                AChannel kChannel = await CreateAcceptChannel(kClient);
                // A null channel means the factory already gave up on this connection, so the loop
                // waits for the next client instead of returning.
                if (kChannel == null)
                    continue;
                m_kChannels.Add(kChannel.Id, kChannel);
                return kChannel;
            }
        }

        /// <summary>
        /// Null when the server can't be reached.
        /// </summary>
        public override async Task<AChannel> ConnectChannel(IPEndPoint ipEndPoint)
        {
            TcpClient kClient = new TcpClient(ipEndPoint.AddressFamily);
            try
            {
                await kClient.ConnectAsync(ipEndPoint.Address, ipEndPoint.Port);
                AChannel kChannel = await CreateConnectChannel(kClient, ipEndPoint);
                m_kChannels.Add(kChannel.Id, kChannel);
                return kChannel;
            }
            catch (Exception e)
            {
                LoggerLib.Info($"connect IP: {ipEndPoint} error: {e.Message}");
                kClient.Close();
                return null;
            }
        }

        protected virtual Task<AChannel> CreateAcceptChannel(TcpClient kClient) => Task.FromResult<AChannel>(new TChannel(kClient, this));

        protected virtual Task<AChannel> CreateConnectChannel(TcpClient kClient, IPEndPoint ipEndPoint) => Task.FromResult<AChannel>(new TChannel(kClient, ipEndPoint, this));

        public override void Remove(long id)
        {
            m_kChannels.Remove(id);
        }

        public override void Dispose()
        {
            m_bDisposed = true;
            m_kListener?.Stop();
            // A copy of the values is enumerated, so entries leaving m_kChannels while channels
            // are disposed do not break the loop; m_bDisposed is set first so that a pending
            // accept closes its client.
            foreach (AChannel kChannel in new List<AChannel>(m_kChannels.Values))
                kChannel.Dispose();
        }
    }
}
