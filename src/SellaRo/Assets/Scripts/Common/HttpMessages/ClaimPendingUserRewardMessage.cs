/*
 * Claims one or more pending rewards by id and returns the granted rewards. The request encodes
 * its id list as a count followed by the ids; the response delegates its reward list to the
 * ClientRewardBase list helpers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Common.Assets.Scripts.Common.HttpMessages;
using SellaRo.Assets.Scripts.Common.ClientRewards;

namespace SellaRo.Assets.Scripts.Common.HttpMessages
{
    public class ClaimPendingUserRewardMessage : HttpMessage<ClaimPendingUserRewardMessage.RequestData, ClaimPendingUserRewardMessage.ResponseData>
    {
        public ClaimPendingUserRewardMessage(RequestData request)
            : base(request)
        {
        }

        public override string PageName { get { return "ClaimPendingUserRewardHandler"; } }

        public class RequestData : RequestDataBase
        {
            public List<int> PendingRewardIds = new List<int>();

            public RequestData()
            {}

            public override void Serialize(BinaryWriter writer)
            {
                base.Serialize(writer);
                // Three ids take 4 + 3 × 4 = 16 bytes after the 8-byte UserId; an empty list still
                // writes a count of 0.
                writer.Write(PendingRewardIds.Count);
                foreach (int pendingRewardId in PendingRewardIds)
                {
                    writer.Write(pendingRewardId);   
                }
            }

            public override void Deserialize(BinaryReader reader)
            {
                base.Deserialize(reader);
                int pendingRewardCount = reader.ReadInt32();
                for (int i = 0; i < pendingRewardCount; ++i)
                {
                    // Ids are appended to the list from the field initialiser, so an instance
                    // deserialized twice would hold both sets of ids.
                    PendingRewardIds.Add(reader.ReadInt32());   
                }
            }
        }

        public class ResponseData : ResponseDataBase
        {
            public List<ClientRewardBase> Rewards = new List<ClientRewardBase>();

            public ResponseData()
            { }

            public override void Serialize(BinaryWriter writer)
            {
                base.Serialize(writer);
                ClientRewardBase.SerializeRewards(writer, Rewards);
            }

            public override void Deserialize(BinaryReader reader)
            {
                base.Deserialize(reader);
                // The list returned by DeserializeRewards replaces the initialised one instead of
                // being appended to it.
                Rewards = ClientRewardBase.DeserializeRewards(reader);
            }
        }
    }
}
