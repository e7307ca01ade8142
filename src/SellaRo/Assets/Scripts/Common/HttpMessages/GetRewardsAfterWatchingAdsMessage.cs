/*
 * Claims rewards after the player watches ads; the reply carries the rewards and the time until
 * the next free gift. The request sends only the base UserId, as its overrides just call the base
 * methods.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Common.Assets.Scripts.Common.HttpMessages;
using SellaRo.Assets.Scripts.Common.ClientRewards;

namespace SellaRo.Assets.Scripts.Common.HttpMessages
{
    public class GetRewardsAfterWatchingAdsMessage : HttpMessage<GetRewardsAfterWatchingAdsMessage.RequestData, GetRewardsAfterWatchingAdsMessage.ResponseData>
    {
        public GetRewardsAfterWatchingAdsMessage(RequestData request)
            : base(request)
        {
        }

        public override string PageName { get { return "GetRewardsAfterWatchingAdsHandler"; } }

        public class RequestData : RequestDataBase
        {
            public RequestData()
            { }

            /// <summary>
            /// Overriding with only a base call leaves the wire format identical to
            /// RequestDataBase: 8 bytes of UserId.
            /// </summary>
            public override void Serialize(BinaryWriter writer)
            {
                base.Serialize(writer);
            }

            public override void Deserialize(BinaryReader reader)
            {
                base.Deserialize(reader);
            }
        }

        public class ResponseData : ResponseDataBase
        {
            public TimeSpan NextFreeGiftCountDown;
            public List<ClientRewardBase> Rewards = new List<ClientRewardBase>();

            public ResponseData()
            { }

            public override void Serialize(BinaryWriter writer)
            {
                base.Serialize(writer);

                // TimeSpan is sent as its Int64 tick count in 100 ns units, which round-trips
                // exactly; 90 seconds is 900,000,000 ticks.
                writer.Write(NextFreeGiftCountDown.Ticks);
                ClientRewardBase.SerializeRewards(writer, Rewards);
            }

            public override void Deserialize(BinaryReader reader)
            {
                base.Deserialize(reader);

                NextFreeGiftCountDown = new TimeSpan(reader.ReadInt64());
                // Replaces the initialised list with the one DeserializeRewards returns.
                Rewards = ClientRewardBase.DeserializeRewards(reader);
            }
        }

    }
}
