// Stand-in for the game's online server: an HTTP listener on this machine that logs, keeps and accepts each request.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace GameServerStandIn
{
	// One request as the server received it.
	public class GameServerRequest
	{
		public string Method;
		public string Path;
		public Dictionary<string, string> Fields = new Dictionary<string, string>();
		public Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();
	}

	public class GameServer
	{
		public const string SuccessBody = "{\"status\":\"ok\"}";

		private HttpListener listener;
		private Thread thread;
		private readonly List<GameServerRequest> requests = new List<GameServerRequest>();

		public int Port { get; private set; }
		public string Url { get { return "http://127.0.0.1:" + Port + "/"; } }

		// A copy of the requests received so far, oldest first.
		public List<GameServerRequest> Requests
		{
			get { lock (requests) return new List<GameServerRequest>(requests); }
		}

		public void Start(int port)
		{
			Port = port;
			listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Prefixes.Add("http://localhost:" + port + "/");
			listener.Start();
			thread = new Thread(Serve) { IsBackground = true, Name = "GameServer" };
			thread.Start();
			Console.WriteLine("[GameServer] listening on " + Url);
		}

		public void Stop()
		{
			if (listener == null) return;
			listener.Close();
			listener = null;
			thread.Join(2000);
			Console.WriteLine("[GameServer] stopped");
		}

		private void Serve()
		{
			HttpListener l = listener;
			while (l != null && l.IsListening) {
				HttpListenerContext context;
				try {
					context = l.GetContext();
				} catch (Exception) {
					return; // closed
				}
				try {
					Handle(context);
				} catch (Exception e) {
					Console.WriteLine("[GameServer] error: " + e.Message);
				}
			}
		}

		private void Handle(HttpListenerContext context)
		{
			HttpListenerRequest req = context.Request;
			byte[] body;
			using (MemoryStream ms = new MemoryStream()) {
				req.InputStream.CopyTo(ms);
				body = ms.ToArray();
			}

			GameServerRequest r = new GameServerRequest { Method = req.HttpMethod, Path = req.Url.AbsolutePath };
			FormParser.ParseUrlEncoded(req.Url.Query.TrimStart('?'), r.Fields);
			FormParser.Parse(req.ContentType, body, r.Fields, r.Files);
			lock (requests) requests.Add(r);

			StringBuilder log = new StringBuilder("[GameServer] " + r.Method + " " + r.Path);
			foreach (KeyValuePair<string, string> f in r.Fields) log.Append(" " + f.Key + "=" + f.Value);
			foreach (KeyValuePair<string, byte[]> f in r.Files) log.Append(" " + f.Key + "=<" + f.Value.Length + " bytes>");
			Console.WriteLine(log.ToString());

			byte[] answer = Encoding.UTF8.GetBytes(SuccessBody);
			context.Response.StatusCode = 200;
			context.Response.ContentType = "application/json";
			context.Response.ContentLength64 = answer.Length;
			context.Response.OutputStream.Write(answer, 0, answer.Length);
			context.Response.Close();
		}
	}

	// Reads the fields of a form body: application/x-www-form-urlencoded or multipart/form-data.
	public static class FormParser
	{
		public static void Parse(string contentType, byte[] body, Dictionary<string, string> fields, Dictionary<string, byte[]> files)
		{
			if (body == null || body.Length == 0) return;
			string type = contentType ?? "";
			if (type.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase)) {
				string boundary = HeaderParam(type, "boundary");
				if (boundary != null) ParseMultipart(body, boundary, fields, files);
			} else if (type.Length == 0 || type.StartsWith("application/x-www-form-urlencoded", StringComparison.OrdinalIgnoreCase)) {
				ParseUrlEncoded(Encoding.UTF8.GetString(body), fields);
			}
		}

		public static void ParseUrlEncoded(string text, Dictionary<string, string> fields)
		{
			if (string.IsNullOrEmpty(text)) return;
			foreach (string pair in text.Split('&')) {
				if (pair.Length == 0) continue;
				int eq = pair.IndexOf('=');
				string key = eq < 0 ? pair : pair.Substring(0, eq);
				string value = eq < 0 ? "" : pair.Substring(eq + 1);
				fields[WebUtility.UrlDecode(key)] = WebUtility.UrlDecode(value);
			}
		}

		public static void ParseMultipart(byte[] body, string boundary, Dictionary<string, string> fields, Dictionary<string, byte[]> files)
		{
			byte[] delimiter = Encoding.ASCII.GetBytes("--" + boundary);
			int pos = IndexOf(body, delimiter, 0);
			while (pos >= 0) {
				int start = pos + delimiter.Length;
				if (start + 1 < body.Length && body[start] == '-' && body[start + 1] == '-') break; // closing delimiter
				int headersEnd = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), start);
				if (headersEnd < 0) break;
				string headers = Encoding.UTF8.GetString(body, start, headersEnd - start);
				int dataStart = headersEnd + 4;
				int next = IndexOf(body, delimiter, dataStart);
				if (next < 0) break;
				int dataEnd = next;
				if (dataEnd - 2 >= dataStart && body[dataEnd - 2] == '\r' && body[dataEnd - 1] == '\n') dataEnd -= 2;

				string name = null, fileName = null, partType = null;
				foreach (string line in headers.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries)) {
					if (line.StartsWith("Content-Disposition", StringComparison.OrdinalIgnoreCase)) {
						name = HeaderParam(line, "name");
						fileName = HeaderParam(line, "filename");
					} else if (line.StartsWith("Content-Type", StringComparison.OrdinalIgnoreCase)) {
						partType = line.Substring(line.IndexOf(':') + 1).Trim();
					}
				}
				if (name != null) {
					byte[] data = new byte[dataEnd - dataStart];
					Array.Copy(body, dataStart, data, 0, data.Length);
					if (fileName != null || (partType != null && !partType.StartsWith("text/", StringComparison.OrdinalIgnoreCase)))
						files[name] = data;
					else
						fields[name] = Encoding.UTF8.GetString(data);
				}
				pos = next;
			}
		}

		// Value of name=value or name="value" in a header line; null when missing.
		private static string HeaderParam(string header, string name)
		{
			foreach (string part in header.Split(';')) {
				string p = part.Trim();
				int eq = p.IndexOf('=');
				if (eq < 0 || !string.Equals(p.Substring(0, eq).Trim(), name, StringComparison.OrdinalIgnoreCase)) continue;
				return p.Substring(eq + 1).Trim().Trim('"');
			}
			return null;
		}

		private static int IndexOf(byte[] data, byte[] pattern, int from)
		{
			for (int i = from; i <= data.Length - pattern.Length; i++) {
				int j = 0;
				while (j < pattern.Length && data[i + j] == pattern[j]) j++;
				if (j == pattern.Length) return i;
			}
			return -1;
		}
	}
}
