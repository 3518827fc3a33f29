/*
 * Byte array paired with Length, the count of its leading bytes that hold data.
 */
namespace Common
{
    public struct Packet
	{
	    public byte[] Bytes { get; set; }
		public int Length { get; set; }

		public Packet(int length)
		{
			this.Length = 0;
			this.Bytes = new byte[length];
		}

		public Packet(byte[] bytes): this()
		{
			this.Bytes = bytes;
			this.Length = bytes.Length;
		}
	}
}
