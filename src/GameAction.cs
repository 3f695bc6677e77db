/// <summary>
/// One step of a GameActionManager queue. BeginAction runs once when the action becomes current,
/// Update every frame after that until the action sets isComplete.
/// </summary>
public class GameAction
{
	public bool isComplete;

	public virtual void BeginAction()
	{
	}

	public virtual void Update()
	{
	}
}
