/*
 * Debug request to DebugHandlers/SetUserCampaignProgressHandler carrying a campaign race and a
 * level order. The reply returns a race and level order in its own fields. Both enums cross the
 * wire as Int32, so each side casts to and from int.
 */
using System.IO;
using static Common.Assets.Scripts.Common.GlobalCommon;
using Common.Assets.Scripts.Common.HttpMessages;

namespace SellaRo.Assets.Scripts.Common.HttpMessages
{
    public class SetUserCampaignProgressMessage : HttpMessage<SetUserCampaignProgressMessage.RequestData, SetUserCampaignProgressMessage.ResponseData>
    {
        public SetUserCampaignProgressMessage(RequestData request) : base(request)
        {
        }

        public override string PageName
        {
            get { return "DebugHandlers/SetUserCampaignProgressHandler"; }
        }

        public class RequestData : RequestDataBase
        {
            public CampaignRace Race;
            public int LevelOrder;
            
            public override void Serialize(BinaryWriter writer)
            {
                base.Serialize(writer);
                // The enum is cast to int, so the field always takes four bytes, whatever
                // CampaignRace's declared underlying type is.
                writer.Write((int) Race);
                writer.Write(LevelOrder);
            }

            public override void Deserialize(BinaryReader reader)
            {
                base.Deserialize(reader);
                // The cast does no range check, so an integer outside the declared CampaignRace
                // values becomes an undefined enum value instead of raising an error.
                Race = (CampaignRace) reader.ReadInt32();
                LevelOrder = reader.ReadInt32();
            }
        }

        public class ResponseData : ResponseDataBase
        {
            public CampaignRace NewRace;
            public int NewLevelOrder;

            public override void Serialize(BinaryWriter writer)
            {
                base.Serialize(writer);
                writer.Write((int) NewRace);
                writer.Write(NewLevelOrder);
            }

            public override void Deserialize(BinaryReader reader)
            {
                base.Deserialize(reader);
                NewRace = (CampaignRace) reader.ReadInt32();
                NewLevelOrder = reader.ReadInt32();
            }
        }
    }
}
