/*
 * Switches GameObjects on or off when given a GameObject, Component, Transform or array of either,
 * and reads the active flag back. Every overload ends in the single-GameObject SetActive, which
 * skips a null object. The array overloads read Length first, so a null array throws.
 */
using UnityEngine;



namespace ValneZo

{



	public static class GameObjectUtility

	{

		public static void SetActive( GameObject gameObject, bool isActive )

		{

			if ( gameObject == null )

			{

				return;

			}

			// This call sets the object and all of its children. The line after it then sets the
			// object's own flag.
			gameObject.SetActiveRecursively( isActive );

			gameObject.active = isActive;

		}



		public static void SetActive( GameObject[] gameObjects, bool isActive )

		{

			for ( var i = 0; i < gameObjects.Length; i++ ) 

			{

				SetActive( gameObjects[ i ], isActive );	

			}

		}

		

		public static void SetActive( Component component, bool isActive )

		{

			SetActive( component.gameObject, isActive );

		}



		public static void SetActive( Transform transform, bool isActive )

		{

			SetActive( transform.gameObject, isActive );

		}



		public static void SetActive( Transform[] transforms, bool isActive )

		{

			for ( var i = 0; i < transforms.Length; i++ )

			{

				SetActive( transforms[ i ], isActive );	

			}

		}



		/// <summary>
		/// The Transform overload reaches this method through transform.gameObject, so a null
		/// Transform throws there.
		/// </summary>
		public static bool IsActive( this GameObject gameObject )

		{

			return gameObject.active;	

		}



		public static bool IsActive( Transform transform )

		{

			return IsActive( transform.gameObject );	

		}

	}

}
