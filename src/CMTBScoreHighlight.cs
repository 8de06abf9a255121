/*
 * Shows a gained score as "+N", dropping any fraction, and fires the "anim" animator trigger.
 */
using UnityEngine;
using UnityEngine.UI;

public class CMTBScoreHighlight : MonoBehaviour {
    [SerializeField]
    private Text _scoreText;
    [SerializeField]
    private Animator _animator;

    public void StartAnimation(float point) {
        _scoreText.text = string.Format("+{0}", (int)point);
        _animator.SetTrigger("anim");
    }
}
