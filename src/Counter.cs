/*
 * Trigger zone that scores a falling ball passing through while the game is unpaused, raising the
 * score and streak.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Counter : MonoBehaviour {

    private void OnTriggerEnter2D(Collider2D col) {
        Ball ball = col.GetComponent<Ball>();
        if (ball != null && ball.IsFalling && !HoopsGameManager.Instance.IsGamePaused) {
            // Ground reads this flag to skip the streak reset when the ball lands.
            ball.SuccessPoint = true;
            HoopsGameManager.Instance.IncreaseScoreCounter();
            HoopsGameManager.Instance.UpdateStreakCounter();
        }
    }
}
