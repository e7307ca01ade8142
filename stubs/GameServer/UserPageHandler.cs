// Server stand-in (replaces the game server's pages about one user): finds the request's user before the page answers.
using Common.Assets.Scripts.Common.HttpMessages;
using SellaRo.Assets.Scripts.Common.User;

namespace GameServer
{
	/// <summary>
	/// A page about the user the request names: a user the store does not know gets a reply with
	/// Result false and nothing changes.
	/// </summary>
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
			if (user == null)
			{
				response.Result = false;
				response.ErrorMessage = "Unknown user " + request.UserId;
			}
			else
			{
				Answer(request, user, response);
			}
			return response;
		}

		protected abstract void Answer(TRequest request, UserData user, TResponse response);
	}
}
