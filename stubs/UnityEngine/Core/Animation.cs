// Stand-in for the Unity engine (UnityEngine): Animation (records what it is asked to play) and AnimationPlayMode.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animation : Behaviour
	{
		/// <summary>The names of the clips played, in order.</summary>
		public List<string> played = new List<string>();

		public bool Play(string animation, AnimationPlayMode mode)
		{
			played.Add(animation);
			return true;
		}
	}

	public enum AnimationPlayMode
	{
		Stop = 0,
		Queue = 1,
		Mix = 2,
	}
}
