// Networking stand-in (replaces UNet, UnityEngine.Networking): NetworkIdentity and NetworkBehaviour; with no connection, commands and client RPCs reach no one.
using System;
using System.Collections.Generic;

namespace UnityEngine.Networking
{
	public sealed class NetworkIdentity : MonoBehaviour
	{
		public NetworkInstanceId netId { get; internal set; }
		public bool isServer { get; internal set; }
	}

	[RequireComponent(typeof(NetworkIdentity))]
	public class NetworkBehaviour : MonoBehaviour
	{
		public delegate void CmdDelegate(NetworkBehaviour obj, NetworkReader reader);

		private uint m_SyncVarDirtyBits;

		public bool isServer { get { return GetComponent<NetworkIdentity>().isServer; } }
		// Only a connected client has objects, a local player or authority over an object.
		public bool isClient { get { return false; } }
		public bool isLocalPlayer { get { return false; } }
		public bool hasAuthority { get { return false; } }
		public NetworkInstanceId netId { get { return GetComponent<NetworkIdentity>().netId; } }

		protected uint syncVarDirtyBits { get { return m_SyncVarDirtyBits; } }

		public void SetDirtyBit(uint dirtyBit)
		{
			m_SyncVarDirtyBits |= dirtyBit;
		}

		protected void SetSyncVar<T>(T value, ref T fieldValue, uint dirtyBit)
		{
			if (!EqualityComparer<T>.Default.Equals(value, fieldValue))
			{
				SetDirtyBit(dirtyBit);
				fieldValue = value;
			}
		}

		/// <summary>
		/// Both register nothing here, while UNet stores the delegate under its hash so that an
		/// arriving command or RPC finds it.
		/// </summary>
		protected static void RegisterCommandDelegate(Type invokeClass, int cmdHash, CmdDelegate func) { }

		protected static void RegisterRpcDelegate(Type invokeClass, int cmdHash, CmdDelegate func) { }

		protected void SendCommandInternal(NetworkWriter writer, int channelId, string cmdName)
		{
			Debug.LogError("Command " + cmdName + " sent on a client that is not connected");
		}

		protected void SendRPCInternal(NetworkWriter writer, int channelId, string rpcName)
		{
			Debug.LogWarning("ClientRpc " + rpcName + " reaches no client: none is connected");
		}

		public virtual bool OnSerialize(NetworkWriter writer, bool initialState)
		{
			return false;
		}

		public virtual void OnDeserialize(NetworkReader reader, bool initialState)
		{
		}

		public virtual void OnStartServer()
		{
		}

		public virtual void OnStartClient()
		{
		}

		public virtual void OnStartLocalPlayer()
		{
		}

		public virtual void OnStartAuthority()
		{
		}

		public virtual void OnNetworkDestroy()
		{
		}
	}
}
