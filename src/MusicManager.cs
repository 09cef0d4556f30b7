using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Music player for the runs. Tracks are grouped by a tag; TagSets names the sets the game picks
/// from (one per environment, TagSets[3] also at the start of a run). Play(tag) starts a random
/// track of that set and, when it ends, plays the set's next track, so a set plays on as a playlist.
/// Play with the tag already playing carries on, or resumes after Pause. The music plays on the
/// AudioSources of the "Music Player" object (a child created here when the scene has none), at
/// the music volume, independent of the sound (listener) volume.
/// </summary>
public class MusicManager : MonoBehaviour
{
	[System.Serializable]
	public class MusicTrack
	{
		public string tag;
		public AudioClip clip;
	}
	
	public string[] TagSets = new string[] { "Set1", "Set2", "Set3", "Set4" };
	
	public MusicTrack[] Tracks = new MusicTrack[0];
	
	// The sources the music plays on; found on the "Music Player" object when left empty.
	public AudioSource[] Sources;
	
	// The tag of the set playing, paused or last stopped.
	public string audioTag;
	
	private float musicVolume = 1f;
	
	private List<AudioClip> currentSet = new List<AudioClip>();
	
	private int currentTrack;
	
	private AudioSource currentSource;
	
	private int nextSource;
	
	private bool isPaused;
	
	private bool isStopped = true;
	
	public float volume
	{
		get { return musicVolume; }
		set
		{
			musicVolume = value;
			FindSources();
			for (int i = 0; i < Sources.Length; i++)
			{
				Sources[i].volume = musicVolume;
			}
		}
	}
	
	void Awake()
	{
		FindSources();
	}
	
	void Update()
	{
		// A finished track is followed by the next one of the set.
		if (!isStopped && !isPaused && currentSource != null && currentSet.Count > 1 && !currentSource.isPlaying)
		{
			PlayTrack((currentTrack + 1) % currentSet.Count);
		}
	}
	
	public void Play(string tag)
	{
		if (tag == audioTag && !isStopped && currentSource != null)
		{
			if (isPaused)
			{
				isPaused = false;
				currentSource.Play();
			}
			return;
		}
		
		Stop();
		audioTag = tag;
		
		currentSet.Clear();
		for (int i = 0; i < Tracks.Length; i++)
		{
			if (Tracks[i] != null && Tracks[i].clip != null && Tracks[i].tag == tag)
			{
				currentSet.Add(Tracks[i].clip);
			}
		}
		
		if (currentSet.Count == 0)
		{
			return;
		}
		
		isStopped = false;
		PlayTrack(Random.Range(0, currentSet.Count));
	}
	
	public void Pause()
	{
		if (isStopped || currentSource == null)
		{
			return;
		}
		
		isPaused = true;
		currentSource.Pause();
	}
	
	public void Stop()
	{
		FindSources();
		for (int i = 0; i < Sources.Length; i++)
		{
			Sources[i].Stop();
		}
		currentSource = null;
		isPaused = false;
		isStopped = true;
	}
	
	private void PlayTrack(int index)
	{
		FindSources();
		if (currentSource != null)
		{
			currentSource.Stop();
		}
		
		currentTrack = index;
		currentSource = Sources[nextSource % Sources.Length];
		nextSource = (nextSource + 1) % Sources.Length;
		
		currentSource.clip = currentSet[index];
		// A set of one track loops it.
		currentSource.loop = currentSet.Count == 1;
		currentSource.ignoreListenerVolume = true;
		currentSource.volume = musicVolume;
		currentSource.Play();
	}
	
	private void FindSources()
	{
		if (Sources != null && Sources.Length > 0)
		{
			return;
		}
		
		GameObject player = GameObject.Find("Music Player");
		if (player == null)
		{
			player = new GameObject("Music Player");
			player.transform.parent = transform;
		}
		
		Sources = player.GetComponents<AudioSource>();
		if (Sources.Length == 0)
		{
			Sources = new AudioSource[] { player.AddComponent<AudioSource>() };
		}
		for (int i = 0; i < Sources.Length; i++)
		{
			Sources[i].playOnAwake = false;
			Sources[i].ignoreListenerVolume = true;
		}
	}
}
