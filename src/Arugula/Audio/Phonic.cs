using UnityEngine;
using UnityEngine.Audio;
using System.Collections.Generic;
using System.Linq;
using RangeAttribute = UnityEngine.RangeAttribute;

namespace Arugula.Audio
{
	/// <summary>
	/// Main class of the Phonic framework, containing methods for playing sounds, setting options, and properties for configuration
	/// </summary>
	public class Phonic : MonoBehaviour
	{
		/// <summary>
		/// The maximum number of audio sources available
		/// </summary>
		private static int maxChannels = 20;
		/// <summary>
		/// The maximum number of audio sources available
		/// </summary>
		public static int MaxChannels
		{
			get { return maxChannels; }
			set
			{
				maxChannels = value;
				// Rebuilding only happens when a live instance exists and the pool size actually
				// differs; before Instantiate the new value is simply used by the first
				// Initialize.
				if (Instance != null && Instance.channels.Length != value)
				{
					// Cleanup must run first because it clears the initialized flag, otherwise
					// Initialize would return early and keep the old pool.
					Instance.Cleanup();
					Instance.Initialize();
				}
			}
		}
		
		/// <summary>
		/// The default options assigned to a sound when playing it
		/// </summary>
		public static PhonicOption[] DefaultOptions = Defaults.Default2D;

		/// <summary>
		/// A singleton object instance of this class
		/// </summary>
		private static Phonic Instance;
		/// <summary>
		/// A list of sound groups that are currently loaded
		/// </summary>
		private static Dictionary<string, PhonicGroup> groups = new Dictionary<string, PhonicGroup>();
		/// <summary>
		/// A pool of audio sources
		/// </summary>
		private AudioSource[] channels;
		
		/// <summary>
		/// True if the instance has been initialized
		/// </summary>
		private bool initialized = false;

		/// <summary>
		/// Instantiate the singleton instance
		/// </summary>
		public static void Instantiate()
		{
			// Only one instance is created; a second call keeps the existing pool, so a changed
			// MaxChannels must be set through the property to take effect.
			if (Instance != null) return;
			// Adding the component here runs Awake and OnEnable at once, which set Instance and
			// build the channel pool before this returns.
			new GameObject("Phonic", typeof(Phonic));
		}

		#region Groups

		/// <summary>
		/// Load a group into Phonic, making its clips available for playback
		/// </summary>
		/// <param name="group">The group to load</param>
		public static void Load(PhonicGroup group)
		{
			if (group == null) return;
			// Group keys are the lowercased asset name, so two groups whose names differ only in
			// case cannot both be loaded; the first one wins.
			if (groups.ContainsKey(group.name.ToLower())) return;
			// The clip table is rebuilt on every successful load, so clips added to the group
			// after loading are only found by name after a reload.
			group.BuildTable();
			groups.Add(group.name.ToLower(), group);
		}
		/// <summary>
		/// Unload a group from Phonic, removing its clips from playback
		/// </summary>
		/// <param name="group">The group to unload</param>
		public static void Unload(PhonicGroup group)
		{
			if (group == null) return;
			// Removal is by lowercased name, so any loaded group sharing that name is removed.
			groups.Remove(group.name.ToLower());
		}

		#endregion
		
		#region Play

		/// <summary>
		/// Play a sound from a pool of sounds
		/// </summary>
		/// <param name="soundPath">A group/clip target of the format "GROUP/Clip", additionally the key "Random" can be used to get a random clip from the group</param>
		/// <param name="options">An array of Phonic options that alter the sound source</param>
		/// <returns>The AudioSource used to play the sound</returns>
		public static AudioSource Play(string soundPath, params PhonicOption[] options)
		{
			if (Instance == null)
			{
				Debug.LogWarning("[Phonic] Not initialized!");
				return null;
			}
			// Extra segments after the second slash are ignored.
			if (soundPath == "" || soundPath == null) return null;
			string[] path = soundPath.Split('/');
			if (path.Length < 2)
			{
				Debug.LogWarning("[Phonic] " + soundPath + " is not of the format GROUP/Clip!", Instance);
				return null;
			}
			string groupName = path[0].ToLower();
			string clipName = path[1].ToLower();
			PhonicGroup group;
			// TryGetValue leaves group null when the name is missing, which the next check relies
			// on.
			groups.TryGetValue(groupName, out group);
			if (group == null)
			{
				Debug.LogWarning("[Phonic] No Group named " + groupName + " found!", Instance);
				return null;
			}
			// "random" is matched after lowercasing, so any casing selects a random clip and a
			// clip literally named random cannot be played by name.
			AudioClip clip = clipName == "random"
				? group.GetRandomClip()
				: group.GetClip(clipName);
			if (clip == null)
			{
				Debug.LogWarning("[Phonic] No Clip named " + clipName + " found!", group);
				return null;
			}
			
			AudioSource source = Instance.GetChannel();

			// Null here means every channel is still playing; the sound is dropped rather than
			// cutting another one off.
			if (source == null) return null;

			// Defaults are applied before the caller's options so every field a previous play
			// changed is reset, and later options override earlier ones.
			ApplyOptions(source, DefaultOptions);
			ApplyOptions(source, options);
			
			source.clip = clip;
			source.Play();
			
			return source;
		}
		
