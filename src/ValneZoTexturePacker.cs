/*
 * Packs textures into one atlas. It tries a 32×32 sheet and grows it by the shape hint until every
 * source fits or the maximum is passed. Each size is tested with InsertDryRun, which claims tree
 * space without copying. Once all fit, Clear resets the tree and Insert places the textures again
 * in array order, copying pixels with edge-repeated padding and filling packedRects to match the
 * input order.
 */
using UnityEngine;

using ValneZo;

[System.Serializable]
public class PackedTexRect
{
	public int padX = 0;
	public int padY = 0;
	public Rect packedRect = new Rect( 0, 0, 1, 1 );
	public int width = 1;
	public int height = 1;
	public int sourceWidth = 1;
	public int sourceHeight = 1;
	
	/// <summary>
	/// padX and padY hold the trim offset, not atlas padding, as a fraction of the source size:
	/// padX 8 with sourceWidth 64 gives 0.125.
	/// </summary>
	public Vector2 GetNormalizedPadding()
	{
		return new Vector2( padX / (float)sourceWidth, padY / (float)sourceHeight );
	}
}

public class TexturePacker
{
	public class Node
	{
		public Node[] children;
		
		public int x;
		public int y;
		public int width;
		public int height;
		
		public ColorBuffer texture;
		
		public Node( int __x, int __y, int __width, int __height )
		{
			x = __x;
			y = __y;
			width = __width;
			height = __height;
		}
		
		private bool PerfectFit( int __width, int __height )
		{
			if( width == __width && height == __height )
			{
				return true;
			}
			return false;
		}
		
		private bool LargeEnough( int __width, int __height )
		{
			if( width < __width || height < __height )
			{
				return false;
			}
			return true;
		}
		
		/// <summary>
		/// Walks the tree depth first. A parent tries its first child, then its second, and an
		/// occupied leaf refuses. A free leaf refuses if too small, takes the texture on an exact
		/// padded fit, and otherwise splits off the padded size and recurses. Example: for a 64×64
		/// leaf and a padded 20×10 texture, widthDisp 44 &lt; heightDisp 54 gives a 64×10 strip
		/// over 64×54. The strip then splits into 20×10, an exact fit, beside 44×10.
		/// </summary>
		public Node Insert( ColorBuffer __texture, int __paddingX, int __paddingY, bool __forceEvenAlignment )
		{
			// Are we a parent?
			if( children != null )
			{
				// Try passing it on to our first child, but if that fails then we'll have to use our second child
				Node newNode = children[ 0 ].Insert( __texture, __paddingX, __paddingY, __forceEvenAlignment );
				if( newNode == null )
				{
					return children[ 1 ].Insert( __texture, __paddingX, __paddingY, __forceEvenAlignment );
				}
				return newNode;
			}
			if( texture != null )
			{
				return null;
			}
			
			// Calculate actual size including padding
			int paddedWidth 	= __texture.width + __paddingX * 2;
			int paddedHeight 	= __texture.height + __paddingY * 2;
			
			if( __forceEvenAlignment )
			{
				// Rounds odd sizes up to even, so 13 becomes 14; Insert's edge copy fills the
				// extra column or row.
				paddedWidth += paddedWidth % 2;
				paddedHeight += paddedHeight % 2;
			}
			
			if( !LargeEnough( paddedWidth, paddedHeight ) )
			{
				// Nope, doesn't fit
				return null;
			}
			
			if( PerfectFit( paddedWidth, paddedHeight ) )
			{
				texture = __texture;
				return this;
			}
			
			// Done compare, we'll insert
			
			int widthDisp = width - paddedWidth;
			int heightDisp = height - paddedHeight;
			
			children = new Node[ 2 ];
			
			if( widthDisp < heightDisp )
			{
				// Horizontal split
				
				children[ 0 ] = new Node( x, 					y, 						width, 			paddedHeight );
				children[ 1 ] = new Node( x, 					y + paddedHeight, 		width, 			heightDisp );
			}
			else
			{
				// Vertical split
				
				children[ 0 ] = new Node( x, 					y, 						paddedWidth,	height );
				children[ 1 ] = new Node( x + paddedWidth, 		y, 						widthDisp,		height );
			}
			
			return children[ 0 ].Insert( __texture, __paddingX, __paddingY, __forceEvenAlignment );
		}
	}
	public enum ShapeHint
	{
		Default,	// Jump between horizontal and square shapes
		Square,		// Prefer a square
		Wide,		// Prefer wide
		Tall		// Prefer tall
	}
	
