/*
 * Names a hero by 64-bit id and one of its abilities by Int32 index for UpgradeHeroAbilityHandler.
 * The reply returns the hero's data and a mythril count. The hero object writes itself in the
 * middle of the reply, so its own Serialize and Deserialize must consume exactly the bytes they
 * write, or the mythril read lands on the wrong bytes.
 */
using System.IO;
using Common.Assets.Scripts.Common.HttpMessages;
using SellaRo.Assets.Scripts.Common.User;

namespace SellaRo.Assets.Scripts.Common.HttpMessages
{
    public class UpgradeHeroAbilityMessage : HttpMessage<UpgradeHeroAbilityMessage.RequestData, UpgradeHeroAbilityMessage.ResponseData>
    {
        public UpgradeHeroAbilityMessage(RequestData request) : base(request)
        {
        }

        public override string PageName
        {
            get { return "UpgradeHeroAbilityHandler"; }
        }

        public class RequestData : RequestDataBase
        {
            public long HeroId;
            public int AbilityIndex;

            public override void Serialize(BinaryWriter writer)
            {
                base.Serialize(writer);
                writer.Write(HeroId);
                writer.Write(AbilityIndex);
            }

            public override void Deserialize(BinaryReader reader)
            {
                base.Deserialize(reader);
                HeroId = reader.ReadInt64();
                AbilityIndex = reader.ReadInt32();
            }
        }

        public class ResponseData : ResponseDataBase
        {
            public UserHeroData UpgradedHero = new UserHeroData();
            /// <summary>
            /// Int16 on the wire, so the value ranges from -32768 to 32767.
            /// </summary>
            public short Mythril;

            public override void Serialize(BinaryWriter writer)
            {
                base.Serialize(writer);
                UpgradedHero.Serialize(writer);
                writer.Write(Mythril);
            }

            public override void Deserialize(BinaryReader reader)
            {
                base.Deserialize(reader);
                // A new hero object is made on each read instead of filling the initialized one. A
                // reference taken from an earlier read therefore keeps its old contents.
                UpgradedHero = new UserHeroData();
                UpgradedHero.Deserialize(reader);
                Mythril = reader.ReadInt16();
            }
        }
    }
}
