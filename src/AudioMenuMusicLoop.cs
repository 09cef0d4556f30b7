using UnityEngine;

/// <summary>
/// Keeps the menu music looping on the menu's AudioSource (the one beside it on the object tagged
/// "AudioListener" unless set). PlayMenuMusic starts it again when the player leaves the game-over
/// panel for the menus; music already playing is left alone.
/// </summary>
public class AudioMenuMusicLoop : MonoBehaviour
{
	public AudioSource MenuSource;
	
	void Awake()
	{
		FindSource();
		if (MenuSource != null)
		{
			MenuSource.loop = true;
		}
	}
	
	public void PlayMenuMusic()
	{
		FindSource();
		MenuSource.loop = true;
		if (!MenuSource.isPlaying)
		{
			MenuSource.Play();
		}
	}
	
	private void FindSource()
	{
		if (MenuSource == null)
		{
			MenuSource = GetComponent<AudioSource>();
		}
		if (MenuSource == null)
		{
			GameObject listener = GameObject.FindGameObjectWithTag("AudioListener");
			if (listener != null)
			{
				MenuSource = listener.GetComponent<AudioSource>();
			}
		}
	}
}
