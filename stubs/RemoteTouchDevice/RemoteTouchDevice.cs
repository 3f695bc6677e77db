// Stand-in for the remote touch device of RPInput (not part of the game): a plain client that connects to the
// game's RPInput (TCP port 3355), sends its screen size and its touches, and reads back the screenshots the game
// sends. The protocol, as RPInput reads and writes it (all numbers little-endian):
//   device -> game: [5][w:2][h:2] screen size; [1|2|3][finger:1][x:2][y:2] touch begin/move/end in device pixels,
//                   origin at the bottom left (the game scales them by its own screen size over the device's).
//   game -> device: [6][w:2][h:2][w*h bytes] a grey screenshot, rows from the bottom; [7][length:4][PNG bytes].
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Sockets;
using System.Threading;

public sealed class RemoteTouchDevice : IDisposable
{
	const int DefaultPort = 3355;

	const byte TouchBegin = 1;
	const byte TouchMove = 2;
	const byte TouchEnd = 3;
	const byte ScreenRes = 5;
	const byte Screenshot = 6;

	/// One screenshot the game sent: grey pixels (rows from the bottom), or PNG bytes.
	public sealed class Shot
	{
		public int Width;
		public int Height;
		public byte[] Pixels;
		public byte[] Png;
	}

	readonly TcpClient _client;
	readonly NetworkStream _stream;
	readonly Thread _thread;
	readonly object _sendLock = new object();

	/// Every screenshot received, in order.
	public readonly BlockingCollection<Shot> Screenshots = new BlockingCollection<Shot>();

	/// Called on the reader's thread for each screenshot (the program prints them).
	public event Action<Shot> OnScreenshot;

	public bool IsConnected { get { return _client.Connected && !_closed; } }
	volatile bool _closed;

	/// Connects to the game, trying until it listens or the timeout passes, and sends the device's screen size.
	public RemoteTouchDevice(int width, int height, string host = "127.0.0.1", int port = DefaultPort, int timeoutMs = 5000)
	{
		var until = DateTime.UtcNow.AddMilliseconds(timeoutMs);
		while (true)
		{
			var client = new TcpClient { NoDelay = true };
			try
			{
				client.Connect(host, port);
				_client = client;
				break;
			}
			catch (SocketException)
			{
				client.Dispose();
				if (DateTime.UtcNow >= until) throw;
				Thread.Sleep(20);
			}
		}
		_stream = _client.GetStream();
		_thread = new Thread(Read) { IsBackground = true, Name = "RemoteTouchDevice" };
		_thread.Start();
		SetScreen(width, height);
	}

	/// Tells the game the device's screen size, which touch positions are measured in.
	public void SetScreen(int width, int height)
	{
		Send(new byte[] { ScreenRes, (byte)width, (byte)(width >> 8), (byte)height, (byte)(height >> 8) });
	}

	public void Begin(int fingerId, int x, int y) { SendTouch(TouchBegin, fingerId, x, y); }
	public void Move(int fingerId, int x, int y) { SendTouch(TouchMove, fingerId, x, y); }
	public void End(int fingerId, int x, int y) { SendTouch(TouchEnd, fingerId, x, y); }

	void SendTouch(byte message, int fingerId, int x, int y)
	{
		Send(new byte[] { message, (byte)fingerId, (byte)x, (byte)(x >> 8), (byte)y, (byte)(y >> 8) });
	}

	void Send(byte[] message)
	{
		lock (_sendLock) _stream.Write(message, 0, message.Length);
	}

