// Stand-in for the Unity engine: renders nothing and plays no sound. Clips know their length; sources keep time.
using System;
using System.Text;

namespace UnityEngine {
	public class AudioClip : Object {
		float seconds;
		AudioClip() { }
		public float length { get { return seconds; } }

		// The length from a WAV header: data bytes / (sample rate * channels * bits / 8).
		internal static AudioClip FromWav(byte[] wav) {
			AudioClip clip = new AudioClip();
			int channels = 0, rate = 0, bits = 0;
			for (int p = 12, size; p + 8 <= wav.Length && (size = BitConverter.ToInt32(wav, p + 4)) >= 0; p += 8 + size + (size & 1)) {
				string id = Encoding.ASCII.GetString(wav, p, 4);
				if (id == "fmt " && p + 24 <= wav.Length) {
					channels = BitConverter.ToInt16(wav, p + 10);
					rate = BitConverter.ToInt32(wav, p + 12);
					bits = BitConverter.ToInt16(wav, p + 22);
				} else if (id == "data" && channels * rate * bits > 0) {
					clip.seconds = Math.Min(size, wav.Length - p - 8) / (rate * channels * bits / 8f);
					break;
				}
			}
			return clip;
		}
	}

	// isPlaying from Play until the clip's length has passed in frame time (always while looping).
	public class AudioSource : Behaviour {
		[SerializeField] AudioClip clipValue;
		[SerializeField] bool loopValue, muteValue;
		[SerializeField] float volumeValue = 1f;
		bool playing;
		double started, oneShotEnd = -1;
		float pausedAt;

		public AudioClip clip { get { return clipValue; } set { clipValue = value; } }
		public bool loop { get { return loopValue; } set { loopValue = value; } }
		public float volume { get { return volumeValue; } set { volumeValue = Mathf.Clamp01(value); } }
		public bool mute { get { return muteValue; } set { muteValue = value; } }
		public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }

		public void Play() {
			playing = true;
			started = Time.timeD;
		}

		public void Stop() {
			playing = false;
			pausedAt = 0f;
			oneShotEnd = -1;
		}

		public void Pause() {
			pausedAt = time;
			playing = false;
		}

		public void PlayOneShot(AudioClip clip, float volumeScale) {
			if (clip != null)
				oneShotEnd = Math.Max(oneShotEnd, Time.timeD + clip.length);
		}

		public bool isPlaying {
			get { return playing && clipValue != null && (loopValue || Time.timeD - started < clipValue.length) || Time.timeD < oneShotEnd; }
		}

		// The position in the clip, in seconds.
		public float time {
			get {
				if (!playing || clipValue == null)
					return pausedAt;
				float t = (float)(Time.timeD - started);
				return loopValue && clipValue.length > 0f ? t % clipValue.length : Mathf.Min(t, clipValue.length);
			}
		}
	}
}
