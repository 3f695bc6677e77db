/*
 * Pops a snowball-throwing figure up from its start position, has it laugh, throw its ball and
 * drop back, all as a sequence of game actions run from Update. While it is up and before it
 * throws, Hit cancels the sequence and sends it back down faster. Hit also plays a sound, shows a
 * hit sprite frame and hides the snowball tutorial.
 */
using UnityEngine;

public class Snowballer : MonoBehaviour {

	public float jumpDistance;
	public CrossCountrySnowBall ball;

    [SerializeField]
    private SpriteImage _characterSprite;

    [SerializeField]
    private SpriteImage _characterArmSprite;
    

    private readonly GameActionManager actionManager = new GameActionManager();
	private bool isAvailable = true;
	public bool hit;
	public bool canBeHit;

    public Vector3 originalPosition;

    private float readyForThrowTime = 2f;

	public bool IsAvalaible { get { return isAvailable; } }

	void Awake()
	{
		// Start point for every move; the raised spot is jumpDistance along transform.up from
		// here.
		originalPosition = transform.position;
		renderer.enabled = false;
    }

    public void Initialize()
    {
    
    }

	public void JumpUp()
	{
        SingletonMonoBehaviour<GameHUD>.Instance.ShowSnowballTutorial(true);
		isAvailable = false;
		canBeHit = true;
		// The figure rises over 1 s, laughs, waits 1.4 s, throws, waits 1 s and sinks back over 1
		// s.
		actionManager.AddAction(new MoveGameAction(this, false, 1f));
		actionManager.AddAction(new LaughSnowBallGameAction(this));
		actionManager.AddAction(new WaitGameAction(1.4f));
		actionManager.AddAction(new ThrowSnowBallGameAction(this));
		actionManager.AddAction(new WaitGameAction(1f));
		actionManager.AddAction(new MoveGameAction(this, true, 1f));
	}

	void Update()
	{
		actionManager.Update();
	}

	public void Hit()
	{
		// canBeHit is true from JumpUp until the throw or the return move starts.
		if (canBeHit)
		{
			actionManager.ClearActionQueue(true);
			actionManager.AddAction(new WaitGameAction(1f));
			// Speed 3 makes the retreat take about a third of a second.
			actionManager.AddAction(new MoveGameAction(this, true, 3f));
            EventDispatcher.SendEvent("SND_BratHitBySnowball");

		    if (_characterSprite != null)
		    {
                _characterSprite.SetFrame(3);
		    }
            SingletonMonoBehaviour<GameHUD>.Instance.TutorialSnowballActive(false);
            SingletonMonoBehaviour<GameHUD>.Instance.ShowSnowballTutorial(false);
        }
	}

	void OnDrawGizmosSelected()
	{
		Gizmos.DrawWireSphere(transform.position + transform.up * jumpDistance, 0.5f);
	}

	#region Actions

    public class MoveGameAction : GameAction
    {
        private Snowballer snowballer;
        private float moveLerpValue;
        private float smoothStepValue;
        private bool reverse;
        private float speed = 1;

        public MoveGameAction(Snowballer snowballer, bool reverse = false, float speed = 1)
        {
            this.snowballer = snowballer;
            this.reverse = reverse;
            this.speed = speed;
        }

        public override void BeginAction()
        {
            if (reverse)
            {
                snowballer.canBeHit = false;
            }
            base.BeginAction();
        }

        public override void Update()
        {
            // Progress grows by speed per second, and the action completes at 1, so a move lasts 1
            // / speed seconds. Reverse lerps from the raised spot back to originalPosition.
            smoothStepValue += Time.deltaTime * speed;
            moveLerpValue = reverse ? Mathf.SmoothStep(1, 0, smoothStepValue) : Mathf.SmoothStep(0, 1, smoothStepValue);
            snowballer.transform.position = Vector3.Lerp(snowballer.originalPosition, snowballer.originalPosition + snowballer.transform.up * snowballer.jumpDistance, moveLerpValue);
            if (smoothStepValue >= 1)
                isComplete = true;
        }
    }

    public class ThrowSnowBallGameAction : GameAction
    {
        private Snowballer snowballer;

        public ThrowSnowBallGameAction(Snowballer snowballer)
        {
            this.snowballer = snowballer;
        }

        /// <summary>
        /// Throws in BeginAction and completes on its first Update, so it is an instant step in the
        /// queue.
        /// </summary>
        public override void BeginAction()
        {
            snowballer.ball.Throw();
            snowballer.canBeHit = false;
            snowballer._characterSprite.SetFrame(2);
            EventDispatcher.SendEvent("SND_BrattThrowSnowball");
        }

        public override void Update()
        {
            isComplete = true;
        }
    }

    public class LaughSnowBallGameAction : GameAction
    {
        private Snowballer snowballer;

        public LaughSnowBallGameAction(Snowballer snowballer)
        {
            this.snowballer = snowballer;
        }

        public override void BeginAction()
        {
            EventDispatcher.SendEvent("SND_BrattLaughter");
        }

        /// <summary>
        /// Completes on its first Update, so the laugh only sends its sound.
        /// </summary>
        public override void Update()
        {
            isComplete = true;
        }
    }
    #endregion
}
