/*
 * Moves the slalom character along its local -x axis while IsMoving is set, at a speed that grows
 * up to maxSpeed. It also steers the character sideways along world z between two limits fixed in
 * Awake. A turn, from the A/D keys or a call to Turn, replaces the single current action with a
 * CowTurn. The CowTurn slides z toward the chosen limit, leans one way and then the other, and
 * clears itself 0.25 s after arriving. With no action, the rotation eases back to identity, and
 * the sideways speed per frame drives the animator's SlalomDirection value.
 */
using System.Collections;
using UnityEngine;
public class SlalomCharacter : MonoBehaviour
{
    private interface IExecuteAction
    {
        void ExecuteAction(SlalomCharacter character);
    }

    public enum TurnDirection
    {
        Left, Right,
    }

    #region Members
    /// <summary>
    /// World z limits, set in Awake by adding the local offsets below to the starting z.
    /// </summary>
    [HideInInspector] public float maxTurnLocWorld;
    [HideInInspector] public float minTurnLocWorld;
    public float maxTurnLocation;
    public float minTurnLocation;

    public ParticleSystem particle;

    private float speed;

    /// <summary>
    /// Current turn, or null; only one runs at a time, and a new Turn replaces it.
    /// </summary>
    private IExecuteAction ExecuteAction;
    private float deltaZlocation, prevZlocation;
    private float turnAmount;
    private bool isMoving;

    public float straigtenUpTime = 3.0f;

    public float minSpeed = 0.2f;
    public float maxSpeed = 5.0f;
    public float speedIncrement = 0.3f;

    public Animator animator;
    #endregion

    #region Properties
    public bool IsMoving
    {
        get
        {
            return isMoving;
        }

        set
        {
            isMoving = value;
            animator.SetBool("IsMoving", value);
        }
    }
    #endregion

    #region Constructors
    
    /// <summary>
    /// Script that controls the ingame player
    /// </summary>
    private void Awake() {
        maxTurnLocWorld = transform.position.z + maxTurnLocation;
        minTurnLocWorld = transform.position.z + minTurnLocation;
        prevZlocation = transform.position.z;
    }

    #endregion

    private void Start()
    {
    }

    #region Actions

    public void Turn(float force, TurnDirection direction)
    {
        EventDispatcher.SendEvent("SND_SnowSlide");
        ExecuteAction = new CowTurn(direction, this, force);
        // The snow spray is placed and rotated on the side that matches the turn.
        if (direction == TurnDirection.Left)
        {
            particle.transform.localRotation = Quaternion.Euler(-25,0,0);
            particle.transform.localPosition = new Vector3(0,-0.75f,0.12f);
        }
        else
        {
            particle.transform.localRotation = Quaternion.Euler(-25, 180, 180);
            particle.transform.localPosition = new Vector3(0, -0.75f, -0.12f);
        }
        StartCoroutine(RunSnowSpread());
    }

    /// <summary>
    /// Emits snow for half a second per turn.
    /// </summary>
    private IEnumerator RunSnowSpread()
    {
        particle.Play();
        particle.enableEmission = true;
        yield return new WaitForSeconds(0.5f);
        particle.enableEmission = false;
        particle.Stop();
    }

    public void FreeUpActions()
    {
        ExecuteAction = null;
    }

    public void StartSlalom()
    {
        animator.SetBool("SlalomStart", true);
    }
    #endregion

    private class CowTurn : IExecuteAction
    {
        private int stage;
        private float force;
        private TurnDirection turnDirection;
        private float lerpTime;
        private float destination;

        private Quaternion desiredRotation = Quaternion.identity;
        private float rotationForce = 3;

        private Quaternion skiDirection = Quaternion.identity;
        private Quaternion otherDirection = Quaternion.identity;

        private float stage1Timer;

        public CowTurn(TurnDirection turnDirection, SlalomCharacter character, float force)
        {
            this.turnDirection = turnDirection;
            this.force = force;

            switch (turnDirection)
            {
                // Left heads for the max limit while first leaning to +18 degrees on Y, then
                // swings to -18; Right mirrors this.
                case TurnDirection.Left:
                    destination = character.maxTurnLocWorld;
                    skiDirection = character.rightTurnQ;
                    otherDirection = character.leftTurnQ;
                    break;

                case TurnDirection.Right:
                    destination = character.minTurnLocWorld;
                    skiDirection = character.leftTurnQ;
                    otherDirection = character.rightTurnQ;
                    break;
            }
        }

