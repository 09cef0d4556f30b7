/*
 * Loads GameplayScene asynchronously with activation held back, moving a fill image and a percent
 * label up one percent per frame toward the real progress, then lets the scene activate.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class LoadingScreen : MonoBehaviour {
	private int progress;
	[SerializeField] 
	private Image _progress;
	[SerializeField]
	private Text _progressText;

	private AsyncOperation _async;

	// Use this for initialization
	void Start () {
		StartCoroutine(LoadGameplayScene());
		PaySdk.Instance.IsMusicEnabled();
	}

	IEnumerator LoadGameplayScene()
	{	
		int displayProgress = 0;
		int toProgress = 0;
		AsyncOperation op = Application.LoadLevelAsync("GameplayScene");
		op.allowSceneActivation = false;

		// While allowSceneActivation is false, Unity stops progress at 0.9, so this loop ends
		// there with the bar below 90%.
		while (op.progress < 0.9f)
		{
			toProgress = (int)(op.progress * 100);
			while (displayProgress < toProgress) {
				++displayProgress;
				_progress.fillAmount = displayProgress / 100f;
				_progressText.text = Mathf.FloorToInt(displayProgress).ToString() + "%";
				yield return new WaitForEndOfFrame();
			}
			yield return null;
		}

		// Random.Range with int arguments excludes its upper bound, so the bar stops somewhere
		// from 92 to 97% before activation and never shows 100.
		toProgress = Random.Range(92, 98);
		while (displayProgress < toProgress) {
			++displayProgress;
			_progress.fillAmount = displayProgress / 100f;
			_progressText.text = Mathf.FloorToInt(displayProgress).ToString() + "%";
			yield return new WaitForEndOfFrame();
		}

		op.allowSceneActivation = true;

		// The additive localization scene is loaded only when no ObjectLocalizer instance exists
		// yet.
		if(ObjectLocalizer.instance == null) Application.LoadLevelAdditive("ChineseLocalization");
	}
}
