// Networking stand-in (replaces UNet, UnityEngine.Networking): the binary message writer and reader pair.
using System;
using System.IO;
using System.Text;

namespace UnityEngine.Networking
{
	public class NetworkWriter
	{
		private readonly MemoryStream m_Stream = new MemoryStream();
		private readonly BinaryWriter m_Writer;

		public NetworkWriter()
		{
			m_Writer = new BinaryWriter(m_Stream);
		}

		public byte[] ToArray()
		{
			m_Writer.Flush();
			return m_Stream.ToArray();
		}

		public void Write(bool value) { m_Writer.Write(value); }
		public void Write(byte value) { m_Writer.Write(value); }
		public void Write(short value) { m_Writer.Write(value); }
		public void Write(float value) { m_Writer.Write(value); }

		public void Write(NetworkInstanceId value)
		{
			WritePackedUInt32(value.Value);
		}

		// Length as ushort, then the bytes (null writes length 0).
		public void WriteBytesFull(byte[] buffer)
		{
			if (buffer == null)
			{
				m_Writer.Write((ushort)0);
				return;
			}
			if (buffer.Length > ushort.MaxValue)
			{
				throw new ArgumentException("NetworkWriter WriteBytesFull: buffer too large (" + buffer.Length + ")");
			}
			m_Writer.Write((ushort)buffer.Length);
			m_Writer.Write(buffer);
		}

		// Variable length: 1 byte up to 240, 2 up to 2287, 3 up to 67823, then a marker and 3 or 4 bytes.
		public void WritePackedUInt32(uint value)
		{
			if (value <= 240)
			{
				Write((byte)value);
			}
			else if (value <= 2287)
			{
				Write((byte)((value - 240) / 256 + 241));
				Write((byte)((value - 240) % 256));
			}
			else if (value <= 67823)
			{
				Write((byte)249);
				Write((byte)((value - 2288) / 256));
				Write((byte)((value - 2288) % 256));
			}
			else if (value <= 16777215)
			{
				Write((byte)250);
				WriteLittleEndian(value, 3);
			}
			else
			{
				Write((byte)251);
				WriteLittleEndian(value, 4);
			}
		}

		public void WritePackedUInt64(ulong value)
		{
			if (value <= 67823)
			{
				WritePackedUInt32((uint)value);
				return;
			}
			int count = 3;
			while (count < 8 && value >= 1UL << (count * 8))
			{
				count++;
			}
			Write((byte)(250 + count - 3));
			WriteLittleEndian(value, count);
		}

		private void WriteLittleEndian(ulong value, int count)
		{
			for (int i = 0; i < count; i++)
			{
				Write((byte)((value >> (8 * i)) & 0xFF));
			}
		}
	}

	public class NetworkReader
	{
		private readonly BinaryReader m_Reader;

		public NetworkReader(byte[] buffer)
		{
			m_Reader = new BinaryReader(new MemoryStream(buffer ?? new byte[0]));
		}

		public NetworkReader(NetworkWriter writer)
			: this(writer.ToArray())
		{
		}

		public bool ReadBoolean() { return m_Reader.ReadBoolean(); }
		public byte ReadByte() { return m_Reader.ReadByte(); }
		public short ReadInt16() { return m_Reader.ReadInt16(); }
		public float ReadSingle() { return m_Reader.ReadSingle(); }

		public NetworkInstanceId ReadNetworkId()
		{
			return new NetworkInstanceId(ReadPackedUInt32());
		}

		public byte[] ReadBytesAndSize()
		{
			ushort count = m_Reader.ReadUInt16();
			return count == 0 ? new byte[0] : ReadExactly(count);
		}

		public TMsg ReadMessage<TMsg>() where TMsg : MessageBase, new()
		{
			TMsg msg = new TMsg();
			msg.Deserialize(this);
			return msg;
		}

		public uint ReadPackedUInt32()
		{
			ulong value = ReadPackedUInt64();
			if (value > uint.MaxValue)
			{
				throw new IndexOutOfRangeException("ReadPackedUInt32() failure: " + value);
			}
			return (uint)value;
		}

		public ulong ReadPackedUInt64()
		{
			byte a0 = ReadByte();
			if (a0 < 241)
			{
				return a0;
			}
			if (a0 <= 248)
			{
				return 240UL + 256UL * (ulong)(a0 - 241) + ReadByte();
			}
			if (a0 == 249)
			{
				byte a1 = ReadByte();
				byte a2 = ReadByte();
				return 2288UL + 256UL * a1 + a2;
			}
			int count = a0 - 250 + 3;
			ulong value = 0;
			for (int i = 0; i < count; i++)
			{
				value |= (ulong)ReadByte() << (8 * i);
			}
			return value;
		}

		private byte[] ReadExactly(int count)
		{
			byte[] bytes = m_Reader.ReadBytes(count);
			if (bytes.Length != count)
			{
				throw new IndexOutOfRangeException("NetworkReader: wanted " + count + " bytes, only " + bytes.Length + " left");
			}
			return bytes;
		}
	}
}
