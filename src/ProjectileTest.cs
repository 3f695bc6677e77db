/*
 * Every frame, draws the projectile arc from _from to _to at _velocity in 20 segments through
 * ProjectileMath.DrawProjectileGUI.
 */
using UnityEngine;
using ValneZo;

public class ProjectileTest : MonoBehaviour 
{
	[SerializeField]
	Transform _from;
	[SerializeField]
	Transform _to;
	[SerializeField]
	float _velocity;
	
	public void Update()
	{				
		ProjectileMath.DrawProjectileGUI(_from.position, _to.position, _velocity, 20);
	}
}
