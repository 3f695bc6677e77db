/*
 * Streams the running game's screen to one connected TCP client and turns that client's touch
 * messages into touch records that game code reads through touchCount and GetTouch. Start opens a
 * non-blocking listener on PORT, then keeps capturing, downscaling and queuing screenshots in
 * outBuffer while a client is connected. LateUpdate accepts a client, ages touch phases, parses
 * received bytes from processBuffer and flushes outBuffer. The coroutine and the frame callbacks
 * share all socket and buffer state on the main thread, and the static accessors read the
 * _instance that Awake sets.
 */
using UnityEngine;
using System;
using System.Net;
using System.Net.Sockets;
using System.Collections;
using System.Collections.Generic;

public class RPInput : MonoBehaviour
{
    /// <summary>
    /// Message type ids, sent as the first byte of each message; touch and resolution messages come
    /// from the client, and screenshot messages go to it.
    /// </summary>
    const byte NETMESSAGE_TOUCH_BEGIN = 1;
    const byte NETMESSAGE_TOUCH_MOVE = 2;
    const byte NETMESSAGE_TOUCH_END = 3;
    const byte NETMESSAGE_ACCELEROMETER = 4;
    const byte NETMESSAGE_SCREEN_RES = 5;
    const byte NETMESSAGE_SCREENSHOT = 6;            // w, h, byte data
    const byte NETMESSAGE_SCREENSHOT_PNG = 7;            // dataLength, byte data[]

    const int PORT = 3355;

    /// <summary>
    /// Requested capture size in pixels; ScreenShot clamps each value to at least 64 and rebuilds
    /// its textures when either one changes.
    /// </summary>
    public int screenshotWidth = 256;
    public int screenshotHeight = 128;
    /// <summary>
    /// Seconds Start waits between captures; 1/30 allows at most about thirty captures a second,
    /// and fewer when a capture and its end-of-frame wait take longer.
    /// </summary>
    public float screenshotInterval = (1.0f / 30.0f);

    /// <summary>
    /// When set, each raw screenshot is also PNG-encoded only so that its size can be logged beside
    /// the raw and sent byte counts; that PNG is not sent.
    /// </summary>
    public bool performPNGCompressionForComparison = false;

    byte[] outBuffer = new byte[1024 * 1024]; // 1MB intermediate buffer to build data to send
    /// <summary>
    /// Receive takes at most 1024 bytes per frame, so a larger burst is read over later frames.
    /// </summary>
    byte[] inBuffer = new byte[1024]; // 1kb input buffer
    Socket listenSocket;
    Socket clientSocket;
    /// <summary>
    /// Queued outgoing bytes occupy outBuffer[0, outBufferOffset); LateUpdate sends from the front
    /// and shifts any unsent rest down.
    /// </summary>
    int outBufferOffset = 0;

    /// <summary>
    /// Holds received bytes not yet parsed in [0, processBufferOffset), so a message split across
    /// reads is completed on a later frame.
    /// </summary>
    byte[] processBuffer = new byte[2048];
    int processBufferOffset = 0;

    /// <summary>
    /// Zero while no instance exists.
    /// </summary>
    static public int touchCount { get { return _instance != null ? _instance._touches.Count : 0; } }

    /// <summary>
    /// Index runs from 0 to touchCount - 1; this reads _instance directly, so an instance must
    /// exist.
    /// </summary>
    static public RPTouch GetTouch(int index)
    {
        return _instance._touches[index];
    }

    List<RPTouch> _touches = new List<RPTouch>();
    /// <summary>
    /// Client screen resolution used to scale incoming touch positions; it stays 1024x768 until a
    /// NETMESSAGE_SCREEN_RES message arrives.
    /// </summary>
    int _screenResX = 1024;
    int _screenResY = 768;
    static RPInput _instance = null;

    /// <summary>
    /// Copy of the touch count that can be viewed in the inspector, refreshed every LateUpdate.
    /// </summary>
    public int dbgTouches = 0;

    void Awake()
    {
        // The static accessors read whichever instance woke last; a second RPInput would replace
        // the first.
        _instance = this;
    }

    /// <summary>
    /// Creates a persistent host object carrying RPInput; its Awake sets _instance, so later calls
    /// return early, and DontDestroyOnLoad keeps it across scene loads.
    /// </summary>
    static public void Init()
    {
        // Early out if already created.
        if ( _instance != null )
        {
            return;
        }

        GameObject go = new GameObject( "_RPInput", typeof( RPInput ) );
        DontDestroyOnLoad( go );
    }

