/*
 * Plays the bounce sound whenever a ball collides with the ring.
 */
using UnityEngine;

public class Ring : MonoBehaviour
{
    private void OnCollisionEnter2D(Collision2D col) {
        var ball = col.gameObject.GetComponent<Ball>();
        if (ball != null) HoopsGameManager.Instance.PlayBounceSound();
    }
}
