// Stand-in for AudioSource, AudioClip and AudioListener of UnityEngine (Unity engine): data holders that play nothing; a source counts as playing from Play until Stop, or until its clip's length has passed in real time.
namespace UnityEngine
{
	/// <summary>A clip: its name, length and sample rate (a placeholder from Resources or a bundle has no length).</summary>
	public sealed class AudioClip : Object
	{
		internal float m_length;
		internal int m_frequency = 44100;

		// Resources' placeholder art.
		AudioClip()
		{
		}

		internal AudioClip(string name, float length)
		{
			this.name = name;
			m_length = length;
		}

		/// <summary>A blank clip of that many samples at that rate: its length is lengthSamples / frequency seconds.</summary>
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			AudioClip clip = new AudioClip(name, (float)lengthSamples / frequency);
			clip.m_frequency = frequency;
			return clip;
		}

		public float length
		{
			get { return m_length; }
		}

		public int frequency
		{
			get { return m_frequency; }
		}

	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool mute;
		bool playing;
		bool paused;
		float playStart;
		float positionAtStart;
		float oneShotEnd = -1f;

		/// <summary>Playing from Play (or PlayDelayed's start, or PlayOneShot) until Stop, Pause, or the end of a clip with a length that does not loop.</summary>
		public bool isPlaying
		{
			get
			{
				if (oneShotEnd >= 0f && Time.unscaledTime < oneShotEnd)
					return true;
				if (!playing || paused || Time.unscaledTime < playStart)
					return false;
				if (loop || clip == null || clip.m_length <= 0f)
					return true;
				return Position() < clip.m_length;
			}
		}

		float Position()
		{
			float t = positionAtStart + (Time.unscaledTime - playStart) * Mathf.Abs(pitch);
			if (loop && clip != null && clip.m_length > 0f)
				t %= clip.m_length;
			return t;
		}

		/// <summary>The playback position in seconds.</summary>
		public float time
		{
			get
			{
				if (!playing || Time.unscaledTime < playStart)
					return positionAtStart;
				if (paused)
					return positionAtStart;
				float t = Position();
				return clip != null && clip.m_length > 0f ? Mathf.Min(t, clip.m_length) : t;
			}
			set
			{
				positionAtStart = value;
				if (Time.unscaledTime > playStart)
					playStart = Time.unscaledTime;
			}
		}

		/// <summary>The playback position in samples of the clip.</summary>
		public int timeSamples
		{
			get { return (int)(time * (clip != null ? clip.m_frequency : 44100)); }
			set { time = (float)value / (clip != null ? clip.m_frequency : 44100); }
		}

		public void Play()
		{
			if (paused && playing)
			{
				paused = false;
				playStart = Time.unscaledTime;
				return;
			}
			playing = true;
			paused = false;
			playStart = Time.unscaledTime;
			positionAtStart = 0f;
		}

		/// <summary>Plays after the delay in seconds (real time).</summary>
		public void PlayDelayed(float delay)
		{
			Play();
			playStart = Time.unscaledTime + delay;
		}

		/// <summary>Plays the clip over whatever plays: the source counts as playing for the clip's length.</summary>
		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			if (clip == null)
				return;
			oneShotEnd = Mathf.Max(oneShotEnd, Time.unscaledTime + clip.m_length / Mathf.Max(Mathf.Abs(pitch), 0.01f));
		}

		public void Pause()
		{
			if (!playing || paused)
				return;
			positionAtStart = Position();
			paused = true;
		}

		public void Stop()
		{
			playing = false;
			paused = false;
			positionAtStart = 0f;
			oneShotEnd = -1f;
		}
	}

	public class AudioListener : Behaviour
	{
	}
}
