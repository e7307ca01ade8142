/*
 * Debug message that asks the server to join a daily campaign at a given race and level; the reply
 * carries the resulting daily campaign data. The request fields follow UserId as two 4-byte ints.
 */
using System.IO;
using Common.Assets.Scripts.Common.HttpMessages;
using static Common.Assets.Scripts.Common.GlobalCommon;

namespace SellaRo.Assets.Scripts.Common.HttpMessages
{
    public class CheatJoinDailyCampaignMessage : HttpMessage<CheatJoinDailyCampaignMessage.RequestData, CheatJoinDailyCampaignMessage.ResponseData>
    {
        public CheatJoinDailyCampaignMessage(RequestData request)
            : base(request)
        {
        }

        public override string PageName { get { return "DebugHandlers/CheatJoinDailyCampaignHandler"; } }

        public class RequestData : RequestDataBase
        {
            public CampaignRace Race;
            public int LevelOrder;

            public RequestData()
            { }

            public override void Serialize(BinaryWriter writer)
            {
                base.Serialize(writer);
                // The race enum travels as its int value and is cast back on read.
                writer.Write((int)Race);
                writer.Write(LevelOrder);
            }

            public override void Deserialize(BinaryReader reader)
            {
                base.Deserialize(reader);
                Race = (CampaignRace)reader.ReadInt32();
                LevelOrder = reader.ReadInt32();
            }
        }

        public class ResponseData : ResponseDataBase
        {
            public DailyCampaignData DailyCampaignData;

            public ResponseData()
            { }

            public override void Serialize(BinaryWriter writer)
            {
                base.Serialize(writer);
                // No presence flag is written, unlike in ReportCampaignFightEndMessage, so
                // DailyCampaignData must be non-null here and the reader always builds one.
                DailyCampaignData.Serialize(writer);
            }

            public override void Deserialize(BinaryReader reader)
            {
                base.Deserialize(reader);
                // A new instance replaces whatever the field held before it is filled.
                DailyCampaignData = new DailyCampaignData();
                DailyCampaignData.Deserialize(reader);
            }
        }
    }
}
