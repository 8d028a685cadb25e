using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of the scoreboard: the player's id, name and score.
/// </summary>
public class PlayerScoreUIScript : MonoBehaviour
{
    public string id_player;

    // The row's display slot, which ScoreScript swaps while sorting.
    public int pos;

    public Text text_pseudo;
    public Text text_score;

    private int score;

    public void Define_id(string id)
    {
        id_player = id;
    }

    public void Define_pseudo(string pseudo)
    {
        text_pseudo.text = pseudo;
    }

    public void Increase_score()
    {
        score++;
        text_score.text = score + string.Empty;
    }

    public void Decrease_score()
    {
        score--;
        text_score.text = score + string.Empty;
    }

    public int GetScore()
    {
        return score;
    }
}
