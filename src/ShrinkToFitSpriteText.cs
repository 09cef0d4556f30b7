using UnityEngine;

public class ShrinkToFitSpriteText : MonoBehaviour
{
    // Attempts to shrink the sprite text so it's no longer than _maxWidth
    private void ShrinkToFit() {
        if (!_spriteText) {
            _spriteText = this.gameObject.GetComponent<SpriteText>();
        }
        // Each pass lowers character size by 0.01 until the text fits MaxWidth, e.g. size 1 can
        // take up to 100 passes.
        while (_spriteText.GetWidth(_spriteText.text) > MaxWidth) {
            float charSize = _spriteText.characterSize - _decrementer;
            // Stops before size reaches zero, so text that cannot fit stays wider than MaxWidth.
            if (charSize <= 0f) {
                return; // Don't attempt to shrink any smaller than this
            }
            _spriteText.SetCharacterSize(charSize);
        }
    }

    private void OnEnable() {
        ShrinkToFit();
    }

    private void OnLocalize(Localization loc) {
    }

    /// <summary>
    /// Sent by SpriteTextLocalization after new text is set. Size is only ever reduced here and
    /// never grows back for shorter text.
    /// </summary>
    private void OnLocalized() {
        ShrinkToFit();
    }

    public float MaxWidth = 2f;

    private SpriteText _spriteText;
    
    private float _decrementer = 0.01f; // Number to tick down character width when shrinking
}
