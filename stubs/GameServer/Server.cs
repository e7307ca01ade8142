// Server stand-in (replaces the game's server): answers the handler pages /Handlers/<Page>.ashx over HTTP, one handler per page.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using Common.Assets.Scripts.Common;
using Common.Assets.Scripts.Common.HttpMessages;

namespace GameServer
{
	public interface IPageHandler
	{
		string PageName { get; }

		void Handle(BinaryReader request, BinaryWriter response);
	}

	/// <summary>
	/// Decodes the request with the request class's own Deserialize and encodes the reply with the
	/// response class's own Serialize; the page name is the message class's.
	/// </summary>
	public abstract class PageHandler<TRequest, TResponse> : IPageHandler
		where TRequest : IBinarySerializable, new()
		where TResponse : IBinarySerializable, new()
	{
		readonly string m_PageName;

		protected PageHandler(HttpMessage<TRequest, TResponse> message)
		{
			m_PageName = message.PageName;
		}

		public string PageName
		{
			get { return m_PageName; }
		}

		public void Handle(BinaryReader request, BinaryWriter response)
		{
			TRequest data = new TRequest();
			data.Deserialize(request);
			Answer(data).Serialize(response);
		}

		protected abstract TResponse Answer(TRequest request);
	}

	/// <summary>
	/// Serves one request at a time on its own thread, so handlers and the store need no locking.
	/// Failures answer with an HTTP error status, which the client reads as www.error.
	/// </summary>
	public class Server : IDisposable
	{
		const string HandlersPath = "/Handlers/";

		readonly HttpListener m_Listener = new HttpListener();
		readonly Dictionary<string, IPageHandler> m_Handlers = new Dictionary<string, IPageHandler>(StringComparer.OrdinalIgnoreCase);

		public Server(string address, int port)
		{
			m_Listener.Prefixes.Add(string.Format("http://{0}:{1}/", address, port));
			if (address != "localhost")
			{
				m_Listener.Prefixes.Add(string.Format("http://localhost:{0}/", port));
			}
		}

		public void Register(IPageHandler handler)
		{
			m_Handlers.Add(handler.PageName, handler);
		}

		public void Start()
		{
			m_Listener.Start();
			Thread thread = new Thread(Serve);
			thread.IsBackground = true;
			thread.Start();
		}

		public void Dispose()
		{
			m_Listener.Close();
		}

		void Serve()
		{
			while (true)
			{
				HttpListenerContext context;
				try
				{
					context = m_Listener.GetContext();
				}
				catch (Exception)
				{
					// The listener was closed.
					return;
				}
				Answer(context);
			}
		}

		void Answer(HttpListenerContext context)
		{
			string path = context.Request.Url.AbsolutePath;
			string page = path.StartsWith(HandlersPath, StringComparison.OrdinalIgnoreCase) && path.EndsWith(".ashx", StringComparison.OrdinalIgnoreCase)
				? path.Substring(HandlersPath.Length, path.Length - HandlersPath.Length - ".ashx".Length)
				: string.Empty;
			IPageHandler handler;
			int status = 200;
			byte[] reply = new byte[0];
			if (!m_Handlers.TryGetValue(page, out handler))
			{
				status = 404;
			}
			else if (context.Request.HttpMethod != "POST")
			{
				status = 405;
			}
			else
			{
				try
				{
					MemoryStream body = new MemoryStream();
					context.Request.InputStream.CopyTo(body);
					body.Position = 0;
					MemoryStream output = new MemoryStream();
					BinaryWriter writer = new BinaryWriter(output);
					handler.Handle(new BinaryReader(body), writer);
					writer.Flush();
					reply = output.ToArray();
				}
				catch (EndOfStreamException e)
				{
					// The body is shorter than the request the page reads.
					status = 400;
					Console.WriteLine(e.Message);
				}
				catch (Exception e)
				{
					status = 500;
					Console.WriteLine(e);
				}
			}

			Console.WriteLine("{0} {1} -> {2}, {3} bytes", context.Request.HttpMethod, path, status, reply.Length);
			context.Response.StatusCode = status;
			context.Response.ContentType = "application/octet-stream";
			context.Response.ContentLength64 = reply.Length;
			context.Response.OutputStream.Write(reply, 0, reply.Length);
			context.Response.Close();
		}
	}
}
