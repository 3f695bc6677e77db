/*
 * Maps shader choices to names: an enum whose values index a parallel array of short names, plus
 * string constants holding full shader paths under the same member names. ShaderToString turns an
 * enum value into the short name from the array.
 */
using UnityEngine;

public class Shaders
{
	/// <summary>
	/// Order must match the Shader enum values, because ShaderToString indexes this array by the
	/// enum's integer value; inserting a name here without renumbering the enum shifts every later
	/// lookup.
	/// </summary>
	public static readonly string[] shaders = new string[]
	{
		"Diffuse",
		"Font",
		"FullColorFont",
		"FullColorTintedFont",
		"TintedFont",
		"AdditiveColor",
		"DebugTBN",
		"RGB2GrayScale",
		"Saturation",
		"SpriteOpaque",
		"SpriteOpaqueColor",
		"SpriteOpaqueNoBackface",
		"SpriteTranslucent",
		"SpriteTranslucentColor",
		"SpriteTranslucentPremult",
		"ThumbnailShader"
	};

    public enum Shader
    {
        Diffuse=0,
		Font=1,
		FullColorFont=2,
		FullColorTintedFont=3,
		TintedFont=4,
		AdditiveColor=5,
		DebugTBN=6,
		RGB2GrayScale=7,
		Saturation=8,
		SpriteOpaque=9,
		SpriteOpaqueColor=10,
		SpriteOpaqueNoBackface=11,
		SpriteTranslucent=12,
		SpriteTranslucentColor=13,
		SpriteTranslucentPremult=14,
		ThumbnailShader=15
    }
	
	/// <summary>
	/// Returns the short array name, not the path constant: Shader.Font gives "Font", not the
	/// longer path held by the Font constant.
	/// </summary>
	public static string ShaderToString(Shader shader)
	{
		// An enum cast from an unlisted integer, such as (Shader)16 or (Shader)-1, fails the
		// bounds check below and yields "UNKNOWN SHADER".
		int shaderChoice = (int)shader;

		// check for out of array bounds
		if ((shaderChoice<0) || (shaderChoice>=shaders.Length)) return "UNKNOWN SHADER";
		
		return shaders[shaderChoice];
	}

    public const string Diffuse = "Diffuse";
    public const string Font = "UnityGameKits/Font/Font";
	public const string FullColorFont = "UnityGameKits/Font/Full Color";
	public const string FullColorTintedFont = "UnityGameKits/Font/FullColorTinted";
	public const string TintedFont = "UnityGameKits/Font/Tinted Font";
    public const string AdditiveColor = "UnityGameKits/Additive Color";
	public const string DebugTBN = "UnityGameKits/Debug TBN";
	public const string RGB2GrayScale = "UnityGameKits/RGB2GrayScale";
	public const string Saturation = "UnityGameKits/Saturation (Black and White)";
	public const string SpriteOpaque = "UnityGameKits/Sprite Opaque";
	public const string SpriteOpaqueColor = "UnityGameKits/Sprite Opaque Color";
	public const string SpriteOpaqueNoBackface = "UnityGameKits/Sprite Opaque (No backface)";
	public const string SpriteTranslucent = "UnityGameKits/Sprite Translucent";
	public const string SpriteTranslucentColor = "UnityGameKits/Sprite Translucent Color";
	public const string SpriteTranslucentPremult = "UnityGameKits/Sprite Translucent Premultiplied";
	public const string ThumbnailShader = "UnityGameKits/Thumbnail";
}
