using System;
using UnityEngine;

public class StatsPanel : MonoBehaviour
{
    public SpriteText CurrentCoinsText;

    public SpriteText CurrentGrubsText;

    public SpriteText MultiplierText;

    public SpriteText HighestScoreText;

    public SpriteText LongestRunText;

    public SpriteText MostCoinsText;

    public SpriteText TotalGamesText;

    public SpriteText TotalDistanceText;

    public SpriteText TotalCoinsText;

    public SpriteText NextLevelDistanceText;

    public GameObject GryllsGameObject;

    public GameObject LevelMeterMask;

    public GameObject GreenHillGameObject;

    public GameObject TopBGGameObject;

    private GameState gameState;

    private bool isInitialized;

    private void OnEnable() {
        this.gameState = GameState.Instance;
        if (this.isInitialized) {
            SessionStats.Instance.UpdateGameFlow(this.name);
            this.OnDisplayed();
            GC.Collect();
        }
    }

    private void OnBackPressed() {
        UIPanelManager.instance.BringIn("LevelSelectPanel");
    }

    public void OnDisplayed() {
        CurrentCoinsText.Text = GameState.Instance.Coins.ToString("n0");
        CurrentGrubsText.Text = GameState.Instance.GrubCount.ToString();
        string text = GameState.Instance.CurrentLevel.ToString();
        if (GameState.Instance.CurrentLevel == 75) {
            var text2 = text;
            text = text2 + " " + Localization.instance.Get("Generic.Max");
        }
        MultiplierText.Text = text;
        HighestScoreText.Text = GameState.Instance.HighestScore.ToString("n0");
        LongestRunText.Text = GameState.Instance.LongestRun.ToString("n0") + " m";
        MostCoinsText.Text = GameState.Instance.MostCoins.ToString("n0");
        TotalGamesText.Text = GameState.Instance.TotalGames.ToString("n0");
        TotalDistanceText.Text = GameState.Instance.TotalDistance.ToString("n0") + " m";
        TotalCoinsText.Text = GameState.Instance.TotalCoins.ToString("n0");
        long num = this.gameState.CurrentLevel * this.gameState.CurrentLevel * this.gameState.CurrentLevel + 500L * this.gameState.CurrentLevel;
        float num2 = this.gameState.DistanceInCurrentLevel / (float)num;
        if (this.gameState.CurrentLevel == 75) {
            num2 = 1f;
        }
        Vector3 vector = iTween.PointOnPath(GameOverPanel.LocalPathPoints, num2);
        Vector3 vector2 = this.GreenHillGameObject.transform.localToWorldMatrix.MultiplyPoint3x4(vector);
        vector2.x -= 30f;
        this.GryllsGameObject.transform.position = vector2;
        Vector3 position = this.GryllsGameObject.transform.position;
        position.y += 0.05f;
        this.GryllsGameObject.transform.position = position;
        AspectRatioScaler aspectRatioScaler = (AspectRatioScaler)this.GryllsGameObject.GetComponent(typeof(AspectRatioScaler));
        if (aspectRatioScaler) {
            aspectRatioScaler.ApplyModifications();
        }
        if (this.gameState.CurrentLevel == 75) {
            this.NextLevelDistanceText.Text = string.Empty;
        }
        else {
            this.NextLevelDistanceText.Text = (num - this.gameState.DistanceInCurrentLevel) + " m";
        }
        int num3 = LayerMask.NameToLayer("Mask");
        this.LevelMeterMask.layer = num3;
        this.GreenHillGameObject.layer = num3;
        this.TopBGGameObject.layer = num3;
        int childCount = this.TopBGGameObject.transform.GetChildCount();
        for (int i = 0; i < childCount; i++) {
            this.TopBGGameObject.transform.GetChild(i).gameObject.layer = num3;
        }
        this.LevelMeterMask.transform.localPosition = GryllsGameObject.transform.localPosition;
    }

    private void Start() {
        this.gameState = GameState.Instance;
        this.isInitialized = true;
    }}
