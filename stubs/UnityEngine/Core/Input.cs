// Stand-in for the Unity engine (UnityEngine): Input (the host's taps, keys and pointer) and KeyCode.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		static readonly object gate = new object();
		static bool pendingDown, pendingUp, down, up, held;
		static readonly HashSet<KeyCode> pendingKeysUp = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>();

		public static Vector3 mousePosition { get; internal set; }
		public static int touchCount { get { return held ? 1 : 0; } }

		public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && up; }
		public static bool GetKeyUp(KeyCode key) { return keysUp.Contains(key); }

		internal static void Press() { lock (gate) pendingDown = true; }
		internal static void Release() { lock (gate) pendingUp = true; }
		internal static void KeyUp(KeyCode key) { lock (gate) pendingKeysUp.Add(key); }

		/// <summary>Turns what the host sent since the last frame into this frame's edges.</summary>
		internal static void BeginFrame()
		{
			lock (gate)
			{
				if (pendingDown) { down = true; held = true; }
				if (pendingUp) { up = true; held = false; }
				pendingDown = pendingUp = false;
				keysUp.UnionWith(pendingKeysUp);
				pendingKeysUp.Clear();
			}
		}

		internal static void EndFrame()
		{
			down = up = false;
			keysUp.Clear();
		}

		internal static void Reset()
		{
			lock (gate)
			{
				pendingDown = pendingUp = down = up = held = false;
				pendingKeysUp.Clear();
				keysUp.Clear();
				mousePosition = Vector3.zero;
			}
		}
	}

	/// <summary>A modest subset of Unity's key codes, with Unity's names and values.</summary>
	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
	}
}
