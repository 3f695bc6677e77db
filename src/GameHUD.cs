/*
 * Drives the in-game heads-up display of a skiing game through static entry points that act on one
 * scene instance. SetHud picks which of three mode panels is visible, and the score, snowball,
 * marker and gesture calls play their matching animations. Update handles Escape for pause and
 * exit, and brings the twin-tip tutorial back after five idle seconds. In cross-country mode,
 * Update also runs a left/right hold-and-release rhythm state machine in _slideStep, and each
 * timed release is passed to the character's SpeedUp. Pause, continue, restart and exit share
 * Time.timeScale and the music mute flag, while tutorial on/off flags are loaded from PlayerPrefs
 * in Start and written back in OnDestroy.
 */
using UnityEngine;

public class GameHUD : SingletonMonoBehaviour<GameHUD>
{	
	public enum HUD 
	{
		Slalom,
		CrossCountry,
		TwinTip,
	}
	
	#region Property
    /// <summary>
    /// Static wrapper over the instance field _speed, a 0–1 value that drives the speed needle, the
    /// slide speed and the miss wait time.
    /// </summary>
    public static float speed { get { return Instance._speed; } set { Instance._speed = value; } }
    public static bool btnCrossCountryLDown { get { return Instance._btnCrossCountryL.down; } }
    public static bool btnCrossCountryRDown { get { return Instance._btnCrossCountryR.down; } }

    #endregion

    #region StartProcess

    /// <summary>
    /// Unlike the other static entry points, this one checks Instance for null, so it can be called
    /// when no HUD exists.
    /// </summary>
    public static void Show(bool __show)
    {
        if (Instance != null)
        {
            Instance._hiderGUI.Show(__show);
        }
    }

    /// <summary>
    /// All three mode panels are switched off first, so only the chosen one is left on after the
    /// switch, and the cross-country tutorial is closed whichever mode is chosen.
    /// </summary>
    public static void SetHud(HUD __hud)
    {
        Instance._currentHud = __hud;
        Instance._hudSlalom.SetActive(false);
        Instance._hudCrossCountry.SetActive(false);
        Instance._hudTwinTip.SetActive(false);

        Instance._tutorialCC.Close();

        // The speed indicator and slider gauges belong to cross-country mode alone.
        if (__hud == HUD.CrossCountry)
        {
            ShowSpeedIndicator(true);
        }
        else
        {
            ShowSpeedIndicator(false);
        }

        switch (__hud)
		{
			case HUD.Slalom:
				Instance._hudSlalom.SetActive(true);
				Instance._hudSnowballs.SetActive(true);
                // Rewinding the start counter clip to 0 before Play makes the countdown restart
                // from its beginning every time Slalom is selected.
                Instance._slalomStartCounterAnim[Instance._slalomStartCounterAnim.clip.name].time = 0f;
                Instance._slalomStartCounterAnim.Play();
			break;

			case HUD.CrossCountry:
				Instance._hudCrossCountry.SetActive(true);
				Instance._hudSnowballs.SetActive(true);
			break;

			case HUD.TwinTip:
				Instance._hudTwinTip.SetActive(true);
				// Twin-tip mode has no snowball panel, so the snowball tutorial is hidden as well.
				Instance._hudSnowballs.SetActive(false);
                Instance.ShowSnowballTutorial(false);
			break;
		}
	}
    /// <summary>
    /// Showing needs both a true argument and _tutorialTTActive, so a true call while the flag is
    /// off does nothing. Hiding works regardless of the flag and pushes the swipe idle timer so far
    /// ahead that Update's five-second re-show check cannot pass for 60005 seconds of level time.
    /// </summary>
    public static void ShowTutorialTwinTip(bool __show)
    {
        if (Instance._tutorialTTActive && __show)
        {
            Instance._tutorialTT.SetActive(true);
        }
        else if (__show == false)
        {
            Instance._tutorialTT.SetActive(false);
            Instance._waitingForSwipeInputTimer = Time.timeSinceLevelLoad + 60000;
        }
    }
    [SerializeField] private TutorialCrossContry _tutorialCC;
    [SerializeField] private Color _progressWarning = Color.red;
    [SerializeField] private Color _progressOk = Color.green;
    /// <summary>
    /// Each tutorial keeps a success counter, a level-time stamp of the last input and an on/off
    /// flag; Start loads the flags from PlayerPrefs and OnDestroy saves them.
    /// </summary>
    private int _ccSuccessfullCounter = 0;
    private float _waitingForTouchInputTimer = 0f;
    private bool _tutorialCCActive = true;

