/*
 * Tells the server the player invited Facebook friends and receives the number of diamonds
 * awarded. The request declares nothing beyond RequestDataBase, so it sends only UserId.
 */
using System.IO;
using Common.Assets.Scripts.Common;
using Common.Assets.Scripts.Common.HttpMessages;

namespace SellaRo.Assets.Scripts.Common.HttpMessages
{
    public class PlayerInviteFacebookFriendsMessage : HttpMessage<PlayerInviteFacebookFriendsMessage.RequestData, PlayerInviteFacebookFriendsMessage.ResponseData>
    {
        public PlayerInviteFacebookFriendsMessage(RequestData request)
            : base(request)
        {
        }

        public override string PageName { get { return "PlayerInviteFacebookFriendsHandler"; } }

        /// <summary>
        /// Repeating IBinarySerializable here adds no members; the interface is already implemented
        /// through RequestDataBase.
        /// </summary>
        public class RequestData : RequestDataBase, IBinarySerializable
        {
            public RequestData()
            { }
        }

        public class ResponseData : ResponseDataBase, IBinarySerializable
        {
            /// <summary>
            /// Written as a 4-byte int after the base response fields and read back with ReadInt32.
            /// </summary>
            public int DiamondRewards;

            public ResponseData()
            { }

            public override void Serialize(BinaryWriter writer)
            {
                base.Serialize(writer);
                writer.Write(DiamondRewards);
            }

            public override void Deserialize(BinaryReader reader)
            {
                base.Deserialize(reader);
                DiamondRewards = reader.ReadInt32();
            }
        }
    }
}
