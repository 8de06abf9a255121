/*
 * Drives the viewer purchase list. Each element's GameObject name is the viewer id, which is used
 * for the level, table rows and hype meter. UpdateAllDisplay redraws every element with its hype
 * bar and shows the game's total rate. A half-second timer refreshes only the buy buttons while
 * the panel is visible. BuyViewer clamps the amount, checks the cost, spends love points, adds
 * levels, recalculates income and redraws. Scrolling clamps the content offset, and a coroutine
 * pulses the total text.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class CUIViewer : MonoBehaviour
{
	public static CUIViewer instance = null;

	public CUIBot uiBotScript;
	public Camera uiBotViewerCamera;

	public CUIViewerElement[] viewerElements;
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
		// The method is looked up by its string name every 0.5 s, starting at once, so renaming
		// SetActiveButtons silently ends the refresh.
		InvokeRepeating("SetActiveButtons", 0f, 0.5f);
	}

	public void UpdateAllDisplay()
	{
		perSecondString = CLocalization.instance.GetStringWithID(303000001);
		for (int i = 0; i < viewerElements.Length; i++)
		{
			UpdateElement(viewerElements[i]);
			// Each hype bar reads its value by the element's name, so every element name needs an
			// entry in the hype meter list.
			viewerElements[i].UpdateHypeMeterBar(CViewerList.instance.viewerHypeMeterList[viewerElements[i].name]);
		}
		// The total shown is the game's overall rate, not a sum over viewer rows.
		totalIncomeText.text = string.Format("{0}/{1}", CConverter.ToFormatString(CGame.instance.GetTotalRate(), 2), perSecondString);
	}

	private void UpdateElement(CUIViewerElement element)
	{
		string id = element.name;
		int level = CViewerList.instance.viewerList[id];
		CViewerMasterValue masterValue = DViewerMaster.viewerMasterTable[new CViewerMasterKey(id)];

		element.nameText.text = CLocalization.instance.GetStringWithID(masterValue.nameId);
		element.descText.text = CLocalization.instance.GetStringWithID(masterValue.descId);
		element.qtyText.text = string.Format("Lv.{0}", level);
		element.incomeText.text = string.Format("{0}/{1}", CConverter.ToFormatString(GetIncome(id, level), 2), perSecondString);

		int amount1 = GetBuyAmount(level, 1);
		int amount10 = GetBuyAmount(level, 10);
		// Price and gain texts change only while levels remain; at the maximum they keep their old
		// values.
		if (amount1 > 0)
		{
			element.button1PriceText.text = CConverter.ToFormatString(GetPrice(id, level, amount1), 2);
			// The gain is income at the new level minus income now, so from level 0 it is the
			// whole level-1 income.
			element.button1IncomeText.text = string.Format("+{0}/{1}", CConverter.ToFormatString(GetIncome(id, level + amount1) - GetIncome(id, level), 2), perSecondString);
			element.button10PriceText.text = CConverter.ToFormatString(GetPrice(id, level, amount10), 2);
			element.button10IncomeText.text = string.Format("+{0}/{1}", CConverter.ToFormatString(GetIncome(id, level + amount10) - GetIncome(id, level), 2), perSecondString);
		}
		SetButtons(element, level, amount1, amount10);
	}

	private void SetButtons(CUIViewerElement element, int level, int amount1, int amount10)
	{
		double lovePoint = CGame.instance.lovePoint;
		// Unlike souvenirs, a button needs nothing more than remaining levels and enough love
		// points.
		element.SetButton1Display(amount1 > 0 && lovePoint >= GetPrice(element.name, level, amount1), level);
		element.SetButton10Display(amount10 > 0 && lovePoint >= GetPrice(element.name, level, amount10), level);
	}

	void SetActiveButtons()
	{
		// Button states are refreshed only while the viewer camera is active and the bot panel is
		// Visible.
		if (!GetViewerBotVisibleState())
		{
			return;
		}

		for (int i = 0; i < viewerElements.Length; i++)
		{
			int level = CViewerList.instance.viewerList[viewerElements[i].name];
			SetButtons(viewerElements[i], level, GetBuyAmount(level, 1), GetBuyAmount(level, 10));
		}
	}

	private int GetBuyAmount(int level, int amount)
	{
		// With a maximum of 50 at level 46, the 10-button buys 4 and the 1-button buys 1.
		return Mathf.Min(amount, DViewer.maxViewerLevel - level);
	}

	private double GetPrice(string id, int level, int amount)
	{
		double price = 0d;
		// The cost adds the price of each level bought, from level+1 up to level+amount.
		for (int i = 1; i <= amount; i++)
		{
			price += DViewer.viewerTable[new CViewerKey(id, level + i)].price;
		}
		return price;
	}

	private double GetIncome(string id, int level)
	{
		// Level 0 or below gives 0 income without a table lookup.
		if (level <= 0)
		{
			return 0d;
		}
		return DViewer.viewerTable[new CViewerKey(id, level)].currValue;
	}

	public bool Button1Press(string id)
	{
		return BuyViewer(id, 1);
	}

	public bool Button10Press(string id)
	{
		return BuyViewer(id, 10);
	}

	private bool BuyViewer(string id, int amount)
	{
		int level = CViewerList.instance.viewerList[id];
		// The amount is clamped first, so at the maximum level both buttons return false before
		// any cost is taken.
		amount = GetBuyAmount(level, amount);
		if (amount <= 0)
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

		CViewerList.instance.AddViewer(id, amount);
		// Income is recalculated after the levels are added and before the redraw, so the new
		// totals are shown.
		CGame.instance.CalculateViewerIncomePerSecond();

		UpdateAllDisplay();
		return true;
	}

	public bool GetViewerBotVisibleState()
	{
		return uiBotViewerCamera.isActiveAndEnabled && uiBotScript.GetVisibleState() == CGameVisibilityType.Visible;
	}

	public void UpdateHypeMeterByIndex(int index, double value)
	{
		// The index refers to the order of viewerElements, not to a viewer id.
		viewerElements[index].UpdateHypeMeterBar(value);
	}

	public void ScrollToIndex(int index)
	{
		SetContentPosition(index * elementHeight);
	}

	public void MoveContentManually(Vector2 value)
	{
		SetContentPosition(contentRectTransform.anchoredPosition.y + value.y * CConst.instance.screenHeightFactor);
	}

	private void SetContentPosition(float y)
	{
		// The offset stays between 0 and (elements - 1) * height, so scrolling cannot pass the
		// last element.
		float maxY = Mathf.Max(0f, (viewerElements.Length - 1) * elementHeight);
		contentRectTransform.anchoredPosition = new Vector2(contentRectTransform.anchoredPosition.x, Mathf.Clamp(y, 0f, maxY));
	}

	public void StartTextAnim()
	{
		// Restarting stops any running pulse and resets the scale first, so repeated calls do not
		// stack growth.
		if (_txtCoroutine != null)
		{
			StopCoroutine(_txtCoroutine);
		}
		totalIncomeText.transform.localScale = Vector3.one;
		_txtCoroutine = StartCoroutine(TextScaleAnim());
	}

	private IEnumerator TextScaleAnim()
	{
		float currentTick = 0f;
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
		// The final snap to scale 1 removes the small overshoot left by the last frame's lerp.
		totalIncomeText.transform.localScale = Vector3.one;
		_txtCoroutine = null;
	}
}