    [SerializeField] private GameObject _tutorialTT;
    private int _ttSuccessfullCounter = 0;
    private float _waitingForSwipeInputTimer = 0f;
    private bool _tutorialTTActive = true;

    [SerializeField] private GameObject _tutorialSnowball;
    private int _tutorialSnowballSuccessfullCounter = 0;
    private float _waitingForSnowballTapInputTimer = 0f;
    private bool _tutorialSnowballActive = true;
    #endregion

    #region Horizontal slide
    [SerializeField] private GameObject _hudSlalom;
    [SerializeField] private GameObject _hudSnowballs;
    [SerializeField] private GameObject _hudCrossCountry;
    [SerializeField] private GameObject _hudTwinTip;
    [SerializeField] private BitmapText _txtLeftHoldScore;
    [SerializeField] private BitmapText _txtRightHoldScore;
    [SerializeField] private BitmapText _numScore;
    [SerializeField] private BitmapText _numAddScore;
    [SerializeField] private BitmapText _numSnowballs;
    [SerializeField] private Animation _pickupSnowballAnim;
    [SerializeField] private Animation _animSpeed;
    [SerializeField] private Hideable _speedIndicatorHider;
    [SerializeField] private Hideable _crossCountrySliderGuiLeft;
    [SerializeField] private Hideable _crossCountrySliderGuiRight;
    [SerializeField] private Animation _sliderAnimLeft;
    [SerializeField] private Animation _sliderAnimRight;
    [SerializeField] private Animation _gestureL;
    [SerializeField] private Animation _gestureI;
    [SerializeField] private Animation _gestureT;
    [SerializeField] private Animation _gestureA;
    [SerializeField] private Animation _gestureG;
    [SerializeField] private Animation _gestureO;
    [SerializeField] private Animation _snowballPickup;
    [SerializeField] private Animation _slalomStartCounterAnim;
    
    [SerializeField] private InputButton _btnCrossCountryL;
    [SerializeField] private InputButton _btnCrossCountryR;
    [SerializeField] private GameObject _pause;
    [SerializeField] private InputButton _btnPause;
    [SerializeField] private InputButton _btnContinue;
    [SerializeField] private InputButton _btnExit;
    [SerializeField] private InputButton _btnRestart;
    [SerializeField] private InputButton _btnMute;
    [SerializeField] private SpriteImage _crossCountryLIndicator;
    [SerializeField] private SpriteImage _crossCountryRIndicator;
    /// <summary>
    /// Filled from the left indicator's color in Start.
    /// </summary>
    private Color _crossCountryDefaultIndicatorColor;
    [SerializeField] private CrossCountryCharacter _character;
    [SerializeField] private GameObject _hitMarker;
    [SerializeField] private Renderer _progressrenderer;
    [SerializeField] private GameObject _crossCountryLFlash;
    [SerializeField] private GameObject _crossCountryRFlash;
    [SerializeField] private GameObject _crossCountryLFlashRed;
    [SerializeField] private GameObject _crossCountryRFlashRed;
    [SerializeField] private GameObject _slalomTutorial;

    private GameManager _gameManager;
    /// <summary>
    /// Mathf.Lerp clamps its factor to 0–1, so this ranges from 0.75 to 4. At _speed 0.5 it is 0.75
    /// + 3.25 * 0.5 = 2.375, and GetSliderSpeed exposes it to other code.
    /// </summary>
    private float _SlideSpeed { get { return (Mathf.Lerp(MIN_SLIDE_SPEED, MAX_SLIDE_SPEED, _speed)); } }
    /// <summary>
    /// Level time of the last miss; steps 0 and 3 wait _SlideWaitTime past it before moving on.
    /// </summary>
    private float _slideWaitTimer;
    /// <summary>
    /// Ranges from 0 to 0.75 seconds. At _speed 0.5 the pause after a miss is 0.375 s, so a higher
    /// speed gives a longer pause before the next side opens.
    /// </summary>
    private float _SlideWaitTime { get { return (Mathf.Lerp(0f, MAX_SLIDE_WAIT_TIMER, _speed)); } }
    [SerializeField] private Hideable _hiderGUI;

