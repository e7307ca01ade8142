/*
 * Defines the end-of-campaign-fight report: the client sends the level, survival flags, the fight
 * id, burst element shard values and gameplay stats, and the server answers with an error code,
 * updated campaign state and rewards. Optional parts of the reply are each preceded by a boolean
 * presence flag so the reader knows whether to construct and fill an object. Every Serialize must
 * match its Deserialize field for field, as the stream carries no tags.
 */
using System;
using System.Collections.Generic;
using System.IO;
using static Common.Assets.Scripts.Common.GlobalCommon;
using SellaRo.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common.ClientRewards;
using SellaRo.Assets.Scripts.Common.PlayerStats;
using SellaRo.Assets.Scripts.Common.User;

namespace Common.Assets.Scripts.Common.HttpMessages
{
    public class ReportCampaignFightEndMessage : HttpMessage<ReportCampaignFightEndMessage.RequestData,ReportCampaignFightEndMessage.ResponseData>
    {
        public ReportCampaignFightEndMessage(RequestData request)
            : base(request)
        {
        }

        public override string PageName { get { return "ReportCampaignFightEndHandler"; } }

        public class RequestData : RequestDataBase
        {
            public CampaignRace CurrentRace;
            public int CurrentLevelOrder;
            /// <summary>
            /// Each flag is written as one byte by BinaryWriter.Write(bool).
            /// </summary>
            public bool AllHeroAlive;
            public bool AllHero50PlusPercentHpLeft;
            public long FightId;
            public GamePlayStatsData LastGameStats;
            /// <summary>
            /// Written as a 4-byte count followed by one int per entry.
            /// </summary>
            public List<int> BurstedElementShards = new List<int>();

            public RequestData()
            { }


            public override void Serialize(BinaryWriter writer)
            {
                base.Serialize(writer);
                writer.Write((int)CurrentRace);
                writer.Write(CurrentLevelOrder);
                writer.Write(AllHeroAlive);
                writer.Write(AllHero50PlusPercentHpLeft);
                writer.Write(FightId);

                writer.Write(BurstedElementShards.Count);
                foreach (int elementShard in BurstedElementShards)
                {
                    writer.Write(elementShard);
                }

                // LastGameStats has no default and no presence flag, so it must be assigned before
                // Serialize; Deserialize always creates a new instance for it.
                LastGameStats.Serialize(writer);
            }

            public override void Deserialize(BinaryReader reader)
            {
                base.Deserialize(reader);
                CurrentRace = (CampaignRace)reader.ReadInt32();
                CurrentLevelOrder = reader.ReadInt32();
                AllHeroAlive = reader.ReadBoolean();
                AllHero50PlusPercentHpLeft = reader.ReadBoolean();
                FightId = reader.ReadInt64();

                int elementShardCount = reader.ReadInt32();
                for (int i = 0; i < elementShardCount; ++i)
                {
                    BurstedElementShards.Add(reader.ReadInt32());
                }

                LastGameStats = new GamePlayStatsData();
                LastGameStats.Deserialize(reader);
            }
        }

        public class ResponseData : ResponseDataBase
        {
            public ErrorType ErrorType;

            public bool FinishedAllLevels;
            public UserCampaignData CampaignData;
            public DailyCampaignData DailyCampaignData;
            public List<ClientRewardBase> Rewards = new List<ClientRewardBase>();
            public ClientRewardBase ExtraRewards;
            public int DbExtraRewardId;

            public List<UserPendingRewardData> PendingRewards = new List<UserPendingRewardData>();

            public ResponseData()
            { }

            public override void Serialize(BinaryWriter writer)
            {
                base.Serialize(writer);
                writer.Write((int)ErrorType);
                writer.Write(FinishedAllLevels);
                // Presence flag: true is followed by the object's bytes, false by nothing. With
                // CampaignData null and DailyCampaignData set, the stream holds false, true, then
                // the daily data.
                writer.Write(CampaignData != null);
                if (CampaignData != null)
                {
                    CampaignData.Serialize(writer);
                }
                writer.Write(DailyCampaignData != null);
                if (DailyCampaignData != null)
                {
                    DailyCampaignData.Serialize(writer);
                }
                // Rewards gets no presence flag; ClientRewardBase.SerializeRewards and
                // DeserializeRewards must agree on its layout.
                ClientRewardBase.SerializeRewards(writer, Rewards);
                writer.Write(ExtraRewards != null);
                if (ExtraRewards != null)
                {
                    // Uses the single-reward helper, unlike Rewards which uses the list helper.
                    ClientRewardBase.SerializeReward(writer, ExtraRewards);
                }
                writer.Write(PendingRewards.Count);
                foreach (UserPendingRewardData pendingRewardData in PendingRewards)
                {
                    pendingRewardData.Serialize(writer);
                }
                // DbExtraRewardId goes last on the wire although it is declared before
                // PendingRewards.
                writer.Write(DbExtraRewardId);
            }

            public override void Deserialize(BinaryReader reader)
            {
                base.Deserialize(reader);
                // The cast is qualified because the ErrorType field shares its name with the
                // nested enum type.
                ErrorType = (ReportCampaignFightEndMessage.ErrorType)reader.ReadInt32();
                FinishedAllLevels = reader.ReadBoolean();
                bool campaignDataExisted = reader.ReadBoolean();
                // When the flag is false the field stays at its default, null, so consumers must
                // check it before use.
                if (campaignDataExisted)
                {
                    CampaignData = new UserCampaignData();
                    CampaignData.Deserialize(reader);
                }
                bool dailyCampaignDataExisted = reader.ReadBoolean();
                if (dailyCampaignDataExisted)
                {
                    DailyCampaignData = new DailyCampaignData();
                    DailyCampaignData.Deserialize(reader);
                }
                Rewards = ClientRewardBase.DeserializeRewards(reader);
                bool extraRewardExisted = reader.ReadBoolean();
                if (extraRewardExisted)
                {
                    ExtraRewards = ClientRewardBase.DeserializeReward(reader);
                }
                // Pending rewards are appended to the list created by the field initialiser, so
                // this expects a fresh instance.
                int pendingRewardCount = reader.ReadInt32();
                for (int i = 0; i < pendingRewardCount; ++i)
                {
                    UserPendingRewardData pendingRewardData = new UserPendingRewardData();
                    pendingRewardData.Deserialize(reader);
                    PendingRewards.Add(pendingRewardData);
                }
                DbExtraRewardId = reader.ReadInt32();
            }
        }

        /// <summary>
        /// Sent as int: NoError is 0 and BadElementShardDrops is 5, so adding members only at the
        /// end keeps existing codes stable.
        /// </summary>
        public enum ErrorType
        {
            NoError,
            FightNotFound,
            FightAborted,
            FightFinished,
            BadFightStatus,
            BadElementShardDrops,
        }
    }
}
