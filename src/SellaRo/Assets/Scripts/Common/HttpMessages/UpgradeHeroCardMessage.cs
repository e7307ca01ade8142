/*
 * Names a hero by 64-bit id for UpgradeHeroCardHandler. The reply returns the upgraded hero's data
 * followed by an Int32 gold value.
 */
using System.IO;
using Common.Assets.Scripts.Common.HttpMessages;
using SellaRo.Assets.Scripts.Common.User;

namespace SellaRo.Assets.Scripts.Common.HttpMessages
{
    public class UpgradeHeroCardMessage : HttpMessage<UpgradeHeroCardMessage.RequestData, UpgradeHeroCardMessage.ResponseData>
    {
        public UpgradeHeroCardMessage(RequestData request) : base(request)
        {
        }

        public override string PageName
        {
            get { return "UpgradeHeroCardHandler"; }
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
            /// <summary>
            /// Initialized so the field is non-null before any assignment. Deserialize replaces it
            /// with a fresh object anyway.
            /// </summary>
            public UserHeroData UpgradedHero = new UserHeroData();
            public int Gold;

            public override void Serialize(BinaryWriter writer)
            {
                base.Serialize(writer);
                UpgradedHero.Serialize(writer);
                // Gold comes after the hero block, so its position depends on how many bytes
                // UserHeroData.Serialize writes. Deserialize must therefore read the hero first.
                writer.Write(Gold);
            }

            public override void Deserialize(BinaryReader reader)
            {
                base.Deserialize(reader);
                UpgradedHero = new UserHeroData();
                UpgradedHero.Deserialize(reader);
                Gold = reader.ReadInt32();
            }
        }
    }
}
