/*
 * Keeps one TCP connection to a remote command server on port 4499 and runs the text commands it
 * sends. Each frame, Update pulls waiting bytes into a 1024-byte buffer and splits them into
 * messages framed by a two-byte big-endian length. It decodes each message as UTF-8 and passes it
 * to ExecuteCommandLine, which tokenizes it with CommandParameters and dispatches the first token
 * through a name-to-handler table. Replies go back in the same framing through SendToServer, which
 * other code reaches through the static Send. Every static member works through the single live
 * instance, so RegisterCommand, Send and UnregisterCommand only log an error until Connect has
 * created it. Update also sends optional frame-time and accelerometer reports.
 */
using UnityEngine;

using System.Net.Sockets;
using System.Net;
using System.Collections.Generic;
using System;
using System.Text;

public class CommandInterface : MonoBehaviour
{
    /// <summary>
    /// Pairs a handler with its usage text, which "?" lists and which is sent back when the handler
    /// throws.
    /// </summary>
    class CommandHandler
    {
        public CommandHandler(Action<CommandParameters> __handler, string __example)
        {
            handler = __handler;
            example = __example;
        }

        public Action<CommandParameters> handler;
        public string example = string.Empty;
    }

    const int PORT = 4499;

    Socket _clientSocket;
    /// <summary>
    /// Holds up to 1024 received bytes until a complete length-prefixed message is present;
    /// _inBufferOffset counts how many bytes are held.
    /// </summary>
    byte[] _inBuffer = new byte[1024];
    int _inBufferOffset;

    /// <summary>
    /// Stopwatch reading of the previous frame, used to measure each frame's delta for min and max.
    /// </summary>
    double _prevTime;

    System.Diagnostics.Stopwatch _frameTimeStopWatch;
    int _frames;
    /// <summary>
    /// Number of frames per frame-time report, where 0 means reporting is off; _reportFrametimeOnce
    /// turns reporting off after the first report.
    /// </summary>
    int _reportFrametime;
    bool _reportFrametimeOnce;
    float _minFrameTime;
    float _maxFrameTime;

    Dictionary<string, CommandHandler> _commandHandlers = new Dictionary<string, CommandHandler>();

    /// <summary>
    /// The one live component. Awake sets it and destroys any later duplicate, and OnDestroy clears
    /// it.
    /// </summary>
    static CommandInterface _instance;

    /// <summary>
    /// Kept so that a failed receive can reconnect to the same address.
    /// </summary>
    string _ip;

    /// <summary>
    /// True only while an instance exists and holds a socket; Close sets the socket to null, so
    /// after a send error this turns false while the object remains.
    /// </summary>
    public static bool isConnected
    {
        get
        {
            return _instance != null && _instance._clientSocket != null;
        }
    }

    /// <summary>
    /// Text of the last exception a command handler threw; the "error" command sends it back.
    /// </summary>
    string _lastError = "No error";

    /// <summary>
    /// Destroys any existing instance first, then opens a blocking TCP connection to the parsed
    /// IPv4 address. A new component takes the socket only after the connect succeeds. A bad
    /// address or a refused connection is logged and returns false, with _instance left null.
    /// NoDelay turns off Nagle batching so that small replies go out at once.
    /// </summary>
    public static bool Connect(string __ip)
    {
		try {
            if (_instance != null)
            {
                Destroy(_instance.gameObject);
                _instance = null;
            }

            Socket s = null;

            s = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

            IPEndPoint endPoint = new IPEndPoint(IPAddress.Parse(__ip), PORT);

            s.Connect(endPoint);
            s.NoDelay = true;

            Debug.Log("Connected to server");

            CommandInterface instance = Support.CreateObject<CommandInterface>();
            instance._clientSocket = s;

            _instance._ip = __ip;

            return true;
        }
        catch(Exception e)
        {
            Debug.LogError("Failed to connect to server: " + e);
            return false;
        }
    }

