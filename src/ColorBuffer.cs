/*
 * Copies a texture's pixels. When clipping is requested, it keeps only the box around pixels with
 * alpha above 0.01, grows that box by one pixel and widens it outward to multiples of the clip
 * interval. The constructor does all the work. The properties report the kept size, the source
 * size, and the kept box's offset from the source's left and bottom edges.
 */
using UnityEngine;
using System.Linq;

using ValneZo;

// Holds a copy of a texture's pixel data, and allows it to be trimmed. 
// The TexturePacker needs one of these, because it has to be able to trim the texture's transparent edges (while retaining the original size data for the game code)

public class ColorBuffer
{
	private int _width;
	private int _height;
	private int _originalWidth;
	private int _originalHeight;
	private int _spacingX;
	private int _spacingY;
	private Color[] _buffer;

	public ColorBuffer( Texture2D __texture, bool __clip, int __clipInterval )
	{
		// Copy the texture pixels
		if( __clip )
		{
			// Find the top-left corner of the used portion of the texture
			
			int border = 1;
			
			Color[] buff = __texture.GetPixels();
			
			int xMin = -1;
			int xMax = -1;
			
			// An interval below 1 becomes 1, which avoids a modulo by zero and leaves the bounds
			// unrounded.
			__clipInterval = Mathf.Max( __clipInterval, 1 );
			
			// The first column holding a visible pixel sets xMin; each visible pixel found after
			// that one moves xMax to its column.
			for( int i = 0; i < __texture.width; i++ ) 
			{
				float alphaMax = 0f;
				for( int j = 0; j < __texture.height; j++ ) 
				{
					float alpha = buff[ i + j * __texture.width ].a;
					
					alphaMax = Mathf.Max( alpha, alphaMax );
					
					if( xMin < 0 )
					{
						if( alpha > 0.01f )
						{
							xMin = i;
						}
					}
					else
					{
						if( alpha > 0.01f )
						{
							xMax = i;
						}
					}
				}
			}
			
			// Falls back to the last column when no visible pixel follows the first one. A fully
			// transparent texture also has its xMin clamped from -1 to 0, so it stays whole.
			if( xMax < 0 )
			{
				xMax = __texture.width - 1;
			}
			
			xMin = Mathf.Max( xMin - border, 0 );
			xMax = Mathf.Min( xMax + border, __texture.width - 1 );
			
			// Widens outward to whole intervals. With interval 4 and columns 5..10, modX is 1 and
			// extX is 4 - 11 % 4 = 1, giving columns 4..11, eight wide, unless clamped at the
			// texture edge.
			int modX = xMin % __clipInterval;
			int extX = ( xMax + 1 ) % __clipInterval;
			if( extX > 0 ) extX = __clipInterval - extX;
			
			xMin = Mathf.Max( xMin - modX, 0 );
			xMax = Mathf.Min( xMax + extX, __texture.width - 1 );
			
			int yMin = -1;
			int yMax = -1;
			
			// Same scan over rows; GetPixels lists rows from the bottom, so yMin is the lowest
			// kept row.
			for( int j = 0; j < __texture.height; j++ ) 
			{
				float alphaMax = 0f;
				for( int i = 0; i < __texture.width; i++ ) 
				{
					float alpha = buff[ i + j * __texture.width ].a;
					alphaMax = Mathf.Max( alpha, alphaMax );
					
					if( yMin < 0 )
					{
						if( alpha > 0.01f )
						{
							yMin = j;
						}
					}
					else
					{
						if( alpha > 0.01f )
						{
							yMax = j;
						}
					}
				}
			}
			
			if( yMax < 0 )
			{
				yMax = __texture.height - 1;
			}
			
			yMin = Mathf.Max( yMin - border, 0 );
			yMax = Mathf.Min( yMax + border, __texture.height - 1 );
			
			modX = yMin % __clipInterval;
			extX = ( yMax + 1 ) % __clipInterval;
			
			if( extX > 0 ) extX = __clipInterval - extX;

			yMin = Mathf.Max( yMin - modX, 0 );
			yMax = Mathf.Min( yMax + extX, __texture.height - 1 );
			
			_width = xMax - xMin + 1;
			_height = yMax - yMin + 1;
			
			_buffer = new Color [ _width * _height ];

			int bufX = 0;
			int bufY = 0;
			
			for( int j = yMin; j <= yMax; j++ )
			{
				for( int i = xMin; i <= xMax; i++ )
				{
					Color c = buff[ i + j * __texture.width ];
					_buffer[ bufX + bufY * _width ] = c;
					
					bufX++;
				}
				bufX = 0;
				bufY++;
			}
			
			_originalWidth 	= __texture.width;
			_originalHeight 	= __texture.height;
			_spacingX 		= xMin;
			_spacingY 		= yMin;
		}
		else
		{
			_width 			= _originalWidth 	= __texture.width;
			_height 			= _originalHeight 	= __texture.height;
			
			_buffer = __texture.GetPixels();
		}
	}
	
	public Color[] GetPixels()
	{
		return _buffer;
	}
	
	public int width 		{ get { return _width; } }
	public int height 		{ get { return _height; } }
	
	public int sourceWidth 	{ get { return _originalWidth; } }
	public int sourceHeight { get { return _originalHeight; } }
	
	public int spacingX 	{ get { return _spacingX; } }
	public int spacingY 	{ get { return _spacingY; } }
}
