// Server stand-in (replaces the game server's StoreDevicePushNotificationToken page): keeps the device's push token on the user.
using SellaRo.Assets.Scripts.Common.HttpMessages;
using SellaRo.Assets.Scripts.Common.User;

namespace GameServer
{
	public class StoreDevicePushNotificationTokenHandler : UserPageHandler<StoreDevicePushNotificationTokenMessage.RequestData, StoreDevicePushNotificationTokenMessage.ResponseData>
	{
		public StoreDevicePushNotificationTokenHandler(UserStore store)
			: base(new StoreDevicePushNotificationTokenMessage(null), store)
		{
		}

		protected override string Apply(StoreDevicePushNotificationTokenMessage.RequestData request, UserData user, StoreDevicePushNotificationTokenMessage.ResponseData response)
		{
			user.DevicePushNotificationToken = request.DeviceToken;
			return null;
		}
	}
}
