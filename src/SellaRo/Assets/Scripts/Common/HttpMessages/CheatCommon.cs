/*
 * Defines three request/response message pairs: one awards hero cards by occupation name and
 * count, one returns resource amounts, and one takes a hero id and returns an UpgradedHero. Each
 * message class returns a fixed handler path string from PageName and nests its own RequestData
 * and ResponseData. Their Serialize and Deserialize methods call the base class first and then
 * write or read their own fields in matching order. A request that adds no fields, as in
 * CheatGetSomeResourcesMessage, relies on the base serialization alone.
 */
using System.Collections.Generic;
using System.IO;
using Common.Assets.Scripts.Common.HttpMessages;
using SellaRo.Assets.Scripts.Common.ClientRewards;
using SellaRo.Assets.Scripts.Common.User;

namespace SellaRo.Assets.Scripts.Common.HttpMessages
{

  public class CheatAwardHeroCardMessage : HttpMessage<CheatAwardHeroCardMessage.RequestData, CheatAwardHeroCardMessage.ResponseData>
  {
    public CheatAwardHeroCardMessage(RequestData request)
      : base(request)
    {
    }

    public override string PageName
    {
      get { return "DebugHandlers/CheatAwardHeroCardHandler"; }
    }

    public class RequestData : RequestDataBase
    {
      public string HeroOccupationName;
      public int Count;

      public RequestData()
      {
      }


      public override void Serialize(BinaryWriter writer)
      {
        // Base fields come first on both write and read, so this order must stay mirrored in
        // Deserialize. HeroOccupationName must be non-null, since BinaryWriter.Write(string)
        // throws on null.
        base.Serialize(writer);
        writer.Write(HeroOccupationName);
        writer.Write(Count);
      }

      public override void Deserialize(BinaryReader reader)
      {
        base.Deserialize(reader);
        HeroOccupationName = reader.ReadString();
        Count = reader.ReadInt32();
      }
    }

    public class ResponseData : ResponseDataBase
    {
      public List<ClientRewardBase> Rewards = new List<ClientRewardBase>();

      public ResponseData()
      {
      }

      public override void Serialize(BinaryWriter writer)
      {
        base.Serialize(writer);        
        // The reward list encoding is handled by ClientRewardBase's static SerializeRewards and
        // DeserializeRewards pair, so writer and reader use one shared format.
        ClientRewardBase.SerializeRewards(writer, Rewards);
      }

      public override void Deserialize(BinaryReader reader)
      {
        base.Deserialize(reader);
        Rewards = ClientRewardBase.DeserializeRewards(reader);
      }

    }
  }
  
  public class CheatGetSomeResourcesMessage : HttpMessage<CheatGetSomeResourcesMessage.RequestData, CheatGetSomeResourcesMessage.ResponseData>
  {
    public CheatGetSomeResourcesMessage(RequestData request)
      : base(request)
    {
    }

    public override string PageName
    {
      get { return "DebugHandlers/CheatGetSomeResourcesHandler"; }
    }

    public class RequestData : RequestDataBase
    {
      

      public RequestData()
      {
      }
    }

    public class ResponseData : ResponseDataBase
    {
      public int Gold;
      public int Diamond;
      public short Mythril;
      /// <summary>
      /// One shard count for each non-Void element, in GemElement order.
      /// </summary>
      public short ElementShardGold;
      public short ElementShardWood;
      public short ElementShardWater;
      public short ElementShardFire;
      public short ElementShardEarth;


      public ResponseData()
      {
      }

      /// <summary>
      /// Gold and Diamond go out as 4-byte ints, and Mythril and the shard counts as 2-byte shorts.
      /// Each ReadInt32 or ReadInt16 in Deserialize must match, or every later field is read from
      /// the wrong offset.
      /// </summary>
      public override void Serialize(BinaryWriter writer)
      {
        base.Serialize(writer);
        writer.Write(Gold);
        writer.Write(Diamond);
        writer.Write(Mythril);
        writer.Write(ElementShardGold);
        writer.Write(ElementShardWood);
        writer.Write(ElementShardWater);
        writer.Write(ElementShardFire);
        writer.Write(ElementShardEarth);
      }

      public override void Deserialize(BinaryReader reader)
      {
        base.Deserialize(reader);
        Gold = reader.ReadInt32();
        Diamond = reader.ReadInt32();
        Mythril = reader.ReadInt16();
        ElementShardGold = reader.ReadInt16();
        ElementShardWood = reader.ReadInt16();
        ElementShardWater = reader.ReadInt16();
        ElementShardFire = reader.ReadInt16();
        ElementShardEarth = reader.ReadInt16();
      }
    }
  }
  
  public class CheatHeroQuickLevelUpMessage : HttpMessage<CheatHeroQuickLevelUpMessage.RequestData, CheatHeroQuickLevelUpMessage.ResponseData>
  {
    public CheatHeroQuickLevelUpMessage(RequestData request)
      : base(request)
    {
    }

    public override string PageName
    {
      get { return "DebugHandlers/CheatHeroQuickLevelUpHandler"; }
    }

    public class RequestData : RequestDataBase
    {
      /// <summary>
      /// Written with Write(long) and read with ReadInt64, eight bytes each way.
      /// </summary>
      public long HeroId;

      public RequestData()
      {
      }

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
      /// Initialized so that a default response can serialize without a null check.
      /// </summary>
      public UserHeroData UpgradedHero = new UserHeroData();
  
      public ResponseData()
      {
      }
      public override void Serialize(BinaryWriter writer)
      {
        base.Serialize(writer);
        UpgradedHero.Serialize(writer);
      }

      public override void Deserialize(BinaryReader reader)
      {
        base.Deserialize(reader);
        // Reads into a new UserHeroData rather than the instance created by the field initializer.
        UpgradedHero = new UserHeroData();
        UpgradedHero.Deserialize(reader);
      }
    }
  }    
}
