using UnityEngine;

namespace Arugula.Audio
{
	/// <summary>
	/// A utility behaviour that allows a set of PhonicGroups to be loaded into Phonic via the editor
	/// </summary>
	public class PhonicLoader : MonoBehaviour
	{
		/// <summary>
		/// The groups to be loaded into Phonic
		/// </summary>
		public PhonicGroup[] groups;
		
		/// <summary>
		/// If true, Phonic will be instantiated automatically
		/// </summary>
		public bool autoInstantiate = true;
		/// <summary>
		/// The amount of audio sources to be instantiated 
		/// </summary>
		public int maxChannels = 20;
		/// <summary>
		/// The default sound mode. <see cref="DefaultMode.None"/> leaves the current default options unchanged
		/// </summary>
		public DefaultMode defaultMode = DefaultMode.None;
		/// <summary>
		/// If true, all groups will be unloaded when this behaviour is destroyed
		/// </summary>
		public bool unloadOnDestroy = false;

		/// <summary>
		/// The default sound mode enum
		/// </summary>
		public enum DefaultMode
		{
			TwoD, ThreeD, None
		}

		private void Awake()
		{
			if (autoInstantiate)
			{
				// MaxChannels is set before Instantiate so the pool is created at this size, or
				// rebuilt if an instance already exists.
				Phonic.MaxChannels = maxChannels;
				Phonic.Instantiate();
			}

			switch (defaultMode)
			{
				// None falls through both cases and keeps whatever defaults are currently set.
				case DefaultMode.ThreeD: Phonic.DefaultOptions = Phonic.Defaults.Default3D; break;
				case DefaultMode.TwoD:   Phonic.DefaultOptions = Phonic.Defaults.Default2D; break;
			}

			// Groups are loaded even without autoInstantiate; Play still needs an instance to
			// exist at play time.
			foreach (PhonicGroup group in groups)
			{
				Phonic.Load(group);
			}
		}
		private void OnDestroy()
		{
			if (unloadOnDestroy)
			{
				foreach (PhonicGroup group in groups)
				{
					// Unloading by name also removes a group loaded by another loader under the
					// same name.
					Phonic.Unload(group);
				}
			}
		}
	}
}
