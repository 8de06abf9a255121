/*
 * Drives one mini-game reward badge. A caller sets its icon, localization IDs and score range,
 * then streams scores into SetScore. That call fills the icon in proportion to the score. When the
 * fill reaches full, the badge locks as completed, plays a sound, shows its localized text and
 * runs a short scale animation. Until then, Start keeps the title and description blank and the
 * fill at zero.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// Pairs a reward ID with the unlit background sprite and the lit foreground sprite used by
/// SetIconID.
/// </summary>
[System.Serializable]
public class CRewardElementSpriteRepo
{
	public int RewardID;
	public Sprite OnImage;
	public Sprite OffImage;
}

public class CMGRewardElement : MonoBehaviour
{	
	[SerializeField]
	private AnimationCurve _highlightAnimationCurve;

	private const float HIGHLIGHT_ANIMATION_DURATION = 0.5f;

	[SerializeField]
	private Image _backgroundImage;
	[SerializeField]
	private Image _foregroundImage;

	[SerializeField]
	private Text _titleText;
	[SerializeField]
	private Text _descriptionText;
	
	private int _iconID;
	[SerializeField]
	private CRewardElementSpriteRepo[] _spriteRepo;

	private int _titleLocalizationID;
	private int _descriptionLocalizationID;

	private float _minScore;
	private float _maxScore;

	/// <summary>
	/// Set once when the fill first reaches 1 and never cleared, so later SetScore calls are
	/// ignored.
	/// </summary>
	private bool _isCompleted = false;

	/// <summary>
	/// Unity editor Reset hook: fills the serialized references from this object's Image and from
	/// children named Icon, Title and Description.
	/// </summary>
	private void Reset()
	{
		_backgroundImage = gameObject.GetComponent<Image>();
		_foregroundImage = transform.FindChild("Icon").GetComponent<Image>();
		_titleText = transform.FindChild("Title").GetComponent<Text>();
		_descriptionText = transform.FindChild("Description").GetComponent<Text>();
	}

	private void Start()
	{
		_foregroundImage.fillAmount = 0;
		_titleText.text = _descriptionText.text = "";
	}

	public void SetIconID(int iconID)
	{
		_iconID = iconID;
		// Scans every entry without stopping, so if several entries share the ID the last one
		// wins; with no match the sprites stay as they were.
		for(int i = 0, count = _spriteRepo.Length; i < count; i++)
		{
			if(_spriteRepo[i].RewardID == iconID)
			{
				_backgroundImage.sprite = _spriteRepo[i].OffImage;
				_foregroundImage.sprite = _spriteRepo[i].OnImage;
			}
		}
	}

	public void SetTextLocalizationID(int titleID, int descriptionID)
	{
		_titleLocalizationID = titleID;
		_descriptionLocalizationID = descriptionID;
	}

	/// <summary>
	/// Text is resolved only on completion. The description string also passes through
	/// CConverter.ProcessStringWithFormula.
	/// </summary>
	private void UpdateText()
	{
		_titleText.text = CLocalization.instance.GetStringWithID(_titleLocalizationID, string.Empty);
		_descriptionText.text = CConverter.ProcessStringWithFormula(CLocalization.instance.GetStringWithID(_descriptionLocalizationID, string.Empty));
	}

	public void SetMinMaxScore(float minScore, float maxScore)
	{
		_minScore = minScore;
		_maxScore = maxScore;
	}

	public void SetScore(float score)
	{
		if(!_isCompleted)
		{
			// Normalizes the score into the range, for example min 100, max 300, score 200 gives
			// (200-100)/200 = 0.5, and Clamp01 keeps scores outside the range at 0 or 1.
			float newFillAmount = Mathf.Clamp01((score - _minScore) / (_maxScore - _minScore));
			_foregroundImage.fillAmount = newFillAmount;
			if(newFillAmount >= 1f)
			{
				_isCompleted = true;
				CSound.instance.PlaySfx("MinigameReward-Highlight", 0f, false);
				UpdateText();
				StartHighlight();
			}
		}
	}

	private void StartHighlight()
	{
		StartCoroutine(HighlightAnimaton());
	}

	private IEnumerator HighlightAnimaton()
	{
		// The fallback curve is flat at 1, so with no curve assigned the scale stays at 1 for the
		// whole animation.
		if(_highlightAnimationCurve == null)
		{
			_highlightAnimationCurve = AnimationCurve.Linear(0f, 1f, 1f, 1f);
		}

		WaitForEndOfFrame weof = new WaitForEndOfFrame();
		Vector3 baseScale = Vector3.one;
		float currentTick = 0f;
		while(currentTick < HIGHLIGHT_ANIMATION_DURATION)
		{
			// Time is normalized to 0..1 over the 0.5 second duration, and the curve value scales
			// the badge from unit scale each frame.
			float scale = _highlightAnimationCurve.Evaluate(currentTick / HIGHLIGHT_ANIMATION_DURATION);
			transform.localScale = baseScale * scale;
			currentTick += Time.deltaTime;
			yield return weof;
		}
		// Restores unit scale, because the last frame may stop short of the curve's end.
		transform.localScale = baseScale;
	}
}