    const float MIN_SLIDE_SPEED = 0.75f;
    const float MAX_SLIDE_SPEED = 4.0f;
    const float MAX_SLIDE_WAIT_TIMER = 0.75f;
    /// <summary>
    /// Number of successful timed releases needed before a quick release can switch the
    /// cross-country tutorial off.
    /// </summary>
    const int SHOW_TUTORIAL_COUNT = 4;

    /// <summary>
    /// Cross-country rhythm state: 1 waits for a left press, 2 is left held, 3 is the pause after a
    /// left miss, 4 waits for a right press, 5 is right held, and 0 is the pause after a right
    /// miss.
    /// </summary>
    int _slideStep = 1;

    public enum GestureFX 
    {
        L,
        I,
        T,
        A,
        G,
        O,
    }

    private HUD _currentHud;

    /// <summary>
    /// As a public field, Unity serializes it, so the Inspector can override this start value;
    /// Update clamps it to 0–1 only in cross-country mode.
    /// </summary>
    public float _speed = 0.5f;
	#endregion
 
    #region Slalom    
    [SerializeField] private Hideable _tutorialSnowBallHider;
    #endregion

	#region Methodes
    /// <summary>
    /// The slider clips start at speed 0, so they sit frozen until Update sets speed 1 while a
    /// button is held. Hiding the indicator also closes the cross-country tutorial.
    /// </summary>
    public static void ShowSpeedIndicator(bool __show)
    {
        Instance._speedIndicatorHider.Show(__show);
        Instance._crossCountrySliderGuiLeft.Show(__show);
        Instance._crossCountrySliderGuiRight.Show(__show);

        if (__show)
        {
            Instance._sliderAnimLeft[Instance._sliderAnimLeft.clip.name].speed = 0f;
            Instance._sliderAnimRight[Instance._sliderAnimRight.clip.name].speed = 0f;
            Instance._sliderAnimLeft.Play();
            Instance._sliderAnimRight.Play();
        }
        else
        {
            Instance._tutorialCC.Close();
        }
    }
    /// <summary>
    /// Only x and y of the given position are used, with z forced to 0 in local space, and the hit
    /// clip plays at three times speed.
    /// </summary>
    public static void SetMarker(Vector3 __pos)
    {
        if (Instance._hitMarker != null)
        {
            Instance._hitMarker.transform.localPosition = new Vector3(__pos.x, __pos.y, 0f);
            Instance._hitMarker.animation[Instance._hitMarker.animation.clip.name].speed = 3;
            Instance._hitMarker.animation.Play();
        }
    }
    /// <summary>
    /// Any gesture effect counts as swipe input. It switches the twin-tip tutorial flag off and
    /// pushes the idle timer far ahead before hiding the tutorial, so Update does not bring the
    /// tutorial back soon after.
    /// </summary>
    public static void ShowGestureFX(GestureFX __effect)
    {
        Instance._tutorialTTActive = false;
        Instance._waitingForSwipeInputTimer = Time.timeSinceLevelLoad + 60000;

        ShowTutorialTwinTip(false);

        switch (__effect)
        {
            case GestureFX.L:
                Instance._gestureL.Play();
                break;
            case GestureFX.I:
                Instance._gestureI.Play();
                break;
            case GestureFX.T:
                Instance._gestureT.Play();
                break;
            case GestureFX.A:
                Instance._gestureA.Play();
                break;
            case GestureFX.G:
                Instance._gestureG.Play();
                break;
            case GestureFX.O:
                Instance._gestureO.Play();
                break;
        }
    }
    /// <summary>
    /// Exposes the current rhythm state described at _slideStep.
    /// </summary>
    public static int GetSlideStep()
    {
        return Instance._slideStep;
    }
    public static float GetSliderSpeed()
    {
        return Instance._SlideSpeed;
    }
    #region Pause

