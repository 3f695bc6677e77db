/*
 * Drives the ski jump character through a queue of game actions. Start adds a ramp action and an
 * airborne action. The first collision after canLand is set clears the queue and adds a landing
 * action and a judging action. Recognized gestures are matched against six template lists and
 * stored as a pending trick, which the airborne action consumes each frame to count tricks, raise
 * an animator pose and play a legacy clip. FixedUpdate advances the queue and adds a steady
 * downward force. SkiJumpGameStage reads the public flags and trick counters for the camera and
 * the final rating.
 */
using System.Collections.Generic;
using UnityEngine;
using Random = System.Random;

public class SkiJumpCharacter : MonoBehaviour {

	public Transform CowModel;

	public Animator animator;

	/// <summary>
	/// Set by the airborne action after more than two seconds in the air; it gates both
	/// LandingStabilizer and the landing collision.
	/// </summary>
	public bool canLand;
	public bool isInAir;
	public bool hasLanded;
	/// <summary>
	/// Decided once at the landing collision: true only if no legacy trick animation was still
	/// playing at that moment.
	/// </summary>
	public bool successFulLanding;
	/// <summary>
	/// Set when judging starts; SkiJumpGameStage then stops following the character and moves the
	/// camera to its final view.
	/// </summary>
	public bool readyForJudgess;
	/// <summary>
	/// Counts every trick gesture consumed while airborne, repeats included.
	/// </summary>
	public int nrOfTricks;
	public enum Tricks
	{
		None,
		L,
		I,
		T,
		A,
		G,
		O,
	}

    [SerializeField]
    private Animation _animation;

    [SerializeField]
    private AnimationClip _resetClip;
    

    [SerializeField]
    private PointCloudRegognizer _recognizer;

    [SerializeField] 
    private List<PointCloudGestureTemplate> _gestureL; 

    [SerializeField] 
    private List<PointCloudGestureTemplate> _gestureI;  

    [SerializeField] 
    private List<PointCloudGestureTemplate> _gestureT;  

    [SerializeField] 
    private List<PointCloudGestureTemplate> _gestureA;  

    [SerializeField] 
    private List<PointCloudGestureTemplate> _gestureG;  

    [SerializeField] 
    private List<PointCloudGestureTemplate> _gestureO;

    private PointCloudGestureTemplate _lastGesture;
    /// <summary>
    /// Pending trick written by OnGesture and reset to None by the airborne action right after
    /// reading it, so each gesture is counted once.
    /// </summary>
    private Tricks _lastTrick;

    /// <summary>
    /// Holds each trick at most once; its count becomes the first judge rating.
    /// </summary>
    public List<Tricks> nrOfDifferentTricks = new List<Tricks>();

    private readonly GameActionManager actionManager = new GameActionManager();

    void Start()
    {
        actionManager.AddAction(new SkiRampGameAction(this));
        actionManager.AddAction(new SkiAirBorneGameAction(this));

        _recognizer.OnGesture += OnGesture;
    }


    /// <summary>
    /// The template is looked up in the L, I, T, A, G, O lists in that order, and the first list
    /// that contains it wins. A template found in none of them leaves the pending trick unchanged.
    /// </summary>
    private void OnGesture(PointCloudGesture __gesture)
    {
        PointCloudGestureTemplate recognizedGesture = __gesture.RecognizedTemplate; 
        if (_gestureL.Contains(recognizedGesture))
        {
            _lastTrick = Tricks.L;
        }
        else if(_gestureI.Contains(recognizedGesture))
        {
            _lastTrick = Tricks.I;
        }
        else if (_gestureT.Contains(recognizedGesture))
        {
            _lastTrick = Tricks.T;
        }
        else if (_gestureA.Contains(recognizedGesture))
        {
            _lastTrick = Tricks.A;
        }
        else if (_gestureG.Contains(recognizedGesture))
        {
            _lastTrick = Tricks.G;
        }
        else if (_gestureO.Contains(recognizedGesture))
        {
            _lastTrick = Tricks.O;
        }
        _lastGesture = recognizedGesture;
    }

    /// <summary>
    /// Ramp push per speed level, indexed by finalSpeedIndex, so that index must lie in 0..4. For
    /// example, index 2 gives 200 * deltaTime per tick.
    /// </summary>
    public static float[] speed = new float[] {50, 100, 200, 220, 300};

	void FixedUpdate()
	{
        actionManager.Update();

        // Inside FixedUpdate, Time.deltaTime returns the fixed timestep, so this push is the same
        // on every physics step.
        rigidbody2D.AddForce(Vector3.down * 100 * Time.deltaTime);
	}

