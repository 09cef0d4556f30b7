/*
 * Shows a popup that pops a character in with a scale tween, displays one random localized hint,
 * and ticks the level number up from the previous level. A white material covers the background
 * during the pop-in, and the tween's completion callback restores the original. Both tweens run
 * independent of time scale.
 */
using System;
using System.Collections;
using UnityEngine;

public class SherpaPopup : MonoBehaviour
{
    public SpriteText FactText;

    public SpriteText LevelText;
    
    public GameObject Sherpa;
    
    public GameObject SherpaBackground;
    
    public Material SherpaWhiteMat;
    
    public AudioClip SherpaClip;

    private ArrayList Facts;

    public void displayRandomFact() {
        // Random.Range with integer bounds excludes the upper bound, so any index from 0 to Count
        // - 1 can be picked. The stored key is then looked up in the localization table.
        FactText.Text = Localization.instance.Get(((string)Facts[UnityEngine.Random.Range(0, Facts.Count)]));
    }
    private void Awake() {
        Facts = new ArrayList();
        Facts.Add("Sherpa.Hint.0");
        Facts.Add("Sherpa.Hint.1");
        Facts.Add("Sherpa.Hint.2");
        Facts.Add("Sherpa.Hint.3");
        Facts.Add("Sherpa.Hint.4");
        Facts.Add("Sherpa.Hint.5");
        Facts.Add("Sherpa.Hint.6");
        Facts.Add("Sherpa.Hint.7");
        Facts.Add("Sherpa.Hint.8");
        Facts.Add("Sherpa.Hint.9");
        Facts.Add("Sherpa.Hint.10");
        Facts.Add("Sherpa.Hint.11");
        Facts.Add("Sherpa.Hint.12");
        Facts.Add("Sherpa.Hint.13");
        Facts.Add("Sherpa.Hint.14");;
        Facts.Add("Sherpa.Hint.15");
        Facts.Add("Sherpa.Hint.16");
        Facts.Add("Sherpa.Hint.17");
        Facts.Add("Sherpa.Hint.18");
        Facts.Add("Sherpa.Hint.19");
        Facts.Add("Sherpa.Hint.20");
        // Only one of hints 21 and 22 is added, chosen by the NOOK flag, so the list holds 31
        // keys.
        Facts.Add(!GameState.NOOK ? "Sherpa.Hint.22" : "Sherpa.Hint.21");
        Facts.Add("Sherpa.Hint.23");
        Facts.Add("Sherpa.Hint.24");
        Facts.Add("Sherpa.Hint.25");
        Facts.Add("Sherpa.Hint.26");
        Facts.Add("Sherpa.Hint.27");
        Facts.Add("Sherpa.Hint.28");
        Facts.Add("Sherpa.Hint.29");
        Facts.Add("Sherpa.Hint.30");
        Facts.Add("Sherpa.Hint.31");
    }

    public void Show() {
        // Without a Sherpa object nothing happens, and the fact and level text keep their old
        // values.
        if (!Sherpa) {
            return;
        }
        // Kept in a local so the completion callback can put this material back after the white
        // one.
        Material defaultSherpaMaterial = SherpaBackground.GetComponent<Renderer>().material;
        SherpaBackground.GetComponent<Renderer>().material = this.SherpaWhiteMat;
        float initialScale = 0.2f;
        this.Sherpa.transform.localScale = new Vector3(initialScale, initialScale, initialScale);
        // Starting from 0.2, BackOut easing overshoots scale 1 slightly before settling.
        TweenConfig scaleUpTween = new TweenConfig().scale(new Vector3(1f, 1f, 1f)).setEaseType(EaseType.BackOut).setUpdateType(UpdateType.TimeScaleIndependentUpdate).onComplete(delegate(AbstractTween param1) {
            SherpaBackground.GetComponent<Renderer>().material = defaultSherpaMaterial;
        });
        Go.to(Sherpa.transform, 0.125f, scaleUpTween);
        this.displayRandomFact();
        this.UpdateLevelNum();
        SessionStats.Instance.UpdateGameFlow(this.name);
    }

    private void UpdateLevelNum() {
        // Shows the previous level first; after a 0.5 second delay the callback switches to the
        // current level and plays the clip. At level 7, for example, the text reads 6 and then 7.
        LevelText.Text = (GameState.Instance.CurrentLevel - 1).ToString();
        TweenConfig ScaleUpTween = new TweenConfig().scale(new Vector3(1f, 1f, 1f)).setDelay(0.5f).setUpdateType(UpdateType.TimeScaleIndependentUpdate).onComplete(delegate(AbstractTween param1) {
            LevelText.Text = GameState.Instance.CurrentLevel.ToString();
            AudioMgr.Instance.PlayAtVolume(SherpaClip, 1f);
        });
        Go.to(LevelText.transform, 0.175f, ScaleUpTween);
    }
}
