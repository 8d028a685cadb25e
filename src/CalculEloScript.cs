/*
 * Elo rating helpers: Estimation gives player one's expected score, K_value picks the step size,
 * and Start logs a sample win and loss for two 2400 ratings.
 */
using UnityEngine;

public class CalculEloScript : MonoBehaviour {
  private void Start() {
    float cote_player_1 = 2400f;
    float cote_player_2 = 2400f;

    Debug.Log("VALEUR " + Estimation(cote_player_1, cote_player_2));
    // New rating = old + K × (result − expected); at 2400 vs 2400 K is 25, so a win gives 2412.5
    // and a loss 2387.5, truncated by the int cast to 2412 and 2387.
    Debug.Log("joueur gagne new cote " + (int)(cote_player_1 +
                                               K_value(cote_player_1) *
                                                   (1f - Estimation(
                                                             cote_player_1,
                                                             cote_player_2))));
    Debug.Log("joueur perd new cote " + (int)(cote_player_1 +
                                              K_value(cote_player_1) *
                                                  (0f - Estimation(
                                                            cote_player_1,
                                                            cote_player_2))));
  }

  public void new_rating_player_1(float test) {}

  public static float Estimation(float player_1, float player_2) {
    float Ea = 0f;
    // Equal ratings give 1 / (1 + 10^0) = 0.5; a 400-point lead gives 1 / 1.1, about 0.909.
    Ea = 1f / (1f + Mathf.Pow(10f, (player_2 - player_1) /
                                       400f));

    return Ea;
  }

  /// <summary>
  /// A rating of exactly 2400 still gets 25; only ratings strictly above it get 20.
  /// </summary>
  public static int K_value(float elo) {
    if (elo < 1000) {
      return 80;
    }

    if (elo < 2000) {
      return 30;
    }

    if (elo <= 2400) {
      return 25;
    }

    return 20;
  }
}
