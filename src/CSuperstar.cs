/*
 * Tracks a superstar level driven by taps. Taps fill a counter, and reaching the next level's
 * tapCount raises the level and carries the excess over. After decreaseDelay seconds without taps,
 * the counter drains at the level's decreasePerSecond and drops a level when it goes below zero.
 * Each level change refreshes the three bonuses and their notifications, the hype state and viewer
 * income. Level 0 gives no bonus.
 */
using UnityEngine;

public class CSuperstar : MonoBehaviour
{
	public static CSuperstar instance = null;

	public CUISuperstar uiSuperstarScript;

	public int currSuperstarLevel;
	public float currTapCount;

	private string[] bonusTypes = { "bn-tap-up", "bn-viewer-up", "bn-critmult-up" };
	private float decreaseDelay = 1f;
	private float currentIdleTick;
	private bool isDecreasing;

	void Awake()
	{
		if (instance == null)
		{
			instance = this;
			if (!DConstant.GetFloatValueOf("SUPERSTAR_DECREASE_DELAY", out decreaseDelay)) decreaseDelay = 1f;
		}
	}

	void Start()
	{
		uiSuperstarScript.UpdateBarInfo(currSuperstarLevel, currTapCount);
	}

	public bool InSuperstar()
	{
		return currSuperstarLevel > 0;
	}

	public double GetTapBonus()
	{
		return InSuperstar() ? DSuperstar.superstarTable[new CSuperstarKey(currSuperstarLevel)].tapBonusValue : 0d;
	}

	public double GetViewerBonus()
	{
		return InSuperstar() ? DSuperstar.superstarTable[new CSuperstarKey(currSuperstarLevel)].viewerBonusValue : 0d;
	}

	public double GetCritMultBonus()
	{
		return InSuperstar() ? DSuperstar.superstarTable[new CSuperstarKey(currSuperstarLevel)].critMultBonusValue : 0d;
	}

	public void AddTapCount(int tapCount)
	{
		currentIdleTick = 0f;
		SetDecreasing(false);

		currTapCount += tapCount;
		if (currSuperstarLevel < DSuperstar.maxSuperstarLevel)
		{
			float levelUpTapCount = DSuperstar.superstarTable[new CSuperstarKey(currSuperstarLevel + 1)].tapCount;
			if (currTapCount >= levelUpTapCount)
			{
				// Only one level is gained per call. With a threshold of 50 and 40 stored, adding
				// 70 gives 110, which leaves 60 at the next level even if 60 passes the following
				// threshold.
				currTapCount -= levelUpTapCount;
				ChangeLevel(currSuperstarLevel + 1);

				CSound.instance.PlaySfx("Superstar");
				uiSuperstarScript.PlayLevelUpAnimation();
			}
		}
		else
		{
			// At max level the counter is capped at that level's tapCount.
			currTapCount = Mathf.Min(currTapCount, DSuperstar.superstarTable[new CSuperstarKey(currSuperstarLevel)].tapCount);
		}

		uiSuperstarScript.UpdateBarInfo(currSuperstarLevel, currTapCount);
	}

	void Update()
	{
		if (currSuperstarLevel == 0 && currTapCount <= 0f)
		{
			return;
		}

		currentIdleTick += Time.deltaTime;
		if (currentIdleTick < decreaseDelay)
		{
			return;
		}

		SetDecreasing(true);
		// Level 0 drains at level 1's rate because the lookup uses at least 1.
		currTapCount -= DSuperstar.superstarTable[new CSuperstarKey(Mathf.Max(currSuperstarLevel, 1))].decreasePerSecond * Time.deltaTime;
		if (currTapCount < 0f)
		{
			if (currSuperstarLevel > 0)
			{
				ChangeLevel(currSuperstarLevel - 1);
				// The counter restarts just below the threshold of the lost level. Falling from 3
				// to 2 sets it to level 3's tapCount minus 1.
				currTapCount = DSuperstar.superstarTable[new CSuperstarKey(currSuperstarLevel + 1)].tapCount - 1f;
			}
			else
			{
				currTapCount = 0f;
				SetDecreasing(false);
			}
		}

		uiSuperstarScript.UpdateBarInfo(currSuperstarLevel, currTapCount);
	}

	private void SetDecreasing(bool value)
	{
		if (isDecreasing != value)
		{
			isDecreasing = value;
			uiSuperstarScript.UpdateAnimatorState("isDecreasing", value);
		}
	}

	private void ChangeLevel(int level)
	{
		// Old bonuses are read before the level changes, so UpdateBonusNotification can tell which
		// ones moved.
		bool wasInSuperstar = InSuperstar();
		double[] oldBonuses = GetBonuses();
		currSuperstarLevel = level;

		// Hype is toggled only when crossing between level 0 and a higher level.
		if (wasInSuperstar != InSuperstar())
		{
			CViewerList.instance.SetHype(InSuperstar());
		}
		UpdateBonusNotification(oldBonuses);
		CGame.instance.CalculateViewerIncomePerSecond();
	}

	private double[] GetBonuses()
	{
		return new double[] { GetTapBonus(), GetViewerBonus(), GetCritMultBonus() };
	}

	// each superstar bonus stands in the bonus panel while it lasts
	private void UpdateBonusNotification(double[] oldBonuses)
	{
		double[] bonuses = GetBonuses();
		for (int i = 0; i < bonusTypes.Length; i++)
		{
			if (bonuses[i] == oldBonuses[i])
			{
				continue;
			}

			// A changed bonus is removed. If it is still positive, it is re-added with
			// float.MaxValue duration so it does not expire on its own.
			CUIBonusNotification.instance.RemoveSuperstarBonus(bonusTypes[i]);
			if (bonuses[i] > 0d)
			{
				CBonusNotificationData data = new CBonusNotificationData();
				data.type = bonusTypes[i];
				data.source = "superstar";
				data.id = bonusTypes[i];
				data.effect = bonuses[i];
				data.tick = data.duration = float.MaxValue;
				data.isSuperstarEffect = true;
				CUIBonusNotification.instance.AddTemporaryBonus(data);
			}
			CUIBonusBaloon.instance.UpdateBonusBaloonWithType(bonusTypes[i]);
		}
	}
}
