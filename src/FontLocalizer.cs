using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Gives a text the font of a language its default font cannot show. SwapFont puts the localized
/// font's material on the text's renderer while the current language is Language, and the text's
/// own material back otherwise. The ObjectLocalizer swaps every enabled FontLocalizer; without
/// one, callers swap by hand.
/// </summary>
public class FontLocalizer : MonoBehaviour
{
	public string Language = "Chinese";
	
	public Material LocalizedFontMaterial;
	
	// The FontLocalizers that are enabled, for the ObjectLocalizer.
	public static List<FontLocalizer> EnabledLocalizers = new List<FontLocalizer>();
	
	private Material defaultFontMaterial;
	
	private bool hasDefaultFontMaterial = false;
	
	void OnEnable()
	{
		EnabledLocalizers.Add(this);
		
		if (ObjectLocalizer.instance != null)
		{
			SwapFont();
		}
	}
	
	void OnDisable()
	{
		EnabledLocalizers.Remove(this);
	}
	
	public void SwapFont()
	{
		Renderer textRenderer = GetComponent<Renderer>();
		if (textRenderer == null)
		{
			return;
		}
		
		if (!hasDefaultFontMaterial)
		{
			defaultFontMaterial = textRenderer.material;
			hasDefaultFontMaterial = true;
		}
		
		if (LocalizedFontMaterial != null && Localization.instance.currentLanguage == Language)
		{
			textRenderer.material = LocalizedFontMaterial;
		}
		else
		{
			textRenderer.material = defaultFontMaterial;
		}
	}
}
