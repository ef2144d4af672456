// Stand-in for the Unity engine: AudioClip and AudioSource. Nothing is heard; the play state is kept, and a
// clip whose length the file header gives stops playing when that time has passed (unless it loops).
using System;

namespace UnityEngine {

	public class AudioClip : Object {
		// Seconds, from the WAV or Ogg Vorbis header; 0 when unknown.
		internal float length;

		internal static float ReadLength(byte[] b) {
			if (b == null || b.Length < 44) return 0f;
			if (b[0] == 'R' && b[1] == 'I' && b[2] == 'F' && b[3] == 'F') {
				int byteRate = 0;
				int i = 12;
				while (i + 8 <= b.Length) {
					int size = BitConverter.ToInt32(b, i + 4);
					if (b[i] == 'f' && b[i + 1] == 'm' && b[i + 2] == 't') byteRate = BitConverter.ToInt32(b, i + 16);
					if (b[i] == 'd' && b[i + 1] == 'a' && b[i + 2] == 't' && b[i + 3] == 'a') return byteRate > 0 ? (float)size / byteRate : 0f;
					i += 8 + size + (size & 1);
				}
				return 0f;
			}
			if (b[0] == 'O' && b[1] == 'g' && b[2] == 'g' && b[3] == 'S' && b.Length > 44) {
				int rate = BitConverter.ToInt32(b, 40);
				for (int i = b.Length - 14; i >= 0; i--) {
					if (b[i] == 'O' && b[i + 1] == 'g' && b[i + 2] == 'g' && b[i + 3] == 'S') {
						long samples = BitConverter.ToInt64(b, i + 6);
						return rate > 0 ? (float)samples / rate : 0f;
					}
				}
			}
			return 0f;
		}
	}

	public class AudioSource : Behaviour {
		[NonSerialized] bool playing;
		[NonSerialized] float startedAt, pausedAt = -1f;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }

		public bool isPlaying {
			get {
				if (!playing || pausedAt >= 0f) return false;
				if (loop || clip == null || clip.length <= 0f) return playing;
				return Time.time - startedAt < clip.length;
			}
		}

		public void Play() {
			if (clip == null) { playing = false; return; }
			if (pausedAt >= 0f && playing) startedAt += Time.time - pausedAt;
			else startedAt = Time.time;
			pausedAt = -1f;
			playing = true;
		}

		public void Pause() {
			if (playing && pausedAt < 0f) pausedAt = Time.time;
		}

		public void Stop() {
			playing = false;
			pausedAt = -1f;
		}
	}
}
