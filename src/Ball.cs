/*
 * Animates a thrown ball: each frame after HasBeenThrown is set, it shrinks the ball and switches
 * the sprite's draw order and its collider between trigger and solid, based on vertical speed,
 * then destroys the ball three seconds later.
 */
using UnityEngine;

public class Ball : MonoBehaviour
{
    public bool HasBeenThrown { get; set; }

    public float XThrowSpeed { get; set; }
    public bool IsFalling { get; set; }

    public bool SuccessPoint { get; set; }

    private float _currentYPos = 0f;
    private float _previousYPos = 0f;

    /// <summary>
    /// Counts seconds only while HasBeenThrown is true, so the three-second lifetime starts from
    /// the throw, not from spawn.
    /// </summary>
    private float _timer;

    // Use this for initialization
    void Awake () {
        HasBeenThrown = false;
        SuccessPoint = false;
    }


    public void SetFreezeRotation(bool state) {
        if (GetComponent<Rigidbody2D>() != null) {
            GetComponent<Rigidbody2D>().freezeRotation = state;
        }
    }

    public void DestroyBall(float delay) {
        Destroy(gameObject, delay);
    }

    // Update is called once per frame
    void Update()
    {
        if (HasBeenThrown)
        {
            
            Vector2 newScale = transform.localScale;

            // Shrinks by 2% of the current size each frame, so a scale of 1.0 goes to 0.98, then
            // 0.9604, and stops after about 30 frames, once an axis falls to 0.55 or below.
            if (newScale.x > 0.55f && newScale.y > 0.55f) {
                newScale.x -= newScale.x * 0.02f;
                newScale.y -= newScale.y * 0.02f;
            }

            transform.localScale = newScale;

            // While rising faster than 2.75, the ball draws above order 2 and passes through
            // colliders; once slower, it drops behind and collides solidly.
            if (GetComponent<Rigidbody2D>().velocity.y < 2.75f)
            {
                if (!IsFalling)
                {
                    IsFalling = true;
                }

                GetComponent<SpriteRenderer>().sortingOrder = 2;
                GetComponent<CircleCollider2D>().isTrigger = false;
            }
            else
            {
                IsFalling = false;
                GetComponent<SpriteRenderer>().sortingOrder = 5;
                GetComponent<CircleCollider2D>().isTrigger = true;
            }

            _timer += Time.deltaTime;

            if (_timer >= 3f && isActiveAndEnabled) {
                _timer = 0;
                Destroy(gameObject);
            }
        }
    }

    private void LateUpdate() {
        
    }
}
