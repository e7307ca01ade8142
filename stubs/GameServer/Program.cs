// Server stand-in (replaces the game's server): the console program; `dotnet run --project stubs/GameServer -- [address:]port`.
using System;
using System.Reflection;
using System.Threading;

namespace GameServer
{
	public static class Program
	{
		/// <summary>
		/// The src folder of the project, where the server reads its data; set at build time.
		/// </summary>
		public static string SourceDirectory
		{
			get
			{
				foreach (AssemblyMetadataAttribute attribute in typeof(Program).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>())
				{
					if (attribute.Key == "SrcDirectory")
					{
						return attribute.Value;
					}
				}
				return "src";
			}
		}

		/// <summary>
		/// A server with every page's handler registered.
		/// </summary>
		public static Server Create(string address, int port, UserStore store)
		{
			Server server = new Server(address, port);
			server.Register(new CheckForUpdateHandler(store));
			server.Register(new LoginHandler(store));
			server.Register(new ClientReportErrorHandler());
			server.Register(new JoinCampaignFightHandler(store));
			server.Register(new SaveEquippedHeroesHandler(store));
			server.Register(new ReportCampaignFightEndHandler(store));
			server.Register(new UploadUserGamePlayStatsHandler(store));
			server.Register(new WatchAdsAfterFightHandler(store));
			server.Register(new UpgradeHeroCardHandler(store));
			server.Register(new UpgradeHeroCardTierHandler(store));
			server.Register(new UpgradeHeroAbilityHandler(store));
			server.Register(new SellHeroCardHandler(store));
			server.Register(new CheatHeroQuickLevelUpHandler(store));
			server.Register(new ExchangeDiamondForProductHandler(store));
			server.Register(new ValidateInGamePurchaseReceiptHandler(store));
			server.Register(new GetRewardsAfterWatchingAdsHandler(store));
			server.Register(new ClaimPendingUserRewardHandler(store));
			server.Register(new SetUserNicknameHandler(store));
			server.Register(new SetUserPortraitHandler(store));
			server.Register(new SubmitUserFeedbackHandler(store));
			server.Register(new RateTheAppHandler(store));
			server.Register(new ConnectFacebookHandler(store));
			server.Register(new PlayerInviteFacebookFriendsHandler(store));
			server.Register(new StoreDevicePushNotificationTokenHandler(store));
			server.Register(new CheckForExistingPlatformSpecificUserHandler(store));
			server.Register(new SetUserCampaignProgressHandler(store));
			server.Register(new CheatGetSomeResourcesHandler(store));
			server.Register(new CheatAwardHeroCardHandler(store));
			server.Register(new CheatRefillStaminaHandler(store));
			server.Register(new CheatJoinDailyCampaignHandler(store));
			server.Register(new ResetUserHandler(store));
			return server;
		}

		static void Main(string[] args)
		{
			// The default is the address of HttpMessageManager.LocalServerBaseUrl.
			string address = "127.0.0.1";
			int port = 50444;
			if (args.Length > 0)
			{
				int colon = args[0].LastIndexOf(':');
				if (colon >= 0)
				{
					address = args[0].Substring(0, colon);
				}
				port = int.Parse(args[0].Substring(colon + 1));
			}

			ManualResetEvent stop = new ManualResetEvent(false);
			Console.CancelKeyPress += (sender, e) =>
			{
				e.Cancel = true;
				stop.Set();
			};
			using (Server server = Create(address, port, new UserStore(SourceDirectory)))
			{
				server.Start();
				Console.WriteLine("Game server stand-in on http://{0}:{1}/Handlers/ (and localhost); Ctrl+C stops it.", address, port);
				stop.WaitOne();
			}
		}
	}
}
