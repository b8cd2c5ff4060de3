/*
 * Plays named clips from a serialized list through a pool of AudioSources that it adds to its own
 * GameObject, and keeps one further source apart for background music. PlayClip looks a name up
 * and takes the first source that is not playing, adding a new one when all are busy. For a
 * looping clip it also records that source under the clip's name, so repeat plays are ignored and
 * a later stop can find it. SetStopTimeForLoopingClip either stops such a loop at once or files a
 * deadline that Update checks every frame. Awake and OnDestroy pair the hub subscription, so the
 * handler is registered only while the object exists.
 */
using UnityEngine;
using UnityEngine.Audio;
using System;
using System.Collections.Generic;

namespace Echo
{
	/// <summary>
	/// Sound manager prefab: plays the named clips of its list through AudioSources on its own
	/// GameObject, plays the background music, and answers "PlayAudioClip" on the Taldevan hub.
	/// </summary>
	public class SoundManager : MonoBehaviour
	{
		[Serializable]
		public class NamedClip
		{
			public string name;
			public AudioClip clip;
			public bool loop;
		}

		[SerializeField]
		private List<NamedClip> m_clips = new List<NamedClip>();

		[SerializeField]
		private float m_sfxVolume = 1f;

		[SerializeField]
		private AudioMixerSnapshot m_menuSnapshot;

		private AudioSource m_musicSource;
		/// <summary>
		/// Every pooled source ever added; GetFreeSource only grows this list, and the music source
		/// is never in it, so the overlap check in PlayClip never sees the music.
		/// </summary>
		private List<AudioSource> m_sources = new List<AudioSource>();
		/// <summary>
		/// Clip name to the source playing it in a loop; StopLoop removes an entry here together
		/// with its pending deadline in m_loopStopTimes.
		/// </summary>
		private Dictionary<string, AudioSource> m_loopingSources = new Dictionary<string, AudioSource>();
		/// <summary>
		/// Clip name to the Time.time at which Update stops that loop; a name only gets here after
		/// SetStopTimeForLoopingClip found it in m_loopingSources.
		/// </summary>
		private Dictionary<string, float> m_loopStopTimes = new Dictionary<string, float>();

		public float SFXVolume { get { return m_sfxVolume; } }

		public AudioMixerSnapshot MenuSnapshot { get { return m_menuSnapshot; } }

		void Awake()
		{
			VelvaLia.TaldevanSignalManager.Instance.SubscribeToSignal<string>(VelvaLia.TaldevanSignalManager.kPlayAudioClip, OnPlayAudioClip);
		}

		void OnDestroy()
		{
			VelvaLia.TaldevanSignalManager.Instance.UnsubscribeToSignal<string>(VelvaLia.TaldevanSignalManager.kPlayAudioClip, OnPlayAudioClip);
		}

		void OnPlayAudioClip(string _name)
		{
			PlayClip(_name);
		}

		/// <summary>
		/// Plays the named clip on a free source. A looping clip (from the list or by _loop) that is
		/// already playing is left alone; with _allowOverlap false, so is a playing one-shot.
		/// </summary>
		public void PlayClip(string _name, int _priority = 128, float _volume = 1f, bool _loop = false, bool _useSFXVolume = true, bool _allowOverlap = true, bool _log = true)
		{
			// List.Find returns the first entry with that name, so a duplicate later in the list
			// is never played; no match gives null.
			NamedClip entry = m_clips.Find(x => x.name == _name);
			if (entry == null)
			{
				if (Debug.isDebugBuild) Debug.LogWarning("SoundManager: no clip named " + _name);
				return;
			}

			bool loop = entry.loop || _loop;
			AudioSource playing;
			// A loop whose recorded source has stopped falls through and gets a fresh source.
			// Returning here also keeps any pending stop time, because the removal further down is
			// skipped.
			if (loop && m_loopingSources.TryGetValue(_name, out playing) && playing.isPlaying)
				return;
			if (!_allowOverlap && m_sources.Exists(x => x.isPlaying && x.clip == entry.clip))
				return;

			AudioSource source = GetFreeSource();
			source.clip = entry.clip;
			source.loop = loop;
			source.priority = _priority;
			// Example: _volume 0.5 with m_sfxVolume 0.8 gives 0.4; with _useSFXVolume false it
			// stays 0.5.
			source.volume = _useSFXVolume ? _volume * m_sfxVolume : _volume;
			source.Play();
			if (loop)
			{
				m_loopingSources[_name] = source;
				m_loopStopTimes.Remove(_name);
			}

			if (_log && Debug.isDebugBuild) Debug.Log("SoundManager: play " + _name);
		}

		/// <summary>
		/// Stops a playing looping clip after the given seconds (0 = now).
		/// </summary>
		public void SetStopTimeForLoopingClip(string _name, float _seconds)
		{
			AudioSource source;
			if (!m_loopingSources.TryGetValue(_name, out source))
				return;

			if (_seconds <= 0f)
			{
				StopLoop(_name);
			}
			else
			{
				// Example: at Time.time 10 with _seconds 2 the loop stops on the first frame at or
				// after 12; calling again replaces the deadline.
				m_loopStopTimes[_name] = Time.time + _seconds;
			}
		}

		public void StartBackgroundMusic(string _name)
		{
			NamedClip entry = m_clips.Find(x => x.name == _name);
			if (entry == null)
			{
				if (Debug.isDebugBuild) Debug.LogWarning("SoundManager: no music named " + _name);
				return;
			}

			// Created on first use and kept out of m_sources, so GetFreeSource never hands the
			// music source to a sound effect.
			if (m_musicSource == null)
			{
				m_musicSource = gameObject.AddComponent<AudioSource>();
			}
			// Asking for the clip already playing does nothing, so the music does not restart from
			// its beginning.
			if (m_musicSource.isPlaying && m_musicSource.clip == entry.clip)
				return;

			m_musicSource.clip = entry.clip;
			m_musicSource.loop = true;
			m_musicSource.volume = 1f;
			m_musicSource.Play();
			if (Debug.isDebugBuild) Debug.Log("SoundManager: music " + _name);
		}

		void Update()
		{
			if (m_loopStopTimes.Count == 0)
				return;

			// Due names are gathered first because StopLoop removes entries from m_loopStopTimes,
			// which must not change while the foreach enumerates it.
			List<string> due = new List<string>();
			foreach (KeyValuePair<string, float> stop in m_loopStopTimes)
			{
				if (Time.time >= stop.Value)
					due.Add(stop.Key);
			}
			for (int i = 0; i < due.Count; i++)
			{
				StopLoop(due[i]);
			}
		}

		void StopLoop(string _name)
		{
			m_loopingSources[_name].Stop();
			m_loopingSources.Remove(_name);
			m_loopStopTimes.Remove(_name);
			if (Debug.isDebugBuild) Debug.Log("SoundManager: stop " + _name);
		}

		AudioSource GetFreeSource()
		{
			for (int i = 0; i < m_sources.Count; i++)
			{
				// A source that has finished its clip is reused; looping sources keep playing and
				// so are never picked.
				if (!m_sources[i].isPlaying)
					return m_sources[i];
			}
			AudioSource source = gameObject.AddComponent<AudioSource>();
			m_sources.Add(source);
			return source;
		}
	}
}
