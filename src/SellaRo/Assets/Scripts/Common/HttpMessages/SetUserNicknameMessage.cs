/*
 * Sends a nickname string to SetUserNicknameHandler; the reply has only the base result fields.
 */
using System.IO;
using Common.Assets.Scripts.Common.HttpMessages;

namespace SellaRo.Assets.Scripts.Common.HttpMessages
{
    public class SetUserNicknameMessage : HttpMessage<SetUserNicknameMessage.RequestData, SetUserNicknameMessage.ResponseData>
    {
        public SetUserNicknameMessage(RequestData request) : base(request)
        {
        }

        public override string PageName
        {
            get { return "SetUserNicknameHandler"; }
        }

        public class RequestData : RequestDataBase
        {
            public string Nickname;

            public override void Serialize(BinaryWriter writer)
            {
                base.Serialize(writer);
                // BinaryWriter writes the string with a length prefix. Nickname must be non-null
                // here, because Write(string) throws ArgumentNullException on null.
                writer.Write(Nickname);
            }

            public override void Deserialize(BinaryReader reader)
            {
                base.Deserialize(reader);
                Nickname = reader.ReadString();
            }
        }

        public class ResponseData : ResponseDataBase
        {
        }
    }
}
