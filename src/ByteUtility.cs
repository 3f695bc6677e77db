/*
 * Converts strings, float arrays, textures and serializable objects to byte arrays, and bytes back
 * to strings. All text conversion uses UTF-8, and GetRandom draws bytes from a cryptographic
 * random generator.
 */
using System.IO;
using System.Text;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;

using UnityEngine;


public static class ByteUtility
{
    public static byte[] GetRandom()
    {
        // 16 random bytes.
        return GetRandom(16);
    }

    public static byte[] GetRandom(int size)
    {
		byte[] data = new byte[size];
		RandomNumberGenerator.Create().GetBytes(data);

		return data;
	}

	public static string GetString( byte[] bytes, int index, int count )
	{
		return System.Text.Encoding.UTF8.GetString( bytes, index, count );
	}

	/// <summary>
	/// Reuses a caller-owned buffer and grows it only when it is smaller than the worst-case UTF-8
	/// size. For example, a 3-character ASCII string needs a 12-byte buffer but writes 3 bytes. The
	/// return value is that written count; bytes past it keep old contents.
	/// </summary>
	public static int ReadAllBytes( string __text, ref byte[] _tmpByteBuffer )
	{
		int exactByteCount = Encoding.UTF8.GetMaxByteCount(__text.Length);

		if( _tmpByteBuffer == null ){
			_tmpByteBuffer = new byte[0];
		}

		if (_tmpByteBuffer.Length < exactByteCount) {
			_tmpByteBuffer = new byte[exactByteCount];
		}
		

		
		return Encoding.UTF8.GetBytes( __text, 0, __text.Length, _tmpByteBuffer, 0 );
	}

	public static string GetString( this byte[] bytes )
	{
		return Encoding.UTF8.GetString( bytes );
	}

	public static byte[] ReadAllBytes( string text )
	{
		// Null and empty both yield an empty array rather than reaching Encoding.GetBytes.
		if( string.IsNullOrEmpty( text ) )
		{
			return new byte[0];
		}

		return Encoding.UTF8.GetBytes( text );
	}
	
	public static byte[] ReadAllBytes( float[] floats )
	{
		// Four bytes per float, copied as raw memory in the machine's byte order.
		byte[] bytes = new byte[floats.Length * 4];
		
		System.Buffer.BlockCopy(floats, 0, bytes, 0, bytes.Length);
		
		return bytes;
	}

	public static byte[] ReadAllBytes( AudioClip clip )
	{
		Debug.LogError("MicrophoneRecorder.ConvertToWav() not supported in WebPlayer");
		return null;
	}

	public static byte[] ReadAllBytes( Texture2D texture )
	{
		return texture.EncodeToPNG();
	}
	
	public static byte[] ReadAllBytes( object obj )
	{
		// BinaryFormatter needs obj's type to be marked serializable, or Serialize throws.
		BinaryFormatter binForm = new BinaryFormatter();
		MemoryStream memStream = new MemoryStream();
		binForm.Serialize(memStream, obj);
		
		return memStream.ToArray();
	}
}
