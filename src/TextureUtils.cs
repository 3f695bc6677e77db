using UnityEngine;

using ValneZo;

public class TextureUtils
{
	/// <summary>
	/// Resamples pixel by pixel; the source must be readable. Scales within 0.1% of 1 keep the
	/// pixels unchanged.
	/// </summary>
	public static Texture2D CreateScaledCopy( Texture2D __source, float __scale )
	{
		// The styled texture actually needs to be scaled down pixel by pixel to fit onto the row height, we can't just use as-is!
		Color[] sourceBuffer = __source.GetPixels();
		int originalWidth = __source.width;
		int originalHeight = __source.height;
		
		// Sizes round down; e.g. 100 pixels at 0.25 gives 25.
		int newWidth = Mathf.FloorToInt( originalWidth * __scale );
		int newHeight = Mathf.FloorToInt( originalHeight * __scale );
		
		// A scale that would produce zero pixels returns an unscaled copy instead.
		if( newWidth <= 0 || newHeight <= 0 )
		{
			if( newWidth <= 0 )
				Debug.LogError( "Invalid width after scale: " + __scale + " tex: " + __source.name );
			if( newHeight <= 0 )
				Debug.LogError( "Invalid height after scale: " + __scale + " tex: " + __source.name );
				
			Texture2D n = new Texture2D( originalWidth, originalHeight );
			
			n.SetPixels( sourceBuffer );
			n.Apply();
			
			return n;
		}
		
		// Calculate the difference between source and destination pixel size
		float offsetX = (float)originalWidth / newWidth;
		float offsetY = (float)originalHeight / newHeight;
		
		float normalizedOffsetX = offsetX / originalWidth;
		float normalizedOffsetY = offsetY / originalHeight;
		
		Color[] newBuffer = new Color[ newWidth * newHeight ];
		
		if( __scale > 1.001f )
		{
			// Scale up
			
			float y = 0f;
			for( int j = 0; j < newHeight; j++ ) 
			{
				float x = 0f;
				for( int i = 0; i < newWidth; i++ )
				{
					newBuffer[ i + j * newWidth ] = __source.GetPixelBilinear( x, y );
					x += normalizedOffsetX;
				}
				y += normalizedOffsetY;
			}
		}
		else if( __scale < 0.999f )
		{
			// Scale down with bilinear filter
			
			int samplesX = Mathf.CeilToInt( offsetX );
			int samplesY = Mathf.CeilToInt( offsetY );
			
			float samples = samplesX * samplesY;
			
			float normalizedSampleOffsetX = 1f / originalWidth;
			float normalizedSampleOffsetY = 1f / originalHeight;
			
			float y = 0;
			for( int j = 0; j < newHeight; j++ ) 
			{
				float x = 0f;
				for( int i = 0; i < newWidth; i++ )
				{
					// Sample bilinear, multiple times, and divide the result by the number of samples
					for( int sy = 0; sy < samplesY; sy++ ) 
					{
						for( int sx = 0; sx < samplesX; sx++ )
						{
							newBuffer[ i + j * newWidth ] += __source.GetPixelBilinear( x + sx * normalizedSampleOffsetX, y + sy * normalizedSampleOffsetY );
						}
					}
					
					newBuffer[ i + j * newWidth ] /= samples;
					
					x += normalizedOffsetX;
				}
				y += normalizedOffsetY;
			}
		}
		else
		{
			// No change
			newBuffer = sourceBuffer;
			newWidth = originalWidth;
			newHeight = originalHeight;
		}
		
		Texture2D r = new Texture2D( newWidth, newHeight );
		r.SetPixels( newBuffer );
		r.Apply();
		
		return r;
	}
}
