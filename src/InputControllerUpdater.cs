/*
 * Drives InputController each frame, passing it the random-touch target and the debug flag; a
 * static copy of the random-touch target carries the value across destruction and respawn.
 */
using UnityEngine;

[ExcludeFromHandlerList]
public class InputControllerUpdater : SingletonSpawnBehaviour<InputControllerUpdater>
{
    public int enableRandomInputs = 0;

    static int restoreRandomInputs = 0;
    void Awake()
    {
        enableRandomInputs = restoreRandomInputs;
    }

    protected void Update()
    {
		InputController.Instance.enableRandomInputs = enableRandomInputs;
		InputController.Instance.Update(isDebug);
	}

    public override void OnDestroy()
    {
        restoreRandomInputs = enableRandomInputs;
        base.OnDestroy();
    }
}
