/*
 * Keeps the current score and the high score in PlayerPrefs rather than in fields, so both outlast
 * the session. Setting Score above the stored high score also raises High_Score, sets
 * isHadHighScore and updates the UI.
 */
using UnityEngine;

public class ScoreManager : MonoBehaviour
{
    /// <summary>
    /// Only ever set to true in this class.
    /// </summary>
    public bool isHadHighScore;
    public int Score
    {
        get
        {
            return PlayerPrefs.GetInt(ConstantKey.CURRENT_SCORE, 0);
        }
        set
        {
            PlayerPrefs.SetInt(ConstantKey.CURRENT_SCORE, value);
            if (value > High_Score)
            {
                isHadHighScore = true;
                High_Score = value;
                GameManager.instance.uiManager.Update_HighScore(value);
            }
            PlayerPrefs.Save();
        }
    }
    public int High_Score
    {
        get
        {
            return PlayerPrefs.GetInt(ConstantKey.HIGH_SCORE, 0);
        }
        set
        {
            PlayerPrefs.SetInt(ConstantKey.HIGH_SCORE, value);
            PlayerPrefs.Save();
        }
    }
}
