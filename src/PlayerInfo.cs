/*
 * Reports facts about the screen for the running player: its DPI, whether it is tablet-sized, a
 * coarse device type, and conversions between real screen pixels and a virtual size. Inside the
 * editor, each of these reads overrides from PlayerPrefs keys, so editor results depend on what is
 * stored there. On a device, the Screen values are used directly, and the conversions return their
 * input unchanged.
 */
using System;
using UnityEngine;

public static class PlayerInfo {
  /// <summary>
  /// A screen counts as a tablet only when it exceeds both thresholds: the diagonal in inches and
  /// the diagonal in virtual pixels.
  /// </summary>
  public const float MIN_TABLET_DIAGONAL_MEASURE = 6f;
  public const int MIN_TABLET_DIAGONAL_PIXELS = 1150;
  // Get the DPI.
  public static float DPI {
    get {
      // In the editor the DPI comes from a stored int, which is 0 when the key was never set.
      if (Application.isEditor) {
        return PlayerPrefs.GetInt("PlayerInfo.dpi", 0);
      }
      else {
        return Screen.dpi;
      }
    }
  }

  // Determine if the device running the game is a tablet or not.
  // Detects if the screen diagonal is over 6'' and over 1150 pixels, since most smart phones are smaller than 6''.
  public static bool isTablet {
    get {
      int width = Screen.width;
      int height = Screen.height;
      ScreenToVirtual(ref width, ref height);
      double diagonalPixels = System.Math.Sqrt(Math.Pow(width, 2) + Math.Pow(height, 2));
      // Max(72, DPI) keeps the divisor positive when DPI is 0. For example, 1536x2048 gives a 2560
      // px diagonal, which at 264 DPI is about 9.7 inches.
      double diagonalMeasure = diagonalPixels / Mathf.Max(72, DPI);
      // For example, 1080x1920 at 441 DPI gives about 2203 px but only about 5 inches, so it is
      // not a tablet.
      if(diagonalPixels > MIN_TABLET_DIAGONAL_PIXELS && diagonalMeasure > MIN_TABLET_DIAGONAL_MEASURE) {
        return true;
      }
      return false;
    }
  }

  public static DeviceType DeviceType {
    get {
      if (Application.isEditor) {
        // The stored int is cast straight to the enum, so an unset key gives the enum's 0 value.
        int deviceType = PlayerPrefs.GetInt("PlayerInfo.playerType", 0);
        return (DeviceType)deviceType;
      }
      else {
        // Outside the editor only the width decides the device type, so a 799 px wide screen is
        // Default.
        if (Screen.width >= 800)
          return DeviceType.HiRes;
        else
          return DeviceType.Default;
      }
    }
  }

  /// <summary>
  /// Both sizes are doubled only in the editor, when the stored flag is nonzero and DPI exceeds the
  /// stored threshold. VirtualToScreen undoes this by halving.
  /// </summary>
  public static void ScreenToVirtual(ref int __width, ref int __height) {
    if (Application.isEditor) {
      bool downScaleHiDPI = (PlayerPrefs.GetInt("PlayerInfo.downScaleHiDPI", 0) != 0 ? true : false);
      int downScaleAboveDPI = PlayerPrefs.GetInt("PlayerInfo.downScaleAboveDPI", 0);
      if (downScaleHiDPI && DPI > downScaleAboveDPI) {
        __width = __width * 2;
        __height = __height * 2;
      }
    }
  }

  /// <summary>
  /// Only x and y are scaled. z passes through unchanged, and the method returns early when the
  /// flag is off.
  /// </summary>
  public static Vector3 ScreenToVirtual(Vector3 __pos) {
    if (Application.isEditor) {
      bool downScaleHiDPI = (PlayerPrefs.GetInt("PlayerInfo.downScaleHiDPI", 0) != 0 ? true : false);
      if (!downScaleHiDPI) {
        return __pos;
      }
      int downScaleAboveDPI = PlayerPrefs.GetInt("PlayerInfo.downScaleAboveDPI", 0);
      if (downScaleHiDPI && DPI > downScaleAboveDPI) {
        __pos.x *= 2.0f;
        __pos.y *= 2.0f;
      }
    }
    return __pos;
  }

  /// <summary>
  /// Returns the screen width after the same editor-only doubling that ScreenToVirtual applies, for
  /// example 1024 becomes 2048.
  /// </summary>
  public static int ScreenWidthToVirtual() {
    int width = Screen.width;
    int height = Screen.height;
    ScreenToVirtual(ref width, ref height);
    return width;
  }

  public static int ScreenHeightToVirtual() {
    int width = Screen.width;
    int height = Screen.height;
    ScreenToVirtual(ref width, ref height);
    return height;
  }

  /// <summary>
  /// This is the inverse of ScreenToVirtual under the same conditions, for example 2048 becomes
  /// 1024.
  /// </summary>
  public static void VirtualToScreen(ref float __width, ref float __height) {
    if (Application.isEditor) {
      bool downScaleHiDPI = (PlayerPrefs.GetInt("PlayerInfo.downScaleHiDPI", 0) != 0 ? true : false);
      int downScaleAboveDPI = PlayerPrefs.GetInt("PlayerInfo.downScaleAboveDPI", 0);
      if (downScaleHiDPI && DPI > downScaleAboveDPI) {
        __width = __width / 2;
        __height = __height / 2;
      }
    }
  }

  public static Vector3 VirtualToScreen(Vector3 __pos) {
    if (Application.isEditor) {
      bool downScaleHiDPI = (PlayerPrefs.GetInt("PlayerInfo.downScaleHiDPI", 0) != 0 ? true : false);
      if (!downScaleHiDPI) {
        return __pos;
      }
      int downScaleAboveDPI = PlayerPrefs.GetInt("PlayerInfo.downScaleAboveDPI", 0);
      if (downScaleHiDPI && DPI > downScaleAboveDPI) {
        __pos.x /= 2.0f;
        __pos.y /= 2.0f;
      }
    }
    return __pos;
  }
}