	public int paddingX = 2;
	public int paddingY = 2;
	public int maxWidth = 1024;
	public int maxHeight = 1024;
	public bool dryRun = false;
	
	public bool shrinkWrapSources = false;
	public int shrinkWrapInterval = 1;
	
	public bool insertAsMuchAsPossible = false;
	public bool forceEvenAlignment = false;
	public TexturePacker.ShapeHint shapeHint = TexturePacker.ShapeHint.Default;
	
	private int _bufferWidth;
	private int _bufferHeight;
	private Color[] _buffer;	// The raw pixel data of the texture
	
	private Node _root;		// Root node of the atlas
	
	public Texture2D result;
	public PackedTexRect[] packedRects;
	
	/// <summary>
	/// Resets both the node tree and the pixel buffer; every size attempt and the real pass start
	/// from here.
	/// </summary>
	private void Clear( int __width, int __height )
	{
		_bufferWidth = __width;
		_bufferHeight = __height;
		
		_root = new Node( 0, 0, _bufferWidth, _bufferHeight );
		_buffer = new Color [ _bufferWidth * _bufferHeight ];
	}
	
	public bool InsertDryRun( ColorBuffer __texture, int __paddingX, int __paddingY )
	{
		Node node = _root.Insert( __texture, __paddingX, __paddingY, forceEvenAlignment );
		if( node != null )
		{
			return true;
		}
		return false;
	}
	
	public bool Insert( ColorBuffer __texture, int __paddingX, int __paddingY, out PackedTexRect __rect )
	{
		__rect = new PackedTexRect();
		
		Node node = _root.Insert( __texture, __paddingX, __paddingY, forceEvenAlignment );
		
		if( node != null )
		{
			Color[] buffTex = __texture.GetPixels();
			
			// The UV rect skips the padding: a node at x 40 with padding 2 in a 256-wide atlas
			// starts at 42 / 256.
			__rect.packedRect.x 		= (float)( node.x + __paddingX ) / _bufferWidth;
			__rect.packedRect.y 		= (float)( node.y + __paddingY ) / _bufferHeight;
			__rect.packedRect.width 	= (float)( __texture.width ) / _bufferWidth;
			__rect.packedRect.height 	= (float)( __texture.height ) / _bufferHeight;
			
			__rect.padX 				= __texture.spacingX;
			__rect.padY 				= __texture.spacingY;
			__rect.width 				= __texture.width;
			__rect.height 				= __texture.height;
			__rect.sourceWidth 			= __texture.sourceWidth;
			__rect.sourceHeight			= __texture.sourceHeight;
			
			// Copies the whole node, padding included, starting the source index at minus the
			// padding and clamping it, so the gutters repeat the texture's edge pixels. With
			// padding 2, the atlas columns for texX -2 and -1 both read column 0.
			int texY = -__paddingY;
			for( int j = node.y; j < node.y + node.height; j++ )
			{
				int texX = -__paddingX;
				for( int i = node.x; i < node.x + node.width; i++ )
				{
					int sourceX = Mathf.Clamp( texX, 0, __texture.width - 1 );
					int sourceY = Mathf.Clamp( texY, 0, __texture.height - 1 );
					
					_buffer[ i + j * _bufferWidth ] = buffTex[ sourceX + sourceY * __texture.width ];
					texX++;
				}
				texY++;
			}
			
			return true;
		}
		return false;
	}
	
	public Texture2D GetTexture()
	{
		Texture2D tex = new Texture2D( _bufferWidth, _bufferHeight, TextureFormat.ARGB32, false );
		
		// Move the changes to the texture
		tex.SetPixels( _buffer );
		tex.Apply( false );
		
		return tex;
	}
	
