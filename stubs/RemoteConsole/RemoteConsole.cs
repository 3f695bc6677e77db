// Stand-in for the PC-side remote console of CommandInterface (not part of the game): it listens on TCP
// (port 4499 unless told otherwise), takes the game as its client, sends each typed line as a frame
// [2-byte big-endian length][UTF-8] and prints every frame the game sends back.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

public sealed class RemoteConsole : IDisposable
{
	const int DefaultPort = 4499;

	readonly TcpListener _listener;
	readonly Thread _thread;
	volatile Socket _client;
	volatile bool _stopped;
	readonly object _sendLock = new object();

	/// Every frame the game sent, in order.
	public readonly BlockingCollection<string> Received = new BlockingCollection<string>();

	/// Called on the console's thread for each frame received (the program prints them).
	public event Action<string> OnReceived;
	public event Action<string> OnStatus;

	public int Port { get; private set; }
	public bool IsConnected { get { return _client != null; } }
	/// How many times a game has connected.
	public int Connections { get { return _connections; } }
	volatile int _connections;

	/// Starts listening on this machine (127.0.0.1 and the other local addresses).
	public RemoteConsole(int port = DefaultPort)
	{
		_listener = new TcpListener(IPAddress.Loopback, port);
		_listener.Start();
		Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
		_thread = new Thread(Serve) { IsBackground = true, Name = "RemoteConsole" };
		_thread.Start();
	}

	// A new connection (the game's Reconnect) replaces the old one, which is still read until the game closes it.
	void Serve()
	{
		while (!_stopped)
		{
			Socket s;
			try { s = _listener.AcceptSocket(); }
			catch (SocketException) { return; }
			catch (ObjectDisposedException) { return; }
			s.NoDelay = true;
			_client = s;
			_connections++;
			Status("game connected from " + s.RemoteEndPoint);
			new Thread(() => Read(s)) { IsBackground = true, Name = "RemoteConsole game" }.Start();
		}
	}

	void Read(Socket s)
	{
		try
		{
			byte[] header = new byte[2];
			while (ReadExactly(s, header))
			{
				byte[] body = new byte[(header[0] << 8) + header[1]];
				if (!ReadExactly(s, body)) break;
				string message = Encoding.UTF8.GetString(body);
				Received.Add(message);
				if (OnReceived != null) OnReceived(message);
			}
		}
		catch (SocketException) { }
		catch (ObjectDisposedException) { }
		if (_client == s) _client = null;
		s.Close();
		Status("game disconnected");
	}

	static bool ReadExactly(Socket s, byte[] buffer)
	{
		int read = 0;
		while (read < buffer.Length)
		{
			int n = s.Receive(buffer, read, buffer.Length - read, SocketFlags.None);
			if (n <= 0) return false;
			read += n;
		}
		return true;
	}

	void Status(string text)
	{
		if (OnStatus != null) OnStatus(text);
	}

	/// Sends one line to the game as a frame; false when no game is connected.
	public bool Send(string line)
	{
		Socket s = _client;
		if (s == null) return false;
		byte[] body = Encoding.UTF8.GetBytes(line);
		byte[] frame = new byte[body.Length + 2];
		frame[0] = (byte)(body.Length >> 8);
		frame[1] = (byte)body.Length;
		Array.Copy(body, 0, frame, 2, body.Length);
		lock (_sendLock) s.Send(frame);
		return true;
	}

	/// The frames received so far that nobody took yet.
	public List<string> Drain()
	{
		var list = new List<string>();
		string s;
		while (Received.TryTake(out s)) list.Add(s);
		return list;
	}

	public void Dispose()
	{
		_stopped = true;
		try { _listener.Stop(); } catch (SocketException) { }
		Socket s = _client;
		if (s != null) { try { s.Close(); } catch (SocketException) { } }
		_thread.Join(1000);
	}

	/// The console: `RemoteConsole [port]`. Each line typed goes to the game; replies are printed.
	public static int Main(string[] args)
	{
		int port = args.Length > 0 ? int.Parse(args[0]) : DefaultPort;
		using (var console = new RemoteConsole(port))
		{
			console.OnReceived += m => Console.Out.WriteLine(m);
			console.OnStatus += m => Console.Error.WriteLine("[" + m + "]");
			Console.Error.WriteLine("[listening on port " + console.Port + "; type commands for the game, ? lists them, Ctrl+D quits]");
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				if (line.Trim().Length == 0) continue;
				if (!console.Send(line)) Console.Error.WriteLine("[no game connected]");
			}
		}
		return 0;
	}
}
