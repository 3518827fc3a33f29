/*
 * Parser that takes whatever is buffered as one packet: once at least two bytes wait, Parse moves
 * them all into the packet and reports true.
 */
using System;


namespace Common
{
    class HttpPacketParser : BasePacketParser
	{
		private readonly Circularbuffer buffer;

		private bool isOK;

		private Packet packet = new Packet(Int16.MaxValue);

		private byte[] masks = new byte[4];
		
		public HttpPacketParser(Circularbuffer buffer)
		{
			this.buffer = buffer;
		}

		public override bool Parse()
		{
			if (this.isOK)
			{
				return true;
			}

			if (this.buffer.Count < 2)
			{
				return false;
			}

            // Room starts at Int16.MaxValue bytes; a larger buffered count gets a packet of
            // exactly that size.
            if (this.packet.Bytes.Length < this.buffer.Count)
            {
                this.packet = new Packet(this.buffer.Count);
            }

            this.packet.Length = this.buffer.Count;
			this.buffer.RecvFrom(this.packet.Bytes, this.buffer.Count);

            return true;
		}

		 public override Packet GetPacket()
		{
            this.isOK = false;
            return this.packet;
		}
	}
}