	void Read()
	{
		try
		{
			byte[] type = new byte[1];
			while (ReadExactly(type))
			{
				var shot = new Shot();
				if (type[0] == Screenshot)
				{
					byte[] size = new byte[4];
					if (!ReadExactly(size)) break;
					shot.Width = size[0] + (size[1] << 8);
					shot.Height = size[2] + (size[3] << 8);
					shot.Pixels = new byte[shot.Width * shot.Height];
					if (!ReadExactly(shot.Pixels)) break;
				}
				else
				{
					byte[] length = new byte[4];
					if (!ReadExactly(length)) break;
					shot.Png = new byte[length[0] + (length[1] << 8) + (length[2] << 16) + (length[3] << 24)];
					if (!ReadExactly(shot.Png)) break;
					// The PNG header holds the size (big-endian, at bytes 16..23).
					shot.Width = (shot.Png[16] << 24) + (shot.Png[17] << 16) + (shot.Png[18] << 8) + shot.Png[19];
					shot.Height = (shot.Png[20] << 24) + (shot.Png[21] << 16) + (shot.Png[22] << 8) + shot.Png[23];
				}
				Screenshots.Add(shot);
				if (OnScreenshot != null) OnScreenshot(shot);
			}
		}
		catch (IOException) { }
		catch (SocketException) { }
		catch (ObjectDisposedException) { }
		_closed = true;
	}

	bool ReadExactly(byte[] buffer)
	{
		int read = 0;
		while (read < buffer.Length)
		{
			int n = _stream.Read(buffer, read, buffer.Length - read);
			if (n <= 0) return false;
			read += n;
		}
		return true;
	}

	/// Waits up to the timeout for the next screenshot; null if none came.
	public Shot WaitForScreenshot(int timeoutMs)
	{
		Shot shot;
		return Screenshots.TryTake(out shot, timeoutMs) ? shot : null;
	}

	public void Dispose()
	{
		_closed = true;
		try { _client.Close(); } catch (SocketException) { }
		_thread.Join(1000);
	}

	/// The device: `RemoteTouchDevice [host] [port] [width height]`. Typed lines: `begin F X Y`, `move F X Y`,
	/// `end F X Y`, `tap X Y`, `res W H`; each screenshot received is printed as one line.
	public static int Main(string[] args)
	{
		string host = args.Length > 0 ? args[0] : "127.0.0.1";
		int port = args.Length > 1 ? int.Parse(args[1]) : DefaultPort;
		int width = args.Length > 3 ? int.Parse(args[2]) : 960;
		int height = args.Length > 3 ? int.Parse(args[3]) : 640;
		using (var device = new RemoteTouchDevice(width, height, host, port, 60000))
		{
			device.OnScreenshot += s => Console.Out.WriteLine(s.Png != null
				? "screenshot " + s.Width + "x" + s.Height + " png " + s.Png.Length + " bytes"
				: "screenshot " + s.Width + "x" + s.Height + " mean " + Mean(s.Pixels).ToString("F1"));
			Console.Error.WriteLine("[connected to " + host + ":" + port + " as a " + width + "x" + height + " device; type begin/move/end F X Y, tap X Y, res W H; Ctrl+D quits]");
			string line;
			while ((line = Console.ReadLine()) != null && device.IsConnected)
			{
				string[] p = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
				int[] n = new int[p.Length];
				bool ok = p.Length > 0;
				for (int i = 1; i < p.Length && ok; i++) ok = int.TryParse(p[i], out n[i]);
				if (ok && p[0] == "begin" && p.Length == 4) device.Begin(n[1], n[2], n[3]);
				else if (ok && p[0] == "move" && p.Length == 4) device.Move(n[1], n[2], n[3]);
				else if (ok && p[0] == "end" && p.Length == 4) device.End(n[1], n[2], n[3]);
				else if (ok && p[0] == "tap" && p.Length == 3)
				{
					// The end goes once the game has run a frame since the begin: two screenshots on (the first may have left before it).
					int shots = device.Screenshots.Count;
					device.Begin(0, n[1], n[2]);
					while (device.Screenshots.Count < shots + 2 && device.IsConnected) Thread.Sleep(1);
					device.End(0, n[1], n[2]);
				}
				else if (ok && p[0] == "res" && p.Length == 3) device.SetScreen(n[1], n[2]);
				else if (p.Length > 0) Console.Error.WriteLine("[begin|move|end F X Y, tap X Y, res W H]");
			}
		}
		return 0;
	}

	static double Mean(byte[] pixels)
	{
		double sum = 0;
		foreach (byte b in pixels) sum += b;
		return pixels.Length == 0 ? 0 : sum / pixels.Length;
	}
}
