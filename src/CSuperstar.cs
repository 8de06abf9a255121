using UnityEngine;

public class CSuperstar : MonoBehaviour
{
	public static CSuperstar instance = null;

	public CUISuperstar uiSuperstarScript;

	public int currSuperstarLevel;
	public float currTapCount;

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
				currTapCount -= levelUpTapCount;
				ChangeLevel(currSuperstarLevel + 1);

				CSound.instance.PlaySfx("Superstar");
				uiSuperstarScript.PlayLevelUpAnimation();
			}
		}
		else
		{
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
		currTapCount -= DSuperstar.superstarTable[new CSuperstarKey(Mathf.Max(currSuperstarLevel, 1))].decreasePerSecond * Time.deltaTime;
		if (currTapCount < 0f)
		{
			if (currSuperstarLevel > 0)
			{
				ChangeLevel(currSuperstarLevel - 1);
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
		bool wasInSuperstar = InSuperstar();
		currSuperstarLevel = level;

		if (wasInSuperstar != InSuperstar())
		{
			CViewerList.instance.SetHype(InSuperstar());
		}
		CGame.instance.CalculateViewerIncomePerSecond();
	}
}