    /// <summary>
    /// Only the first component survives, and it persists across scene loads so the connection
    /// stays open while levels change.
    /// </summary>
    void Awake()
    {
        if (_instance != null)
        {
            Debug.LogError("CommandInterface already exists");
            Destroy(gameObject);
            return;
        }

        _instance = this;
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Creates the stopwatch before any frame-time command can run, then fills the handler table;
    /// RegisterCommand needs _instance, which Awake has already set.
    /// </summary>
    void Start()
    {
        _frameTimeStopWatch = new System.Diagnostics.Stopwatch();
        
        RegisterCommand("?", CmdListCommands, "? [sort] ('sort' is optional. Lists all registered commands)");
        RegisterCommand("error", CmdError, "error (Shows last command exception error)");
        RegisterCommand("frametimereport", CmdFrametimeReport, "frametimereport x (Dumps a frametime report every x frame)");
        RegisterCommand("singleframetimereport", CmdSingleFrametimeReport, "singleframetimereport x (Dumps an average frametime report after x frames)");
        RegisterCommand("accelerometer", CmdAccelerometer, "accelerometer x (Dumps accelerometer report every x seconds)");

        new GeneralCommands();
        new SelectionCommands();
        new ResourceCommands();
        new PlayerPrefsCommands();
    }

    void CmdError(CommandParameters __parameters)
    {
        SendToServer(_lastError);
    }

    void CmdFrametimeReport(CommandParameters __parameters)
    {
        int interval = __parameters.ReadInt();
        StartFrametimeReport(interval, false);
    }

    void CmdSingleFrametimeReport(CommandParameters __parameters)
    {
        int interval = __parameters.ReadInt();
        StartFrametimeReport(interval, true);
    }

    /// <summary>
    /// An interval of 0 or less turns reporting off. Otherwise timing restarts from zero, and min
    /// and max are reset to extremes so the first measured delta replaces both. "frametimereport
    /// 60" reports every 60 frames, and "singleframetimereport 60" reports once and stops.
    /// </summary>
    void StartFrametimeReport(int __interval, bool __once)
    {
        if (__interval <= 0)
        {
            _frameTimeStopWatch.Reset();
            _frameTimeStopWatch.Stop();
            _reportFrametime = 0;
            return;
        }
        _frameTimeStopWatch.Reset();
        _frameTimeStopWatch.Start();
        _frames = 0;
        _reportFrametime = __interval;
        _minFrameTime = float.MaxValue;
        _maxFrameTime = float.MinValue;

        _reportFrametimeOnce = __once;
    }

    /// <summary>
    /// Lists names in dictionary enumeration order, or sorted with string.CompareTo when the first
    /// argument is "sort". Each name is padded to the longest name plus four spaces so the usage
    /// texts line up; with a longest name of 21 characters, every name becomes 25 wide. Each line
    /// goes out as its own message.
    /// </summary>
    void CmdListCommands(CommandParameters __parameters)
    {
        bool sort = false;

        if (__parameters.Unread > 0)
        {
            var arg = __parameters.ReadString();
            if (arg == "sort")
            {
                sort = true;
            }
        }

        List<string> commands = new List<string>();
        int longestCommand = 0;
        foreach (var command in _commandHandlers)
        {
            commands.Add(command.Key);
            longestCommand = Mathf.Max(longestCommand, command.Key.Length);
        }

        int paddedWidth = longestCommand + 4;

        if (sort)
        {
            commands.Sort((string a, string b) =>
            {
                return a.CompareTo(b);
            });
        }

        for (int i = 0; i < commands.Count; i++)
        {
            string msg = commands[i];
            string paddedMsg = msg.PadRight(paddedWidth, ' ');

            SendToServer(paddedMsg + _commandHandlers[commands[i]].example);
        }

    }

    float _reportGyroTime;
    float _lastGyroReport;

    /// <summary>
    /// With no argument, toggles between off and a report every 0.1 seconds. A number sets the
    /// interval in seconds, and 0 or less turns reporting off. A non-numeric argument sends an
    /// error and keeps the old interval. The report timer restarts in every case.
    /// </summary>
    void CmdAccelerometer(CommandParameters __parameters)
    {
        if (__parameters.Unread == 0)
        {
            if (_reportGyroTime != 0)
                _reportGyroTime = 0;
            else
                _reportGyroTime = 0.1f;
        }
        else
        {
            try
            {
                _reportGyroTime = __parameters.ReadFloat();
            }
            catch
            {
                SendToServer("Accelerometer only takes float as parameter");
            }
        }
        _lastGyroReport = Time.time;
    }

    void Update()
    {
        // Sends Input.acceleration.y only in the two landscape orientations, negated for
        // LandscapeLeft. Any other orientation sends nothing but still resets the timer.
        if (_reportGyroTime > 0 && ((Time.time - _lastGyroReport) >= _reportGyroTime))
        {
            if (SystemInfo.supportsAccelerometer)
            {
                if (Screen.orientation == ScreenOrientation.LandscapeRight)
                {
                    SendToServer("Accelerometer: " + Input.acceleration.y);
                }
                else
                    if (Screen.orientation == ScreenOrientation.LandscapeLeft)
                    {
                        SendToServer("Accelerometer: " + -Input.acceleration.y);
                    }
            }
            _lastGyroReport = Time.time;
        }

        // The stopwatch runs from the start of the report, so time is the total elapsed. The delta
        // from _prevTime feeds min and max, except on the first frame, which has no earlier
        // reading. The average is elapsed divided by frames: 1.2 s over 60 frames reports 0.02.
        if (_reportFrametime > 0)
        {
            double time = _frameTimeStopWatch.Elapsed.TotalSeconds;

            if(_frames > 0)
            {
                float diff = (float)(time - _prevTime);
                _minFrameTime = Mathf.Min(_minFrameTime, diff);
                _maxFrameTime = Mathf.Max(_maxFrameTime, diff);
            }

            _frames++;
            if (_frames == _reportFrametime)
            {
                double frameTime = (time / _frames);

                SendToServer("Frametime: " + frameTime + " max: " + _maxFrameTime + " min: " + _minFrameTime);
                _frameTimeStopWatch.Reset();

                _minFrameTime = float.MaxValue;
                _maxFrameTime = float.MinValue;
                _frames = 0;
                if (_reportFrametimeOnce)
                {
                    _reportFrametime = 0;
                    _frameTimeStopWatch.Stop();
                }
                else
                {
                    _frameTimeStopWatch.Start();
                    // Takes _prevTime from the freshly restarted stopwatch so that the next delta
                    // is measured from this point.
                    _prevTime = _frameTimeStopWatch.Elapsed.TotalSeconds;
                }

            }
            else
            {
                _prevTime = time;
            }
        }

        if (_clientSocket != null)
        {
            // Reads only when data is waiting and the buffer has room, so Receive returns what is
            // already there. A receive exception reconnects to the saved address and ends this
            // frame's processing.
            if (_clientSocket.Available > 0 && _inBufferOffset < _inBuffer.Length)
            {
                try
                {
                    _inBufferOffset += _clientSocket.Receive(_inBuffer, _inBufferOffset, _inBuffer.Length - _inBufferOffset, SocketFlags.None);
                }
                catch
                {
                    Connect(_ip);
                    return;
                }
            }

            // Parses every complete frame held: two header bytes give the length as high*256+low,
            // followed by that many UTF-8 bytes. For example, 0x00 0x03 'a' 'b' 'c' yields the
            // command "abc". An incomplete frame stops the loop and stays buffered.
            if (_inBufferOffset > 0)
            {
                int bufferPos = 0;
                int safeOffset = 0;
                // At least two bytes must remain before a header can be read.
                while(bufferPos + 1 < _inBufferOffset)
                {
                    byte highbyte = _inBuffer[bufferPos++];
                    byte lowByte = _inBuffer[bufferPos++];
                    int length = (highbyte << 8) + lowByte;

                    if (length + bufferPos <= _inBufferOffset)
                    {
                        byte[] stringbuffer = new byte[length];
                        for (int i = 0; i < length; i++)
                        {
                            stringbuffer[i] = _inBuffer[bufferPos++];
                        }

                        var command = (new System.Text.UTF8Encoding()).GetString(stringbuffer);

                        // Marks the end of the last complete frame, which is the point from which
                        // leftover bytes are kept.
                        safeOffset = bufferPos;

                        ExecuteCommandLine(command);
                    }
                    else
                    {
                        break;
                    }
                }

                // Moves the bytes of an incomplete frame to the start of the buffer so the next
                // Receive appends after them. If 10 bytes are held and 7 were consumed, 3 bytes
                // move to index 0.
                if (safeOffset > 0)
                {
                    for(int i = safeOffset; i < _inBufferOffset; i++)
                    {
                        _inBuffer[i - safeOffset] = _inBuffer[i];
                    }
                    _inBufferOffset -= safeOffset;
                }
            }
        }
    }

    /// <summary>
    /// The first token selects the handler, and the remaining tokens stay unread for it. A handler
    /// exception does not propagate: the usage example is sent back and the exception text is
    /// stored for "error". For an unknown name, every registered name beginning with it is sent,
    /// sorted, as a suggestion. A line with no tokens is only logged locally.
    /// </summary>
    void ExecuteCommandLine(string __commandLine)
    {
        var parameters = CommandParameters.CreateFromString(__commandLine);
        if (parameters.Count == 0)
        {
            Debug.LogError("Invalid command: " + __commandLine);
            return;
        }

        string command = parameters.ReadString();

        CommandHandler h;
        if(_commandHandlers.TryGetValue(command, out h))
        {
            try
            {
                h.handler(parameters);
            }
            catch (Exception e)
            {
                SendToServer("Example: " + h.example);
                _lastError = e.ToString();
            }
        }
        else
        {
            SendToServer("Unknown command: " + command);

            List<string> commands = new List<string>();
            foreach (var c in _commandHandlers)
            {
                if (c.Key.StartsWith(command))
                {
                    commands.Add(c.Key);
                }
            }

            commands.Sort((string a, string b) =>
            {
                return a.CompareTo(b);
            });

            for (int i = 0; i < commands.Count; i++)
            {
                SendToServer(commands[i]);
            }
        }
    }

    /// <summary>
    /// Tells the server before closing. The singleton is cleared only when it is this component, so
    /// a duplicate destroyed in Awake leaves the live one in place.
    /// </summary>
    void OnDestroy()
    {
        if(_clientSocket != null)
        {
            SendToServer("Closing socket");
            Close();
        }

        if(_instance == this)
            _instance = null;
    }

    /// <summary>
    /// Setting the socket to null makes isConnected false and turns later sends into logged errors;
    /// calling Close again only logs.
    /// </summary>
    void Close()
    {
        Debug.Log("closing socket");
        if (_clientSocket != null)
        {
            _clientSocket.Close();
        }
        _clientSocket = null;
    }

    /// <summary>
    /// Sends a two-byte big-endian length followed by the bytes from ByteUtility.ReadAllBytes,
    /// matching the receive format; 300 bytes gives the header 0x01 0x2C. Anything over 65535 bytes
    /// cannot fit the header and is dropped with a log. A socket error closes the connection.
    /// </summary>
    void SendToServer(string __msg)
    {
        if (_clientSocket != null)
        {
            var msgBuffer = ByteUtility.ReadAllBytes(__msg);

            if(msgBuffer.Length > ushort.MaxValue)
            {
                Debug.LogError("Cannot send message, too long. Max " + ushort.MaxValue + " characters.");
                return;
            }

            try
            {
                byte highbyte = (byte)(msgBuffer.Length >> 8);
                byte lowbyte = (byte)(msgBuffer.Length);

                int bytesSent = _clientSocket.Send(new byte[2] { highbyte, lowbyte }, SocketFlags.None);
                bytesSent += _clientSocket.Send(msgBuffer, SocketFlags.None);
            }
            catch (System.Net.Sockets.SocketException e)
            {
                Debug.LogError("Failed to send: " + e.Message);
                Close();
            }
        }
        else
        {
            Debug.LogError("No connected client! Cannot send message.");
        }
    }

    /// <summary>
    /// NOTE! This function is a global function. It can be called from anywhere. Not just after calling connect.
    /// </summary>
    public static void Send(string __message)
    {
        if (_instance == null)
        {
            Debug.LogError("Cannot send via CommandInterface, no instance!");
            return;
        }

        _instance.SendToServer(__message);
    }

    /// <summary>
    /// Registering a name that already exists replaces it with a warning, so the last registration
    /// wins.
    /// </summary>
    public static void RegisterCommand(string __command, Action<CommandParameters> __handler, string __example = "No example provided")
    {
        if (_instance == null)
        {
            Debug.LogError("Cannot register command, no instance!");
            return;
        }

        if (_instance._commandHandlers.ContainsKey(__command))
        {
            Debug.LogWarning("Overwriting command: " + __command);
            _instance._commandHandlers[__command] = new CommandHandler(__handler, __example);
        }
        else
        {
            _instance._commandHandlers.Add(__command, new CommandHandler(__handler, __example));
        }
    }

    /// <summary>
    /// Removing a name that is not registered has no effect.
    /// </summary>
    public static void UnregisterCommand(string __command)
    {
        if (_instance == null)
        {
            Debug.LogError("Cannot unregister command, no instance!");
            return;
        }

        _instance._commandHandlers.Remove(__command);
    }
}
