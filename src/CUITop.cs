/*
 * Top bar showing love points and gems. StartUpdateLovePoint takes the displayed value as its
 * start, and Update then moves the display linearly toward CGame's current lovePoint over
 * lovePointUpdateDuration seconds, ending exactly on it. Gems change at once through
 * UpdateGemDisplay.
 */
using UnityEngine;
using UnityEngine.UI;

public class CUITop : MonoBehaviour
{
	public static CUITop instance = null;

	public Text lovePointText;
	public Text gemText;
	public Animator[] topIconAnimators;
	public string[] topIconBaloonTypes;
	public float lovePointUpdateDuration = 0.3f;

	private double displayedLovePoint;
	private double startLovePoint;
	private float lovePointTick;
	private bool isUpdatingLovePoint = false;

	void Awake()
	{
		if (instance == null)
		{
			instance = this;
		}
	}

	void Start()
	{
		displayedLovePoint = CGame.instance.lovePoint;
		lovePointText.text = CConverter.ToFormatString(displayedLovePoint, 2);
		UpdateGemDisplay();
	}

	void Update()
	{
		if (!isUpdatingLovePoint)
			return;

		lovePointTick += Time.deltaTime;
		if (lovePointTick >= lovePointUpdateDuration)
		{
			displayedLovePoint = CGame.instance.lovePoint;
			isUpdatingLovePoint = false;
		}
		else
		{
			// Example: start 100, current 200, duration 0.3 and tick 0.15 give 100 + 100 × 0.5 =
			// 150. The target is read every frame, so a change during the animation is followed.
			displayedLovePoint = startLovePoint + (CGame.instance.lovePoint - startLovePoint) * (lovePointTick / lovePointUpdateDuration);
		}

		lovePointText.text = CConverter.ToFormatString(displayedLovePoint, 2);
	}

	public void StartUpdateLovePoint()
	{
		startLovePoint = displayedLovePoint;
		lovePointTick = 0f;
		isUpdatingLovePoint = true;
	}

	public void UpdateGemDisplay()
	{
		gemText.text = CGame.instance.gem.ToString();
	}

	public void UpdateTopIconAnimations(int topIconIndex, bool hasTemporaryBonus)
	{
		topIconAnimators[topIconIndex].SetBool("HasBonus", hasTemporaryBonus);
	}

	public void AfterHighlightCallback(int topIconIndex, string highlightType)
	{
		CUIBonusBaloon.instance.ShowBonusBaloonByBonusNotif(topIconBaloonTypes[topIconIndex], highlightType);
	}

	public void LovePointClicked()
	{
		CSound.instance.PlaySfx("Button-Click");
		CUIMenu.instance.AddStack("Currency");
		CUIMenu.instance.ProcessingStackMenu();
	}
}