    /// <summary>
    /// Puts every animation and flash in a known start state. The +score and snowball pickup clips
    /// are frozen at speed 0, so UpdateScore and UpdateSnowballs can later start them by setting
    /// their speed. A missing PlayerPrefs key reads as 1, so tutorials are on by default.
    /// </summary>
    private void Start () 
	{	
        _tutorialCCActive = PlayerPrefs.GetInt("_tutorialCCActive", 1) == 1 ? true : false;
        _tutorialTTActive = PlayerPrefs.GetInt("_tutorialTTActive", 1) == 1 ? true : false;
        _tutorialSnowballActive = PlayerPrefs.GetInt("_tutorialSnowballActive", 1) == 1 ? true : false;

        _tutorialSnowball.animation.enabled = false;

        _crossCountryLFlashRed.SetActive(false);
        _crossCountryRFlashRed.SetActive(false);
        _ccSuccessfullCounter = 0;

        _tutorialTT.SetActive(false);
        // Zero is the marker Update uses to stamp the time of the first twin-tip frame.
        _waitingForSwipeInputTimer = 0f;

        _numAddScore.animation[_numAddScore.animation.clip.name].time = 0;
        _numAddScore.animation[_numAddScore.animation.clip.name].speed = 0f;
        ShowSlalomTutorial(false, true);
        _pickupSnowballAnim[_pickupSnowballAnim.clip.name].speed = 0f;

		_gameManager = Support.FindObjectOfType< GameManager >();
        _crossCountryDefaultIndicatorColor = _crossCountryLIndicator.color;

        _numScore.UpdateTextBuffer("0");
        _numSnowballs.UpdateTextBuffer("0");

        _btnPause.SetHandler(OnPause);
        _btnContinue.SetHandler(OnContinue);
        _btnExit.SetHandler(OnExit);
        _btnRestart.SetHandler(OnRestart);
        _btnMute.SetHandler(OnMute);

        _pause.SetActive(false);
        _crossCountryLFlash.SetActive(false);
        _crossCountryRFlash.SetActive(false);
    }
    public void TutorialSnowballActive(bool __tutorialSnowballActive)
    {
        _tutorialSnowballActive = __tutorialSnowballActive;
    }
    /// <summary>
    /// With no snowballs the hint is hidden. Otherwise the clip's enabled flag serves as an
    /// already-showing guard, so repeated true calls neither restart the clip nor show the hider
    /// again; _tutorialSnowballActive can suppress the hint entirely.
    /// </summary>
    public void ShowSnowballTutorial(bool __show)
    {
        if (__show)
        {
            if (GameManager.Instance.snowBalls.GetSnowBallCount() <= 0)
            {
                _tutorialSnowBallHider.Hide();
                _tutorialSnowball.animation.enabled = false;
            }
            else if (_tutorialSnowballActive && !_tutorialSnowball.animation.enabled)
            {
                _tutorialSnowball.animation.enabled = true;
                _tutorialSnowball.animation[_tutorialSnowball.animation.clip.name].time = 0;
                _tutorialSnowBallHider.Show();
            }
        }
        else
        {
            _tutorialSnowBallHider.Hide();
            _tutorialSnowball.animation.enabled = false;
        }
    }
    /// <summary>
    /// Persists the tutorial flags so the next scene load sees which tutorials were switched off.
    /// </summary>
    private void OnDestroy()
    {
        PlayerPrefs.SetInt("_tutorialCCActive", _tutorialCCActive ? 1 : 0);
        PlayerPrefs.SetInt("_tutorialTTActive", _tutorialTTActive ? 1 : 0);
        PlayerPrefs.SetInt("_tutorialSnowballActive", _tutorialSnowballActive ? 1 : 0);
        PlayerPrefs.Save();
    }
    /// <summary>
    /// The mute state follows the pressed state of the button that fired the handler. It is then
    /// written back so the button shows the current state.
    /// </summary>
    private void OnMute()
    {
        AudioController.Mute = InputButton.current.down;
        _btnMute.down = AudioController.Mute;
    }
    private void OnRestart()
    {
        // The game stage is reset to 0 and the time scale restored to 1 before the reload, so the
        // reloaded level does not start frozen or at a later stage.
        AudioController.MuteMusic = false;

        EventDispatcher.SendEvent("SND_Pause_OFF");

        _pause.SetActive(false);
        Time.timeScale = 1;
        GameManager.startGameStage = 0; 

        LevelLoader.Load(Application.loadedLevel);
    }
    private void OnPause()
    {
        AudioController.MuteMusic = true;

        EventDispatcher.SendEvent("SND_Pause_ON");

        // Syncs the mute button so it shows the current mute state when the panel opens.
        _btnMute.down = AudioController.Mute;
        _pause.SetActive(true);
        // A time scale of 0 also freezes deltaTime and Time.timeSinceLevelLoad, so all HUD timers
        // stall while paused. Update still runs, however, so Escape is still read.
        Time.timeScale = 0;
    }
    private void OnContinue()
    {
        AudioController.MuteMusic = false;

        EventDispatcher.SendEvent("SND_Pause_OFF");

        _pause.SetActive(false);
        Time.timeScale = 1;
    }
    private void OnExit()
    {
        AudioController.MuteMusic = false;

        // Cancels the timed gameplay event, then reuses OnContinue to close the panel and restore
        // time before loading the main menu.
        EventManager.CancelTimedEvent("GAME", "GAMEPLAY");
        OnContinue();
        AudioController.SetMusicStateById("MENU");
        LevelLoader.Load("MainMenu");
    }
    void OnDisable()
    {
        // Ensures a HUD that is disabled while paused does not leave the music muted.
        AudioController.MuteMusic = false;
    }
   