		/// <summary>
		/// Apply an array of options to a source
		/// </summary>
		/// <param name="source">The source to alter</param>
		/// <param name="options">The options to apply</param>
		private static void ApplyOptions(AudioSource source, PhonicOption[] options)
		{
			// Each value is cast to the type its option expects, so an option built with a
			// mismatched value type throws an InvalidCastException here.
			foreach (PhonicOption option in options)
			{
				switch (option.type)
				{
					case PhonicOption.Type.volume:
						source.volume = (float) option.value;
						break;
					case PhonicOption.Type.position:
						// Position moves the channel's transform, which only affects what is heard
						// when spatial blend is above 0.
						source.transform.position = (Vector3) option.value;
						break;
					case PhonicOption.Type.pitch:
						source.pitch = (float)option.value;
						break;
					case PhonicOption.Type.stereoPan:
						source.panStereo = (float)option.value;
						break;
					case PhonicOption.Type.spatialBlend:
						source.spatialBlend = (float)option.value;
						break;
					case PhonicOption.Type.output:
						// A null mixer group sends the source straight to the listener.
						source.outputAudioMixerGroup = (AudioMixerGroup)option.value;
						break;
					case PhonicOption.Type.dopplerLevel:
						source.dopplerLevel = (float)option.value;
						break;
					case PhonicOption.Type.spread:
						source.spread = (float)option.value;
						break;
					case PhonicOption.Type.rolloffMode:
						source.rolloffMode = (AudioRolloffMode)option.value;
						break;
					case PhonicOption.Type.minDistance:
						source.minDistance = (float)option.value;
						break;
					case PhonicOption.Type.maxDistance:
						source.maxDistance = (float)option.value;
						break;
				}
			}
		}
		
		/// <summary>
		/// Defines the position of the source
		/// </summary>
		/// <param name="position">The position to set</param>
		/// <returns>A PhonicOption instance</returns>
		public static PhonicOption Position(Vector3 position)
		{
			return new PhonicOption(PhonicOption.Type.position, position);
		}
		/// <summary>
		/// Defines the volume scale of the source
		/// </summary>
		/// <param name="volume">The volume to set</param>
		/// <returns>A PhonicOption instance</returns>
		public static PhonicOption Volume(float volume)
		{
			return new PhonicOption(PhonicOption.Type.volume, volume);
		}
		/// <summary>
		/// Defines the pitch scale of the source
		/// </summary>
		/// <param name="pitch">The pitch to set</param>
		/// <returns>A PhonicOption instance</returns>
		public static PhonicOption Pitch(float pitch)
		{
			return new PhonicOption(PhonicOption.Type.pitch, pitch);
		}
		/// <summary>
		/// Defines the 2D pan scale of the source, between -1 (left) and 1 (right) 
		/// </summary>
		/// <param name="pan">The pan to set</param>
		/// <returns>A PhonicOption instance</returns>
		public static PhonicOption StereoPan(float pan)
		{
			return new PhonicOption(PhonicOption.Type.stereoPan, pan);
		}
		/// <summary>
		/// Defines the spatial blend scale of the source, between 2D (0) and 3D (1)
		/// </summary>
		/// <param name="blend">The blend to set</param>
		/// <returns>A PhonicOption instance</returns>
		public static PhonicOption SpatialBlend(float blend)
		{
			return new PhonicOption(PhonicOption.Type.spatialBlend, blend);
		}
		/// <summary>
		/// Defines the output group of the source
		/// </summary>
		/// <param name="group">The group to set</param>
		/// <returns>A PhonicOption instance</returns>
		public static PhonicOption Output(AudioMixerGroup group)
		{
			return new PhonicOption(PhonicOption.Type.output, group);
		}
		/// <summary>
		/// Defines how much the doppler effect affects the source
		/// </summary>
		/// <param name="doppler">The doppler scale to set</param>
		/// <returns>A PhonicOption instance</returns>
		public static PhonicOption DopplerLevel(float doppler)
		{
			return new PhonicOption(PhonicOption.Type.dopplerLevel, doppler);
		}
		/// <summary>
		/// Defines how much the 3D spatialization of the source spreads
		/// </summary>
		/// <param name="spread">The 3D spread to set</param>
		/// <returns>A PhonicOption instance</returns>
		public static PhonicOption Spread(float spread)
		{
			return new PhonicOption(PhonicOption.Type.spread, spread);
		}
		/// <summary>
		/// Defines the logarithmic rolloff mode of the source
		/// </summary>
		/// <param name="mode">The rolloff mode to set</param>
		/// <returns>A PhonicOption instance</returns>
		public static PhonicOption RolloffMode(AudioRolloffMode mode)
		{
			return new PhonicOption(PhonicOption.Type.rolloffMode, mode);
		}
		/// <summary>
		/// Defines the minimum distance that has 3D effects applied to the source
		/// </summary>
		/// <param name="distance">The distance to set</param>
		/// <returns>A PhonicOption instance</returns>
		public static PhonicOption MinDistance(float distance)
		{
			return new PhonicOption(PhonicOption.Type.minDistance, distance);
		}
		/// <summary>
		/// Defines the maximum distance that has 3D effects applied to the source
		/// </summary>
		/// <param name="distance">The distance to set</param>
		/// <returns>A PhonicOption instance</returns>
		public static PhonicOption MaxDistance(float distance)
		{
			return new PhonicOption(PhonicOption.Type.maxDistance, distance);
		}
		
