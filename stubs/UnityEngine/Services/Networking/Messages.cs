// Networking stand-in (replaces UNet, UnityEngine.Networking): message base, ids, message types and attributes.
using System;
using System.Collections.Generic;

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
			return reader.ReadMessage<TMsg>();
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
		public short playerControllerId = -1;
		public NetworkIdentity unetView;
		public GameObject gameObject;

		public PlayerController(GameObject go, short playerControllerId)
		{
			gameObject = go;
			unetView = go.GetComponent<NetworkIdentity>();
			this.playerControllerId = playerControllerId;
		}
	}

	// One end of a connection. In this stand-in the only connections are the host's loopback pair.
	public class NetworkConnection
	{
		public int hostId = -1;
		public int connectionId = -1;
		public string address;
		public bool isReady;
		public readonly List<PlayerController> playerControllers = new List<PlayerController>();

		// Where messages sent on this connection are delivered: the other side's handlers.
		internal Action<short, byte[]> m_Deliver;

		public bool isConnected { get { return m_Deliver != null; } }

		public virtual bool Send(short msgType, MessageBase msg)
		{
			if (m_Deliver == null)
			{
				Debug.LogError("NetworkConnection Send: not connected (connectionId " + connectionId + ")");
				return false;
			}
			NetworkWriter writer = new NetworkWriter();
			msg.Serialize(writer);
			m_Deliver(msgType, writer.ToArray());
			return true;
		}

		internal static void Invoke(Dictionary<short, NetworkMessageDelegate> handlers, short msgType, byte[] payload, NetworkConnection conn)
		{
			NetworkMessageDelegate handler;
			if (!handlers.TryGetValue(msgType, out handler))
			{
				Debug.LogError("Unknown message ID " + msgType + " connId:" + conn.connectionId);
				return;
			}
			handler(new NetworkMessage { msgType = msgType, conn = conn, reader = new NetworkReader(payload) });
		}

		public override string ToString()
		{
			return string.Format("hostId: {0} connectionId: {1} isReady: {2}", hostId, connectionId, isReady);
		}
	}

	public static class NetworkCRC
	{
		// Both ends run the same build here, so there are no script CRCs to compare.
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