    #endregion

    // Update is called once per frame
    void Update () 
    {		
        // Escape toggles behaviour: while paused (time scale 0) it exits to the menu, and
        // otherwise it pauses.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            if (Time.timeScale == 0)
            {
                OnExit();
            }
            else
            {
                OnPause();
            }
        }

        if (_currentHud == HUD.TwinTip)
        {
            // On the first twin-tip frame after Start, the timer is stamped with the current time
            // so the five-second idle count starts here.
            if (_waitingForSwipeInputTimer == 0f)
            {
                _waitingForSwipeInputTimer = Time.timeSinceLevelLoad;
            }

            // After five seconds with no gesture, the flag is set back on and the tutorial
            // reappears.
            if (_tutorialTTActive == false && (_waitingForSwipeInputTimer + 5f) < Time.timeSinceLevelLoad)
            {
                _tutorialTTActive = true;
                ShowTutorialTwinTip(_tutorialTTActive);
            }
        }
        
        
        // Everything below is the cross-country rhythm logic.
        if (_currentHud != HUD.CrossCountry)
		{
			return;
		}

        // Moves the speed needle clip toward length * _speed, using a step factor of max(|target −
        // current|, 1) * deltaTime * 5. For example, with length 2, _speed 0.5 and current time
        // 0.2, the target is 1 and the factor at 50 fps is 1 * 0.02 * 5 = 0.1, so the time moves
        // to 0.28.
        float tempAnimTime = _animSpeed[_animSpeed.clip.name].time;
        float tempSpeedTime = _animSpeed[_animSpeed.clip.name].length * _speed;
        float tempSpeed = Mathf.Max(Mathf.Abs((tempSpeedTime - tempAnimTime)), 1f);
        _animSpeed[_animSpeed.clip.name].time = Mathf.Lerp(tempAnimTime, tempSpeedTime, tempSpeed * Time.deltaTime * 5f);

        _speed = Mathf.Clamp(_speed, 0, 1);
        // Both slider speeds are zeroed every frame, so a slider advances only on frames where its
        // button is seen held below.
        _sliderAnimLeft[_sliderAnimLeft.clip.name].speed = 0f;
        _sliderAnimRight[_sliderAnimRight.clip.name].speed = 0f;
        // Hold scores show clip time in hundredths, floored: a time of 0.537 gives "53".
        _txtLeftHoldScore.UpdateTextBuffer((Mathf.FloorToInt(_sliderAnimLeft[_sliderAnimLeft.clip.name].time * 100f)).ToString());
        _txtRightHoldScore.UpdateTextBuffer((Mathf.FloorToInt(_sliderAnimRight[_sliderAnimRight.clip.name].time * 100f)).ToString());

        if (_slideStep == 1)
        {
            _crossCountryLFlash.SetActive(true);

            // Five seconds without a press re-enables the tutorial and resets the success count.
            if (_waitingForTouchInputTimer + 5f < Time.timeSinceLevelLoad)
            {
                _ccSuccessfullCounter = 0;
                _tutorialCCActive = true;
            }

            _tutorialCC.ShowLeftHold(_tutorialCCActive);
        }



