/*
 * Sends one Int32 extra-reward id to WatchAdsAfterFightHandler; the reply has only the base result
 * fields.
 */
using System.IO;
using Common.Assets.Scripts.Common.HttpMessages;

namespace SellaRo.Assets.Scripts.Common.HttpMessages
{
    public class WatchAdsAfterFightMessage : HttpMessage<WatchAdsAfterFightMessage.RequestData, WatchAdsAfterFightMessage.ResponseData>
    {
        public WatchAdsAfterFightMessage(RequestData request) : base(request)
        {
        }

        public override string PageName
        {
            get { return "WatchAdsAfterFightHandler"; }
        }

        public class RequestData : RequestDataBase
        {
            public int ExtraRewardId;
            
            public override void Serialize(BinaryWriter writer)
            {
                base.Serialize(writer);
                // The id is the only field after the base request fields. Deserialize reads it
                // with ReadInt32 at the same offset, so adding a field means changing both methods
                // in the same order.
                writer.Write(ExtraRewardId);
            }

            public override void Deserialize(BinaryReader reader)
            {
                base.Deserialize(reader);
                ExtraRewardId = reader.ReadInt32();
            }
        }

        public class ResponseData : ResponseDataBase
        {
        }
    }
}
