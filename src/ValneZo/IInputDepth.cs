/*
 * Input depth through CacheDepth and a read-only depth value.
 */
using UnityEngine;

namespace ValneZo
{
	public interface IInputDepth
	{
		void	CacheDepth();
		float	depth { get; }
	}
}