        if (_slideStep == 1 || _slideStep == 2)
        {
            //'Left' button pressed?
            if (_btnCrossCountryL.down)
            {
                // Holding left refreshes the idle timer. A right press does not refresh it, but
                // the right release does.
                _waitingForTouchInputTimer = Time.timeSinceLevelLoad;

                _crossCountryLFlash.SetActive(false);

                if (!audio.isPlaying)
                {
                    audio.Play();
                }

                _slideStep = 2;
                _sliderAnimLeft[_sliderAnimLeft.clip.name].speed = 1f;

                // A negative clip time counts as too early: the progress bar takes the warning
                // color and the release hint is held back.
                if (_sliderAnimLeft[_sliderAnimLeft.clip.name].time < 0)
                {
                    _progressrenderer.sharedMaterial.color = _progressWarning;
                }
                else
                {
                    _progressrenderer.sharedMaterial.color = _progressOk;
                    _tutorialCC.ShowLeftRelease(_tutorialCCActive);
                }
            }
        }

        if (_slideStep == 2)
        {
            //Left is not pressed anymore or finished?
            if (!_btnCrossCountryL.down 
                || _sliderAnimLeft[_sliderAnimLeft.clip.name].time >= _sliderAnimLeft[_sliderAnimLeft.clip.name].length)
            {
                if (audio.isPlaying)
                {
                    audio.Stop();
                }

                //Did he miss this time?
                if (_sliderAnimLeft[_sliderAnimLeft.clip.name].time < 0f
                    || _sliderAnimLeft[_sliderAnimLeft.clip.name].time >= _sliderAnimLeft[_sliderAnimLeft.clip.name].length)
                {
                    //Ouch :<
                    EventDispatcher.SendEvent("SND_Fail_01");

                    _slideWaitTimer = Time.timeSinceLevelLoad;
                    _crossCountryLFlashRed.SetActive(true);
                    if (_character != null)
                    {
                        _character.SpeedUp(_sliderAnimLeft[_sliderAnimLeft.clip.name].time, false);
                    }
                    _slideStep = 3;
                }
                //If not, right side!
                else
                {
                    _ccSuccessfullCounter++;
                    EventDispatcher.SendEvent("SND_CCSuccess_01");

                    if (_character != null)
                    {
                        _character.SpeedUp(_sliderAnimLeft[_sliderAnimLeft.clip.name].time, true);
                    }
                    _slideStep = 4;

                    // A quick release (under 0.6 of clip time) after at least four successes turns
                    // the tutorial off. Unlike on the right side, the counter is not reset here.
                    if (_sliderAnimLeft[_sliderAnimLeft.clip.name].time < 0.6f && _ccSuccessfullCounter >= SHOW_TUTORIAL_COUNT)
                    {
                        _tutorialCCActive = false;
                    }
                }

                // Rewinds and freezes the left slider for the next turn.
                _sliderAnimLeft[_sliderAnimLeft.clip.name].time = 0f;
                _sliderAnimLeft[_sliderAnimLeft.clip.name].speed = 0f;
            }
        }

        if (_slideStep == 4)
        {
            _crossCountryRFlash.SetActive(true);

            // Only the flag is restored here; unlike step 1, the success counter is left alone.
            if (_waitingForTouchInputTimer + 5f < Time.timeSinceLevelLoad)
            {
                _tutorialCCActive = true;
            }

            _tutorialCC.ShowRightHold(_tutorialCCActive);
        }

        // Mirrors the left press logic for steps 4 and 5, except that the idle timer is not
        // refreshed on press.
        if (_slideStep == 4 || _slideStep == 5)
        {
            //'Right' button pressed?
            if (_btnCrossCountryR.down)
            {
                _crossCountryRFlash.SetActive(false);

                if (!audio.isPlaying)
                {
                    audio.Play();
                }

                _slideStep = 5;
                _sliderAnimRight[_sliderAnimRight.clip.name].speed = 1f;

                if (_sliderAnimRight[_sliderAnimRight.clip.name].time < 0)
                {
                    _progressrenderer.sharedMaterial.color = _progressWarning;
                }
                else
                {
                    _progressrenderer.sharedMaterial.color = _progressOk;
                    _tutorialCC.ShowRightRelease(_tutorialCCActive);
                }
            }
        }

