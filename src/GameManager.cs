using UnityEngine;

/// <summary>
/// The start of the game level. It plays the stages in order (slalom, cross-country, ski jump) from
/// startGameStage, moves on when a stage is completed, and runs what the stages share: the score,
/// the snowballs picked up on the way, and the snowballers, which jump up as the player comes near
/// and are hit by a tap on them while they can be hit (a snowball is spent).
/// A slalom or cross-country run is completed when the player has gone its length along -x.
/// </summary>
public class GameManager : SingletonMonoBehaviour<GameManager>
{
	/// <summary>
	/// The stage the level starts at; static, so it is kept across level loads.
	/// </summary>
	public static int startGameStage = 0;

	public GameStage[] stages;
	public GameStage slalomGameStage;
	public GameStage crossCountryGameStage;
	public GameStage skiJumpGameStage;

	public SlalomCharacter slalomCharacter;
	public CrossCountryCharacter crossCountryCharacter;
	private float slalomCountdown = 3f;
	public float slalomLength = 60f;
	public float crossCountryLength = 60f;

	public Snowballer[] snowballers;
	private float snowballerRange = 12f;
	public GameObject[] snowballPickups;
	private float pickupRadius = 1f;
	private float hitRadius = 60f;
	private int hitScore = 100;

	public SnowBalls snowBalls = new SnowBalls();
	public int score;
	public int finalSpeedIndex;

	private int currentStage = -1;
	private float stageStartTime;
	private float stageStartX;

	[System.Serializable]
	public class SnowBalls
	{
		[SerializeField] private int count;

		public int GetSnowBallCount()
		{
			return count;
		}

		public void Add(int __amount)
		{
			count += __amount;
			GameHUD.UpdateSnowballs(count);
		}
	}

	private void Start()
	{
		EventManager.StartTimedEvent("GAME", "GAMEPLAY");
	}

	public void AddToScore(int __score)
	{
		score += __score;
		GameHUD.UpdateScore(score, __score);
	}

	/// <summary>
	/// The first stage starts on the first frame, after every Start in the level has run.
	/// </summary>
	private void Update()
	{
		if (currentStage < 0)
		{
			StartStage(startGameStage);
			return;
		}

		GameStage stage = stages[currentStage];
		if (stage.IsCompleted)
		{
			if (currentStage + 1 < stages.Length)
			{
				stage.DenitializeStage();
				StartStage(currentStage + 1);
			}
			return;
		}

		if (stage == slalomGameStage)
		{
			if (!slalomCharacter.IsMoving && Time.timeSinceLevelLoad - stageStartTime >= slalomCountdown)
			{
				slalomCharacter.IsMoving = true;
				slalomCharacter.StartSlalom();
			}
			UpdateRun(stage, slalomCharacter.transform, slalomLength);
		}
		else if (stage == crossCountryGameStage)
		{
			finalSpeedIndex = Mathf.Clamp(Mathf.FloorToInt(GameHUD.speed * 5f), 0, 4);
			UpdateRun(stage, crossCountryCharacter.transform, crossCountryLength);
		}
	}

	private void StartStage(int __index)
	{
		currentStage = __index;
		GameStage stage = stages[__index];
		stage.InitializeStage();
		stageStartTime = Time.timeSinceLevelLoad;

		if (stage == slalomGameStage)
		{
			GameHUD.SetHud(GameHUD.HUD.Slalom);
			stageStartX = slalomCharacter.transform.position.x;
		}
		else if (stage == crossCountryGameStage)
		{
			GameHUD.SetHud(GameHUD.HUD.CrossCountry);
			stageStartX = crossCountryCharacter.transform.position.x;
		}
	}

	private void UpdateRun(GameStage __stage, Transform __player, float __length)
	{
		for (int i = 0; i < snowballPickups.Length; i++)
		{
			GameObject pickup = snowballPickups[i];
			Vector3 offset = pickup.transform.position - __player.position;
			if (pickup.activeInHierarchy && new Vector2(offset.x, offset.z).magnitude < pickupRadius)
			{
				pickup.SetActive(false);
				snowBalls.Add(1);
			}
		}

		for (int i = 0; i < snowballers.Length; i++)
		{
			Snowballer snowballer = snowballers[i];
			if (snowballer.gameObject.activeInHierarchy && snowballer.IsAvalaible
				&& Mathf.Abs(snowballer.transform.position.x - __player.position.x) < snowballerRange)
			{
				snowballer.JumpUp();
			}
		}

		for (int t = 0; t < Input.touchCount; t++)
		{
			Touch touch = Input.GetTouch(t);
			if (touch.phase == TouchPhase.Began)
			{
				TryHit(__stage, touch.position);
			}
		}

		if (stageStartX - __player.position.x >= __length)
		{
			__stage.IsCompleted = true;
		}
	}

	/// <summary>
	/// A tap within hitRadius pixels of a snowballer that can be hit throws a snowball at it, if the
	/// player has one: the snowballer is hit, the score added and the HUD marks the spot.
	/// </summary>
	private void TryHit(GameStage __stage, Vector2 __screenPoint)
	{
		if (snowBalls.GetSnowBallCount() <= 0)
		{
			return;
		}

		for (int i = 0; i < snowballers.Length; i++)
		{
			Snowballer snowballer = snowballers[i];
			if (!snowballer.gameObject.activeInHierarchy || !snowballer.canBeHit)
			{
				continue;
			}

			Vector3 point = __stage.stageCamera.WorldToScreenPoint(snowballer.transform.position);
			if (point.z > 0f && Vector2.Distance(point, __screenPoint) < hitRadius)
			{
				snowBalls.Add(-1);
				snowballer.Hit();
				AddToScore(hitScore);

				Vector3 world = SingletonMonoBehaviour<SpriteCamera>.Instance.camera.ScreenToWorldPoint(__screenPoint);
				GameHUD.SetMarker(GameHUD.Instance.transform.InverseTransformPoint(world));
				return;
			}
		}
	}
}
