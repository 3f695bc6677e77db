using System.Collections.Generic;

/// <summary>
/// Runs queued actions one at a time, first in first out. An action begins when it becomes current
/// (not when it is added), is updated while it is not complete, and is dropped as soon as it is.
/// </summary>
public class GameActionManager
{
	private readonly Queue<GameAction> queue = new Queue<GameAction>();
	private GameAction current;

	public void AddAction(GameAction action)
	{
		queue.Enqueue(action);
	}

	public void Update()
	{
		if (current == null)
		{
			if (queue.Count == 0)
			{
				return;
			}
			current = queue.Dequeue();
			current.BeginAction();
		}

		if (!current.isComplete)
		{
			current.Update();
		}

		if (current.isComplete)
		{
			current = null;
		}
	}

	/// <summary>
	/// Drops every queued action; with clearCurrent the running one is dropped too, unfinished.
	/// </summary>
	public void ClearActionQueue(bool clearCurrent)
	{
		queue.Clear();
		if (clearCurrent)
		{
			current = null;
		}
	}
}
