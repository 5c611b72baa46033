using System.Collections.Generic;
using UnityEngine;

namespace Arugula.Audio
{
	/// <summary>
	/// A PhonicGroup is a collection of AudioClips that may be played randomly or by their name
	/// </summary>
	public class PhonicGroup : ScriptableObject
	{
		public string description;
		/// <summary>
		/// All the clips assigned to this group
		/// </summary>
		public List<AudioClip> clips;

		/// <summary>
		/// The last random index produced, it ensures that no two iterations are the same
		/// </summary>
		private int lastRandomIndex;
		/// <summary>
		/// A table built from <see cref="clips"/>. It enables the use of the GetClip method
		/// </summary>
		private Dictionary<string, AudioClip> clipTable;

		/// <summary>
		/// This is a precautionary measure against the lists being null 
		/// </summary>
		public PhonicGroup()
		{
			clips = new List<AudioClip>();
			clipTable = new Dictionary<string, AudioClip>();
		}

		/// <summary>
		/// Gets a random index from <see cref="clips"/>
		/// </summary>
		/// <param name="allowRepeats">If false the same clip will never be played twice in a row</param>
		public int GetRandomIndex(bool allowRepeats = false)
		{
			// -1 signals an empty list; GetRandomClip checks Count itself and never indexes with
			// it.
			if (clips.Count == 0) return -1;
			// A single clip must be returned directly, since the no-repeat loop below could never
			// pick a different index.
			if (clips.Count == 1) return 0;
			int i = lastRandomIndex;
			if (!allowRepeats)
			{
				// Re-rolls until the index differs from the previous one; with 2 clips this
				// alternates 0 and 1.
				while (i == lastRandomIndex)
				{
					i = Random.Range(0, clips.Count);
				}
			}
			else
			{
				i = Random.Range(0, clips.Count);
			}
			// Remembered for both modes, so a later no-repeat call still avoids the clip returned
			// by a repeat-allowing call.
			lastRandomIndex = i;
			return i;
		}
		/// <summary>
		/// Gets a random clip from <see cref="clips"/>
		/// </summary>
		/// <param name="allowRepeats">If false the same clip will never be played twice in a row</param>
		public AudioClip GetRandomClip(bool allowRepeats = false)
		{
			return clips.Count == 0 ? null : clips[GetRandomIndex(allowRepeats)];
		}
		/// <summary>
		/// Gets a clip using its name, from <see cref="clipTable"/>
		/// </summary>
		/// <param name="name">The name of the clip</param>
		public AudioClip GetClip(string name)
		{
			AudioClip clip;
			clipTable.TryGetValue(name.ToLower(), out clip);
			return clip;
		}

		/// <summary>
		/// Builds the clip table from <see cref="clips"/>
		/// </summary>
		public void BuildTable()
		{
			if (clipTable == null) clipTable = new Dictionary<string, AudioClip>();
			clipTable.Clear();
			foreach (AudioClip clip in clips)
			{
				if (clip == null) continue;
				// Of two clips whose names differ only in case, the first one listed is kept.
				clipTable.TryAdd(clip.name.ToLower(), clip);
			}
		}
	}
}
