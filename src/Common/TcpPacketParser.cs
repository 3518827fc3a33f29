/*
 * Parser for length-prefixed TCP frames: a flag byte, then a 2-byte or 4-byte length, then that
 * many body bytes. Parse is a state machine whose state survives between calls, so a frame split
 * across reads resumes where it stopped; a finished frame keeps Parse returning true until
 * GetPacket clears the flag and hands back the packet.
 */
using System;


namespace Common
{
	class TcpPacketParser : BasePacketParser
	{
		private readonly Circularbuffer buffer;

		private int packetSize;
		private ParserState state;
		private bool isOK;
        private Boolean isBigOne = false;

        private Packet packet = new Packet(Int16.MaxValue);

		public TcpPacketParser(Circularbuffer buffer)
		{
			this.buffer = buffer;
		}

		public override bool Parse()
		{
			if (this.isOK)
			{
				return true;
			}

			bool finish = false;
			while (!finish)
			{
                // 这里配置一定要开启一个字节长度，用来标明字节的长度
				switch (this.state)
				{
				    case ParserState.PacketSize:
						if (this.buffer.Count < 1)
						{
							finish = true;
						}
						else
						{
                            this.buffer.RecvFrom(this.packet.Bytes, 1);
                            // Any nonzero flag byte selects a 4-byte length, zero a 2-byte one;
                            // header bytes are read into the packet's array as scratch space.
                            isBigOne = BitConverter.ToBoolean(this.packet.Bytes, 0);
                            state = ParserState.PacketSizeEx;
                        }
						break;
                    case ParserState.PacketSizeEx:
                        Int32 kLengthOffset = isBigOne ? 4 : 2;
                        if (this.buffer.Count < kLengthOffset)
                        {
                            finish = true;
                        }
                        else
                        {
                            this.buffer.RecvFrom(this.packet.Bytes, kLengthOffset);
                            // Lengths are read in the machine's byte order; e.g. on a
                            // little-endian machine, flag 00 then 10 00 gives a 16-byte body.
                            if(isBigOne)
                            {
                                this.packetSize = BitConverter.ToInt32(this.packet.Bytes, 0);
                            }
                            else
                            {
                                this.packetSize = BitConverter.ToInt16(this.packet.Bytes, 0);
                            }

                            // An oversized length aborts with false after the header bytes are
                            // consumed.
                            if (this.packetSize > BaseDefine.NETWORK_MAX_PACKET_SIZE)
                            {
                                LoggerLib.Error($"isBigOne {packetSize} packet too large, size: {this.packetSize}");
                                return false;
                            }

                            state = ParserState.PacketBody;
                        }
                        break;
                    case ParserState.PacketBody:
						if (this.buffer.Count < this.packetSize)
						{
							finish = true;
						}
						else
						{
							if (this.packet.Bytes.Length < this.packetSize)
							{
								this.packet = new Packet(this.packetSize);
							}

							this.buffer.RecvFrom(this.packet.Bytes, this.packetSize);
							this.packet.Length = this.packetSize;
							// The state returns to PacketSize so the next Parse after GetPacket
							// starts on a new header.
							this.isOK = true;
							this.state = ParserState.PacketSize;
							finish = true;
						}
						break;
				}
			}

			return this.isOK;
		}

		 public override Packet GetPacket()
		{
            this.isOK = false;
            return this.packet;
		}
	}
}
