/*
 * Holds classic-mode stats shown on a set of text meshes. Start takes the best score from settings
 * and sets fixed defaults (score 1, name Unknown, score to beat 0), and UpdateText writes only the
 * current score.
 */
using UnityEngine;

public class StatsPlate : MonoBehaviour
{
    public CustomTextMesh scoreBestText;
    public CustomTextMesh scoreText;
    public CustomTextMesh levelText;
    public CustomTextMesh toBeatNameText;
    public CustomTextMesh toBeatScoreText;

    public int scoreBest;
    public int score;
    public int level;
    public string toBeatName;
    public int toBeatScore;
	
	// Use this for initialization
	void Start ()
    {
        scoreBest = GameSettings.instance.GetScoreClassic();
        score = 1;
        toBeatName = "Unknown";
        toBeatScore = 0;
	}
	
	void UpdateText ()
    {
        // Only scoreText is refreshed; the other meshes keep their text.
        scoreText.SetText(score.ToString());
	}
}
