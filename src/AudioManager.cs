/*
 * Keeps one AudioManager: Instance() makes one on first use, and Awake removes any later copy. The
 * kept one loops a clip on the AudioSource it added to itself.
 */
using UnityEngine;

namespace GMATools.Common
{
	public class AudioManager : MonoBehaviour
	{
		private static AudioManager instance;
		private AudioSource source;

		public static AudioManager Instance()
		{
			if(instance == null)
			{
				GameObject go = new GameObject("AudioManager");
				instance = go.AddComponent<AudioManager>();
			}
			return instance;
		}

		void Awake()
		{
			if(instance != null)
			{
				DestroyImmediate(this);
			}
			else
			{
				instance = this;
				source = gameObject.AddComponent<AudioSource>();
			}
		}

		public void SetVolume(float volume)
		{
			source.volume = volume;
		}

		public void Play(AudioClip clip)
		{
			source.clip = clip;
			source.loop = true;
			source.Play();
		}
	}
}
