// Stand-in for Unity's Input (not the real engine): keys pressed with the stand-in's Input.Press count for the next frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode { Escape = 27, Mouse0 = 323 }

	public static class Input
	{
		static HashSet<KeyCode> s_Pressed = new HashSet<KeyCode>(), s_ThisFrame = new HashSet<KeyCode>();

		// Stand-in: the key goes down and up during the next frame (KeyCode.Mouse0.. for mouse buttons).
		public static void Press(KeyCode key) { s_Pressed.Add(key); }

		public static bool GetKeyUp(KeyCode key) { return s_ThisFrame.Contains(key); }
		public static bool GetMouseButtonDown(int button) { return s_ThisFrame.Contains(KeyCode.Mouse0 + button); }

		internal static void NextFrame() { s_ThisFrame = s_Pressed; s_Pressed = new HashSet<KeyCode>(); }
		internal static void Reset() { s_Pressed.Clear(); s_ThisFrame.Clear(); }
	}
}
