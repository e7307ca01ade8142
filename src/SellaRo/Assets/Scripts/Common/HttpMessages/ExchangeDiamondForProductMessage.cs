/*
 * Spends diamonds on a product chosen by type and returns the single reward the server grants. The
 * product type travels as a 4-byte int after UserId.
 */
using System.IO;
using SellaRo.Assets.Scripts.Common.ClientRewards;
using Common.Assets.Scripts.Common.HttpMessages;
using static SellaRo.Assets.Scripts.Common.PurchaseCommon;

namespace SellaRo.Assets.Scripts.Common.HttpMessages
{
    public class ExchangeDiamondForProductMessage : HttpMessage<ExchangeDiamondForProductMessage.RequestData, ExchangeDiamondForProductMessage.ResponseData>
    {
        public ExchangeDiamondForProductMessage(RequestData request)
            : base(request)
        {
        }

        public override string PageName { get { return "ExchangeDiamondForProductHandler"; } }

        public class RequestData : RequestDataBase
        {
            public ExchangeProductType ProductType;

            public RequestData()
            { }

            public override void Serialize(BinaryWriter writer)
            {
                base.Serialize(writer);
                // The wire value is the enum's numeric value, so renumbering ExchangeProductType
                // changes the meaning of sent requests.
                writer.Write((int)ProductType);
            }

            public override void Deserialize(BinaryReader reader)
            {
                base.Deserialize(reader);
                ProductType = (ExchangeProductType)reader.ReadInt32();
            }

        }

        public class ResponseData : ResponseDataBase
        {
            public ClientRewardBase Reward;

            public ResponseData()
            { }

            public override void Serialize(BinaryWriter writer)
            {
                base.Serialize(writer);
                // The reward is written with no presence flag, unlike ExtraRewards in
                // ReportCampaignFightEndMessage, so the reader always calls DeserializeReward.
                ClientRewardBase.SerializeReward(writer, Reward);
            }

            public override void Deserialize(BinaryReader reader)
            {
                base.Deserialize(reader);
                // The single-reward helper, not the list helper, must match the writer's call.
                Reward = ClientRewardBase.DeserializeReward(reader);
            }
        }
    }
}
