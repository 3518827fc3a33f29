/*
 * Base for packet parsers whose defaults only log an error: Parse then reports false and GetPacket
 * returns an empty Packet.
 */
namespace Common
{
    public abstract class BasePacketParser
    {
        public virtual bool Parse()
        {
            LoggerLib.Error("Logic Error!");
            return false;
        }

        public virtual Packet GetPacket()
        {
            LoggerLib.Error("Logic Error!");
            return new Packet();
        }
    }
}
