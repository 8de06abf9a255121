/*
 * Merchandise list on the travel screen, rebuilt every frame from CMerchandise's owned items. Each
 * owned item fills the next element in order, and leftover elements are hidden. Button1Press
 * raises one item by a level when it is below max and the merchandise points cover the next
 * level's price, then spends the points and saves. The craft and travel buttons push the
 * Merchandise and Travel popups on CUIMenu.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class CUITravel : MonoBehaviour
{
	public static CUITravel instance = null;

	public ScrollRect scrollRect;
	public CUIMerchandiseElement[] merchandiseElements;

	public Text merchandisePointText;
	public Text revealPriceText;
	public Image craftButtonImage;
	public Image travelButtonImage;

	void Awake()
	{
		if (instance == null)
		{
			instance = this;
		}
	}

	void Update()
	{
		UpdateAllDisplay();
	}

	public void UpdateAllDisplay()
	{
		merchandisePointText.text = CMerchandise.instance.merchandisePoint.ToString();
		revealPriceText.text = CMerchandise.instance.GetMerchandiseRevealPrice().ToString();

		// Elements are filled in the dictionary's enumeration order, so there must be at least as
		// many elements as owned items.
		int i = 0;
		foreach (KeyValuePair<string, int> merch in CMerchandise.instance.ownedMerchandise)
		{
			CUIMerchandiseElement element = merchandiseElements[i++];
			element.gameObject.SetActive(true);
			element.name = merch.Key;
			element.nameText.text = merch.Key.ToUpper();
			element.levelText.text = "Lv." + merch.Value;
			DMerchandiseMaster.GetMerchandiseIcon(merch.Key).ApplySpriteRepository(ref element.icon);

			CMerchandiseMasterValue masterValue = DMerchandiseMaster.merchandiseMasterTable[new CMerchandiseMasterKey(merch.Key)];
			masterValue.ApplyMerchandiseValue(ref element.descText, DMerchandise.merchandiseTable[new CMerchandiseKey(merch.Key, merch.Value)].currValue);

			// Only below max level are the next-level price and value texts filled; at max level
			// they keep their old text.
			if (merch.Value < masterValue.maxLevel)
			{
				CMerchandiseValue nextValue = DMerchandise.merchandiseTable[new CMerchandiseKey(merch.Key, merch.Value + 1)];
				element.button1PriceText.text = nextValue.price.ToString();
				masterValue.ApplyMerchandiseValue(ref element.button1IncomeText, nextValue.currValue);
			}

			element.SetButton1Display(merch.Value);
		}

		for (; i < merchandiseElements.Length; i++)
		{
			merchandiseElements[i].gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Returns false with no change at max level or when points are short. Example: at level 2 with
	/// a next price of 50, 40 points gives false; with 60 points, 50 is spent and the level becomes
	/// 3.
	/// </summary>
	public bool Button1Press(string name)
	{
		int level = CMerchandise.instance.ownedMerchandise[name];
		if (level >= DMerchandiseMaster.merchandiseMasterTable[new CMerchandiseMasterKey(name)].maxLevel)
		{
			return false;
		}

		double price = DMerchandise.merchandiseTable[new CMerchandiseKey(name, level + 1)].price;
		if (CMerchandise.instance.merchandisePoint < price)
		{
			return false;
		}

		CMerchandise.instance.merchandisePoint -= price;
		CMerchandise.instance.UpgradeMerchandise(name, 1);
		CMerchandise.instance.SaveData();

		UpdateAllDisplay();
		return true;
	}

	public void MoveContentManually(Vector2 delta)
	{
		scrollRect.content.anchoredPosition += delta;
	}

	public void CraftButtonPointerUp()
	{
		craftButtonImage.color = CConst.instance.whiteEnabled;

		// Without enough points for the reveal price, the tap only restores the button color.
		if (CMerchandise.instance.merchandisePoint >= CMerchandise.instance.GetMerchandiseRevealPrice())
		{
			CSound.instance.PlaySfx("Button-Click");
			CUIMenu.instance.AddStack("Merchandise");
			CUIMenu.instance.ProcessingStackMenu();
		}
	}

	public void TravelButtonPointerUp()
	{
		travelButtonImage.color = CConst.instance.whiteEnabled;

		CSound.instance.PlaySfx("Button-Click");
		CUIMenu.instance.AddStack("Travel");
		CUIMenu.instance.ProcessingStackMenu();
	}
}