        public TurnDirection TurnDirection
        {
            get
            {
                return turnDirection;
            }
        }

        public void ExecuteAction(SlalomCharacter character)
        {
            // lerpTime rises by 0.2 per second. With force 2, the smoothstep input reaches 1 after
            // 2.5 s, when z lands on the destination.
            lerpTime = Mathf.Clamp01(lerpTime + Time.deltaTime * 0.2f);
            character.transform.position = new Vector3(character.transform.position.x, 
                                                       character.transform.position.y, 
                                                       Mathf.Lerp(character.transform.position.z, destination, Mathf.SmoothStep(0, 1, lerpTime*force)));

            if (stage == 0)
            {
                // Within 1 unit of the limit, the turn switches to its counter-lean stage.
                if (Mathf.Abs((character.transform.position.z - destination)) < 1f)
                {
                    stage = 1;
                }
            }

            if (stage == 0)
            {
                desiredRotation = skiDirection;
            }

            if (stage == 1)
            {
                desiredRotation = otherDirection;

                rotationForce = 4;

                stage1Timer += Time.deltaTime;
                if (stage1Timer > 0.25f)
                {
                    character.FreeUpActions();
                }
            }
         
            // The lerp factor is (force + rotationForce) * deltaTime. For force 2 that is 5 *
            // deltaTime while approaching and 6 * deltaTime in stage 1.
            character.transform.rotation = Quaternion.Lerp(character.transform.rotation, desiredRotation,(force + rotationForce)*Time.deltaTime);
        }
    }

    #region Update Logic

    private void Update()
    {
        if (IsMoving)
        {
            if (Input.GetKeyDown(KeyCode.A))
            {
                Turn(2.0f, TurnDirection.Left);
            }

            if (Input.GetKeyDown(KeyCode.D))
            {
                Turn(2.0f, TurnDirection.Right);
            }


            if (ExecuteAction != null)
            {
                ExecuteAction.ExecuteAction(this);
            }
            else
            {
                StraigenUp();
            }

            // Translate uses local space, so the current lean tilts the direction of travel.
            transform.Translate(new Vector3(-speed * Time.deltaTime, 0, 0));
            // Speed starts at 0 and is clamped to minSpeed on the first frame. At 0.3 per second
            // it climbs from 0.2 to 5.0 in 16 s.
            speed = Mathf.Clamp(speed + Time.deltaTime * speedIncrement, minSpeed, maxSpeed);

            SetTurnAnimation();
        }
    }

    void SetTurnAnimation()
    {
        deltaZlocation = transform.position.z - prevZlocation;
        prevZlocation = transform.position.z;

        // The frame's z change is scaled by deltaTime * 1000 and clamped to ±1, then smoothed at 5
        // * deltaTime. For example, 0.05 units in 0.02 s gives 1.
        float targetTurn = Mathf.Clamp(deltaZlocation * Time.deltaTime * 1000, -1, 1);
        turnAmount = Mathf.Lerp(turnAmount, targetTurn, Time.deltaTime * 5);

        animator.SetFloat("SlalomDirection", turnAmount);
    }

    private void StraigenUp()
    {
        // Runs only while no turn action is active.
        transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.identity, Time.deltaTime * straigtenUpTime);
    }

    #endregion
    private Quaternion leftTurnQ = Quaternion.Euler(new Vector3(0, -18, 0));
    private Quaternion rightTurnQ = Quaternion.Euler(new Vector3(0, 18, 0));

    /// <summary>
    /// Shows the turn limits in editor
    /// </summary>
    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.green;
        // The markers sit at x = 0 and y = 0, not at the character's x and y.
        Gizmos.DrawSphere(new Vector3(0, 0, transform.position.z + maxTurnLocation), 0.2f);
        Gizmos.DrawSphere(new Vector3(0, 0, transform.position.z + minTurnLocation), 0.2f);
    }
}
