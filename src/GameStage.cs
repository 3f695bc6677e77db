/*
 * Base stage that is shown and hidden by activating or deactivating its GameObject, with virtual
 * hooks for subclasses.
 */
using UnityEngine;

public class GameStage : MonoBehaviour
{
	public Camera stageCamera;

	private bool isCompleted = false;

	private bool isInitializing = false;

	public bool IsCompleted { get { return isCompleted; } set { isCompleted = value; } }

	public virtual void Awake()
	{
		
		// Activating an inactive object runs Awake, so this flag keeps InitializeStage's
		// SetActive(true) from hiding it again.
		if (!isInitializing)
			DenitializeStage();
	}

	public virtual void InitializeStage()
	{
		isInitializing = true;
		gameObject.SetActive(true);
		isInitializing = false;
    }

	public virtual void DenitializeStage()
	{
		gameObject.SetActive(false);
	}

	public virtual Transform GetPlayerTransform()
	{
	    return transform;
	}

}
