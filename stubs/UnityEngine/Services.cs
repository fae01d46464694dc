// Stand-in for UnityEngine's static services: Screen, SystemInfo, iPhoneSettings/iPhone (device values the host
// may set), QualitySettings, RenderSettings, Graphics.Blit (nothing is drawn), Debug (prints) and
// Gizmos (editor drawing, no-ops).
using System;

namespace UnityEngine
{
	public enum ScreenOrientation { Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4 }

	public enum iPhoneGeneration
	{
		iPhone3GS = 3, iPodTouch3Gen = 6, iPhone4 = 8, iPodTouch4Gen = 9, iPad2Gen = 10, iPhone4S = 11,
		iPhone5 = 13, iPodTouch5Gen = 14
	}

	public static class Screen
	{
		/// <summary>
		/// These can be set here so the host can choose a screen size; Unity's Screen.width and
		/// height only have getters.
		/// </summary>
		public static int width { get; set; } = 1024;
		public static int height { get; set; } = 768;
		public static float dpi { get; set; } = 132f;
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
	}

	public static class SystemInfo
	{
		public static string deviceModel { get; set; } = "iPad2,1";
		public static string graphicsDeviceName { get; set; } = "PowerVR SGX 543";
	}

	public static class iPhoneSettings
	{
		public static iPhoneGeneration generation { get; set; } = iPhoneGeneration.iPad2Gen;
		public static string systemVersion { get; set; } = "6.0";
	}

	public static class iPhone
	{
		public static iPhoneGeneration generation { get { return iPhoneSettings.generation; } }
	}

	public static class QualitySettings
	{
		/// <summary>
		/// The index is ignored and nothing changes; Unity switches to that quality level.
		/// </summary>
		public static void SetQualityLevel(int index) { }
	}

	public static class RenderSettings
	{
		public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);
	}

	public static class Graphics
	{
		public static void Blit(Texture source, RenderTexture dest) { }
		public static void Blit(Texture source, RenderTexture dest, Material mat, int pass) { }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.Out.WriteLine(message); }
		public static void LogWarning(object message) { Console.Error.WriteLine(message); }
	}

	public static class Gizmos
	{
		public static Color color { get; set; }
		public static void DrawCube(Vector3 center, Vector3 size) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
	}
}