    void OnGUI()
    {
    } 

	void Update()
	{

	}

    /// <summary>
    /// Acts only once canLand is set. It casts 2 units along the character's down direction against
    /// layer 18 alone and locks physics rotation. It then turns the up vector toward the hit normal
    /// at 4 * deltaTime per call, so the skis settle onto the slope.
    /// </summary>
    public void LandingStabilizer()
    {
        if (canLand)
        {
            var result = Physics2D.Raycast(transform.position, -transform.up, 2, 1 << 18);
            rigidbody2D.fixedAngle = true;
            Debug.DrawRay(result.point, result.normal, Color.blue);

            transform.up = Vector3.Lerp(transform.up, result.normal, Time.deltaTime*4);

            Debug.DrawRay(transform.position, -transform.up*2, Color.red);
        }
    }

	void OnCollisionEnter2D(Collision2D collision)
	{
		if (canLand && !hasLanded)
		{
			// Clears the queued actions before the landing pair is added; hasLanded below keeps
			// later collisions from repeating this.
			actionManager.ClearActionQueue(true);
            // A trick clip still playing on contact makes the landing a failed one.
            if(!_animation.isPlaying)
                successFulLanding = true;
			actionManager.AddAction(new SkiLandedGameAction(this));
		    actionManager.AddAction(new SkiLandedRateGameAction(this));
            hasLanded = true;
		}
	}

	#region Actions
    /// <summary>
    /// Ramp phase: pushes along the character's -right on each tick and completes once x drops
    /// below 57.
    /// </summary>
    public class SkiRampGameAction : GameAction
    {
        private SkiJumpCharacter character;
        private Vector3 goToRotation;

        public SkiRampGameAction(SkiJumpCharacter character)
        {
            this.character = character;
        }

        public override void BeginAction()
        {
            base.BeginAction();
            goToRotation = character.transform.up;
        }

        public override void Update()
        {
			character.rigidbody2D.AddForce(-character.transform.right * speed[GameManager.Instance.finalSpeedIndex] * Time.deltaTime);
            if (character.transform.position.x < 57)
                isComplete = true;
        }
    }

    /// <summary>
    /// Airborne phase: turns the pending trick into counters, HUD effects, animator poses and clip
    /// playback, and after two seconds allows landing.
    /// </summary>
    public class SkiAirBorneGameAction : GameAction
    {
        private SkiJumpCharacter character;
        /// <summary>
        /// Clip now playing for a trick, or null when none is.
        /// </summary>
        private AnimationClip _lastTrick;
        /// <summary>
        /// Clip queued to play next; each consumed trick sets it, and it is cleared once the clip
        /// starts.
        /// </summary>
        private AnimationClip _endTrick;
        /// <summary>
        /// Seconds spent airborne.
        /// </summary>
        float timer;
        /// <summary>
        /// Trick whose animator pose is raised when the queued clip starts.
        /// </summary>
        private Tricks _nextTrick;

        private readonly GameActionManager trickManager = new GameActionManager();


        public SkiAirBorneGameAction(SkiJumpCharacter character)
        {
            this.character = character;
        }

        public override void BeginAction()
        {
            // Locks physics rotation for the flight so that LandingStabilizer can steer
            // orientation by hand.
            character.rigidbody2D.fixedAngle = true;
            character.isInAir = true;
            character.animator.SetBool("InAir", true);
            EventDispatcher.SendEvent("SND_JumpStart");
			GameHUD.ShowTutorialTwinTip(true);
        }

