/*
 * Static checks that decide whether low-resolution mode applies and whether screen anchors should
 * be upscaled, using screen size, DPI and device type. The instance fields hold the thresholds and
 * choices that callers pass into these checks.
 */
using UnityEngine;

public class SpriteCameraSettings 
{

	public enum LowResolutionSetting
	{
		Device,
		ScreenWidth,
		ScreenHeight,
		ScreenResolution,
		DPI
	}
	
	public int maxLowResolutionSingleSide;
	public int maxLowResolutionLongSide;
	public int maxLowResolutionShortSide;
	public int maxLowResolutionDPI;
	
	public LowResolutionSetting isUseLowResolution;
	
	public int lowResolutionDevices;
	
	public bool upscaleHiResScreenAnchors;
	public int upscaleHiResScreenAnchorMinDPI = 200;
	public int upscaleHiResScreenAnchorMinLongSide = 2048;
	public int upscaleHiResScreenAnchorMinShortSide = 1536;
	
	public bool isUpdatePosition = true;

	/// <summary>
	/// The chosen setting picks one test; Device, and any other value, uses the device-type
	/// bitmask.
	/// </summary>
	public static bool CheckIfIsLowResolution(LowResolutionSetting __lowResolutionSetting, int __maxLowResolutionDPI, int __maxLowResolutionSingleSide, int __maxLowResolutionLongSide, int __maxLowResolutionShortSide, int __lowResolutionDevices)
	{
		switch (__lowResolutionSetting)
		{
			case LowResolutionSetting.DPI:
				{
					return (PlayerInfo.DPI <= __maxLowResolutionDPI); 
				}
				
			case LowResolutionSetting.ScreenHeight:
			{
				return (Screen.height <= __maxLowResolutionSingleSide);
			}
			
			case LowResolutionSetting.ScreenWidth:
			{
				return (Screen.width <= __maxLowResolutionSingleSide);
			}
			
			case LowResolutionSetting.ScreenResolution:
			{
				int __a = Screen.width;
				int __b = Screen.height;
				
				int __longSide = Mathf.Max(__a, __b);
				int __shortSide = Mathf.Min(__a, __b);
				
				// Both sides are converted by ScreenToVirtual before being compared.
				PlayerInfo.ScreenToVirtual(ref __longSide, ref __shortSide);
				
				return (__longSide <= __maxLowResolutionLongSide && __shortSide <= __maxLowResolutionShortSide);
			}
			
			default:
			{
				// Bit n of the mask marks device type n as low resolution; for example, type 2 is
				// set in a mask of 4.
				return (((1 << (int)PlayerInfo.DeviceType) & __lowResolutionDevices) != 0);
			}
		}
	}
	
	/// <summary>
	/// Orients the size as landscape, then requires both enough DPI and either a long side at or
	/// above its minimum or a short side strictly above its minimum. With the defaults, 2048 by
	/// 1536 at 264 DPI passes on the long side.
	/// </summary>
	public static bool UpscaleHiResScreenAnchors(Vector2 __size, bool __upscaleHiResScreenAnchors, int __upscaleHiResScreenAnchorMinDPI, int __upscaleHiResScreenAnchorMinLongSide, int __upscaleHiResScreenAnchorMinShortSide)
	{
		if (__upscaleHiResScreenAnchors)
		{
			int __width = Mathf.RoundToInt(__size.x);
			int __height = Mathf.RoundToInt(__size.y);

			if (__width < __height)
			{
				int __swap = __height;
				
				__height = __width;
				__width = __swap;
			}
			
			if (PlayerInfo.DPI >= __upscaleHiResScreenAnchorMinDPI)
			{
				if (__width >= __upscaleHiResScreenAnchorMinLongSide)
				{
					return true;
				}
				
				if (__height > __upscaleHiResScreenAnchorMinShortSide)
				{
					return true;
				}
			}
		}
		
		return false;
	}

	/// <summary>
	/// Scales against 1024 by 768 on tablets and 960 by 640 otherwise, takes the smaller ratio, and
	/// never goes below 1. Example: 2048 by 1536 on a tablet gives 2; 1136 by 640 on a phone gives
	/// min(1.18, 1.0), so 1.
	/// </summary>
	public static float CalculateUpscaleFactor(Vector2 __size)
	{
		int __width = Mathf.RoundToInt(__size.x);
		int __height = Mathf.RoundToInt(__size.y);
		
		if (__width < __height)
		{
			int __swap = __height;
			
			__height = __width;
			__width = __swap;
		}
		
		float __longSideUpscale = __width / (PlayerInfo.isTablet ? 1024.0f : 960.0f);
		float __shortSideUpscale = __height / (PlayerInfo.isTablet ? 768.0f : 640.0f);
		
		return Mathf.Max(Mathf.Min(__longSideUpscale, __shortSideUpscale), 1.0f);
	}
}
