/*
 * Names a hero by 64-bit id for UpgradeHeroCardTierHandler. The reply returns the upgraded hero's
 * data, an Int16 shard count and a gem element, in that order after the base result fields.
 */
using System.IO;
using static Common.Assets.Scripts.Common.GlobalCommon;
using Common.Assets.Scripts.Common.HttpMessages;
using SellaRo.Assets.Scripts.Common.User;

namespace SellaRo.Assets.Scripts.Common.HttpMessages
{
    public class UpgradeHeroCardTierMessage : HttpMessage<UpgradeHeroCardTierMessage.RequestData, UpgradeHeroCardTierMessage.ResponseData>
    {
        public UpgradeHeroCardTierMessage(RequestData request) : base(request)
        {
        }

        public override string PageName
        {
            get { return "UpgradeHeroCardTierHandler"; }
        }

        public class RequestData : RequestDataBase
        {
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
            public UserHeroData UpgradedHero = new UserHeroData();
            /// <summary>
            /// Int16 on the wire, read back with ReadInt16, so counts above 32767 do not fit.
            /// </summary>
            public short ElementShardCount;
            public GemElement Element;

            public override void Serialize(BinaryWriter writer)
            {
                base.Serialize(writer);
                UpgradedHero.Serialize(writer);
                writer.Write(ElementShardCount);
                // The element is cast to a single byte, unlike the Int32 enums elsewhere in these
                // messages. Only values from 0 to 255 survive the round trip.
                writer.Write((byte)Element);
            }

            public override void Deserialize(BinaryReader reader)
            {
                base.Deserialize(reader);
                // Reads in write order: base fields, hero block, Int16 count, then the element
                // byte.
                UpgradedHero = new UserHeroData();
                UpgradedHero.Deserialize(reader);
                ElementShardCount = reader.ReadInt16();
                Element = (GemElement)reader.ReadByte();
            }
        }
    }
}
