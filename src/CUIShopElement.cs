/*
 * Drives one shop slot. SetShopId binds a master entry and applies or clears the promo discount,
 * and SetDisplayElement builds the icon layout by shopType, the title, the description and the
 * button text by buyType. UpdateDisplayElement decides whether the button is enabled and recolours
 * it. The pointer handlers tint the button while it is pressed, send a release to
 * CUIShop.ButtonPointerUp unless a drag happened in between, and pass drags on to scroll the
 * content. SetShopId must run before the display methods, because they all read the cached master
 * entry.
 */
using System;
using UnityEngine.EventSystems;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

public class CUIShopElement : MonoBehaviour
{
    #region constant
    #endregion

    #region variable
    public string shopKey;
    /// <summary>
    /// Cached from DShopMaster.shopTable by SetShopId and read by every display method.
    /// </summary>
    private CShopMasterValue shopValue;

    public GameObject rectIconGameobject;
    public GameObject rectDiscGameobject;
    public Image rectIconImage;
    public Text discText;
    public Text discDescText;

    public GameObject circleIconGameobject;
    public GameObject circleFlagGameObject;
    public Image circleIconImage;
    public Image circleTypeImage;

    public Text title;
    public Text description;

    public Image buttonImage;
    public Text buttonText1;
    public Image buttonIcon;
    public Text buttonText2;

    /// <summary>
    /// Cleared on pointer down and set by ButtonDrag, so a drag between press and release cancels
    /// the purchase.
    /// </summary>
    private bool buttonIsDrag;
    /// <summary>
    /// Set by UpdateDisplayElement; it decides whether a press tints the button and whether a
    /// release buys anything.
    /// </summary>
    private bool buttonEnabled;

    private bool isDiscount;
    /// <summary>
    /// A fraction, so 0.25 means 25% off; it stays 0 while there is no discount.
    /// </summary>
    private double discAmount;
    #endregion

    #region function
    #endregion

    #region monobehaviour
    /// <summary>
    /// Clears the discount state when the component first starts.
    /// </summary>
    private void Start()
    {
        isDiscount = false;
        discAmount = 0f;
    }
    #endregion

    #region public
    public void SetActiveELement(bool value)
    {
        gameObject.SetActive(value);
    }

    public void SetShopId(string key)
    {
        shopKey = key;
        shopValue = DShopMaster.shopTable[new CShopMasterKey(shopKey)];

        // Only the current promo item, and only while the promo can be bought, gets the discount;
        // every other key has its discount cleared.
        if (shopKey == CShop.instance.promoItemId && CShop.instance.CanBuyPromo())
            SetDiscount(CShop.instance.promoDiscount);
        else
            RemoveDiscount();
    }

    public double GetDiscount()
    {
        if (isDiscount)
            return discAmount;

        return 0;
    }

    /// <summary>
    /// Zero or negative values clear the discount; a positive value is stored and the display is
    /// rebuilt.
    /// </summary>
    public void SetDiscount(double value)
    {
        if (value <= 0)
            RemoveDiscount();
        else
        {
            isDiscount = true;
            discAmount = value;

            SetDisplayElement();
        }
    }

    public void RemoveDiscount()
    {
        isDiscount = false;
        discAmount = 0f;

        SetDisplayElement();
    }

    public void RefreshDiscountDisplay()
    {
        if (isDiscount)
        {
            // Only "prk" entries show the badge; a discount of 0.25 shows as "25%", with 2 as the
            // format argument.
            if (shopValue.shopType == "prk")
            {
                rectDiscGameobject.SetActive(true);
                discText.text = string.Format("{0}%", CConverter.ToFormatString(discAmount * 100, 2));
                discDescText.text = CLocalization.instance.GetStringWithID(900000038, string.Empty).ToUpper();
            }
            else
            {
                // unrelevant, prk aja yg punya discount
                rectDiscGameobject.SetActive(false);
            }
        }
        else
            rectDiscGameobject.SetActive(false);
    }

