/*
 * Defines the custom UNET message ids and the message payloads used by the setup handshake and the
 * end of an online battle. The "Created" messages and OnlineBattleEnd are registered on the
 * server, and the "Can create", ConnectionConstructed and NetworkSetupReady messages are
 * registered on clients. Payload-free messages inherit the default serialization, so only their id
 * carries meaning. For the classes with fields, Deserialize must read the fields in the same order
 * Serialize writes them.
 */
using UnityEngine.Networking;

namespace SellaRo.Assets.Scripts.Client.Network
{
    public class MyNetworkMsgs
    {
        /// <summary>
        /// Cast to short when handlers are registered and messages sent. The ids start at 48, above
        /// the message types UNET reserves for itself, and must match on both peers.
        /// </summary>
        public enum MyMsgType
        {
            PlayerCreated = 48,
            PlayerCanCreateArmy = 49,
            PlayerCreatedArmy = 50,
            PlayerCanCreateSyncData = 51,
            PlayerCreatedSyncData = 52,
            PlayerCanCreateTurnManager = 53,
            PlayerCreatedTurnManager = 54,
            ConnectionConstructed = 55,
            NetworkSetupReady = 56,
            BattleUnitTurnFinishedOnRemote = 57,
            OnlineBattleEnd = 58,
        }

        public class MsgPlayerCreated : MessageBase
        {
            /// <summary>
            /// IsServerPlayer selects the server's or the client's player, and OnLocal selects the
            /// reporting side. Together they choose one of four stage flags on the server.
            /// </summary>
            public bool IsServerPlayer;
            public bool OnLocal;

            public override void Serialize(NetworkWriter writer)
            {
                // Written in field order; Deserialize reads the two booleans back in this same
                // order.
                writer.Write(IsServerPlayer);
                writer.Write(OnLocal);
            }

            public override void Deserialize(NetworkReader reader)
            {
                IsServerPlayer = reader.ReadBoolean();
                OnLocal = reader.ReadBoolean();
            }
        }

        /// <summary>
        /// Carries no data; receiving it only grants permission to build the army.
        /// </summary>
        public class MsgPlayerCanCreateArmy : MessageBase
        {
        }

        public class MsgPlayerCreatedArmy : MessageBase
        {
            /// <summary>
            /// Same meaning and byte order as MsgPlayerCreated, used for the army stage.
            /// </summary>
            public bool IsServerPlayer;
            public bool OnLocal;

            public override void Serialize(NetworkWriter writer)
            {
                writer.Write(IsServerPlayer);
                writer.Write(OnLocal);
            }

            public override void Deserialize(NetworkReader reader)
            {
                IsServerPlayer = reader.ReadBoolean();
                OnLocal = reader.ReadBoolean();
            }
        }

        public class MsgPlayerCanCreateSyncData : MessageBase
        {
        }

        public class MsgPlayerCreatedSyncData : MessageBase
        {
            /// <summary>
            /// True when the report comes from the server side, which chooses between the server's
            /// two per-side flags.
            /// </summary>
            public bool IsOnServer;

            public override void Serialize(NetworkWriter writer)
            {
                writer.Write(IsOnServer);
            }

            public override void Deserialize(NetworkReader reader)
            {
                IsOnServer = reader.ReadBoolean();
            }
        }

        public class MsgPlayerCanCreateTurnManager : MessageBase
        {
        }

        public class MsgPlayerCreatedTurnManager : MessageBase
        {
            /// <summary>
            /// Same single-flag scheme as MsgPlayerCreatedSyncData, used for the turn-manager
            /// stage.
            /// </summary>
            public bool IsOnServer;

            public override void Serialize(NetworkWriter writer)
            {
                writer.Write(IsOnServer);
            }

            public override void Deserialize(NetworkReader reader)
            {
                IsOnServer = reader.ReadBoolean();
            }
        }

        public class MsgNetworkSetupReady : MessageBase
        {
        }

        public class MsgOnlineBattleEnd : MessageBase
        {
            /// <summary>
            /// The server resolves these ids with NetworkServer.FindLocalObject to find each
            /// player's object.
            /// </summary>
            public NetworkInstanceId WinnerPlayerNetId;
            public NetworkInstanceId LoserPlayerNetId;

            public override void Serialize(NetworkWriter writer)
            {
                // The winner's id is written first, so ReadNetworkId must return it first.
                writer.Write(WinnerPlayerNetId);
                writer.Write(LoserPlayerNetId);
            }

            public override void Deserialize(NetworkReader reader)
            {
                WinnerPlayerNetId = reader.ReadNetworkId();
                LoserPlayerNetId = reader.ReadNetworkId();
            }
        }



    }
}
