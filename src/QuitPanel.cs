/*
 * Logs this screen when shown, restores normal time on resume, and swaps the main camera for menu
 * audio.
 */
using UnityEngine;

public class QuitPanel : MonoBehaviour 
{
	public AudioSource MenuSource;
	
	void OnEnable()
	{
		SessionStats.Instance.UpdateGameFlow(name);
	}
	
	void OnResumePressed()
	{
		Time.timeScale = 1;
	}
	
	void OnGameplayExited()
	{
		Camera.main.gameObject.SetActiveRecursively(false);
		MenuSource.Play();
	}
}
