using System;
using System.Net;
using System.Threading.Tasks;

namespace Common
{
    /// <summary>
    /// A transport: it accepts channels when built with an end point, and connects channels.
    /// </summary>
    public abstract class AService
    {
        public virtual Task<AChannel> AcceptChannel()
        {
            throw new NotSupportedException();
        }

        public virtual Task<AChannel> ConnectChannel(IPEndPoint ipEndPoint)
        {
            throw new NotSupportedException();
        }

        public virtual void Remove(long id)
        {
        }

        public virtual void Update()
        {
        }

        public virtual void Dispose()
        {
        }
    }
}
