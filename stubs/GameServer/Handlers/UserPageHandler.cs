// Server stand-in (replaces the game server's pages that act on one user): finds the request's user and refuses the request when there is none.
using Common.Assets.Scripts.Common.HttpMessages;
using SellaRo.Assets.Scripts.Common.User;

namespace GameServer
{
	public abstract class UserPageHandler<TRequest, TResponse> : PageHandler<TRequest, TResponse>
		where TRequest : RequestDataBase, new()
		where TResponse : ResponseDataBase, new()
	{
		protected readonly UserStore Store;

		protected UserPageHandler(HttpMessage<TRequest, TResponse> message, UserStore store)
			: base(message)
		{
			Store = store;
		}

		protected override TResponse Answer(TRequest request)
		{
			TResponse response = new TResponse();
			UserData user = Store.Find(request.UserId);
			string error = user == null ? "No user " + request.UserId : Apply(request, user, response);
			if (error != null)
			{
				response.Result = false;
				response.ErrorMessage = error;
			}
			return response;
		}

		/// <summary>
		/// Applies the request to the user and fills the reply; a message instead of null refuses it.
		/// </summary>
		protected abstract string Apply(TRequest request, UserData user, TResponse response);
	}
}
