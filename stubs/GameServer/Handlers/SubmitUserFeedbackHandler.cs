// Server stand-in (replaces the game server's DebugHandlers/SubmitUserFeedback page): keeps the user's feedback and logs it.
using System;
using System.Collections.Generic;
using SellaRo.Assets.Scripts.Common.HttpMessages;
using SellaRo.Assets.Scripts.Common.User;

namespace GameServer
{
	public class SubmitUserFeedbackHandler : UserPageHandler<SubmitUserFeedbackMessage.RequestData, SubmitUserFeedbackMessage.ResponseData>
	{
		public SubmitUserFeedbackHandler(UserStore store)
			: base(new SubmitUserFeedbackMessage(null), store)
		{
		}

		protected override string Apply(SubmitUserFeedbackMessage.RequestData request, UserData user, SubmitUserFeedbackMessage.ResponseData response)
		{
			List<string> feedback;
			if (!Store.Feedback.TryGetValue(user.UserId, out feedback))
			{
				feedback = new List<string>();
				Store.Feedback.Add(user.UserId, feedback);
			}
			feedback.Add(request.Content);
			Console.WriteLine("Feedback from user {0}: {1}", user.UserId, request.Content);
			return null;
		}
	}
}
