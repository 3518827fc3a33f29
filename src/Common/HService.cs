using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Common
{
    /// <summary>
    /// HTTP over TCP: accepts and connects TcpClients for HChannel, which hands over what arrived.
    /// </summary>
    public class HService : TService
    {
        public HService()
        {
        }

        public HService(IPEndPoint ipEndPoint, Func<string, bool> kCanConnectFunc) : base(ipEndPoint, kCanConnectFunc)
        {
        }

        protected override Task<AChannel> CreateAcceptChannel(TcpClient kClient) => Task.FromResult<AChannel>(new HChannel(kClient, this));

        protected override Task<AChannel> CreateConnectChannel(TcpClient kClient, IPEndPoint ipEndPoint) => Task.FromResult<AChannel>(new HChannel(kClient, ipEndPoint, this));
    }
}
