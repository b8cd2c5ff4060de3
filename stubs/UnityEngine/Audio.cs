// Stands in for the Unity engine's audio: AudioSource, AudioClip, and UnityEngine.Audio (AudioMixer,
// AudioMixerSnapshot). No sound is made: a source keeps its values and counts as playing from Play until its
// clip's length has passed (a looping source, or one whose clip has no length, plays until Stop). The play clock
// is Time.unscaledTime, as audio ignores timeScale.
// Host/test hooks: AudioClip.length is settable; AudioMixer.AddSnapshot(name) makes a snapshot;
// AudioMixer.activeSnapshot / lastTransitionTime tell what AudioMixerSnapshot.TransitionTo asked.

namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length { get; set; }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool loop;
		public int priority = 128;

		bool m_playing;
		float m_startTime;

		public bool isPlaying
		{
			get
			{
				if(!m_playing) return false;
				return loop || clip == null || clip.length <= 0f || Time.unscaledTime - m_startTime < clip.length;
			}
		}

		public void Play()
		{
			m_playing = true;
			m_startTime = Time.unscaledTime;
		}

		public void Stop() { m_playing = false; }
	}
}

namespace UnityEngine.Audio
{
	public class AudioMixer : Object
	{
		/// <summary>The snapshot last transitioned to, and the transition time asked for.</summary>
		public AudioMixerSnapshot activeSnapshot { get; internal set; }
		public float lastTransitionTime { get; internal set; }

		/// <summary>Host hook: adds a snapshot to the mixer (Unity builds them in the mixer asset).</summary>
		public AudioMixerSnapshot AddSnapshot(string name)
		{
			AudioMixerSnapshot snapshot = new AudioMixerSnapshot(this);
			snapshot.name = name;
			if(activeSnapshot == null) activeSnapshot = snapshot;
			return snapshot;
		}
	}

	public class AudioMixerSnapshot : Object
	{
		public AudioMixer audioMixer { get; private set; }
		internal AudioMixerSnapshot(AudioMixer mixer) { audioMixer = mixer; }

		public void TransitionTo(float timeToReach)
		{
			audioMixer.activeSnapshot = this;
			audioMixer.lastTransitionTime = timeToReach;
		}
	}
}