	public bool PackTextures( Texture2D[] __sourceTextures )
	{
		result = null;
		packedRects = null;
		
		int width = 32;
		int height = 32;
		
		int iterations = 0;
		
		bool success = false;
		
		ColorBuffer[] colorBuffers = new ColorBuffer[ __sourceTextures.Length ];
		for( int i = 0; i < colorBuffers.Length; i++ )
		{
			colorBuffers[ i ] = new ColorBuffer( __sourceTextures[ i ], shrinkWrapSources, shrinkWrapInterval );
		}
		
		int debugTextureIterator = 0;
		
		// Make the texture growing loop
		while( width <= maxWidth && height <= maxHeight )
		{
			iterations++;
			
			// Clear the atlas
			Clear( width, height );
			
			bool success2 = true;
			
			// Fit in all source textures
			for( int i = 0; i < __sourceTextures.Length; i++ ) 
			{
				debugTextureIterator = i;
				
				ColorBuffer tex = colorBuffers[ i ];
				// No padding is added along an axis where a texture already spans the whole atlas,
				// since padding would stop it fitting at that size.
				if( InsertDryRun( tex, ( tex.width == width ) ? 0 : paddingX, ( tex.height == height ) ? 0 : paddingY ) == false )
				{
					success2 = false;
					break;
				}
			}
			
			// Did it work?
			if( !success2 )
			{
				// Nope, try a bigger atlas
				
				int widthNext = width;
				int heightNext = height;
				
				switch( shapeHint )
				{
				case TexturePacker.ShapeHint.Default:
					// Odd iterations double the height and even ones swap the sides, giving 32×32,
					// 32×64, 64×32, 64×64.
					if( ( iterations % 2 ) == 0 )
					{
						widthNext = height;
						heightNext = width;
					}
					else
					{
						heightNext *= 2;
					}
					break;
				case TexturePacker.ShapeHint.Square:
					widthNext = width * 2;
					heightNext = height * 2;
					break;
				case TexturePacker.ShapeHint.Wide:
					widthNext *= 2;
					// Past maxWidth, the width is capped there and the height doubles instead:
					// with a maximum of 1024, 1024×32 becomes 1024×64.
					if( widthNext > maxWidth && heightNext < maxHeight )
					{
						widthNext = maxWidth;
						heightNext *= 2;
					}
					break;
				case TexturePacker.ShapeHint.Tall:
					heightNext *= 2;
					if( heightNext > maxHeight && widthNext < maxWidth )
					{
						heightNext = maxHeight;
						widthNext *= 2;
					}
					break;
				}
				
				// Going larger would put us beyond the max size, give up
				if( widthNext > maxWidth || heightNext > maxHeight )
				{
					// Past the maximum, packing stops unless insertAsMuchAsPossible is set. In
					// that case the current size is packed anyway, in order until the first
					// failure, which leaves success false but still builds result.
					if( insertAsMuchAsPossible == false )
						break;
				}
				else
				{
					width = widthNext;
					height = heightNext;
					continue;
				}
			}
			
			if( dryRun == true )
			{
				// A dry run only reports that some size fits; result and packedRects stay null.
				return true;
			}
			
			// Everything fit! make the real textures
			packedRects = new PackedTexRect[ __sourceTextures.Length ];
			// The dry run filled the tree, so it is reset before the real pass.
			Clear( width, height );
			success = true;
			
			// Fit in all source textures
			for( int i = 0; i < __sourceTextures.Length; i++ )
			{
				ColorBuffer tex = colorBuffers[ i ];
				if( Insert( tex, ( tex.width == width ) ? 0 : paddingX, ( tex.height == height ) ? 0 : paddingY, out packedRects[ i ] ) == false )
				{
					success = false;
					break;
				}
			}
			
			// Create any empty rects for the ones that failed to pack
			for( int i = 0; i < packedRects.Length; i++ ) 
			{
				// Textures after a failed insert get default rects whose packedRect spans the
				// whole atlas.
				if( packedRects[ i ] == null )
					packedRects[ i ] = new PackedTexRect();
			}
			
			result = GetTexture();
			result.wrapMode = TextureWrapMode.Clamp;
			
			break;
		}
		
		if( !success )
		{
			// Names the index last tried in the final size test, which is the one that failed
			// there.
			Debug.LogWarning( "Failed to pack texture #" + debugTextureIterator );
		}
		
		return success;
	}
}
