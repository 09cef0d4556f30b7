/*
 * Keeps a SpriteText showing the current language. It looks up the key, or the object's name when
 * no key is set, and wraps the result in the prepend and append strings. It then applies a
 * capitalization style or, for Chinese, strips each string in the Chinese font group. Localizing
 * runs on Start, on later enables once started, on the language-changed event while enabled, and
 * on an OnLocalize message for a language other than the last one applied. Each pass ends by
 * sending OnLocalized to the object's components.
 */
using System;
using UnityEngine;
using System.Text.RegularExpressions;

[RequireComponent(typeof(SpriteText))]
public class SpriteTextLocalization : MonoBehaviour
{
    public enum CapStyles
    {
        Default,
        PascalCase,
        Uppercase,
        Lowercase,
    }

    private void OnLocalize(Localization loc) {
        // mLanguage holds the language of the last pass, so a repeat message for the same language
        // does nothing.
        if (mLanguage != loc.currentLanguage) {
            Localize();
        }
    }

    private void OnEnable() {
        // The first OnEnable comes before Start, so mStarted skips it and leaves the first pass to
        // Start.
        if (mStarted && Localization.instance != null) {
            Localize();
        }
        // A new delegate for the same method and target compares equal, so the removal in
        // OnDisable finds this subscription.
        Localization.onLanguageChanged += new Localization.LocalizationEventHandler (this.Localize);
    }

    private void OnDisable() {
        Localization.onLanguageChanged -= new Localization.LocalizationEventHandler (this.Localize);
    }

    private void Start() {
        mStarted = true;
        if (Localization.instance != null) {
            Localize();
        }
    }

    public void Localize() {
        string textToUse;
        Localization instance = Localization.instance;
        SpriteText spriteTextToLocalize = GetComponent<SpriteText>();
        // With no key set, the object's name serves as the key.
        textToUse = string.IsNullOrEmpty(key) ? instance.Get(spriteTextToLocalize.name) : instance.Get(key);
        // Append any strings that may have been set prior to calling Localize
        textToUse = prependString + textToUse + appendString;
        if (spriteTextToLocalize != null) {
            if (!string.Equals(instance.currentLanguage, "Chinese")) {
                switch (capStyle) {
                    case CapStyles.Uppercase:
                        textToUse = textToUse.ToUpperInvariant();
                        break;
                    case CapStyles.Lowercase:
                        textToUse = textToUse.ToLowerInvariant();
                        break;
                    case CapStyles.PascalCase:
                        char[] chars = textToUse.ToCharArray();
                        textToUse = string.Empty;
                        for (int i = 0; i < chars.Length; i++) {
                            //set first char of each word to upper, rest to lower.
                            if (i == 0 || (i > 0 && chars[i-1] == ' ')) {
                                textToUse += chars[i].ToString().ToUpperInvariant();
                            }
                            else {
                                textToUse += chars[i].ToString().ToLowerInvariant();
                            }
                        }
                        break;
                }
            } else {
                foreach (string _filter in Localization.instance.GetChineseFontGroup()) { 
                    if (textToUse.Contains(_filter)) { 
                        // Each filter string is used as a regular expression pattern, and every
                        // match is removed.
                        textToUse = Regex.Replace(textToUse,_filter, string.Empty); 
                    } 
                }
            }
            spriteTextToLocalize.Text = textToUse;
        }
        
        mLanguage = instance.currentLanguage;
        // DontRequireReceiver lets this run on objects with no OnLocalized handler;
        // ShrinkToFitSpriteText uses this message to refit the new text.
        this.SendMessage("OnLocalized", SendMessageOptions.DontRequireReceiver);
    }

    // Key from localization table.  If no key is provided use the sprite text string as the key.
    public string key;

    // Style to apply after localization.
    public CapStyles capStyle;

    // Any string preceeding our translated text.
    public string prependString = string.Empty;

    // Any string trailing our translated text.
    public string appendString = string.Empty;
    
    private string mLanguage;
    
    private bool mStarted;
}
