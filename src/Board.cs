/*
 * Moves the board through randomly chosen DOTween movement patterns in a repeating cycle. A 0.25 s
 * delay comes before each pick. Each pattern loops _loops times, then the board returns to (0,
 * 2.45) and a new pattern is picked. _isAnimating is checked after each wait, so StopAnimation
 * also cancels a cycle that is still pending.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class Board : MonoBehaviour {
    
    private Animator _animator;
    private bool _isAnimating;
    TweenCallback onCompleteCallBack;
    private Sequence _currentSequence;

    [SerializeField] private float _speed;
    [SerializeField] private int _loops;
    
    public void StartAnimation() {
        // Stops a second call from starting a parallel cycle, since the flag stays true across the
        // whole repeating cycle until StopAnimation.
        if (_isAnimating == false) {
            StartCoroutine(_StartAnimation());
        }
    }

    private void DoSequence(int sequenceNumber) {
        _currentSequence = DOTween.Sequence();
        // Bands for 1–9: 1–2 sweeps horizontally, 3–4 adds vertical steps between 1 and 2.45, and
        // 5–7 and 8–9 use diagonal moves.
        if (sequenceNumber <= 2) {
            _currentSequence.Append(transform.DOMoveX(1.7f, _speed));
            _currentSequence.Append(transform.DOMoveX(0.0f, _speed));
            _currentSequence.Append(transform.DOMoveX(-1.7f, _speed));
            _currentSequence.Append(transform.DOMoveX(0.0f, _speed));
        }
        else if (sequenceNumber > 2 && sequenceNumber < 5) {
            _currentSequence.Append(transform.DOMoveX(1.7f,    _speed));
            _currentSequence.Append(transform.DOMoveY(1f, _speed));
            _currentSequence.Append(transform.DOMoveX(-1.7f, _speed));
            _currentSequence.Append(transform.DOMoveY(2.45f, _speed));
            _currentSequence.Append(transform.DOMoveX(0.0f, _speed));
        }
        else if (sequenceNumber >= 5 && sequenceNumber < 8) {
            _currentSequence.Append(transform.DOMoveX(-1.7f, _speed));
            _currentSequence.Append(transform.DOMoveY(1f, _speed * 2f));
            // Join runs this X tween alongside the preceding Y tween, with the same doubled
            // duration, so the board moves diagonally.
            _currentSequence.Join(transform.DOMoveX(1.7f, _speed * 2f));
            _currentSequence.Append(transform.DOMoveX(-1.7f, _speed));
            _currentSequence.Append(transform.DOMoveY(2.45f, _speed * 2f));
            _currentSequence.Join(transform.DOMoveX(1.7f, _speed * 2f));
            _currentSequence.Append(transform.DOMoveX(0.0f, _speed));
            
        }
        else if (sequenceNumber >= 8) {
            _currentSequence.Append(transform.DOMoveY(1f, _speed * 2f));
            _currentSequence.Join(transform.DOMoveX(-1.7f, _speed * 2f));
            _currentSequence.Append(transform.DOMoveX(1.7f, _speed));
            _currentSequence.Append(transform.DOMoveY(2.45f, _speed * 2f));
            _currentSequence.Join(transform.DOMoveX(0.0f, _speed * 2f));

        }
        
        // In DOTween, a loop count of -1 repeats forever, so OnComplete would never fire and no
        // new pattern would be picked.
        _currentSequence.SetLoops(_loops, LoopType.Restart);
        onCompleteCallBack = OnAnimationComplete;
        _currentSequence.OnComplete(onCompleteCallBack);
    }

    IEnumerator _StartAnimation()
    {
        _isAnimating = true;
        yield return new WaitForSeconds(0.25f);
        if (!_isAnimating) yield break;
        // The int overload of Random.Range excludes its upper bound, so this yields 1 to 9.
        var rand = UnityEngine.Random.Range(1, 10);
        DoSequence(rand);
    }

    public void StopAnimation() {       
        _isAnimating = false;
        _currentSequence.Kill();
        // transition to middle pos
        transform.DOMove(new Vector2(0f, 2.45f), 0.5f);
    }

    /// <summary>
    /// Starts a coroutine here because the callback itself can't wait for the return to centre.
    /// </summary>
    void OnAnimationComplete() {       
        StartCoroutine(_OnAnimationComplete());
    }

    IEnumerator _OnAnimationComplete() {
        if (!_isAnimating) yield break;
        // transition to middle position and then start coroutine again
        transform.DOMove(new Vector2(0f, 2.45f), 0.5f);
        // Waits only half of the 0.5 s return tween, so the new 0.25 s delay covers the rest
        // before the next pattern starts.
        yield return new WaitForSeconds(0.25f);
        if (!_isAnimating) yield break;
        StartCoroutine(_StartAnimation());
    }
}