        // The overrun test is not limited to step 5. However, the right clip only moves while its
        // button is held in step 4 or 5, and it is rewound to 0 after each turn.
        if ((_slideStep == 5 && !_btnCrossCountryR.down)
            || _sliderAnimRight[_sliderAnimRight.clip.name].time >= _sliderAnimRight[_sliderAnimRight.clip.name].length)
        {	
            _waitingForTouchInputTimer = Time.timeSinceLevelLoad;

            if (audio.isPlaying)
            {
                audio.Stop();
            }

			//Did he miss this time?
			if (_sliderAnimRight[_sliderAnimRight.clip.name].time < 0f
				|| _sliderAnimRight[_sliderAnimRight.clip.name].time >= _sliderAnimRight[_sliderAnimRight.clip.name].length)
			{
                EventDispatcher.SendEvent("SND_Fail_01");
                _slideWaitTimer = Time.timeSinceLevelLoad;
                _slideStep = 0;
                _crossCountryRFlashRed.SetActive(true);
                if (_character != null)
                {
                    _character.SpeedUp(_sliderAnimRight[_sliderAnimRight.clip.name].time, false);
                }
			
			}
			//If not, left side!
			else
			{
                _ccSuccessfullCounter++;
                EventDispatcher.SendEvent("SND_CCSuccess_01");
				
				if (_character != null)
				{
                    _character.SpeedUp(_sliderAnimRight[_sliderAnimRight.clip.name].time, true);
				}
				_slideStep = 1;

                if (_sliderAnimRight[_sliderAnimRight.clip.name].time < 0.6f && _ccSuccessfullCounter >= SHOW_TUTORIAL_COUNT)
                {
                    _ccSuccessfullCounter = 0;
                    _tutorialCCActive = false;
                }
			}
			
			_sliderAnimRight[_sliderAnimRight.clip.name].time = 0f;
			_sliderAnimRight[_sliderAnimRight.clip.name].speed = 0f;
        }
		
		// Each pause state advances by one once the wait has passed: 3 becomes 4 (right side) and
		// 0 becomes 1 (left side). The idle timer is stamped so the tutorial timeout starts
		// afresh.
		if (_slideStep == 0 || _slideStep == 3)
		{			
			if (_slideWaitTimer + _SlideWaitTime < Time.timeSinceLevelLoad)
			{
                _waitingForTouchInputTimer = Time.timeSinceLevelLoad;
				_slideStep ++;
			}		
		}
    }
    #endregion  

    #region SlalomTutorial
    /// <summary>
    /// Activates or hides the slalom hint; when shown, it plays the swipe-left or swipe-right clip
    /// by name.
    /// </summary>
    public static void ShowSlalomTutorial(bool _show, bool __showLeft = true)
    {
        Instance._slalomTutorial.SetActive(_show);
        if (_show)
        {
            if (__showLeft)
            {
                Instance._slalomTutorial.animation.Play("SwipeLeft");
            }
            else
            {
                Instance._slalomTutorial.animation.Play("SwipeRight");
            }
        }
    }
    #endregion
    
    #region UI

    /// <summary>
    /// The points sound is sent even when the score text is missing. A positive increment rewinds
    /// the +N clip and sets its speed to 1, since Start froze it at 0; a zero or negative increment
    /// only updates the total.
    /// </summary>
    public static void UpdateScore(int __score, int __addedScore)
    {
        EventDispatcher.SendEvent("SND_AddPoints");

        if (Instance._numScore != null)
        {
            if (__addedScore > 0)
            {
                Instance._numAddScore.UpdateTextBuffer("+" + __addedScore.ToString());
                Instance._numAddScore.animation[Instance._numAddScore.animation.clip.name].time = 0f;
                Instance._numAddScore.animation[Instance._numAddScore.animation.clip.name].speed = 1f;
            }
            Instance._numScore.UpdateTextBuffer(__score.ToString());
        }
    }
    /// <summary>
    /// Only the count text is null-checked; both pickup clips are rewound and played regardless,
    /// with the icon clip at double speed.
    /// </summary>
    public static void UpdateSnowballs(int __snowBalls)
    {
        if (Instance._numSnowballs != null)
        {
            Instance._numSnowballs.UpdateTextBuffer(__snowBalls.ToString());
        }

        Instance._pickupSnowballAnim[Instance._pickupSnowballAnim.clip.name].time = 0;
        Instance._pickupSnowballAnim[Instance._pickupSnowballAnim.clip.name].speed = 2;
        Instance._pickupSnowballAnim.Play();

        Instance._snowballPickup.animation[Instance._snowballPickup.animation.clip.name].time = 0f;
        Instance._snowballPickup.animation[Instance._snowballPickup.animation.clip.name].speed = 1f;
        Instance._snowballPickup.Play();
    }
    #endregion
}
