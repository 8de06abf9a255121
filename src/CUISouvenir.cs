/*
 * Drives the souvenir purchase list. Each element's GameObject name is the souvenir id, which is
 * used to look up its level, table rows and bonuses. UpdateAllDisplay redraws every element and
 * the total income. A timer every half second re-evaluates only the buy buttons while the panel is
 * visible. BuySouvenir checks the clamped amount, ownership of the linked viewer and the cost,
 * then spends love points, adds the levels, recalculates income and redraws. Scrolling clamps the
 * content offset to the element range, and a short coroutine pulses the total text.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Linq;

public class CUISouvenir : MonoBehaviour
{
	public static CUISouvenir instance = null;

	public CUIBot uiBotScript;
	public Camera uiBotSouvenirCamera;

	public CUISouvenirElement[] souvenirElements;
	public RectTransform contentRectTransform;
	public float elementHeight;
	public Text totalIncomeText;

	private string perSecondString;
	private Coroutine _txtCoroutine;
	private Vector3 _txtBigScale = Vector3.one * 1.25f;
	private float _txtDuration = 0.25f;
	private WaitForEndOfFrame _weof = new WaitForEndOfFrame();

	void Awake()
	{
		if (instance == null)
		{
			instance = this;
		}
	}

	void Start()
	{
		// InvokeRepeating finds the method by its string name, so renaming SetActiveButtons stops
		// the refresh without any compile error.
		InvokeRepeating("SetActiveButtons", 0f, 0.5f);
	}

	public void UpdateAllDisplay()
	{
		// The per-second suffix is fetched again on each redraw, so a language change takes effect
		// on the next call.
		perSecondString = CLocalization.instance.GetStringWithID(303000001);
		for (int i = 0; i < souvenirElements.Length; i++)
		{
			UpdateElement(souvenirElements[i]);
		}
		totalIncomeText.text = string.Format("{0}/{1}", CConverter.ToFormatString(CSouvenirList.instance.CalculateSouvenirIncome(), 2), perSecondString);
	}

	private void UpdateElement(CUISouvenirElement element)
	{
		string id = element.name;
		int level = CSouvenirList.instance.souvenirList[id];
		CSouvenirMasterValue masterValue = DSouvenirMaster.souvenirMasterTable[new CSouvenirMasterKey(id)];

		element.nameText.text = CLocalization.instance.GetStringWithID(masterValue.nameId);
		element.descText.text = CLocalization.instance.GetStringWithID(masterValue.descId);
		element.levelText.text = string.Format("Lv.{0}", level);
		element.incomeText.text = string.Format("x{0}", CConverter.ToFormatString(GetMultiplier(id, level), 2));

		int amount1 = GetBuyAmount(level, 1);
		int amount10 = GetBuyAmount(level, 10);
		// Price and gain texts are rewritten only below the maximum level; at the maximum they
		// keep their last values.
		if (amount1 > 0)
		{
			element.button1PriceText.text = CConverter.ToFormatString(GetPrice(id, level, amount1), 2);
			// The gain shown is the multiplier at the new level minus the current one, so from
			// level 0 it is the full multiplier at level 1.
			element.button1IncomeText.text = string.Format("+x{0}", CConverter.ToFormatString(GetMultiplier(id, level + amount1) - GetMultiplier(id, level), 2));
			element.button10PriceText.text = CConverter.ToFormatString(GetPrice(id, level, amount10), 2);
			element.button10IncomeText.text = string.Format("+x{0}", CConverter.ToFormatString(GetMultiplier(id, level + amount10) - GetMultiplier(id, level), 2));
		}

		CSouvenirBonusValue[] bonusRows = DSouvenirBonus.souvenirBonusTable.Where(b => b.souvenirId == id).ToArray();
		for (int i = 0; i < bonusRows.Length; i++)
		{
			// A bonus icon turns on once the level reaches the row's required level.
			element.SetBonusIconDisplay(bonusRows[i].bonusIndex, level >= bonusRows[i].souvenirLevel);
			string desc = CLocalization.instance.GetStringWithID(DSouvenirBonusMaster.souvenirBonusMasterTable[new CSouvenirBonusMasterKey(bonusRows[i].bonusId)].desc);
			// bonusValue is a fraction shown as a percentage, so 0.05 appears as 5.
			element.bonusTexts[bonusRows[i].bonusIndex].text = desc.Replace("[Value]", CConverter.ToFormatString(bonusRows[i].bonusValue * 100d, 2)).Replace("[Level]", bonusRows[i].souvenirLevel.ToString());
		}

		SetButtons(element, level, amount1, amount10);
	}

	private void SetButtons(CUISouvenirElement element, int level, int amount1, int amount10)
	{
		bool viewerOwned = IsViewerLinkOwned(element.name);
		double lovePoint = CGame.instance.lovePoint;
		// A button is enabled only if the linked viewer is owned, levels remain and the summed
		// price is affordable.
		element.SetButton1Display(viewerOwned && amount1 > 0 && lovePoint >= GetPrice(element.name, level, amount1), level);
		element.SetButton10Display(viewerOwned && amount10 > 0 && lovePoint >= GetPrice(element.name, level, amount10), level);
	}

	void SetActiveButtons()
	{
		// The timer keeps firing while the panel is hidden; this check skips the work unless the
		// camera is active and the bot panel is Visible.
		if (!uiBotSouvenirCamera.isActiveAndEnabled || uiBotScript.GetVisibleState() != CGameVisibilityType.Visible)
		{
			return;
		}

		for (int i = 0; i < souvenirElements.Length; i++)
		{
			int level = CSouvenirList.instance.souvenirList[souvenirElements[i].name];
			SetButtons(souvenirElements[i], level, GetBuyAmount(level, 1), GetBuyAmount(level, 10));
		}
	}

	private bool IsViewerLinkOwned(string id)
	{
		string viewerId = DSouvenirMaster.souvenirMasterTable[new CSouvenirMasterKey(id)].viewerLink;
		return CViewerList.instance.viewerList[viewerId] > 0;
	}

	private int GetBuyAmount(int level, int amount)
	{
		// Clamped to the levels left: with a maximum of 100 at level 95, a request for 10 gives 5,
		// and at level 100 it gives 0.
		return Mathf.Min(amount, DSouvenir.maxSouvenirLevel - level);
	}

	private double GetPrice(string id, int level, int amount)
	{
		double price = 0d;
		// The price sums the rows of levels level+1 to level+amount, so buying 2 from level 3
		// costs price(4) + price(5).
		for (int i = 1; i <= amount; i++)
		{
			price += DSouvenir.souvenirTable[new CSouvenirKey(id, level + i)].price;
		}
		return price;
	}

	private double GetMultiplier(string id, int level)
	{
		// Level 0 or below returns 0 without a table lookup.
		if (level <= 0)
		{
			return 0d;
		}
		return DSouvenir.souvenirTable[new CSouvenirKey(id, level)].currValue;
	}

	public bool Button1Press(string id)
	{
		return BuySouvenir(id, 1);
	}

	public bool Button10Press(string id)
	{
		return BuySouvenir(id, 10);
	}

	private bool BuySouvenir(string id, int amount)
	{
		int level = CSouvenirList.instance.souvenirList[id];
		// The requested amount is clamped before pricing, so a 10-button near the maximum buys
		// only the levels that remain.
		amount = GetBuyAmount(level, amount);
		if (amount <= 0 || !IsViewerLinkOwned(id))
		{
			return false;
		}

		double price = GetPrice(id, level, amount);
		if (CGame.instance.lovePoint < price)
		{
			return false;
		}

		CSound.instance.PlaySfx("Button-Click");
		CGame.instance.lovePoint -= price;
		CUITop.instance.StartUpdateLovePoint();

		CSouvenirList.instance.AddSouvenir(id, amount);
		// The level from before the purchase is passed in, so the list can check every bonus
		// threshold the purchase crossed.
		int bonusIndex = CSouvenirList.instance.CheckNewSouvenirBonus(id, level);
		CGame.instance.CalculateViewerIncomePerSecond();

		UpdateAllDisplay();
		// The bonus group is shown after the full redraw, for the element whose name matches the
		// id.
		if (bonusIndex >= 0)
		{
			GetElement(id).ShowBonusGroup(bonusIndex);
		}
		return true;
	}

	private CUISouvenirElement GetElement(string id)
	{
		for (int i = 0; i < souvenirElements.Length; i++)
		{
			if (souvenirElements[i].name == id)
			{
				return souvenirElements[i];
			}
		}
		// The result is null when no element has this name.
		return null;
	}

	public void ScrollToIndex(int index)
	{
		SetContentPosition(index * elementHeight);
	}

	public void MoveContentManually(Vector2 value)
	{
		// The drag delta is scaled by the screen height factor before it is added and clamped.
		SetContentPosition(contentRectTransform.anchoredPosition.y + value.y * CConst.instance.screenHeightFactor);
	}

	private void SetContentPosition(float y)
	{
		// The offset ranges from 0 to (elements - 1) * height; with 5 elements of 200 the maximum
		// is 800, and ScrollToIndex(3) sets 600.
		float maxY = Mathf.Max(0f, (souvenirElements.Length - 1) * elementHeight);
		contentRectTransform.anchoredPosition = new Vector2(contentRectTransform.anchoredPosition.x, Mathf.Clamp(y, 0f, maxY));
	}

	public void StartTextAnim()
	{
		if (_txtCoroutine != null)
		{
			StopCoroutine(_txtCoroutine);
		}
		// A running pulse is stopped and its scale reset, so a new pulse always starts from normal
		// size.
		totalIncomeText.transform.localScale = Vector3.one;
		_txtCoroutine = StartCoroutine(TextScaleAnim());
	}

	private IEnumerator TextScaleAnim()
	{
		float currentTick = 0f;
		// The text grows to 1.25 times its size over 0.25 s, shrinks back over another 0.25 s and
		// then snaps to exactly 1.
		while (currentTick < _txtDuration)
		{
			totalIncomeText.transform.localScale = Vector3.Lerp(Vector3.one, _txtBigScale, currentTick / _txtDuration);
			currentTick += Time.deltaTime;
			yield return _weof;
		}

		currentTick = 0f;
		while (currentTick < _txtDuration)
		{
			totalIncomeText.transform.localScale = Vector3.Lerp(_txtBigScale, Vector3.one, currentTick / _txtDuration);
			currentTick += Time.deltaTime;
			yield return _weof;
		}
		totalIncomeText.transform.localScale = Vector3.one;
		_txtCoroutine = null;
	}
}