		/// <summary>
		/// A set of pre-defined options for the source assignment
		/// </summary>
		public class Defaults
		{
			/// <summary>
			/// An array of options defining a 2D sound
			/// </summary>
			public static PhonicOption[] Default2D = new PhonicOption[]
			{
				Position(Vector3.zero),
				Volume(1),
				Pitch(1),
				StereoPan(0),
				SpatialBlend(0),
				Output(null),
				DopplerLevel(1),
				Spread(0),
				RolloffMode(AudioRolloffMode.Logarithmic),
				MinDistance(1),
				MaxDistance(500),
			};
			/// <summary>
			/// An array of options defining a 3D sound
			/// </summary>
			public static PhonicOption[] Default3D = new PhonicOption[]
			{
				Position(Vector3.zero),
				Volume(1),
				Pitch(1),
				StereoPan(0),
				SpatialBlend(1),
				Output(null),
				DopplerLevel(1),
				Spread(0),
				RolloffMode(AudioRolloffMode.Logarithmic),
				MinDistance(1),
				MaxDistance(500),
			};
		}
		#endregion
		
		#region Helpers
		
		/// <summary>
		/// Instance is set on every enable, so the most recently enabled Phonic becomes the one
		/// used by Play.
		/// </summary>
		private void OnEnable()
		{
			Instance = this;
		}
		private void Awake()
		{
			Initialize();
		}

		/// <summary>
		/// Initializes the instance
		/// </summary>
		private void Initialize()
		{
			// Guards against building a second pool when Awake and the MaxChannels setter both
			// call this.
			if (initialized) return;
			channels = new AudioSource[maxChannels];
			for (int i = 0; i < maxChannels; i++)
			{
				// Each channel lives on its own GameObject so Position can move sources
				// independently.
				channels[i] = new GameObject("Channel " + i).AddComponent<AudioSource>();
				channels[i].transform.parent = transform;
			}
			initialized = true;
		}
		/// <summary>
		/// Cleans up the current channels
		/// </summary>
		private void Cleanup()
		{
			foreach (AudioSource source in channels)
			{
				// Destroy is deferred to the end of the frame, so old channels still exist briefly
				// alongside the new ones.
				Destroy(source.gameObject);
			}
			initialized = false;
		}
		/// <summary>
		/// Get the first available channel, will return null if all sources are in use
		/// </summary>
		private AudioSource GetChannel()
		{
			// A channel counts as free only when it is not playing; a paused source is also
			// treated as free and can be taken over.
			return channels.FirstOrDefault(c => !c.isPlaying);
		}
		
		#endregion
	}
}
