/*
 * Sends a store purchase to ValidateInGamePurchaseReceiptHandler: product id, quantity,
 * transaction id, receipt payload and platform. The reply returns a list of reward objects. The
 * list is encoded and decoded by the static helpers on ClientRewardBase, so its byte layout is
 * whatever those helpers define, not this class.
 */
using System.Collections.Generic;
using System.IO;
using Common.Assets.Scripts.Common.HttpMessages;
using SellaRo.Assets.Scripts.Common.ClientRewards;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Common.HttpMessages
{
    public class ValidateInGamePurchaseReceiptMessage : HttpMessage<ValidateInGamePurchaseReceiptMessage.RequestData, ValidateInGamePurchaseReceiptMessage.ResponseData>
    {
        public ValidateInGamePurchaseReceiptMessage(RequestData request) : base(request)
        {
        }

        public override string PageName
        {
            get { return "ValidateInGamePurchaseReceiptHandler"; }
        }

        public class RequestData : RequestDataBase
        {
            public string ProductIdentifier;
            public int Quantity;
            public string TransactionIdentifier;
            public string ReceiptPayload;
            public RuntimePlatform Platform;

            public override void Serialize(BinaryWriter writer)
            {
                // Field order is product, quantity, transaction, receipt, platform, and
                // Deserialize reads the same order. All three strings must be non-null, because
                // BinaryWriter.Write rejects null.
                base.Serialize(writer);
                writer.Write(ProductIdentifier);
                writer.Write(Quantity);
                writer.Write(TransactionIdentifier);
                writer.Write(ReceiptPayload);
                writer.Write((int)Platform);
            }

            public override void Deserialize(BinaryReader reader)
            {
                base.Deserialize(reader);
                ProductIdentifier = reader.ReadString();
                Quantity = reader.ReadInt32();
                TransactionIdentifier = reader.ReadString();
                ReceiptPayload = reader.ReadString();
                Platform = (RuntimePlatform)reader.ReadInt32();
            }
        }

        public class ResponseData : ResponseDataBase
        {
            /// <summary>
            /// Initialized empty, so the field is non-null before any read.
            /// </summary>
            public List<ClientRewardBase> PurchasedItems = new List<ClientRewardBase>();

            public override void Serialize(BinaryWriter writer)
            {
                base.Serialize(writer);
                ClientRewardBase.SerializeRewards(writer, PurchasedItems);
            }

            public override void Deserialize(BinaryReader reader)
            {
                base.Deserialize(reader);
                // Replaces the list with the one the helper returns instead of adding to the
                // existing one.
                PurchasedItems = ClientRewardBase.DeserializeRewards(reader);
            }
        }
    }
}
