// Networking stand-in (replaces UNet, UnityEngine.Networking): NetworkIdentity and NetworkBehaviour (sync vars, commands, client RPCs).
using System;
using System.Collections.Generic;

namespace UnityEngine.Networking
{
	public sealed class NetworkIdentity : MonoBehaviour
	{
		public NetworkInstanceId netId { get; internal set; }
		public bool isServer { get; internal set; }
		public bool isClient { get; internal set; }
		public bool isLocalPlayer { get; internal set; }
		public bool hasAuthority { get; internal set; }
		public short playerControllerId { get; internal set; }
		public NetworkConnection connectionToClient { get; internal set; }
		public NetworkConnection connectionToServer { get; internal set; }

		internal NetworkBehaviour[] Behaviours
		{
			get { return GetComponents<NetworkBehaviour>(); }
		}

		private void OnDestroy()
		{
			NetworkServer.Forget(this);
		}
	}

	[RequireComponent(typeof(NetworkIdentity))]
	public class NetworkBehaviour : MonoBehaviour
	{
		public delegate void CmdDelegate(NetworkBehaviour obj, NetworkReader reader);

		private struct Invoker
		{
			public Type InvokeClass;
			public CmdDelegate Function;
		}

		private static readonly Dictionary<int, Invoker> s_Commands = new Dictionary<int, Invoker>();
		private static readonly Dictionary<int, Invoker> s_Rpcs = new Dictionary<int, Invoker>();

		private uint m_SyncVarDirtyBits;
		private NetworkIdentity m_MyView;

		private NetworkIdentity myView
		{
			get
			{
				if (m_MyView == null)
				{
					m_MyView = GetComponent<NetworkIdentity>();
					if (m_MyView == null)
					{
						m_MyView = gameObject.AddComponent<NetworkIdentity>();
					}
				}
				return m_MyView;
			}
		}

		public bool isServer { get { return myView.isServer; } }
		public bool isClient { get { return myView.isClient; } }
		public bool isLocalPlayer { get { return myView.isLocalPlayer; } }
		public bool hasAuthority { get { return myView.hasAuthority; } }
		public NetworkInstanceId netId { get { return myView.netId; } }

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

		protected static void RegisterCommandDelegate(Type invokeClass, int cmdHash, CmdDelegate func)
		{
			s_Commands[cmdHash] = new Invoker { InvokeClass = invokeClass, Function = func };
		}

		protected static void RegisterRpcDelegate(Type invokeClass, int cmdHash, CmdDelegate func)
		{
			s_Rpcs[cmdHash] = new Invoker { InvokeClass = invokeClass, Function = func };
		}

		// A client asks the server to run a command on this object.
		protected void SendCommandInternal(NetworkWriter writer, int channelId, string cmdName)
		{
			if (!isClient)
			{
				Debug.LogError("Command " + cmdName + " sent on a client that is not connected");
				return;
			}
			if (!NetworkServer.active)
			{
				Debug.LogError("Command " + cmdName + " could not reach a server: no transport to a remote host");
				return;
			}
			Dispatch(s_Commands, writer, cmdName);
		}

		// The server asks every client to run an RPC on this object; the only client here is the host's own.
		protected void SendRPCInternal(NetworkWriter writer, int channelId, string rpcName)
		{
			if (!isServer)
			{
				Debug.LogWarning("ClientRpc " + rpcName + " called on un-spawned object: " + name);
				return;
			}
			if (NetworkServer.localClientActive)
			{
				Dispatch(s_Rpcs, writer, rpcName);
			}
		}

		// Reads back the generated message: size, message type, function hash, object id, then the arguments.
		private static void Dispatch(Dictionary<int, Invoker> table, NetworkWriter writer, string functionName)
		{
			NetworkReader reader = new NetworkReader(writer);
			reader.ReadInt16();
			reader.ReadInt16();
			int hash = (int)reader.ReadPackedUInt32();
			NetworkInstanceId id = reader.ReadNetworkId();
			Invoker invoker;
			if (!table.TryGetValue(hash, out invoker))
			{
				Debug.LogError("Found no receiver for " + functionName + " (hash " + hash + ")");
				return;
			}
			GameObject target = NetworkServer.FindLocalObject(id);
			if (target == null)
			{
				Debug.LogWarning("Did not find target for " + functionName + " with netId " + id);
				return;
			}
			NetworkBehaviour behaviour = target.GetComponent(invoker.InvokeClass) as NetworkBehaviour;
			if (behaviour == null)
			{
				Debug.LogWarning("Found no behaviour " + invoker.InvokeClass + " for " + functionName + " on " + target.name);
				return;
			}
			invoker.Function(behaviour, reader);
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
