/*
 * Shares one random seed from server to clients through a network-synced field. On start each side
 * seeds the online synced random generator with whatever RandomSeed holds, logs the values it
 * generates, and sends a message saying the object was created. Initialize writes the seed through
 * the property so it is marked for sending. OnSerialize and OnDeserialize hand-write the field's
 * wire format and must read and write in the same order.
 */
using System;
using System.Runtime.InteropServices;
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common;
using UnityEngine.Networking;

namespace SellaRo.Assets.Scripts.Client.Network
{
	public class SyncData : NetworkBehaviour
	{
		[SyncVar] public int RandomSeed;
		public static SyncData Instance;

		public void Initialize()
		{
			// Only the low 32 bits of the tick count survive the cast, so the seed can be
			// negative.
			NetworkRandomSeed = (int) DateTime.Now.Ticks;
		}
		private void Start()
		{
			Instance = this;

			global::Common.Assets.Scripts.Common.Random.InitializeOnlineSyncedSeed(RandomSeed);

			global::Common.Assets.Scripts.Common.Random.NewValueGenerated += OnNewValueGenerated;

			InGameDebugManager.Instance.Append("Sync Data is created on " + (isServer ? "Server" : "Client"));

			InGameDebugManager.Instance.Append("Random seed set to " + RandomSeed);

			var msg = new MyNetworkMsgs.MsgPlayerCreatedSyncData { IsOnServer = isServer };
			MyNetworkManager.Instance.client.Send((short)MyNetworkMsgs.MyMsgType.PlayerCreatedSyncData, msg);
		}

		private static void OnNewValueGenerated(bool onlineSyncedRandom, string value)
		{
			if (onlineSyncedRandom)
			{
				InGameDebugManager.Instance.Append("Online Synced Random value generated: " + value);
			}
		}

		void UNetVersion()
		{ }

		public int NetworkRandomSeed
		{
			get { return RandomSeed; }
			[param: In]
			set { SetSyncVar(value, ref RandomSeed, 1u); }
		}

		public override bool OnSerialize(NetworkWriter writer, bool forceAll)
		{
			// For the initial state only the seed is written, with no mask; OnDeserialize reads it
			// back the same way when initialState is true.
			if (forceAll)
			{
				writer.WritePackedUInt32((uint)RandomSeed);
				return true;
			}
			var wroteSyncVar = false;
			// For a delta update the dirty mask goes first, then the seed only if bit 1 is set;
			// the mask is written even when nothing changed, and the return value reports whether
			// the seed was sent.
			if ((syncVarDirtyBits & 1u) != 0u)
			{
				if (!wroteSyncVar)
				{
					writer.WritePackedUInt32(syncVarDirtyBits);
					wroteSyncVar = true;
				}
				writer.WritePackedUInt32((uint)RandomSeed);
			}
			if (!wroteSyncVar)
			{
				writer.WritePackedUInt32(syncVarDirtyBits);
			}
			return wroteSyncVar;
		}

		public override void OnDeserialize(NetworkReader reader, bool initialState)
		{
			if (initialState)
			{
				RandomSeed = (int)reader.ReadPackedUInt32();
				return;
			}
			var dirtyBits = (int)reader.ReadPackedUInt32();
			if ((dirtyBits & 1) != 0)
			{
				RandomSeed = (int)reader.ReadPackedUInt32();
			}
		}
	}
}
