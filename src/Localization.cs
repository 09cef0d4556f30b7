using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The game's string table. Texts are looked up by key with Get; a key missing from the table is
/// returned as it is. The table is the tab-separated file Localization.txt (one "key&lt;TAB&gt;text"
/// a line) shipped beside the game's assembly. When no Localization is in the scene, the first use
/// of instance creates one. There is one table for every language: setting currentLanguage reads it
/// again and records the language; when that replaces another, onLanguageChanged is raised and
/// every object is sent the "OnLocalize" message.
/// </summary>
public class Localization : MonoBehaviour
{
	public delegate void LocalizationEventHandler();
	
	public static event LocalizationEventHandler onLanguageChanged;
	
	public const string TableFileName = "Localization.txt";
	
	// Language of the shipped table.
	public string startingLanguage = "English";
	
	// Strings the Chinese fonts cannot show; SpriteTextLocalization removes them from Chinese
	// texts (each is used as a regular expression).
	public string[] ChineseFontGroup = new string[0];
	
	private static Localization mInstance;
	
	private Dictionary<string, string> mStrings;
	
	private string mLanguage;
	
	public static Localization instance
	{
		get
		{
			if (mInstance == null)
			{
				GameObject go = new GameObject("Localization");
				mInstance = go.AddComponent<Localization>();
			}
			return mInstance;
		}
	}
	
	public string currentLanguage
	{
		get
		{
			LoadIfNeeded();
			return mLanguage;
		}
		set
		{
			Load(value);
		}
	}
	
	void Awake()
	{
		if (mInstance != null && mInstance != this)
		{
			Destroy(this);
			return;
		}
		
		mInstance = this;
		LoadIfNeeded();
	}
	
	void OnDestroy()
	{
		if (mInstance == this)
		{
			mInstance = null;
		}
	}
	
	public string Get(string key)
	{
		LoadIfNeeded();
		
		string text;
		if (key != null && mStrings.TryGetValue(key, out text))
		{
			return text;
		}
		return key;
	}
	
	public string[] GetChineseFontGroup()
	{
		return ChineseFontGroup;
	}
	
	private void LoadIfNeeded()
	{
		if (mStrings == null)
		{
			Load(startingLanguage);
		}
	}
	
	private void Load(string language)
	{
		Dictionary<string, string> strings = new Dictionary<string, string>();
		foreach (string line in File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, TableFileName)))
		{
			int tab = line.IndexOf('\t');
			if (tab > 0)
			{
				strings[line.Substring(0, tab)] = line.Substring(tab + 1);
			}
		}
		
		string previousLanguage = mLanguage;
		mStrings = strings;
		mLanguage = language;
		
		if (previousLanguage != null && previousLanguage != language)
		{
			if (onLanguageChanged != null)
			{
				onLanguageChanged();
			}
			
			// Texts that localize themselves by message hear it too.
			foreach (GameObject go in FindObjectsOfType(typeof(GameObject)))
			{
				go.SendMessage("OnLocalize", this, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