        public override void Update()
        {
            // Each case does the same bookkeeping for its letter. It queues the reset clip,
            // remembers the trick for its pose, shows its HUD effect, records it once in
            // nrOfDifferentTricks and increments nrOfTricks. Several gestures during one clip each
            // count, but only the last one chooses the pose.
            switch (character._lastTrick)
            {
                case Tricks.L:
                    _endTrick = character._resetClip;
                    _nextTrick = Tricks.L;
                    GameHUD.ShowGestureFX(GameHUD.GestureFX.L);
                    if (!character.nrOfDifferentTricks.Contains(character._lastTrick))
                    {
                        character.nrOfDifferentTricks.Add(character._lastTrick);
                    }
                    character.nrOfTricks++;
                    break;
                case Tricks.I:
                    _endTrick = character._resetClip;
                    _nextTrick = Tricks.I;
                    GameHUD.ShowGestureFX(GameHUD.GestureFX.I);
                    if (!character.nrOfDifferentTricks.Contains(character._lastTrick))
                    {
                        character.nrOfDifferentTricks.Add(character._lastTrick);
                    }
                    character.nrOfTricks++;
                    break;
                case Tricks.T:
                    _endTrick = character._resetClip;
                    _nextTrick = Tricks.T;
                    GameHUD.ShowGestureFX(GameHUD.GestureFX.T);
                    if (!character.nrOfDifferentTricks.Contains(character._lastTrick))
                    {
                        character.nrOfDifferentTricks.Add(character._lastTrick);
                    }
                    character.nrOfTricks++;
                    break;
                case Tricks.A:
                    _endTrick = character._resetClip;
                    _nextTrick = Tricks.A;
                    GameHUD.ShowGestureFX(GameHUD.GestureFX.A);
                    if (!character.nrOfDifferentTricks.Contains(character._lastTrick))
                    {
                        character.nrOfDifferentTricks.Add(character._lastTrick);
                    }
                    character.nrOfTricks++;
                    break;
                case Tricks.G:
                    _endTrick = character._resetClip;
                    _nextTrick = Tricks.G;
                    GameHUD.ShowGestureFX(GameHUD.GestureFX.G);
                    if (!character.nrOfDifferentTricks.Contains(character._lastTrick))
                    {
                        character.nrOfDifferentTricks.Add(character._lastTrick);
                    }
                    character.nrOfTricks++;
                    break;
                case Tricks.O:
                    _endTrick = character._resetClip;
                    _nextTrick = Tricks.O;
                    GameHUD.ShowGestureFX(GameHUD.GestureFX.O);
                    if (!character.nrOfDifferentTricks.Contains(character._lastTrick))
                    {
                        character.nrOfDifferentTricks.Add(character._lastTrick);
                    }
                    character.nrOfTricks++;
                    break;
                default:
                    break;
            }

            // Consumes the pending trick so the next frame does not count it again.
            character._lastTrick = Tricks.None;


            // When the playing clip ends, the trick earns 100 points and all six pose flags are
            // lowered.
            if (_lastTrick != null && !character._animation.IsPlaying(_lastTrick.name))
            {
                _lastTrick = null;
    	        GameManager.Instance.AddToScore(100);
                character.animator.SetBool("AirPose1", false);
                character.animator.SetBool("AirPose2", false);
                character.animator.SetBool("AirPose3", false);
                character.animator.SetBool("AirPose4", false);
                character.animator.SetBool("AirPose5", false);
                character.animator.SetBool("AirPose6", false);
            }

            // A queued clip starts only when none is playing, so a trick made mid-clip waits until
            // the current clip finishes. For example, an L gesture raises AirPose1, sends
            // SND_Trick1 and plays the reset clip.
            if (_lastTrick == null && _endTrick != null)
            {
                int a = UnityEngine.Random.Range(0, 6);
                switch (_nextTrick)
                {
                    case Tricks.L:
                        character.animator.SetBool("AirPose1", true);
                        EventDispatcher.SendEvent("SND_Trick1");
                        break;
                    case Tricks.I:
                        character.animator.SetBool("AirPose2", true);
                        EventDispatcher.SendEvent("SND_Trick2");
                        break;
                    case Tricks.T:
                        character.animator.SetBool("AirPose3", true);
                        EventDispatcher.SendEvent("SND_Trick3");
                        break;
                    case Tricks.A:
                        character.animator.SetBool("AirPose4", true);
                        EventDispatcher.SendEvent("SND_Trick4");
                        break;
                    case Tricks.G:
                        character.animator.SetBool("AirPose5", true);
                        EventDispatcher.SendEvent("SND_Trick5");
                        break;
                    case Tricks.O:
                        character.animator.SetBool("AirPose6", true);
                        EventDispatcher.SendEvent("SND_Trick6");
                        break;
                }
                character._animation.Play(_endTrick.name);
                _lastTrick = _endTrick;
                _endTrick = null;
            }
            
            base.Update();

            trickManager.Update();

            // The timer is checked before it is advanced, so landing opens on the first frame
            // after more than two seconds airborne.
            if (timer > 2)
            {
                character.canLand = true;
            }
            timer += Time.deltaTime;

            // Does nothing until canLand is true.
            character.LandingStabilizer();
        }

        /// <summary>
        /// Flips the model's local Y rotation from 0 to 180 degrees and back, then adds 100 points.
        /// </summary>
        public class SomersaultTrickAction : GameAction
        {
            private SkiAirBorneGameAction parent;
            private float timer;
            private int stage;

            public SomersaultTrickAction(SkiAirBorneGameAction parent)
            {
                this.parent = parent;
            }
        
