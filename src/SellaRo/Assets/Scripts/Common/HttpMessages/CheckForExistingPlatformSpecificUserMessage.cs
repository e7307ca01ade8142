/*
 * Asks the server whether a user already exists for a platform-specific id and receives a single
 * boolean answer. The request writes the id as a length-prefixed string after UserId; the response
 * adds one byte-sized boolean after the base response fields.
 */
using System.IO;
using Common.Assets.Scripts.Common.HttpMessages;

namespace SellaRo.Assets.Scripts.Common.HttpMessages
{
    public class CheckForExistingPlatformSpecificUserMessage : HttpMessage<CheckForExistingPlatformSpecificUserMessage.RequestData, CheckForExistingPlatformSpecificUserMessage.ResponseData>
    {
        public CheckForExistingPlatformSpecificUserMessage(RequestData request)
            : base(request)
        {
        }

        public override string PageName { get { return "CheckForExistingPlatformSpecificUserHandler"; } }

        public class RequestData : RequestDataBase
        {
            public string PlatformSpecificUserId;

            public RequestData()
            { }

            public override void Serialize(BinaryWriter writer)
            {
                base.Serialize(writer);
                // BinaryWriter.Write(string) throws on null, so PlatformSpecificUserId must be set
                // before serializing.
                writer.Write(PlatformSpecificUserId);
            }

            public override void Deserialize(BinaryReader reader)
            {
                base.Deserialize(reader);
                // ReadString consumes the length prefix and the UTF-8 bytes that Write(string)
                // produced.
                PlatformSpecificUserId = reader.ReadString();
            }

        }

        public class ResponseData : ResponseDataBase
        {
            public bool UserExisted;

            public ResponseData()
            { }

            public override void Serialize(BinaryWriter writer)
            {
                base.Serialize(writer);
                // Encoded as one byte and read back with ReadBoolean.
                writer.Write(UserExisted);
            }

            public override void Deserialize(BinaryReader reader)
            {
                base.Deserialize(reader);
                UserExisted = reader.ReadBoolean();
            }
        }
    }
}
