/*
 * Debug message that asks the server to refill stamina by a given amount. The request adds one
 * 4-byte int after UserId; the response declares no fields of its own and so serializes only what
 * ResponseDataBase writes.
 */
using System.IO;
using Common.Assets.Scripts.Common.HttpMessages;

namespace SellaRo.Assets.Scripts.Common.HttpMessages
{
    public class CheatRefillStaminaMessage : HttpMessage<CheatRefillStaminaMessage.RequestData, CheatRefillStaminaMessage.ResponseData>
    {
        public CheatRefillStaminaMessage(RequestData request)
            : base(request)
        {
        }

        public override string PageName { get { return "DebugHandlers/CheatRefillStaminaHandler"; } }

        public class RequestData : RequestDataBase
        {
            public int RefillStamina;

            public RequestData()
            { }

            public override void Serialize(BinaryWriter writer)
            {
                base.Serialize(writer);
                // Sent as a 4-byte int right after the 8-byte UserId.
                writer.Write(RefillStamina);
            }

            public override void Deserialize(BinaryReader reader)
            {
                base.Deserialize(reader);
                RefillStamina = reader.ReadInt32();
            }
        }

        public class ResponseData : ResponseDataBase
        {
            public ResponseData()
            { }
        }
    }
}
