/*
 * Builds an AudioClip from a WWW using the options' 3D, streaming and audio-type settings, or from
 * only a false 3D flag when options is null.
 */
using UnityEngine;



namespace ValneZo

{



	public static class WWWExtension

	{

		public static AudioClip GetAudioClip( this WWW www, AudioClipOptions options )

		{

			if ( options == null ) 

			{

				return www.GetAudioClip( false );	

			}

			return www.GetAudioClip( options.isThreeD, options.isStream, options.audioType );

		}

	}

}