    /// <summary>
    /// Clears the shared instance and releases both sockets and all three capture textures, so a
    /// later Init starts from nothing.
    /// </summary>
    void OnDestroy()
    {
        _instance = null;

        if ( clientSocket != null )
        {
            clientSocket.Close();
            clientSocket = null;
        }
        if ( listenSocket != null )
        {
            listenSocket.Close();
            listenSocket = null;
        }

        if ( _backBufferDownscaleBuffer != null )
        {
            Destroy( _backBufferDownscaleBuffer );
            _backBufferDownscaleBuffer = null;
        }
        if ( _backBufferCopy != null )
        {
            Destroy( _backBufferCopy );
            _backBufferCopy = null;
        }
        if ( _backBufferDownscaled != null )
        {
            Destroy( _backBufferDownscaled );
            _backBufferDownscaled = null;
        }
    }

    /// <summary>
    /// Runs for the component's lifetime. It first builds the grayscale material; if the shader is
    /// not found, captures are sent without that conversion. It then opens the listener and enters
    /// the capture loop.
    /// </summary>
    IEnumerator Start()
    {
        var shader = Shader.Find("UnityGameKits/RGB2GrayScale");
        if (shader == null)
        {
            UnityEngine.Debug.LogError("Could not find RGB2Grayscale shader: ValneZoGames/RGB2GrayScale");
        }
        else
        {
            _grayscaleMaterial = new Material(shader);
        }

        try
        {
            Socket s = null;
            s = new Socket( AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp );

            IPEndPoint ep = new IPEndPoint( IPAddress.Any, PORT );

            s.Bind( ep );
            // Backlog of 10 pending connections, although only one client is served at a time.
            s.Listen( 10 );

            listenSocket = s;
            // Non-blocking, so Accept in LateUpdate returns at once; when no client is pending it
            // throws a WouldBlock SocketException, which LateUpdate ignores.
            listenSocket.Blocking = false;
            listenSocket.NoDelay = true;

            Debug.Log( "Socket running..." );
        }
        catch( Exception e )
        {
            Debug.Log( "Failed to set up socket: " + e );
        }

        // Yielding on ScreenShot waits for the capture to finish before the next interval starts,
        // so captures never overlap.
        while ( true )
        {
            yield return new WaitForSeconds( screenshotInterval );

            if ( clientSocket != null )
            {
                yield return StartCoroutine( ScreenShot() );
            }
        }
    }

    public bool disableRGB2Grayscale = false;
    public bool pngEncode = false;

    Texture2D _backBufferCopy = null;
    Texture2D _backBufferDownscaled = null;
    RenderTexture _backBufferDownscaleBuffer = null;
    Material _grayscaleMaterial = null;

