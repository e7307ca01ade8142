// Server stand-in (replaces the game server's ClientReportError page): accepts the client's error report and logs it.
using System;
using SellaRo.Assets.Scripts.Common.HttpMessages;

namespace GameServer
{
	public class ClientReportErrorHandler : PageHandler<ClientReportErrorMessage.RequestData, ClientReportErrorMessage.ResponseData>
	{
		public ClientReportErrorHandler()
			: base(new ClientReportErrorMessage(null))
		{
		}

		protected override ClientReportErrorMessage.ResponseData Answer(ClientReportErrorMessage.RequestData request)
		{
			Console.WriteLine("Client report from user {0} on {1}, {2}: {3}\n{4}", request.UserId, request.Platform, request.LogType, request.Log, request.Stacktrace);
			return new ClientReportErrorMessage.ResponseData();
		}
	}
}
