/*
 * Draws editor gizmo outlines through Gizmos.DrawLine. The Transform-based overloads get four
 * corners from the BottomLeft/BottomRight/TopLeft/TopRight position helpers, then pass them to the
 * corner-based overloads. The circle path reduces those corners to a centre and a radius. The
 * centred variants shift the origin by half the size. DrawPolygon changes the global Gizmos.matrix
 * and leaves it changed after it returns.
 */
using System.Collections.Generic;
using UnityEngine;



namespace ValneZo

{
	public static class GizmoUtility

	{

		/// <summary>
		/// Returns true only when the sprite, its spriteSet and a non-empty spriteGUID are all
		/// present.
		/// </summary>
		public static bool HasSpriteGizmos( ISprite sprite )

		{

			if ( sprite == null || sprite.spriteSet == null || string.IsNullOrEmpty( sprite.spriteGUID ) )

			{

				return false;

			}

			return true;

		}



		public static void DrawCenteredSquare( this Transform transform, Vector2 size )

		{

			// An offset of minus half the size centres the square on the transform. For example,
			// size (4,2) gives offset (-2,-1).
			var offset = new Vector3( -size.x / 2, -size.y / 2 );

		    DrawSquare( transform, size, offset ) ;

		}



		public static void DrawSquare( this Transform transform, Vector2 size, Vector3 offset )

		{

		    var lowerLeft 	= transform.BottomLeftPosition( offset );

		    var lowerRight	= transform.BottomRightPosition( size, offset );

		    var upperLeft	= transform.TopLeftPosition(size, offset);

		    var upperRight 	= transform.TopRightPosition(size, offset);

	    	DrawSquare( lowerLeft, lowerRight, upperLeft, upperRight ) ;

		}



		/// <summary>
		/// Draws four edges: bottom, left, top and right. The caller must pass the corners in the
		/// named roles, or the edges cross.
		/// </summary>
		public static void DrawSquare( Vector3 lowerLeft, Vector3 lowerRight, Vector3 upperLeft, Vector3 upperRight )

		{

	        Gizmos.DrawLine( lowerLeft, lowerRight ) ;

	        Gizmos.DrawLine( lowerLeft, upperLeft ) ;

	        Gizmos.DrawLine( upperLeft, upperRight ) ;

	        Gizmos.DrawLine( upperRight, lowerRight ) ;

		}



		public static void DrawCircle( this Transform transform, Vector2 size, Vector3 offset )

		{

		    var lowerLeft 	= transform.BottomLeftPosition( offset );

		    var lowerRight	= transform.BottomRightPosition( size, offset );

		    var upperLeft	= transform.TopLeftPosition(size, offset);

		    var upperRight 	= transform.TopRightPosition(size, offset);

	    	DrawCircle( lowerLeft, lowerRight, upperLeft, upperRight ) ;

		}



		public static void DrawCenteredCircle( this Transform transform, Vector2 size )

		{

			// Same half-size shift as DrawCenteredSquare. The Vector2 result converts to a Vector3
			// with z = 0.
			var offset = ( Vector3 ) ( size / -2 );

		    DrawCircle( transform, size, offset ) ;

		}



		public static void DrawCircle( Vector3 lowerLeft, Vector3 lowerRight, Vector3 upperLeft, Vector3 upperRight )

		{

			var radius = Math.GetRadiusInCircle( lowerLeft, lowerRight, upperLeft, upperRight );

			// The centre is the mean of the four corners. The radius comes from
			// Math.GetRadiusInCircle.
			var position = ( ( lowerLeft + lowerRight + upperLeft + upperRight ) / 4 );

	    	DrawCircle( position, radius ) ;

		}



		public static void DrawCircle( Vector3 center, float radius )

		{

			var theta = 0.0f;

			var start = center;

			// With i running from 0 to 20 there are 21 points. The first point only seeds start,
			// so 20 segments of 2π/20 (18°) are drawn. The last point lands at 2π, which closes
			// the circle in the XY plane at center.z.
			for ( var i = 0; i <= 20; i++ )

			{

			    var end = new Vector3( center.x + Mathf.Cos( theta ) * radius, center.y + Mathf.Sin( theta ) * radius, center.z );



			    if ( i > 0 )

				{

			    	Gizmos.DrawLine( start, end );

				}



			    start = end;

			    theta += Mathf.PI * 2 / ( 20 );

			}

		}



		public static void DrawCircle( Vector3 __center, float __radius, Quaternion __rotation )

		{

			// 36 nodes give a step of exactly 10°. The integer sums stay exact, so the loop runs
			// exactly 36 times, and its last segment ends at 360°, closing the ring.
			var numberOfNodes = 36 ;

			var stepAngle = (float) 360 / numberOfNodes;



			var startAngleDegree = 0.0f;

			var endAngleDegree = stepAngle;



			while ( startAngleDegree < 360.0f )

			{

				// Points lie in the local XZ plane. They are rotated by __rotation before being
				// offset by __center, so the rotation tilts the ring about its own centre.
				var srcPt = new Vector3( Mathf.Cos( Mathf.PI / 180 * startAngleDegree ) * __radius, 0, Mathf.Sin( Mathf.PI / 180 * startAngleDegree ) * __radius );

				var dstPt = new Vector3( Mathf.Cos( Mathf.PI / 180 * endAngleDegree ) * __radius, 0, Mathf.Sin( Mathf.PI / 180 * endAngleDegree ) * __radius );

				

				
				var p1 = __center + __rotation * srcPt;

				var p2 = __center + __rotation * dstPt;



				Gizmos.DrawLine( p1, p2 );



				startAngleDegree += stepAngle;

				endAngleDegree   += stepAngle;

			}

		}



		public static void DrawSquare( Rect planarBounds )

		{

		    // The Rect is drawn in the XY plane at z = 0, in whatever space Gizmos.matrix
		    // currently holds.
		    var lowerLeft 	= new Vector3(planarBounds.xMin, planarBounds.yMin);

		    var lowerRight	= new Vector3(planarBounds.xMax, planarBounds.yMin);

		    var upperLeft	= new Vector3(planarBounds.xMin, planarBounds.yMax);

		    var upperRight 	= new Vector3(planarBounds.xMax, planarBounds.yMax);



	        Gizmos.DrawLine( lowerLeft, lowerRight ) ;

	        Gizmos.DrawLine( lowerLeft, upperLeft ) ;

	        Gizmos.DrawLine( upperLeft, upperRight ) ;

	        Gizmos.DrawLine( upperRight, lowerRight ) ;

		}



		public static void DrawPolygon( Transform transform, List<Vector2> vertices )

		{

			// The vertices are treated as local to the transform, and this matrix stays in effect
			// for later gizmo calls until something resets it.
			Gizmos.matrix = transform.localToWorldMatrix;

			for( var i = 0 ; i < vertices.Count ; i++ ) 

			{

				// The modulo wraps the last vertex back to the first, which closes the outline. An
				// empty list draws nothing, and a single vertex draws a zero-length line to
				// itself.
				var j = (i + 1) % vertices.Count;

				Gizmos.DrawLine( vertices[ i ], vertices[ j ] );

			}

		}

	}

}
