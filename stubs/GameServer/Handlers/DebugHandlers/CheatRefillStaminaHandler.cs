// Server stand-in (replaces the game server's DebugHandlers/CheatRefillStamina page): adds the stamina asked, past the full mark as the client does.
using System;
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common.HttpMessages;
using SellaRo.Assets.Scripts.Common.User;

namespace GameServer
{
	public class CheatRefillStaminaHandler : UserPageHandler<CheatRefillStaminaMessage.RequestData, CheatRefillStaminaMessage.ResponseData>
	{
		public CheatRefillStaminaHandler(UserStore store)
			: base(new CheatRefillStaminaMessage(null), store)
		{
		}

		protected override string Apply(CheatRefillStaminaMessage.RequestData request, UserData user, CheatRefillStaminaMessage.ResponseData response)
		{
			user.CurrentStamina += (short)request.RefillStamina;
			if (user.CurrentStamina >= GlobalCommon.UserFullStamina)
			{
				user.StaminaRefillCountDown = TimeSpan.Zero;
			}
			return null;
		}
	}
}