    /// <summary>
    /// Captures the finished frame and scales it into a screenshotWidth x screenshotHeight texture,
    /// through the grayscale material when enabled. It then appends one screenshot message to
    /// outBuffer, which LateUpdate sends.
    /// </summary>
    IEnumerator ScreenShot()
    {
        // The full-screen copy is created once, at the screen size of the first capture.
        if ( _backBufferCopy == null )
        {
            _backBufferCopy = new Texture2D( Screen.width, Screen.height, TextureFormat.RGB24, false );
        }

        screenshotWidth = Mathf.Max( screenshotWidth, 64 );
        screenshotHeight = Mathf.Max( screenshotHeight, 64 );

        // Rebuilds the small texture and its render target together whenever the requested size
        // changes, destroying the old ones first.
        if ( _backBufferDownscaled == null ||
             screenshotWidth != _backBufferDownscaled.width ||
             screenshotHeight != _backBufferDownscaled.height )
        {
            if ( _backBufferDownscaled != null )
            {
                Destroy( _backBufferDownscaled );
            }
            if ( _backBufferDownscaleBuffer )
            {
                Destroy( _backBufferDownscaleBuffer );
            }

            _backBufferDownscaled = new Texture2D( screenshotWidth, screenshotHeight, TextureFormat.RGB24, false );
            _backBufferDownscaleBuffer = new RenderTexture( _backBufferDownscaled.width, _backBufferDownscaled.height, 0 );
        }

        // ReadPixels must run after rendering completes so that the frame it reads is whole.
        yield return new WaitForEndOfFrame();

        // Reads the active target, which is the back buffer at end of frame, into the full-size
        // copy; Apply uploads it so that Blit can sample it.
        _backBufferCopy.ReadPixels( new Rect( 0, 0, Screen.width, Screen.height ), 0, 0, false );
        _backBufferCopy.Apply( false );
        if ( _grayscaleMaterial != null && !disableRGB2Grayscale )
        {
            // Blit scales to the render texture's size, for example 1920x1080 down to 256x128.
            Graphics.Blit( _backBufferCopy, _backBufferDownscaleBuffer, _grayscaleMaterial );
        }
        else
        {
            Graphics.Blit( _backBufferCopy, _backBufferDownscaleBuffer );
        }

        // ReadPixels reads from the active render target, so the target is pointed at the
        // downscaled buffer and reset afterwards.
        RenderTexture.active = _backBufferDownscaleBuffer;
        _backBufferDownscaled.ReadPixels( new Rect( 0, 0, _backBufferDownscaleBuffer.width, _backBufferDownscaleBuffer.height ), 0, 0, false );
        _backBufferDownscaled.Apply(false);
        RenderTexture.active = null;

        Color32[] pixels = _backBufferDownscaled.GetPixels32();

        // Checked again because LateUpdate can drop the client during the end-of-frame wait.
        if ( clientSocket != null ) 
        {
            if ( pngEncode )
            {
                byte[] __pngBytes = _backBufferDownscaled.EncodeToPNG();

                // A PNG message is the type byte, a 32-bit little-endian length, then the PNG
                // bytes.
                int bytesNeeded = 5 + __pngBytes.Length;

                // On overflow the connection is closed instead of writing part of the message; the
                // >= test always leaves at least one byte of the buffer free.
                if ( outBufferOffset + bytesNeeded >= outBuffer.Length )
                {
                    UnityEngine.Debug.LogError( "Outbuffer overflow! Needed size: " + (outBufferOffset + bytesNeeded) + " Current size: " + outBuffer.Length + " Currently used: " + outBufferOffset );
                    clientSocket.Close();
                    clientSocket = null;
                }
                else
                {
                    int dataLen = __pngBytes.Length;
                    outBuffer[outBufferOffset++] = NETMESSAGE_SCREENSHOT_PNG;
                    // A length of 70000 (0x00011170) is written as 0x70, 0x11, 0x01, 0x00.
                    outBuffer[outBufferOffset++] = (byte)(dataLen);
                    outBuffer[outBufferOffset++] = (byte)(dataLen >> 8);
                    outBuffer[outBufferOffset++] = (byte)(dataLen >> 16);
                    outBuffer[outBufferOffset++] = (byte)(dataLen >> 24);

                    for ( int i = 0; i < dataLen; i++ )
                    {
                        outBuffer[outBufferOffset++] = __pngBytes[i];
                    }
                }
            }
            else
            {
                // A raw message is the type byte, two 16-bit little-endian sizes and one byte per
                // pixel; for example, 256x128 needs 5 + 32768 = 32773 bytes.
                int bytesNeeded = 5 + ( _backBufferDownscaleBuffer.width * _backBufferDownscaleBuffer.height );

                if ( outBufferOffset + bytesNeeded >= outBuffer.Length )
                {
                    UnityEngine.Debug.LogError( "Outbuffer overflow! Needed size: " + (outBufferOffset + bytesNeeded) + " Current size: " + outBuffer.Length + " Currently used: " + outBufferOffset );
                    clientSocket.Close();
                    clientSocket = null;
                }
                else
                {
                    outBuffer[outBufferOffset++] = NETMESSAGE_SCREENSHOT;
                    // A width of 256 is written as 0x00, 0x01.
                    outBuffer[outBufferOffset++] = (byte)_backBufferDownscaled.width;
                    outBuffer[outBufferOffset++] = (byte)( _backBufferDownscaled.width >> 8 );
                    outBuffer[outBufferOffset++] = (byte)_backBufferDownscaled.height;
                    outBuffer[outBufferOffset++] = (byte)( _backBufferDownscaled.height >> 8 );
                    // Only the blue component of each pixel is sent, one byte per pixel, in
                    // GetPixels32 order with rows from the bottom up.
                    for ( int i = 0; i < pixels.Length; i++ )
                    {
                        outBuffer[outBufferOffset++] = pixels[i].b;
                    }

                    if ( performPNGCompressionForComparison )
                    {
                        byte[] pngBytes = _backBufferDownscaled.EncodeToPNG();
                        UnityEngine.Debug.Log("Image PNG compressed: " + pngBytes.Length + " Raw: " + (pixels.Length * 3) + " Sent: " + bytesNeeded);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Byte counts for the current window of about one second; LateUpdate copies them to the
    /// per-second fields when timer runs out.
    /// </summary>
    private int readBytesCounter = 0;
    private int sentBytesCounter = 0;
    public float sentBytesPerSecond = 0.0f;
    public float readBytesPerSecond = 0.0f;
    private float timer = 1.0f;
    /// <summary>
    /// Runs after every Update. It accepts a client, ages touch phases, parses any received
    /// messages, then sends queued bytes, so game Update code sees each new phase for exactly one
    /// frame.
    /// </summary>
    void LateUpdate()
    {
        if ( listenSocket != null )
        {
            if ( clientSocket == null )
            {
                try
                {
                    // A new client starts with empty buffers and no touches, so nothing from a
                    // previous connection carries over.
                    clientSocket = listenSocket.Accept();
                    clientSocket.Blocking = false;
                    processBufferOffset = 0;
                    outBufferOffset = 0;
                    _touches.Clear();

                    Debug.Log( "Accepted client!" );
                }
                catch ( SocketException e )
                {
                    // WouldBlock only means that no connection is pending this frame.
                    if ( e.SocketErrorCode != SocketError.WouldBlock )
                    {
                        Debug.LogError( "Socket recv exception: " + e );
                    }
                }
                catch ( Exception e )
                {
                    Debug.LogError( "Socket recv general exception: " + e );
                }
            }
        }

        // Update touches, remove ended ones.
        for ( int i = 0; i < _touches.Count; i++ )
        {
            // Began lasts one frame: it is set while parsing here, seen by the next Update, then
            // turned to Stationary on the next pass. Ended and Canceled touches are likewise seen
            // once and then removed; i-- keeps the index on the element shifted into this slot.
            if ( _touches[i].phase == TouchPhase.Began )
            {
                RPTouch t = _touches[i];

                t.phase = TouchPhase.Stationary;
                _touches[i] = t;
            }
            if ( _touches[i].phase == TouchPhase.Ended || _touches[i].phase == TouchPhase.Canceled )
            {
                _touches.RemoveAt( i );
                i--;
            }
        }

        if ( clientSocket != null )
        {
            // Available > 0 keeps the non-blocking Receive from being called when there is nothing
            // to read.
            if ( clientSocket.Available > 0 )
            {
                int recvd = clientSocket.Receive( inBuffer );
                readBytesCounter += recvd;

                // Received bytes are appended only if they fit in processBuffer after the unparsed
                // tail.
                if ( recvd + processBufferOffset < processBuffer.Length )
                {
                    for ( int i = 0; i < recvd; i++ )
                    {
                        processBuffer[processBufferOffset + i] = inBuffer[i];
                    }

                    processBufferOffset += recvd;
                }

                int offset = 0;

                // Parses whole messages from the front; when a message's bytes have not all
                // arrived, the loop stops and the message stays in the buffer for the next frame.
                while ( offset < processBufferOffset )
                {
                    byte msg = processBuffer[offset];

                    if ( msg == NETMESSAGE_SCREEN_RES )
                    {
                        // A resolution message is 5 bytes: the type, then the 16-bit little-endian
                        // width, then the height.
                        if ( offset + 5 > processBufferOffset )
                        {
                            UnityEngine.Debug.LogWarning( "Incomplete buffer" );
                            break;
                        }
                        offset++;

                        int resLow = processBuffer[offset];
                        int resHigh = processBuffer[offset + 1];
                        // For example, bytes 0x00, 0x04 give 1024.
                        int resX = resLow + ( resHigh << 8 );
                        offset += 2;

                        resLow = processBuffer[offset];
                        resHigh = processBuffer[offset + 1];
                        int resY = resLow + ( resHigh << 8 );
                        offset += 2;

                        UnityEngine.Debug.Log( "Received screenres update: " + resX + "x" + resY );
                        _screenResX = resX;
                        _screenResY = resY;
                    }
                    else if ( msg == NETMESSAGE_TOUCH_BEGIN || msg == NETMESSAGE_TOUCH_MOVE || msg == NETMESSAGE_TOUCH_END )
                    {
                        // A touch message is 6 bytes: the type, the finger id, then 16-bit
                        // little-endian x and y in client pixels.
                        if ( offset + 6 > processBufferOffset )
                        {
                            UnityEngine.Debug.LogWarning( "Incomplete buffer" );
                            break;
                        }
                        offset++;

                        int fingerId = processBuffer[offset];
                        offset++;

                        int XLow = processBuffer[offset];
                        int XHigh = processBuffer[offset + 1];
                        int posX = XLow + ( XHigh << 8 );
                        offset += 2;
                        int YLow = processBuffer[offset];
                        int YHigh = processBuffer[offset + 1];
                        int posY = YLow + ( YHigh << 8 );
                        offset += 2;

                        // Rescales from the client resolution to this screen; x 512 on a 1024-wide
                        // client becomes 960 on a 1920-wide screen.
                        float fPosX = posX / (float)_screenResX;
                        float fPosY = posY / (float)_screenResY;

                        posX = Mathf.RoundToInt( fPosX * Screen.width );
                        posY = Mathf.RoundToInt( fPosY * Screen.height );

                        bool found = false;
                        // A known finger id gets its position and phase replaced; a Begin for a
                        // finger already present restarts it as Began.
                        for ( int i = 0; i < _touches.Count; i++ )
                        {
                            if ( _touches[i].fingerId == fingerId )
                            {
                                RPTouch t = _touches[i];

                                t.position = new Vector2( (float)posX, (float)posY );
                                if ( msg == NETMESSAGE_TOUCH_END )
                                {
                                    t.phase = TouchPhase.Ended;
                                }
                                else if ( msg == NETMESSAGE_TOUCH_MOVE )
                                {
                                    t.phase = TouchPhase.Moved;
                                }
                                else if ( msg == NETMESSAGE_TOUCH_BEGIN )
                                {
                                    t.phase = TouchPhase.Began;
                                }

                                _touches[i] = t;
                                found = true;
                                break;
                            }
                        }
                        // Only Begin creates a touch; a Move or End for an unknown finger is
                        // logged and dropped.
                        if ( !found )
                        {
                            if ( msg == NETMESSAGE_TOUCH_BEGIN )
                            {
                                // new touch!
                                RPTouch t = new RPTouch();
                                t.fingerId = fingerId;
                                t.phase = TouchPhase.Began;
                                t.position = new Vector2( (float)posX, (float)posY );

                                _touches.Add( t );
                            }
                            else
                            {
                                Debug.LogError( "Failed to find touch with id: " + fingerId );
                            }
                        }
                    }
                    else
                    {
                        // Parsing stops at an unknown type byte, which stays at the front of
                        // processBuffer together with the bytes after it.
                        Debug.LogError( "Unknown message type received in RPInput: " + msg );
                        break;
                    }
                }

                // Shifts the unparsed bytes to the front so the next read appends after them.
                for ( int i = offset; i < processBufferOffset; i++ )
                {
                    processBuffer[i - offset] = processBuffer[i];
                }
                processBufferOffset -= offset;
            }


            // On a non-blocking socket Send may take only part of the queue; the unsent rest moves
            // to the front and is retried next frame.
            if ( outBufferOffset > 0 )
            {
                try
                {
                    int sent = clientSocket.Send( outBuffer, outBufferOffset, SocketFlags.None );

                    sentBytesCounter += sent;

                    for ( int i = sent; i < outBufferOffset; i++ )
                    {
                        outBuffer[i - sent] = outBuffer[i];
                    }
                    outBufferOffset -= sent;
                }
                catch ( SocketException e )
                {
                    // WouldBlock leaves the queue intact for the next frame; any other error drops
                    // the client, and Accept can then take a new one.
                    if ( e.SocketErrorCode != SocketError.WouldBlock )
                    {
                        Debug.LogError( "Socket send exception: " + e );
                        clientSocket.Close();
                        clientSocket = null;
                    }
                }
                catch ( Exception e )
                {
                    Debug.LogError( "Socket send general exception: " + e );
                    clientSocket.Close();
                    clientSocket = null;
                }
            }
        }

        dbgTouches = _touches.Count;
        // Once about a second has passed, publishes the window's counts as rates and starts a new
        // window.
        timer -= Time.deltaTime;
        if ( timer < 0.0f )
        {
            sentBytesPerSecond = sentBytesCounter;
            readBytesPerSecond = readBytesCounter;
            sentBytesCounter = 0;
            readBytesCounter = 0;
            timer = 1.0f;
        }
    }
}
