// Engine stand-in (replaces UnityEngine.WWW): a real HTTP request (POST when it has a body, GET otherwise); isDone once the answer is in, and coroutines can wait on it.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		sealed class Answer
		{
			internal byte[] Bytes = new byte[0];
			internal string Error;
		}

		static readonly HttpClient s_Client = new HttpClient();
		readonly string m_Url;
		readonly Task<Answer> m_Task;
		readonly System.Threading.CancellationTokenSource m_Cancel = new System.Threading.CancellationTokenSource();

		public WWW(string url) : this(url, null, null) { }

		public WWW(string url, byte[] postData) : this(url, postData, null) { }

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			m_Url = url;
			m_Task = Send(url, postData, headers, m_Cancel.Token);
		}

		static async Task<Answer> Send(string url, byte[] postData, Dictionary<string, string> headers, System.Threading.CancellationToken cancel)
		{
			Answer answer = new Answer();
			try
			{
				HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
				if (postData != null)
				{
					request.Content = new ByteArrayContent(postData);
					request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
				}
				if (headers != null)
				{
					foreach (KeyValuePair<string, string> h in headers)
					{
						if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null)
						{
							request.Content.Headers.Remove(h.Key);
							request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
						}
					}
				}
				using (HttpResponseMessage response = await s_Client.SendAsync(request, cancel).ConfigureAwait(false))
				{
					answer.Bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					if (!response.IsSuccessStatusCode) { answer.Error = (int)response.StatusCode + " " + response.ReasonPhrase; }
				}
			}
			catch (Exception e) { answer.Error = e.InnerException != null ? e.InnerException.Message : e.Message; }
			return answer;
		}

		public string url { get { return m_Url; } }

		// An unfinished request may be waited on for PlayerHost.HttpWaitMilliseconds of real time per poll,
		// so that simulated frames do not outrun the exchange.
		public bool isDone { get { return m_Task.IsCompleted || m_Task.Wait(PlayerHost.HttpWaitMilliseconds); } }

		public override bool keepWaiting { get { return !isDone; } }

		Answer Result { get { return isDone ? m_Task.Result : null; } }

		public byte[] bytes { get { return Result == null ? new byte[0] : Result.Bytes; } }

		public string text { get { return Result == null ? string.Empty : Encoding.UTF8.GetString(Result.Bytes); } }

		public string error { get { return Result == null ? null : Result.Error; } }

		public void Dispose()
		{
			if (!m_Task.IsCompleted) { m_Cancel.Cancel(); }
		}
	}
}