    public void SetDisplayElement()
    {
        ProductMetadata productMetaData;

        // "iap" and "prk" entries use the rectangular icon and the discount badge, while "fre"
        // entries use the circular icon with an optional social-media type badge.
        if (shopValue.shopType == "iap" || shopValue.shopType == "prk")
        {
            rectIconGameobject.SetActive(true);

            CSpriteRespository spriteRepo = DShopMaster.GetIcon(shopKey);
            spriteRepo.ApplySpriteRepository(ref rectIconImage);

            RefreshDiscountDisplay();
            circleIconGameobject.SetActive(false);
        }

        else if (shopValue.shopType == "fre")
        {
            rectIconGameobject.SetActive(false);
            rectDiscGameobject.SetActive(false);

            circleIconGameobject.SetActive(true);

            CSpriteRespository spriteRepo = DShopMaster.GetIcon(shopKey);
            spriteRepo.ApplySpriteRepository(ref circleIconImage);

            if (shopValue.iconType != "-")
            {
                // Token 0 picks the type icon, and a second token of "dl" shows the flag; with no
                // second token, the flag keeps its previous state.
                string[] tokens = shopValue.iconType.Split(new char[]{ '-' });
                CSpriteRespository spriteType = DShopMaster.GetSocMedIcon(tokens[0]);

                circleTypeImage.enabled = true;
                spriteType.ApplySpriteRepository(ref circleTypeImage);

                if (tokens.Length > 1)
                {
                    circleFlagGameObject.SetActive(tokens[1] == "dl");
                }
            }
            else
            {
                circleTypeImage.enabled = false;
                circleFlagGameObject.SetActive(false);
            }
        }

        title.text = CLocalization.instance.GetStringWithID(shopValue.title, "");
        // For the video-ad action, [Amount] in the title becomes the count of rewards left.
        if (shopValue.action.Equals("VideoAdsGem")) title.text = title.text.Replace("[Amount]", CCustomAction.instance.GetRemainingReward(shopValue.action).ToString());
        title.text = title.text.ToUpper();

        description.text = CConverter.ProcessStringWithFormula(CLocalization.instance.GetStringWithID(shopValue.description, ""));

        // Contains matches both "consumable" and "non-consumable"; the price comes from the store
        // metadata, or "-" when there is none.
        if (shopValue.buyType.Contains("consumable"))
        {
            buttonText1.gameObject.SetActive(true);
            buttonIcon.gameObject.SetActive(false);
            buttonText2.gameObject.SetActive(false);

            productMetaData = CPurchaser.instance.GetProductMetaData(shopValue.shopLink);
            if (productMetaData != null)
            {
    			buttonText1.text = productMetaData.localizedPriceString;
            }
            else
            {
                buttonText1.text = "-";
            }
        }

        else if (shopValue.buyType.StartsWith("gem"))
        {
            if (shopValue.action.Equals("VideoAdsGem"))
            {
                buttonText1.text = CLocalization.instance.GetStringWithID(900000058, "").ToUpper();
                buttonIcon.gameObject.SetActive(false);
                buttonText2.text = "";
            }
            else
            {
                buttonText1.gameObject.SetActive(true);

                if (shopValue.buyType.EndsWith("-"))
                {
                    // With buyValue 100 and a discount of 0.25 the button shows 75; the int cast
                    // drops any fraction.
                    int tempAmount = (int)(shopValue.buyValue * (1.00f - discAmount));
                    buttonText1.text = tempAmount.ToString();
                }
                else if (shopValue.buyType.EndsWith("+"))
                {
                    // "gem+" entries show their gain as "+N".
                    buttonText1.text = string.Format("+{0}", shopValue.buyValue.ToString());
                }

                buttonIcon.gameObject.SetActive(true);

                if (shopValue.additionalDesc.Length > 0)
                {
                    buttonText2.gameObject.SetActive(true);
                    buttonText2.text = shopValue.additionalDesc;
                }
                else
                {
                    buttonText2.gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// "fre" entries always count as buyable, but their label changes once FBLogin can no longer
    /// run or no reward is left; all other entries ask CShop.CheckCanBuyShopElement.
    /// </summary>
    public void UpdateDisplayElement()
    {
        bool cond = false;
        if (shopValue.shopType == "fre")
        {
            if (shopValue.action == "FBLogin")
            {
                // if already been used
                if (!CCustomAction.instance.CanDoAction(shopValue.action))
                {
                    buttonText1.text = CLocalization.instance.GetStringWithID(900000057, "").ToUpper();
                    buttonIcon.gameObject.SetActive(false);
                    buttonText2.text = "";
                }
            }
            else
            {
                if (!CCustomAction.instance.HasRemainingReward(shopValue.action))
                {
                    buttonText1.text = CLocalization.instance.GetStringWithID(900000056, "").ToUpper();
                    buttonIcon.gameObject.SetActive(false);
                    buttonText2.text = "";
                }
            }
            cond = true;
        }
        else
        {
            cond = CShop.instance.CheckCanBuyShopElement(shopKey);
        }

        if (shopValue.action.Equals("VideoAdsGem"))
        {
            if (!cond)
            {
                buttonImage.sprite = CConst.instance.buttonPurpleInactive;
                if (buttonText1.gameObject.activeInHierarchy)
                    buttonText1.color = CConst.instance.purpleButtonDisabledDark;

                buttonEnabled = false;
            }
            else
            {
                buttonImage.sprite = CConst.instance.buttonPurpleActive;
                if (buttonText1.gameObject.activeInHierarchy)
                    buttonText1.color = CConst.instance.whiteEnabled;

                buttonEnabled = true;
            }
        }
        else
        {
            // "gem-" entries always look enabled, even when the check fails, since pressing them
            // opens a confirmation popup first.
            if (cond || shopValue.buyType == "gem-")
            {
                buttonImage.sprite = CConst.instance.buttonPurpleActive;
                if (buttonText1.gameObject.activeInHierarchy)
                    buttonText1.color = CConst.instance.whiteEnabled;
                if (buttonIcon.gameObject.activeInHierarchy)
                    buttonIcon.sprite = CConst.instance.gemActive;
                if (buttonText2.gameObject.activeInHierarchy)
                    buttonText2.color = CConst.instance.whiteEnabled;

                buttonEnabled = true;
            }
            else
            {
                // A non-consumable entry that cannot be bought shows a localized label in place of
                // its price.
                if (shopValue.buyType == "non-consumable")
                {
                    buttonText1.text = CLocalization.instance.GetStringWithID(900000046, "").ToUpper();
                }
                buttonImage.sprite = CConst.instance.buttonPurpleInactive;
                if (buttonText1.gameObject.activeInHierarchy)
                    buttonText1.color = CConst.instance.purpleButtonDisabledDark;
                if (buttonIcon.gameObject.activeInHierarchy)
                    buttonIcon.sprite = CConst.instance.gemInactive;
                if (buttonText2.gameObject.activeInHierarchy)
                    buttonText2.color = CConst.instance.purpleButtonDisabledDark;

                buttonEnabled = false;
            }
        }
    }

    public void ButtonPointerDown()
    {
        // Each press starts with no drag, so only movement during this press can cancel the click.
        buttonIsDrag = false;
        if (buttonEnabled)
        {
            buttonImage.color = CConst.instance.whiteDisabled;
            buttonIcon.color = CConst.instance.whiteDisabled;
        }
    }

    public void ButtonPointerUp()
    {
        if (!buttonIsDrag && buttonEnabled)
        {
            CUIShop.instance.ButtonPointerUp(shopKey);
        }

        // Releasing always restores the normal tint, whether or not anything was bought.
        buttonImage.color = CConst.instance.whiteEnabled;
        buttonIcon.color = CConst.instance.whiteEnabled;
    }

    public void ButtonDrag(BaseEventData data)
    {
        // While tutorial mask 4118 is set, drags are ignored, so buttonIsDrag stays false and the
        // release still counts as a click.
        if (CTutorial.instance.GetMaskValueDictionary(4118)) return;

        buttonIsDrag = true;

        PointerEventData pointerData = (PointerEventData) data;

        Vector2 pointerDelta = pointerData.delta;
        // Horizontal movement is dropped, so the content only scrolls vertically.
        pointerDelta.x = 0;

        CUIShop.instance.MoveContentManually(pointerDelta);
    }
    #endregion
}
