/*
 * Fills a statistics screen from GameState each time it is shown after the first. It shows totals
 * and records as formatted numbers, the current level with a max label, and the distance to the
 * next level. It also places a character marker along a hill path at the level progress, moves a
 * mask to it, and puts the meter objects on the Mask layer. Start sets the initialized flag, so
 * the first enable, which comes before Start, skips the refresh.
 */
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
        // The n0 format adds group separators and no decimals; 12345 becomes 12,345 in an English
        // culture.
        CurrentCoinsText.Text = GameState.Instance.Coins.ToString("n0");
        CurrentGrubsText.Text = GameState.Instance.GrubCount.ToString();
        string levelText = GameState.Instance.CurrentLevel.ToString();
        if (GameState.Instance.CurrentLevel == GameState.MaxLevel) {
            levelText = levelText + " " + Localization.instance.Get("Generic.Max");
        }
        MultiplierText.Text = levelText;
        HighestScoreText.Text = GameState.Instance.HighestScore.ToString("n0");
        LongestRunText.Text = GameState.Instance.LongestRun.ToString("n0") + " m";
        MostCoinsText.Text = GameState.Instance.MostCoins.ToString("n0");
        TotalGamesText.Text = GameState.Instance.TotalGames.ToString("n0");
        TotalDistanceText.Text = GameState.Instance.TotalDistance.ToString("n0") + " m";
        TotalCoinsText.Text = GameState.Instance.TotalCoins.ToString("n0");
        // Level 3 needs 27 + 1500 = 1527 m, so with 500 m done the progress is about 0.33 and 1027
        // m remain.
        long currentGoalDistance = this.gameState.CurrentLevel * this.gameState.CurrentLevel * this.gameState.CurrentLevel + 500L * this.gameState.CurrentLevel;
        float levelProgress = this.gameState.DistanceInCurrentLevel / (float)currentGoalDistance;
        // At max level the marker sits at the path's end and the distance text is blank.
        if (this.gameState.CurrentLevel == GameState.MaxLevel) {
            levelProgress = 1f;
        }
        Vector3 pathPoint = iTween.PointOnPath(GameOverPanel.LocalPathPoints, levelProgress);
        // The path points are local to the hill, so they are converted to world space before the
        // marker is shifted 30 units left and 0.05 up.
        Vector3 gryllsPosition = this.GreenHillGameObject.transform.localToWorldMatrix.MultiplyPoint3x4(pathPoint);
        gryllsPosition.x -= 30f;
        this.GryllsGameObject.transform.position = gryllsPosition;
        Vector3 position = this.GryllsGameObject.transform.position;
        position.y += 0.05f;
        this.GryllsGameObject.transform.position = position;
        AspectRatioScaler aspectRatioScaler = (AspectRatioScaler)this.GryllsGameObject.GetComponent(typeof(AspectRatioScaler));
        // When present, the scaler adjusts the marker after it has been placed.
        if (aspectRatioScaler) {
            aspectRatioScaler.ApplyModifications();
        }
        if (this.gameState.CurrentLevel == GameState.MaxLevel) {
            this.NextLevelDistanceText.Text = string.Empty;
        }
        else {
            this.NextLevelDistanceText.Text = (currentGoalDistance - this.gameState.DistanceInCurrentLevel) + " m";
        }
        int maskLayer = LayerMask.NameToLayer("Mask");
        this.LevelMeterMask.layer = maskLayer;
        this.GreenHillGameObject.layer = maskLayer;
        this.TopBGGameObject.layer = maskLayer;
        // Only direct children of the top background move to the Mask layer; deeper descendants
        // keep their layer.
        int childCount = this.TopBGGameObject.transform.GetChildCount();
        for (int i = 0; i < childCount; i++) {
            this.TopBGGameObject.transform.GetChild(i).gameObject.layer = maskLayer;
        }
        // Local positions are copied, so the mask lines up with the marker only when both share
        // the same parent space.
        this.LevelMeterMask.transform.localPosition = GryllsGameObject.transform.localPosition;
    }

    private void Start() {
        this.gameState = GameState.Instance;
        this.isInitialized = true;
    }}
