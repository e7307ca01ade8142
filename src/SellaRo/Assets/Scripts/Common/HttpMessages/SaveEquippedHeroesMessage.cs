/*
 * Sends one equipped set, chosen by index, as two rows of column-to-hero-id maps to
 * SaveEquippedHeroesHandler; the reply adds nothing to the base result fields. Serialize and
 * Deserialize walk the rows in the same front-then-back order. Each row starts with its own count,
 * so the reader needs no other length data.
 */
using System.Collections.Generic;
using System.IO;
using Common.Assets.Scripts.Common;
using Common.Assets.Scripts.Common.HttpMessages;
using SellaRo.Assets.Scripts.Common.User;

namespace SellaRo.Assets.Scripts.Common.HttpMessages
{
    public class SaveEquippedHeroesMessage : HttpMessage<SaveEquippedHeroesMessage.RequestData, SaveEquippedHeroesMessage.ResponseData>
    {   
        public SaveEquippedHeroesMessage(RequestData requestData) : base(requestData)
        {
        }

        public override string PageName
        {
            get { return "SaveEquippedHeroesHandler"; }
        }

        public class RequestData : RequestDataBase, IBinarySerializable
        {
            public int SetIndex;
            /// <summary>
            /// Keys are Int32 columns and values are Int64 hero ids. The dictionary lets a column
            /// appear at most once per row.
            /// </summary>
            public Dictionary<int, long> FrontRowHeroes = new Dictionary<int, long>();
            public Dictionary<int, long> BackRowHeroes = new Dictionary<int, long>();

            public override void Serialize(BinaryWriter writer)
            {
                base.Serialize(writer);
                writer.Write(SetIndex);
                // Each row is a count followed by Int32 column and Int64 id pairs.
                foreach (var row in new[] { FrontRowHeroes, BackRowHeroes })
                {
                    writer.Write(row.Count);
                    foreach (var hero in row)
                    {
                        writer.Write(hero.Key);
                        writer.Write(hero.Value);
                    }
                }
            }

            public override void Deserialize(BinaryReader reader)
            {
                base.Deserialize(reader);
                SetIndex = reader.ReadInt32();
                foreach (var row in new[] { FrontRowHeroes, BackRowHeroes })
                {
                    int count = reader.ReadInt32();
                    for (int i = 0; i < count; ++i)
                    {
                        // Adds into the existing dictionaries, so reading into a fresh instance is
                        // expected, and a key already present throws ArgumentException. Example: a
                        // front row {0: 42, 2: 77} arrives as count 2, then (0, 42) and (2, 77),
                        // which is 4 + 2 × 12 = 28 bytes.
                        row.Add(reader.ReadInt32(), reader.ReadInt64());
                    }
                }
            }
        }

        public class ResponseData : ResponseDataBase, IBinarySerializable
        {
        }
    }
}