            public override void Update()
            {
                // In stage 0 the timer grows by 2 * deltaTime per frame, so the half turn takes
                // about 0.5 s before the timer resets.
                if (stage == 0)
                {
                    parent.character.CowModel.transform.localRotation = Quaternion.Slerp(Quaternion.Euler(new Vector3(0, 0, 0)),
                            Quaternion.Euler(new Vector3(0, 180, 0)),
                            timer);
                    if (timer > 1)
                    {
                        stage = 1;
                        timer = 0;
                    }
                }
                else if (stage == 1)
                {
                    // Stage 1 adds deltaTime here plus 2 * deltaTime below, so the turn back takes
                    // about 1/3 s.
                    parent.character.CowModel.transform.localRotation = Quaternion.Slerp(Quaternion.Euler(new Vector3(0, 180, 0)),
                            Quaternion.Euler(new Vector3(0, 0, 0)),
                            timer);
                    timer += Time.deltaTime;
                    if (timer > 1)
                    {
                        isComplete = true;
                        GameManager.Instance.AddToScore(100);
                    }
                        
                }

                timer += Time.deltaTime*2;
            }
        }
    }
    
    /// <summary>
    /// Landing phase; BeginAction picks the landing or the fall animation from successFulLanding.
    /// </summary>
    public class SkiLandedGameAction : GameAction
    {
        private SkiJumpCharacter character;
        private float animTimer;
        private float timeMultiplier = 1;

        public SkiLandedGameAction(SkiJumpCharacter character)
        {
            this.character = character;
        }

        public override void BeginAction()
        {
			GameHUD.ShowTutorialTwinTip(false);
            if (character.successFulLanding)
            {
                character.animator.SetBool("Landing", true);
                EventDispatcher.SendEvent("SND_Land");
            }
            else
            {
                character.animator.SetTrigger("Fall");
                EventDispatcher.SendEvent("SND_JumpFail");
                character._animation.Stop();
                character._animation.transform.localEulerAngles = Vector3.zero;
                // On a fall, the legacy animation is stopped and its transform is returned to a
                // fixed local pose.
                character._animation.transform.localPosition = new Vector3(0.5249764f, 0.0935991f, 0f);
                
            }
            base.BeginAction();
        }

        public override void Update()
        {
            character.LandingStabilizer();

            timeMultiplier = Mathf.Max(timeMultiplier - Time.deltaTime, 0);
            
            // Completes once the character has slid past x = 0.
            if (character.transform.position.x < 0)
            {
                isComplete = true;
            }

            // A small constant push toward -x keeps the character sliding.
            character.rigidbody2D.AddForce(new Vector3(-1, 0, 0) * 10.0f * Time.deltaTime);
            base.Update();
        }
    }

    /// <summary>
    /// Judging phase: a countdown of about 4 seconds that rates the jump in its second half and
    /// then shows the score dialog.
    /// </summary>
    public class SkiLandedRateGameAction : GameAction
    {
        private SkiJumpCharacter character;
        private bool _judgeVotes;
	    /// <summary>
	    /// Seconds left; it drops by deltaTime on each Update.
	    /// </summary>
	    private float counter = 4;

        public SkiLandedRateGameAction(SkiJumpCharacter character)
        {
            this.character = character;
        }

        public override void BeginAction()
        {
            character.animator.SetBool("Idle", true);
            character.readyForJudgess = true;
            base.BeginAction();
        }

        public override void Update()
        {
            character.rigidbody2D.drag = 1;
	        // Below 0, after about 4 s, the dialog opens. Between 0 and 2 s, RateJump runs every
	        // frame, and its jumpRated guard scores only the first call.
	        if (counter < 0)
	        {
                isComplete = true;
                // Reset to 0 before the dialog offers a reload or the menu.
                GameManager.startGameStage = 0;
		        GameHUD.Show(false);

                EventDispatcher.SendEvent("SND_ShowEndScore");
                DialogShowScore.Create(GameManager.Instance.score, OnAfterScoreContinue, OnAfterScoreExit);
	        }
	        else if (counter < 2)
	        {
	            _judgeVotes = true;
                (GameManager.Instance.skiJumpGameStage as SkiJumpGameStage).RateJump();
	        }

	        counter -= Time.deltaTime;
        }

       public void OnAfterScoreContinue()
       {
            // Continue reloads the current scene through LevelLoader; Exit loads MainMenu.
            LevelLoader.Load(Application.loadedLevel);
       }

       public void OnAfterScoreExit()
       {
           LevelLoader.Load("MainMenu");
       }


    }
	#endregion

}
