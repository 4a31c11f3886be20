// Plain stand-in for the game's invitation server: hands out invitation codes, accepts them and counts the accepts, answering JSON on a loopback port.
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Threading;

namespace GameServer {
	public class InvitationServer {
		private const string CodeChars = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
		private HttpListener listener;
		private Thread loop;
		private readonly Random random = new Random();
		private readonly Dictionary<string, string> codeOfDevice = new Dictionary<string, string>();
		private readonly Dictionary<string, string> deviceOfCode = new Dictionary<string, string>();
		private readonly HashSet<string> accepted = new HashSet<string>();
		private readonly Dictionary<string, int> newAccepts = new Dictionary<string, int>();

		public void Start(int port) {
			listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			loop = new Thread(Serve) { IsBackground = true };
			loop.Start();
		}

		public void Stop() {
			listener.Close();
			loop.Join();
		}

		// Requests are answered one at a time, so the state needs no locks.
		private void Serve() {
			while (true) {
				HttpListenerContext ctx;
				try {
					ctx = listener.GetContext();
				} catch (Exception) {
					return;
				}
				string di = ctx.Request.QueryString["di"] ?? string.Empty;
				string json;
				switch (ctx.Request.Url.AbsolutePath.TrimEnd('/')) {
					case "/helicopter-race/invite": json = Invite(di); break;
					case "/helicopter-race/accept-invitn": json = Accept(di, (ctx.Request.QueryString["ic"] ?? string.Empty).ToUpperInvariant()); break;
					case "/helicopter-race/check-free-rd": json = CheckFreeRD(di); break;
					default: ctx.Response.StatusCode = 404; json = Error("Not found"); break;
				}
				Console.WriteLine("GET " + ctx.Request.Url.PathAndQuery + " -> " + json);
				byte[] body = Encoding.UTF8.GetBytes(json);
				ctx.Response.ContentType = "application/json";
				ctx.Response.ContentLength64 = body.Length;
				ctx.Response.OutputStream.Write(body, 0, body.Length);
				ctx.Response.Close();
			}
		}

		private string Invite(string di) {
			if (di.Length == 0) return Error("No device id");
			string code;
			if (!codeOfDevice.TryGetValue(di, out code)) {
				do {
					char[] chars = new char[6];
					for (int i = 0; i < chars.Length; i++) chars[i] = CodeChars[random.Next(CodeChars.Length)];
					code = new string(chars);
				} while (deviceOfCode.ContainsKey(code));
				codeOfDevice[di] = code;
				deviceOfCode[code] = di;
			}
			return "{\"status\":\"success\",\"code\":\"" + code + "\"}";
		}

		private string Accept(string di, string code) {
			string owner;
			if (di.Length == 0) return Error("No device id");
			if (!deviceOfCode.TryGetValue(code, out owner)) return Error("Invalid invitation code");
			if (owner == di) return Error("This is your own invitation code");
			if (accepted.Contains(di)) return Error("This device has already accepted an invitation");
			accepted.Add(di);
			newAccepts[owner] = Accepts(owner) + 1;
			return "{\"status\":\"success\"}";
		}

		// The accepts of the device's code since it last checked.
		private string CheckFreeRD(string di) {
			int n = Accepts(di);
			newAccepts[di] = 0;
			return "{\"status\":\"success\",\"accepts\":" + n + "}";
		}

		private int Accepts(string di) {
			int n;
			return newAccepts.TryGetValue(di, out n) ? n : 0;
		}

		private static string Error(string why) {
			return "{\"status\":\"error\",\"error\":\"" + why + "\"}";
		}
	}

	public static class Program {
		public static void Main(string[] args) {
			int port = int.Parse(args[0]);
			new InvitationServer().Start(port);
			Console.WriteLine("Invitation server stand-in on http://127.0.0.1:" + port + "/ (Ctrl+C stops it)");
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
