using UnityEngine;

/// <summary>
/// The game's localization layer, in the additive "ChineseLocalization" scene, which is loaded
/// once at start-up while no instance exists. While it exists it keeps the fonts of all enabled
/// texts (FontLocalizer) right for the current language: at its start and whenever the language
/// changes; FontLocalizers enabled later swap themselves.
/// </summary>
public class ObjectLocalizer : MonoBehaviour
{
	public static ObjectLocalizer instance;
	
	void Awake()
	{
		instance = this;
	}
	
	void OnEnable()
	{
		Localization.onLanguageChanged += LocalizeObjects;
	}
	
	void OnDisable()
	{
		Localization.onLanguageChanged -= LocalizeObjects;
	}
	
	void Start()
	{
		LocalizeObjects();
	}
	
	void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}
	
	private void LocalizeObjects()
	{
		// Texts destroyed without being disabled are dropped.
		FontLocalizer.EnabledLocalizers.RemoveAll(localizer => localizer == null);
		
		FontLocalizer[] localizers = FontLocalizer.EnabledLocalizers.ToArray();
		for (int i = 0; i < localizers.Length; i++)
		{
			localizers[i].SwapFont();
		}
	}
}
