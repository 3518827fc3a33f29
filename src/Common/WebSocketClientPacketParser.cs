/*
 * Reads WebSocket frames from a circular buffer and yields the payload of each complete final,
 * unmasked, non-continuation frame as a Packet. Parse runs a state machine over the 2-byte header,
 * an optional 2-byte or 8-byte extended length and the body; state persists between calls, so
 * partial input stops the loop until more bytes arrive. Refused frames are read in full and thrown
 * away before the loop moves to the next header, and a delivered packet latches Parse to true
 * until GetPacket is called.
 */
using System;


namespace Common
{
    class WebSocketClientPacketParser : BasePacketParser
	{
        /// Frame format:
        /// <code>
        /// 0                   1                   2                   3
        /// 0 1 2 3 4 5 6 7 8 9 0 1 2 3 4 5 6 7 8 9 0 1 2 3 4 5 6 7 8 9 0 1
        /// +-+-+-+-+-------+-+-------------+-------------------------------+
        /// |F|R|R|R| opcode|M| Payload len |    Extended payload length    |
        /// |I|S|S|S|  (4)  |A|     (7)     |             (16/64)           |
        /// |N|V|V|V|       |S|             |   (if payload len==126/127)   |
        /// | |1|2|3|       |K|             |                               |
        /// +-+-+-+-+-------+-+-------------+ - - - - - - - - - - - - - - - +
        /// |     Extended payload length continued, if payload len == 127  |
        /// + - - - - - - - - - - - - - - - +-------------------------------+
        /// |                               |Masking-key, if MASK set to 1  |
        /// +-------------------------------+-------------------------------+
        /// | Masking-key (continued)       |          Payload Data         |
        /// +-------------------------------- - - - - - - - - - - - - - - - +
        /// :                     Payload Data continued ...                :
        /// + - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - +
        /// |                     Payload Data continued ...                |
        /// +---------------------------------------------------------------+
        /// </code>
		private readonly Circularbuffer buffer;
        /// <summary>
        /// Payload length, first from the 7-bit field, then from the extended field, and finally
        /// enlarged by maskSize in PacketBody.
        /// </summary>
        private int payload_len;
        /// <summary>
        /// Byte count of the extended length field, 2 or 8.
        /// </summary>
        private UInt16 payload_len_ex;
		private ParserState state;
		private bool isOK;
		// A refused frame is read whole and dropped; a masked one has 4 key bytes before its payload.
		private bool drop;
		private int maskSize;

		private Packet packet = new Packet(Int16.MaxValue);
		
		// 后面4个字节是masking-key
		private byte[] masks = new byte[4];
			
		public WebSocketClientPacketParser(Circularbuffer buffer)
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
				switch (this.state)
				{
					case ParserState.PacketSize:
						if (this.buffer.Count < 2)
						{
							finish = true;
							break;
						}
                            
						// Header bytes land in the packet's array, which serves as scratch until
						// the body overwrites it.
						this.buffer.RecvFrom(this.packet.Bytes, 2);

						bool fin = (this.packet.Bytes[0] & 0b10000000) == 0b10000000;
                        if (!fin)
                        {
                            LoggerLib.Error("Server provides for message framing in data transfer");
                        }
						
						bool isMask = (this.packet.Bytes[1] & 0b10000000) == 0b10000000;
						if (isMask)
						{
							LoggerLib.Error("Server msg have mask");
						}
						// A fragment, the continuations that follow it (opcode 0) and a masked frame are
						// dropped, so the next frame is read from its own head.
						this.drop = !fin || isMask || (this.packet.Bytes[0] & 0b1111) == 0;
						this.maskSize = isMask ? 4 : 0;

						// The low 7 bits give 0 to 127; e.g. a second byte of 0x85 has the mask
						// bit set and a length of 5.
						this.payload_len = this.packet.Bytes[1] & 0b1111111;
						if (0 > this.payload_len)
						{
							LoggerLib.Error("Client msg length error");
							finish = true;
							break;
						}
						else if (this.payload_len < 126)
						{
							this.state = ParserState.PacketBody;
						}
						else if (126 == this.payload_len)
						{
							// 126 means a 2-byte big-endian length follows, e.g. 0x01 0x2C gives
							// 300; 127 means an 8-byte one.
							this.state = ParserState.PacketSizeEx;
                            this.payload_len_ex = 2;
                        }
						else if (this.payload_len == 127)
						{
							this.state = ParserState.PacketSizeEx;
                            this.payload_len_ex = 8;
                        }
						else
						{
							LoggerLib.Error("Logic Error!");
							finish = true;
							break;
						}
						break;
					case ParserState.PacketSizeEx:
                        // Guards against entering this state without a field size set by the
                        // header step.
                        if (0 >= this.payload_len_ex)
                        {
                            LoggerLib.Error("Logic Error!");
                            finish = true;
                            break;
                        }

                        if ((2 != this.payload_len_ex) && 8 != this.payload_len_ex)
                        {
                            LoggerLib.Error($"Logic Error! payload_len_ex: {this.payload_len_ex}");
                            finish = true;
                            break;
                        }

                        // Waits with the state unchanged until the whole extended field is
                        // buffered.
                        if (this.buffer.Count < this.payload_len_ex)
                        {
                            finish = true;
                            break;
                        }

                        this.buffer.RecvFrom(this.packet.Bytes, this.payload_len_ex);

                        // 计算长度
                        if (2 == this.payload_len_ex)
                        {
                            this.payload_len =
									(this.packet.Bytes[0] << 8) |
									 this.packet.Bytes[1];

                        }
                        else if (8 == this.payload_len_ex)
                        {

                            this.payload_len =
									(this.packet.Bytes[0] << 24) |
									(this.packet.Bytes[1] << 16) |
									(this.packet.Bytes[2] << 8) |
									 this.packet.Bytes[3] |
									 this.packet.Bytes[4] << 24 |
									 this.packet.Bytes[5] << 16 |
									 this.packet.Bytes[6] << 8 |
									 this.packet.Bytes[7];
						}

                        // A negative or oversized length aborts with false once the extended bytes
                        // are consumed.
                        if (0 > this.payload_len || this.payload_len > BaseDefine.NETWORK_MAX_PACKET_SIZE)
                        {
                            LoggerLib.Error($"Client msg length error, size: {this.payload_len}");
                            return false;
                        }

                        this.state = ParserState.PacketBody;
                        break;
					case ParserState.PacketBody:
						// The mask key is read along with the payload, so a masked 5-byte payload
						// needs 9 buffered bytes; zeroing maskSize stops a retry of this state
						// after a short buffer from adding it again.
						this.payload_len += this.maskSize;
						this.maskSize = 0;
						if (this.buffer.Count < this.payload_len)
						{
							finish = true;
						}
						else
						{
                            // The packet grows to the exact payload size when its array is too
                            // small; it never shrinks.
                            if (this.packet.Bytes.Length < this.payload_len)
                            {
                                this.packet = new Packet(this.payload_len);
                            }

                            this.buffer.RecvFrom(this.packet.Bytes, this.payload_len);
                            this.packet.Length = this.payload_len;
							// A dropped frame leaves isOK false, so the loop keeps running and
							// parses the next header from the buffer.
							this.isOK = !this.drop;
							this.state = ParserState.PacketSize;
							finish = this.isOK;
							break;
						}
						break;
				}
			}

			return this.isOK;
		}

		 public override Packet GetPacket()
		{
			// Clearing isOK lets the next Parse start a new frame; the packet's array is reused by
			// later frames.
			this.isOK = false;
			return this.packet;
		}
	}
}
