using System;

namespace Common
{
    public enum AppType : byte
    {
        AT_None = 0,
        AT_Client = 1,
        AT_LoginGateway = 2,
        AT_LoginServer = 3,
        AT_GameGateway = 4,
        AT_GameServer = 5,
    }

    public enum NetworkProtocol
    {
        NONE,
        TCP,
        WEBSOCKET,
        HTTP,
        HTTPS,
    }

    public enum ChannelType
    {
        Connect,
        Accept,
    }

    public enum ParserState
    {
        PacketSize,
        PacketSizeEx,
        PacketBody,
    }

    public static class BaseDefine
    {
        public const int MAX_MSG_LENGTH = 32767;
        public const int NETWORK_MAX_PACKET_SIZE = 8 * 1024 * 1024;
    }

    public interface IEvent
    {
        void Dispose(object obj);
        void Invoke(params object[] kPara);
    }

    public class UT_Vec3
    {
        public int x;
        public int y;
        public int z;
    }

    /// <summary>
    /// An object with a unique Id while it lives; Dispose sets the Id to 0.
    /// </summary>
    public abstract class Disposer : IDisposable
    {
        public long Id { get; set; }

        protected Disposer()
        {
            Id = IDGenerater.NextID();
        }

        public virtual void Dispose()
        {
            Id = 0;
        }
    }

    public static class ObjectFactory
    {
        public static T Create<T, A, B>(A a, B b) where T : Disposer
        {
            return (T)Activator.CreateInstance(typeof(T), a, b);
        }
    }

    /// <summary>
    /// Base of the AutoGen handlers: each parses its payload, the slice from offset of count bytes.
    /// </summary>
    public abstract class IMessageHandler
    {
        public abstract void OnReceive(ASession kSession, byte[] messageBytes, int offset, int count);
    }
}
