/*
 * Debug request that sends free-text content to DebugHandlers/SubmitUserFeedbackHandler; the reply
 * has only the base result fields.
 */
using System.IO;
using Common.Assets.Scripts.Common.HttpMessages;

namespace SellaRo.Assets.Scripts.Common.HttpMessages
{
    public class SubmitUserFeedbackMessage : HttpMessage<SubmitUserFeedbackMessage.RequestData, SubmitUserFeedbackMessage.ResponseData>
    {
        public SubmitUserFeedbackMessage(RequestData request) : base(request)
        {
        }

        public override string PageName
        {
            get { return "DebugHandlers/SubmitUserFeedbackHandler"; }
        }

        public class RequestData : RequestDataBase
        {
            public string Content;

            public override void Serialize(BinaryWriter writer)
            {
                base.Serialize(writer);
                // Content goes out as one length-prefixed string after the base fields. Null
                // content makes BinaryWriter.Write throw, so set it before serializing.
                writer.Write(Content);
            }

            public override void Deserialize(BinaryReader reader)
            {
                base.Deserialize(reader);
                Content = reader.ReadString();
            }
        }

        public class ResponseData : ResponseDataBase
        {
        }
    }
}
