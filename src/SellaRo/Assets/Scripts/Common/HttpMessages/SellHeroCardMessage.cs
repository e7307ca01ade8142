/*
 * Sends one 64-bit hero id to SellHeroCardHandler and gets back the base result fields plus an
 * Int32 gold value.
 */
using System.IO;
using Common.Assets.Scripts.Common.HttpMessages;

namespace SellaRo.Assets.Scripts.Common.HttpMessages
{
    public class SellHeroCardMessage : HttpMessage<SellHeroCardMessage.RequestData, SellHeroCardMessage.ResponseData>
    {
        public SellHeroCardMessage(RequestData request) : base(request)
        {
        }

        public override string PageName
        {
            get { return "SellHeroCardHandler"; }
        }

        public class RequestData : RequestDataBase
        {
            /// <summary>
            /// Written with an Int64 Write and read back with ReadInt64; changing its type means
            /// changing both methods together.
            /// </summary>
            public long HeroId;
            
            public override void Serialize(BinaryWriter writer)
            {
                base.Serialize(writer);
                writer.Write(HeroId);
            }

            public override void Deserialize(BinaryReader reader)
            {
                base.Deserialize(reader);
                HeroId = reader.ReadInt64();
            }
        }

        public class ResponseData : ResponseDataBase
        {
            /// <summary>
            /// Gold is an Int32 written after the base reply fields and read back in the same slot.
            /// </summary>
            public int Gold;

            public override void Serialize(BinaryWriter writer)
            {
                base.Serialize(writer);
                writer.Write(Gold);
            }

            public override void Deserialize(BinaryReader reader)
            {
                base.Deserialize(reader);
                Gold = reader.ReadInt32();
            }
        }
    }
}
