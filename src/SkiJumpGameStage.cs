/*
 * Ski jump stage that makes the camera follow the character with offsets that depend on its state,
 * and glides the camera to a fixed final view once judging starts. RateJump turns trick counts,
 * speed level and landing quality into three displayed judge scores and adds their average to the
 * game score.
 */
using UnityEngine;

public class SkiJumpGameStage : GameStage
{
    public SkiJumpCharacter character;
    private Vector3 camStartPosition;
    Vector3 finalCamPosition = new Vector3(-4.135023f, 1.420969f, -83.06068f);
    Vector3 offset = new Vector3(-2, -1.2f, 0);

	bool jumpRated = false;
	bool finalCamPos = false;
    

    public TextMesh score01;
    public TextMesh score02;
    public TextMesh score03;

    float rating1;
    float rating2;
    float rating3;

    public override void InitializeStage()
    {
        base.InitializeStage();
		GameHUD.SetHud(GameHUD.HUD.TwinTip);
        camStartPosition = stageCamera.transform.position;
    }

    public void FixedUpdate()
    {
        if (!character.readyForJudgess)
        {
            // The camera follows only after the character has passed the camera's starting x.
            // hasLanded is checked last, so after landing its offset wins even though isInAir
            // stays set.
            if(character.transform.position.x < camStartPosition.x)
            {


                if (character.isInAir)
                {
                    offset = new Vector3(-3f, -1.2f, 0);
                }
                if (character.hasLanded)
                {
					offset = new Vector3(-0.5f,2f, 0);
                }

                stageCamera.transform.position = Vector3.Lerp(stageCamera.transform.position,
                    new Vector3(character.transform.position.x,
                                character.transform.position.y,
                                stageCamera.transform.position.z) + offset,
                    Time.deltaTime*2.8f);
            }
        }
        else
        {
            stageCamera.transform.position = Vector3.Lerp(stageCamera.transform.position,
                finalCamPosition,
                Time.deltaTime * 0.75f);
        }
    }

    public void ZoomCamera()
    {
		finalCamPos = true;
    }

    public void RateJump()
    {
        if (jumpRated == false)
        {

            // A failed landing halves each displayed judge score.
            float landed = 0.5f;

            if (character.successFulLanding)
            {
                landed = 1;
            }

            // Upp till 10 poäng 
            rating1 = Mathf.Min(character.nrOfDifferentTricks.Count * 2, 10);
            
            // Upp till 10 poäng
            rating2 = Mathf.Min(character.nrOfTricks * 2, 10);

            // Upp till 10 poäng
            rating3 = Mathf.Min(GameManager.Instance.finalSpeedIndex * 2.2f, 10);

            Debug.Log(character.nrOfDifferentTricks.Count.ToString());
            Debug.Log(character.nrOfTricks.ToString());
            Debug.Log(GameManager.Instance.finalSpeedIndex.ToString());

            // For example, 3 distinct tricks, 4 tricks and speed index 2 give ratings of 6, 8 and
            // 4.4. These show as 6, 8 and 4 after a good landing, or 3, 4 and 2 after a fall.
            score01.text = Mathf.RoundToInt(rating1 * landed).ToString();
            score02.text = Mathf.RoundToInt(rating2 * landed).ToString();
            score03.text = Mathf.RoundToInt(rating3 * landed).ToString();
            // The added score uses the ratings without the landing factor: (6 + 8 + 4.4) / 3 * 100
            // truncates to 613.
            int score = (int)(((rating1 + rating2 + rating3)/3) * 100);
            GameManager.Instance.AddToScore(score);
			jumpRated = true;
        }
    }
}
