/*
 * Describes one file for a form upload: a field id, byte contents, a file name and an optional
 * MIME type. Contents can be set from a file path, a string, a texture, a serializable object or
 * an audio clip through ByteUtility. AddAsBinaryDataTo then puts them into a WWWForm.
 */
using System.IO;

using UnityEngine;

using ValneZo;

namespace ValneZo
{
	public class UploadFile
	{
		public string id { get; set; }
		public byte[] contents { get; set; }
		public string fileName { get; set; }
		public string mimeType { get; set; }

		public void SetContentsFromFile( string path )
		{
			contents = System.IO.File.ReadAllBytes( path );
		}
		
		public void SetContentsFromObject( object obj )
		{
			contents = ByteUtility.ReadAllBytes( obj );
		}
		
		public void SetContentsFromString( string text )
		{
			contents = ByteUtility.ReadAllBytes( text );
		}
		
		public void SetContentsFromTexture( Texture2D texture )
		{
			contents = ByteUtility.ReadAllBytes( texture );
		}
		
		public void SetContentsFromAudioClip( AudioClip clip )
		{
			contents = ByteUtility.ReadAllBytes( clip );
		}

		public void AddAsBinaryDataTo( WWWForm form )
		{
			// When no MIME type is set, the shorter overload leaves the content type to WWWForm's
			// default.
			if( string.IsNullOrEmpty(mimeType) ){
				form.AddBinaryData( id, contents, fileName );
			}else{
				form.AddBinaryData( id, contents, fileName, mimeType );
			}
		}
	}
}
