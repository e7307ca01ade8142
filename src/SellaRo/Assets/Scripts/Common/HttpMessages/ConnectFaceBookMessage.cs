/*
 * Links a Facebook account to the user by sending the Facebook id and access token; the response
 * adds no fields.
 */
using System.IO;
using Common.Assets.Scripts.Common;
using Common.Assets.Scripts.Common.HttpMessages;

namespace SellaRo.Assets.Scripts.Common.HttpMessages
{
    public class ConnectFacebookMessage : HttpMessage<ConnectFacebookMessage.RequestData, ConnectFacebookMessage.ResponseData>
    {
        public ConnectFacebookMessage(RequestData requestData)
            : base(requestData)
        {
        }

        public override string PageName { get { return "ConnectFacebookHandler"; } }

        public class RequestData : RequestDataBase, IBinarySerializable
        {
            /// <summary>
            /// Unlike the error report's strings, these have no default, so both must be set before
            /// Serialize, which throws on a null string.
            /// </summary>
            public string FacebookId;
            public string AccessToken;

            public RequestData()
            { }

            public override void Serialize(BinaryWriter writer)
            {
                base.Serialize(writer);
                writer.Write(FacebookId);
                writer.Write(AccessToken);
            }

            public override void Deserialize(BinaryReader reader)
            {
                base.Deserialize(reader);
                // Read in the same order they were written: id first, then token.
                FacebookId = reader.ReadString();
                AccessToken = reader.ReadString();
            }
        }

        public class ResponseData : ResponseDataBase, IBinarySerializable
        {
            public ResponseData()
            { }
        }
    }
}
