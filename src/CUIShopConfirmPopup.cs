/*
 * Shows a purchase confirmation for one shop item. InitializePopup(id) must run before showing or
 * buying, because it stores the item id and fills in the icon, title, description and a price
 * reduced by any active promo discount. On buy, an affordable item is purchased and the popup
 * leaves the menu stack; otherwise the buy-gem popup is pushed instead. Purchases act only on
 * items whose buyType is gem-, and they charge the same discounted, truncated price that was
 * shown.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class CUIShopConfirmPopup : MonoBehaviour
{
    public GameObject popup;
    public Animator animator;

    private string shopId;
    public Image shopIcon;

    public GameObject discGameobject;
    public Text discValueText;

    public Text titleText;

    public Text descriptionText;

    public Image buttonCloseImage;
    public Image buttonBuyImage;
    public Image buttonGemImage;
    public Text buttonBuyText;

    public void ShowShopConfirmPopup() {
        popup.SetActive(true);
        animator.Play("ShopConfirm-Popup");
    }

    public void InitializePopup(string id) {

        shopId = id;

        CSpriteRespository spriteRepository = DShopMaster.GetIcon(shopId);
        spriteRepository.ApplySpriteRepository(ref shopIcon);

        double discount = 0.0;
        // The discount applies only to the current promo item while CShop allows the promo.
        // Otherwise discount stays 0 and the price is the full buyValue.
        if(CShop.instance.promoItemId == shopId && CShop.instance.CanBuyPromo())
        {
            discGameobject.SetActive(true);
            
            discount = CShop.instance.promoDiscount;
            discValueText.text = string.Format("{0}%", CConverter.ToFormatString(discount * 100, 2, false));
        }
        else
        {
            discGameobject.SetActive(false);
        }

        CShopMasterValue masterShop = DShopMaster.shopTable[new CShopMasterKey(shopId)];
        titleText.text = CLocalization.instance.GetStringWithID(masterShop.title).ToUpper();
        descriptionText.text = CConverter.ProcessStringWithFormula(CLocalization.instance.GetStringWithID(masterShop.description));

        // Truncates toward zero: a buyValue of 99 with a 0.15 discount gives 84.15, shown as 84.
        int price = (int)(masterShop.buyValue * (1.0 - discount));
        
        buttonBuyText.text = price.ToString();
    }

    public void PlayHideAnim() {
        animator.Play("ShopConfirm-Hide");
    }

    public void HideShopConfirmPopup(){
        popup.SetActive(false);
    }

    public void ProcessingStackMenu()
    {
        HideShopConfirmPopup();
        CUIMenu.instance.ProcessingStackMenu();
    }

    public void ButtonClosePointerDown()
    {
        buttonCloseImage.color = CConst.instance.whiteDisabled;
    }

    public void ButtonClosePointerUp()
    {
        buttonCloseImage.color = CConst.instance.whiteEnabled;
        CSound.instance.PlaySfx("Button-Click");

        CUIMenu.instance.PopMenu();
    }

    public void ButtonBuyPointerDown()
    {
        buttonBuyImage.color = CConst.instance.whiteDisabled;
        buttonGemImage.color = CConst.instance.whiteDisabled;
    }

    public void ButtonBuyPointerUp()
    {
        buttonBuyImage.color = CConst.instance.whiteEnabled;
        buttonGemImage.color = CConst.instance.whiteEnabled;
        CSound.instance.PlaySfx("Button-Click");

        // Affordable items are bought and the popup is popped; otherwise the buy-gem popup is
        // initialized, pushed onto the stack and the stack is processed.
        if (CShop.instance.CheckCanBuyShopElement(shopId))
        {
            BuyShopItem();
            CUIMenu.instance.PopMenu();
        }
        else
        {
            CUIMenu.instance.uiBuyGemPopupScript.InitializeBuyGemPopup(true);
            CUIMenu.instance.AddStack("BuyGem");
            CUIMenu.instance.ProcessingStackMenu();
        }
    }

    private void BuyShopItem()
    {
        // Rechecks affordability. Items with any buyType other than gem- fall through with no
        // effect.
        if (!CShop.instance.CheckCanBuyShopElement(shopId))
            return;

        CShopMasterValue masterShop = DShopMaster.shopTable[new CShopMasterKey(shopId)];

        if (masterShop.buyType == "gem-")
        {
            // Counts purchases per shop id in the analytics dictionary, starting at 1.
            if(CShop.instance.analyticDict.ContainsKey(shopId))
            {
                int count = Convert.ToInt32(CShop.instance.analyticDict[shopId].ToString());
                CShop.instance.analyticDict.UpdateParam(shopId, count + 1);
            }
            else
            {
                CShop.instance.analyticDict.UpdateParam(shopId, 1);
            }

            CUIShopElement shopElementScript = CUIShop.instance.GetShopElementByKey(shopId);

            CSound.instance.PlaySfx("Button-Click");

            CBonus.instance.AddBonusFromJsON(masterShop.bonusJSON);

            int totalPrice = masterShop.buyValue;
            if(CShop.instance.promoItemId == shopId && CShop.instance.CanBuyPromo())
            {
                // Uses the same formula as the shown price. The promo is consumed and the
                // element's discount removed only when the promo applied.
                totalPrice = (int)(totalPrice * (1.0 - CShop.instance.promoDiscount));
                
                CShop.instance.UsePromo();
                shopElementScript.RemoveDiscount();
            }

            // Gems are deducted after the bonus is granted, and the element then refreshes its
            // display.
            CGame.instance.UpdateGemValue(-totalPrice);

            shopElementScript.UpdateDisplayElement();
        }
    }
}
