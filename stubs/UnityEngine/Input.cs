// Stand-in for UnityEngine's Input: the host sets mouse, touches and acceleration between frames (Set*); the game
// reads them with Unity's getters. Button down/up edges are worked out at the start of each frame.
namespace UnityEngine
{
	/// <summary>
	/// Unity's Stationary and Canceled phases are missing here.
	/// </summary>
	public enum TouchPhase { Began, Moved, Ended }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		static bool heldNext, held, down, up;
		static Vector3 mouseNext;
		static Touch[] touchList = new Touch[0];

		public static Vector3 mousePosition { get; private set; }
		public static Vector3 acceleration { get; private set; }
		public static bool multiTouchEnabled { get; set; }
		public static Touch[] touches { get { return (Touch[])touchList.Clone(); } }
		public static Touch GetTouch(int index) { return touchList[index]; }
		/// <summary>
		/// Only button 0 can ever read as held, down or up in this stub, unlike Unity, which also
		/// reports the right and middle buttons.
		/// </summary>
		public static bool GetMouseButton(int button) { return button == 0 && held; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && up; }

		public static void SetMouse(Vector3 position, bool buttonHeld) { mouseNext = position; heldNext = buttonHeld; }
		public static void SetTouches(params Touch[] touches) { touchList = touches ?? new Touch[0]; }
		public static void SetAcceleration(Vector3 value) { acceleration = value; }

		internal static void NextFrame()
		{
			down = heldNext && !held;
			up = !heldNext && held;
			held = heldNext;
			mousePosition = mouseNext;
		}

		internal static void Reset()
		{
			heldNext = held = down = up = false;
			mouseNext = mousePosition = acceleration = Vector3.zero;
			touchList = new Touch[0];
			multiTouchEnabled = false;
		}
	}
}
