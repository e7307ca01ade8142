// Networking stand-in (replaces UNet, UnityEngine.Networking): the message writer and reader pair (packed integers as 7-bit groups).
using System.IO;

namespace UnityEngine.Networking
{
	public class NetworkWriter
	{
		private readonly BinaryWriter m_Writer = new BinaryWriter(new MemoryStream());

		public void Write(bool value) { m_Writer.Write(value); }
		public void Write(short value) { m_Writer.Write(value); }
		public void Write(float value) { m_Writer.Write(value); }
		public void Write(NetworkInstanceId value) { WritePackedUInt32(value.Value); }

		// Length, then the bytes (null writes length 0).
		public void WriteBytesFull(byte[] buffer)
		{
			WritePackedUInt32(buffer == null ? 0 : (uint)buffer.Length);
			if (buffer != null)
			{
				m_Writer.Write(buffer);
			}
		}

		public void WritePackedUInt32(uint value) { WritePackedUInt64(value); }

		/// <summary>
		/// Little-endian 7-bit groups: 300 gives 0xAC then 0x02. UNet packs differently (values up
		/// to 240 take one byte), so these bytes are not UNet's wire format.
		/// </summary>
		public void WritePackedUInt64(ulong value)
		{
			for (; value >= 0x80; value >>= 7)
			{
				m_Writer.Write((byte)(value | 0x80));
			}
			m_Writer.Write((byte)value);
		}
	}

	public class NetworkReader
	{
		private readonly BinaryReader m_Reader;

		public NetworkReader(byte[] buffer)
		{
			m_Reader = new BinaryReader(new MemoryStream(buffer));
		}

		public bool ReadBoolean() { return m_Reader.ReadBoolean(); }
		public float ReadSingle() { return m_Reader.ReadSingle(); }
		public NetworkInstanceId ReadNetworkId() { return new NetworkInstanceId(ReadPackedUInt32()); }
		public byte[] ReadBytesAndSize() { return m_Reader.ReadBytes((int)ReadPackedUInt32()); }
		public uint ReadPackedUInt32() { return (uint)ReadPackedUInt64(); }

		public ulong ReadPackedUInt64()
		{
			ulong value = 0;
			for (int shift = 0; ; shift += 7)
			{
				byte b = m_Reader.ReadByte();
				value |= (ulong)(b & 0x7F) << shift;
				if (b < 0x80)
				{
					return value;
				}
			}
		}
	}
}
