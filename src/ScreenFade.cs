using UnityEngine;

/// <summary>
/// Controls fading the screen to black.
/// </summary>
public class ScreenFade : SingletonSpawnBehaviour<ScreenFade>
{
	/// <summary>
	/// Current fade state
	/// </summary>
	public enum FadeState
	{
		AllFadedOut, 
		FadingOut, 
		FadingIn, 
		AllFadedIn, 
	}
	
	/// <summary>
	/// Number of Update calls skipped after each FadeIn or FadeOut before the delay and fade start
	/// counting.
	/// </summary>
	private const int WAIT_FRAMES = 3;
	private const float FADE_TIME = 0.25f;
	/// <summary>
	/// Not read in this class.
	/// </summary>
	private const float PROGRESS_WIDTH = 300f;

	public float delay = 0.0f;
	
	public bool hideOverlay;
	
	private Texture2D _tex;
	private Texture2D _progressLeft;
	private Texture2D _progressCenter;
	private Texture2D _progressRight;
	private float _fade;
	private float fadeTime;

	public float progress;

	private ScreenFadeHandler _onCompleteHandler;
	/// <summary>
	/// Counts the input locks this overlay has pushed, so FadeOut pops only what FadeIn pushed.
	/// </summary>
	private int _inputLocks;

	/// <summary>
	/// Lazily built 1x1 texture, black by default, stretched over the whole screen in OnGUI.
	/// </summary>
	private Texture2D tex
    {
        get
        {
            if (_tex == null)
            {
                _tex = new Texture2D(1, 1);
                _tex.SetPixel(0, 0, Color.black);
                _tex.Apply();
            }

            return _tex;
        }
    }
	
	/// <summary>
	/// Current fade state
	/// </summary>
	public FadeState State { get; protected set; }

    /// <summary>
    /// Update turns the component off after a fade-out completes, so the enabled flag doubles as
    /// the fading flag.
    /// </summary>
    public bool isFading => this.enabled;

    public float FadeTime{ get { return fadeTime; } }

	public delegate void ScreenFadeHandler();
	
	/// <summary>Setups this instance</summary>
	protected void Awake()
	{
		useGUILayout = false;
		State = FadeState.AllFadedOut;
		
		DontDestroyOnLoad( gameObject );
	}
	
	/// <summary>Destroys this instance</summary>
	public override void OnDestroy()
	{
		// clean up generated material
		if( _tex != null )
		{
			Destroy( _tex );
			_tex = null;
		}

		base.OnDestroy();
	}
	
	/// <summary>Draws the GUI</summary>
	protected void OnGUI()
	{
		// Update sets this back to false every frame, so it hides the overlay for one frame at
		// most.
		if( hideOverlay ) return;
		
		// only draw if the texture is visible
		if( _fade > 0.0001f )
		{
			GUI.color = new Color( 1f, 1f, 1f, Mathf.Clamp01( _fade ) );

			// draw fullscreen overlay
			GUI.DrawTexture( new Rect( -2, -2, Screen.width + 2, Screen.height + 2 ), tex );
		}
	}

    /// <summary>
	/// Loads the progress bar textures, caching them so they are only loaded once.
	/// </summary>
    private void SetupProgressTextures()
    {
        if (_progressLeft == null)
            _progressLeft = Resources.Load("ProgressBar_Left", typeof(Texture2D)) as Texture2D;
        if (_progressCenter == null)
            _progressCenter = Resources.Load("ProgressBar_Center", typeof(Texture2D)) as Texture2D;
        if (_progressRight == null)
            _progressRight = Resources.Load("ProgressBar_Right", typeof(Texture2D)) as Texture2D;
    }

    private int __waitFrames;
    protected void Update()
	{
		// Cleared here even during the wait frames and the delay.
		hideOverlay = false;
		if( __waitFrames > 0 )
		{
			__waitFrames--;
			return;
		}
		
		// don't do anything until the delay has finished
		if( delay > 0f )
		{
			delay -= Time.deltaTime;
			return;
		}
		
		// are we fading in?
		if( State == FadeState.FadingIn )
		{
			// are we done fading in?
			if( _fade >= 1f )
			{
				_fade = 1f;
				State = FadeState.AllFadedIn;
				
				if( _onCompleteHandler != null ) _onCompleteHandler();
			}

			// continue fading in
			_fade += 
				Time.deltaTime * 
				( 1f / fadeTime );
		}
		// are we fading out?
		else if( State == FadeState.FadingOut )
		{
			// are we done fading out?
			if( _fade <= 0f )
			{
				// cleanup
				_fade = 0f;
				State = FadeState.AllFadedOut;
				
				if( _onCompleteHandler != null ) _onCompleteHandler();
				
                // Disabling stops Update and OnGUI until the next FadeIn or FadeOut enables the
                // component again.
                this.enabled = false;
			}

			// continue fading out
			_fade -= 
				Time.deltaTime *
				( 1f / fadeTime );
		}
	}

    public void SetFade(float fade)
    {
        _fade = fade;
    }

    public void SetFadeColor(Color __color)
    {
        tex.SetPixel(0, 0, __color);
        tex.Apply();
    }
	
	/// <summary>
	/// The __surviveSceneChange value is not read; the overlay is always kept across scene loads.
	/// </summary>
	public void FadeIn( ScreenFadeHandler __onCompleteHandler, bool __surviveSceneChange, float __delay = 0f, float time = FADE_TIME )
	{
		// tell unity to not destroy this overlay when a new scene is loaded
		//(when changing levels)
		DontDestroyOnLoad( Instance.gameObject );
		FadeIn( __onCompleteHandler, __delay, time );
	}
	
	public void FadeIn( ScreenFadeHandler __onCompleteHandler, float __delay = 0f, float time = FADE_TIME )
	{
		// A lock is pushed only when none is held, so calling FadeIn again while
		// fading or faded in does not stack locks.
		if( _inputLocks == 0 ) 
		{
			InputController.PushLock();
			_inputLocks++;
		}
		
		// copy parameters
		delay = __delay;
		__waitFrames = WAIT_FRAMES;
		_onCompleteHandler = __onCompleteHandler;
		fadeTime = time;
		
		// show the overlay
		enabled = true;
		
		// set the state
		State = FadeState.FadingIn;
	}
	
	/// <summary>
	/// The input lock is released when the fade-out starts, not when it finishes.
	/// </summary>
	public void FadeOut( ScreenFadeHandler __onCompleteHandler, float __delay = 0f, float time = FADE_TIME )
	{
		if( _inputLocks > 0 ) 
		{
			InputController.PopLock();
			_inputLocks--;
		}
		
		// copy parameters
		delay = __delay;
		__waitFrames = WAIT_FRAMES;
		_onCompleteHandler = __onCompleteHandler;
		fadeTime = time;
	
		// show the overlay
		enabled = true;
		
		// set the state
		State = FadeState.FadingOut;
	}
}
