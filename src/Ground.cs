/*
 * Handles balls landing on the ground: every ball gets heavier gravity and drag, and a thrown ball
 * also updates accuracy, resets the streak on a miss and is destroyed.
 */
using UnityEngine;

public class Ground : MonoBehaviour
{
    private void OnCollisionEnter2D(Collision2D collision) {

        Ball ball = collision.gameObject.GetComponent<Ball>();
        
        if (ball!=null) {
            Rigidbody2D ballRB = ball.GetComponent<Rigidbody2D>();
            ballRB.gravityScale = 2f;
            ballRB.drag = 2f;
            // A ball not yet thrown is only slowed and stays in play.
            if (ball.HasBeenThrown == true) {
                HoopsGameManager.Instance.UpdateAccuracyPercentage();
                if (!ball.SuccessPoint) HoopsGameManager.Instance.ResetStreakCounter();
                ballRB.freezeRotation = true;
                Destroy(collision.gameObject);
            }
        }
    }
}
