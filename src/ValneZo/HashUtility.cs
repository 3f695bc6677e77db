/*
 * Produces and checks lowercase hex MD5 digests of UTF-8 strings or raw bytes. Create and Verify
 * make and dispose an MD5 instance on each call. GetMd5Hash and VerifyMd5Hash take an instance the
 * caller owns. CreateRandom instead formats random bytes through ByteUtility.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using UnityEngine;



namespace ValneZo

{



	public class HashUtility 

	{

		public static string CreateRandom()

		{

			return ByteUtility.GetString( ByteUtility.GetRandom() );

		}



		public static string Create( string source )

		{

			using ( var md5Hash = MD5.Create() ) 

			{

				return GetMd5Hash( md5Hash, source );

			}

		}



		public static string Create( byte[] source )

		{

			using ( var md5Hash = MD5.Create() ) 

			{

				return GetMd5Hash( md5Hash, source );

			}

		}



		public static string GetMd5Hash( MD5 md5Hash, string input ) 

		{

			return GetMd5Hash( md5Hash, Encoding.UTF8.GetBytes( input ) );

		}



		public static string GetMd5Hash( MD5 md5Hash, byte[] input ) 

		{

			var data = md5Hash.ComputeHash( input );

			
			var stringBuilder = new StringBuilder(); 

			for ( var i = 0; i < data.Length; i++ )

			{

				// Each byte becomes two lowercase hex digits; padding turns 0x0a from "a" into
				// "0a". The 16-byte MD5 digest therefore yields 32 characters.
				stringBuilder.Append( Convert.ToString( data[ i ], 16 ).PadLeft( 2, '0' ) );

			}

			return stringBuilder.ToString();

		}



		public static bool Verify( string input, string hash )

		{

			using ( var md5Hash = MD5.Create() )  

			{

				return VerifyMd5Hash( md5Hash, input, hash );

			}

		}



		public static bool VerifyMd5Hash( MD5 md5Hash, string input, string hash ) 

		{

			var result = GetMd5Hash( md5Hash, input );

			
			// Because the comparison ignores case, an uppercase hex hash also verifies.
			var comparer = StringComparer.OrdinalIgnoreCase; 



			if ( comparer.Compare( result, hash ) == 0 )

			{

	        	return true; 

			}

	    	else

			{

	        	return false; 

			}

		}

	}

}
