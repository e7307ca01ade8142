using System.Collections.Generic;
using Common.Assets.Scripts.Common;
using Common.Assets.Scripts.Common.HttpMessages;
using SellaRo.Assets.Scripts.Common.User;

namespace SellaRo.Assets.Scripts.Common.HttpMessages
{
    /// <summary>
    /// Stores which heroes sit in the front and back rows of one hero set.
    /// </summary>
    public class SaveEquippedHeroesMessage : HttpMessage<SaveEquippedHeroesMessage.RequestData, SaveEquippedHeroesMessage.ResponseData>
    {   
        public SaveEquippedHeroesMessage(RequestData requestData) : base(requestData)
        {
        }

        public override string PageName
        {
            get { return "SaveEquippedHeroesHandler"; }
        }

        /// <summary>
        /// Declares no Serialize override, so only the base RequestDataBase fields are written;
        /// SetIndex and both row dictionaries go unsent unless the base writes them.
        /// </summary>
        public class RequestData : RequestDataBase, IBinarySerializable
        {
            public int SetIndex;
            public Dictionary<int, long> FrontRowHeroes = new Dictionary<int, long>();
            public Dictionary<int, long> BackRowHeroes = new Dictionary<int, long>();
        }

        public class ResponseData : ResponseDataBase, IBinarySerializable
        {
        }
    }
}
