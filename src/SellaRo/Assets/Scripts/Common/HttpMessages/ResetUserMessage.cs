/*
 * Message whose request carries one boolean flag after the base request fields and whose reply
 * adds nothing to the base result fields, addressed to the page DebugHandlers/ResetUserHandler.
 */
using System.IO;
using Common.Assets.Scripts.Common.HttpMessages;

namespace SellaRo.Assets.Scripts.Common.HttpMessages
{
    public class ResetUserMessage : HttpMessage<ResetUserMessage.RequestData, ResetUserMessage.ResponseData>
    {
        public ResetUserMessage(RequestData request) : base(request)
        {
        }

        public override string PageName
        {
            get { return "DebugHandlers/ResetUserHandler"; }
        }

        public class RequestData : RequestDataBase
        {
            public bool ResetToSuperAccount;

            public override void Serialize(BinaryWriter writer)
            {
                base.Serialize(writer);
                // The flag follows the base fields, and Deserialize reads it at the same position;
                // both methods must keep this order.
                writer.Write(ResetToSuperAccount);
            }

            public override void Deserialize(BinaryReader reader)
            {
                base.Deserialize(reader);
                ResetToSuperAccount = reader.ReadBoolean();
            }
        }

        public class ResponseData : ResponseDataBase
        {
        }
    }
}
