using System;
using UnityEngine;

/// <summary>
/// The device's screen metrics.
/// </summary>
public class DisplayMetricsAndroid
{
	/// <summary>
	/// The screen diagonal in inches.
	/// </summary>
	public static double DeviceInches {
		get {
			double width = Screen.width;
			double height = Screen.height;
			return Math.Sqrt(width * width + height * height) / Screen.dpi;
		}
	}
}
