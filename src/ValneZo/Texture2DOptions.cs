/*
 * Groups a texture's width, height, format, and mipmap and linear flags; the constructor defaults
 * to ARGB32 with both flags off.
 */
using UnityEngine;

namespace ValneZo
{
public class Texture2DOptions
{
	public int width { get; set; }
	public int height { get; set; }
	public TextureFormat format { get; set; }
	public bool isMipMap { get; set; }
	public bool isLinear { get; set; }
	
	public Texture2DOptions( int width, int height, TextureFormat format = TextureFormat.ARGB32, bool isMipMap = false, bool isLinear = false )
	{
		this.width = width;
		this.height = height;
		this.format = format;
		this.isMipMap = isMipMap;
		this.isLinear = isLinear;
	}
}
}
