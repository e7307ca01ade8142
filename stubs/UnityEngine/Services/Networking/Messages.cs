// Networking stand-in (replaces UNet, UnityEngine.Networking): message base, ids, connections, message types and attributes.
using System;

namespace UnityEngine.Networking
{
	public abstract class MessageBase
	{
		public virtual void Deserialize(NetworkReader reader)
		{
		}

		public virtual void Serialize(NetworkWriter writer)
		{
		}
	}

	public delegate void NetworkMessageDelegate(NetworkMessage netMsg);

	public class NetworkMessage
	{
		public short msgType;
		public NetworkConnection conn;
		public NetworkReader reader;

		public TMsg ReadMessage<TMsg>() where TMsg : MessageBase, new()
		{
			TMsg msg = new TMsg();
			msg.Deserialize(reader);
			return msg;
		}
	}

	public class MsgType
	{
		public const short Rpc = 2;
		public const short Command = 5;
	}

	[Serializable]
	public struct NetworkInstanceId : IEquatable<NetworkInstanceId>
	{
		private readonly uint m_Value;

		public NetworkInstanceId(uint value)
		{
			m_Value = value;
		}

		public uint Value { get { return m_Value; } }

		public bool Equals(NetworkInstanceId other) { return m_Value == other.m_Value; }
		public override bool Equals(object obj) { return obj is NetworkInstanceId && Equals((NetworkInstanceId)obj); }
		public override int GetHashCode() { return (int)m_Value; }
		public override string ToString() { return m_Value.ToString(); }
	}

	public class PlayerController
	{
		public GameObject gameObject;
	}

	// One end of a connection; none is ever made here.
	public class NetworkConnection
	{
		public int connectionId = -1;
	}

	public static class NetworkCRC
	{
		/// <summary>
		/// Records nothing here, while UNet keeps each script name and channel in its script CRC
		/// table.
		/// </summary>
		public static void RegisterBehaviour(string name, int channel) { }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class SyncVarAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Method)]
	public class CommandAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Method)]
	public class ClientRpcAttribute : Attribute
	{
	}
}

namespace UnityEngine.Networking.NetworkSystem
{
	public class EmptyMessage : MessageBase
	{
	}
}
