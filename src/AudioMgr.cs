using UnityEngine;

/// <summary>
/// Plays one-shot sound effects and voice-over lines. Effects go to a small pool of AudioSources
/// so several can sound at once; voice-over has a source of its own, so a new line cuts off the
/// previous one and the game can pause and resume it (getVoSource). Both follow the listener
/// (sound) volume. When no AudioMgr is in the scene, the first use creates one.
/// </summary>
public class AudioMgr : MonoBehaviour
{
	public int SfxSourceCount = 8;
	
	private static AudioMgr instance;
	
	private AudioSource[] sfxSources;
	
	private AudioSource voSource;
	
	private int nextSfxSource = 0;
	
	public static AudioMgr Instance
	{
		get
		{
			if (instance == null)
			{
				GameObject go = new GameObject("AudioMgr");
				instance = go.AddComponent<AudioMgr>();
				instance.CreateSources();
			}
			return instance;
		}
	}
	
	public AudioSource getVoSource
	{
		get
		{
			CreateSources();
			return voSource;
		}
	}
	
	void Awake()
	{
		instance = this;
		CreateSources();
	}
	
	void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}
	
	/// <summary>
	/// Plays the clip once at the given volume on a free effect source. When all are busy, the one
	/// used longest ago is taken over.
	/// </summary>
	public void PlayAtVolume(AudioClip clip, float volume = 1f)
	{
		if (clip == null)
		{
			return;
		}
		
		CreateSources();
		AudioSource source = null;
		for (int i = 0; i < sfxSources.Length; i++)
		{
			AudioSource candidate = sfxSources[(nextSfxSource + i) % sfxSources.Length];
			if (!candidate.isPlaying)
			{
				source = candidate;
				break;
			}
		}
		if (source == null)
		{
			source = sfxSources[nextSfxSource];
		}
		nextSfxSource = (System.Array.IndexOf(sfxSources, source) + 1) % sfxSources.Length;
		
		source.Stop();
		source.clip = clip;
		source.volume = volume;
		source.loop = false;
		source.Play();
	}
	
	/// <summary>
	/// Plays one of the clips, picked at random.
	/// </summary>
	public void PlayAtVolume(AudioClip[] clips, float volume = 1f)
	{
		if (clips == null || clips.Length == 0)
		{
			return;
		}
		
		PlayAtVolume(clips[Random.Range(0, clips.Length)], volume);
	}
	
	/// <summary>
	/// Plays a voice-over line, stopping the line that is still playing.
	/// </summary>
	public void PlayVO(AudioClip clip)
	{
		if (clip == null)
		{
			return;
		}
		
		CreateSources();
		voSource.Stop();
		voSource.clip = clip;
		voSource.loop = false;
		voSource.Play();
	}
	
	/// <summary>
	/// Plays one of the voice-over lines, picked at random.
	/// </summary>
	public void PlayVO(AudioClip[] clips)
	{
		if (clips == null || clips.Length == 0)
		{
			return;
		}
		
		PlayVO(clips[Random.Range(0, clips.Length)]);
	}
	
	private void CreateSources()
	{
		if (voSource != null)
		{
			return;
		}
		
		voSource = gameObject.AddComponent<AudioSource>();
		voSource.playOnAwake = false;
		
		sfxSources = new AudioSource[System.Math.Max(1, SfxSourceCount)];
		for (int i = 0; i < sfxSources.Length; i++)
		{
			sfxSources[i] = gameObject.AddComponent<AudioSource>();
			sfxSources[i].playOnAwake = false;
		}
	}
}
