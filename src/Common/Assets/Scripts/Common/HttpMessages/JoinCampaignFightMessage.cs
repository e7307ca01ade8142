/*
 * Carries a request to join a campaign fight and the server's reply, each encoded with
 * BinaryWriter and decoded with BinaryReader in a fixed field order. Serialize and Deserialize in
 * each payload must mirror each other byte for byte, since nothing in the stream marks where one
 * field ends and the next begins. The request holds the chosen level, a set index and two hero
 * rows keyed by column; the reply holds per-monster shard drop flags, their element and a fight
 * id.
 */
using System.Collections.Generic;
using System.IO;
using static Common.Assets.Scripts.Common.GlobalCommon;
using Common.Assets.Scripts.Common.HttpMessages;

namespace Common.Assets.Scripts.Common.HttpMessages
{
    public class JoinCampaignFightMessage : HttpMessage<JoinCampaignFightMessage.RequestData, JoinCampaignFightMessage.ResponseData>
    {
        public JoinCampaignFightMessage(RequestData requestData)
            : base(requestData)
        {
        }

        public override string PageName { get { return "JoinCampaignFightHandler"; } }

        public class RequestData : RequestDataBase
        {
            public CampaignRace LevelRace;
            public int LevelOrder;
            public int UsedSetIndex;
            public Dictionary<int, long> FrontRowHeroes = new Dictionary<int, long>();
            public Dictionary<int, long> BackRowHeroes = new Dictionary<int, long>();

            public RequestData()
            { }

            public override void Serialize(BinaryWriter writer)
            {
                // Writes UserId first through RequestDataBase, then the fields below; UsedSetIndex
                // goes last on the wire although it is declared before the rows.
                base.Serialize(writer);
                writer.Write((int)LevelRace);
                writer.Write(LevelOrder);

                // Each row is a 4-byte count followed by 12 bytes per entry (int column, long hero
                // id), so two front-row heroes take 4 + 2 × 12 = 28 bytes. Dictionary enumeration
                // order does not matter because entries are read back by key.
                writer.Write(FrontRowHeroes.Count);
                foreach (var frontRowHero in FrontRowHeroes)
                {
                    writer.Write(frontRowHero.Key);
                    writer.Write(frontRowHero.Value);
                }
                writer.Write(BackRowHeroes.Count);
                foreach (var backRowHero in BackRowHeroes)
                {
                    writer.Write(backRowHero.Key);
                    writer.Write(backRowHero.Value);
                }

                writer.Write(UsedSetIndex);
            }

            public override void Deserialize(BinaryReader reader)
            {
                base.Deserialize(reader);
                LevelRace = (CampaignRace)reader.ReadInt32();
                LevelOrder = reader.ReadInt32();

                int frontRowHeroCount = reader.ReadInt32();
                for (int i = 0; i < frontRowHeroCount; ++i)
                {
                    int column = reader.ReadInt32();
                    long id = reader.ReadInt64();
                    // Add throws on a repeated column, and entries are appended to the existing
                    // dictionaries, so this expects a freshly constructed instance.
                    FrontRowHeroes.Add(column, id);
                }
                int backRowHeroCount = reader.ReadInt32();
                for (int i = 0; i < backRowHeroCount; ++i)
                {
                    int column = reader.ReadInt32();
                    long id = reader.ReadInt64();
                    BackRowHeroes.Add(column, id);
                }

                UsedSetIndex = reader.ReadInt32();
            }
        }

        public class ResponseData : ResponseDataBase
        {
            public List<bool> MonsterElementShardDrops = new List<bool>();
            public GemElement ElementShardElement;
            public long FightId;

            public ResponseData()
            { }

            public override void Serialize(BinaryWriter writer)
            {
                base.Serialize(writer);
                // The element is written as one byte, so only values 0 to 255 survive the round
                // trip; Deserialize reads it back with ReadByte.
                writer.Write((byte)ElementShardElement);
                writer.Write(MonsterElementShardDrops.Count);
                foreach (bool dropped in MonsterElementShardDrops)
                {
                    writer.Write(dropped);
                }
                writer.Write(FightId);
            }

            public override void Deserialize(BinaryReader reader)
            {
                base.Deserialize(reader);
                ElementShardElement = (GemElement)reader.ReadByte();
                int shardCount = reader.ReadInt32();
                for (int i = 0; i < shardCount; ++i)
                {
                    MonsterElementShardDrops.Add(reader.ReadBoolean());
                }
                FightId = reader.ReadInt64();
            }
        }
    }
}
