// Plug-in stand-in (replaces the Facebook SDK for Unity): the result types its callbacks receive; every answer here is an error.
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
	public interface IResult
	{
		string Error { get; }
		IDictionary<string, object> ResultDictionary { get; }
		string RawResult { get; }
		bool Cancelled { get; }
	}

	public interface ILoginResult : IResult
	{
	}

	public interface IGraphResult : IResult
	{
		Texture2D Texture { get; }
	}

	public interface IShareResult : IResult
	{
		string PostId { get; }
	}

	public interface IAppInviteResult : IResult
	{
	}

	public interface IAppRequestResult : IResult
	{
	}

	/// <summary>
	/// Every result here is an error, never cancelled, with no texture or post id; the SDK fills
	/// these from the platform's answer.
	/// </summary>
	internal class FacebookResult : ILoginResult, IGraphResult, IShareResult, IAppInviteResult, IAppRequestResult
	{
		public FacebookResult(string error)
		{
			Error = error;
			ResultDictionary = new Dictionary<string, object>();
			RawResult = "{\"error\":\"" + error.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"}";
		}

		public string Error { get; private set; }
		public IDictionary<string, object> ResultDictionary { get; private set; }
		public string RawResult { get; private set; }
		public bool Cancelled { get { return false; } }
		public Texture2D Texture { get { return null; } }
		public string PostId { get { return null; } }
	}
}
