/*
 * Shows and sells one gem-shop item chosen by shopKey. InitializeShopData reads the item's entry
 * to set its icon, its uppercased localized title and the store's localized price. The buy button
 * dims while pressed. On release it restores the color, plays a click and asks CPurchaser to buy
 * the entry's shopLink.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

public class CBuyGemElement : MonoBehaviour
{
    public string shopKey;
    public Image iconImage;
    public Text titleText;
    public Text priceText;
    public Image buttonImage;

    public void InitializeShopData()
    {
        CShopMasterValue shopValue = DShopMaster.shopTable[new CShopMasterKey(shopKey)];

        DShopMaster.GetIcon(shopKey).ApplySpriteRepository(ref iconImage);
        titleText.text = CLocalization.instance.GetStringWithID(shopValue.title).ToUpper();

        ProductMetadata productMetaData = CPurchaser.instance.GetProductMetaData(shopValue.shopLink);
        // Shows "-" when the purchaser has no metadata for the product.
        priceText.text = (productMetaData != null) ? productMetaData.localizedPriceString : "-";
    }

    public void BuyPointerDown()
    {
        buttonImage.color = CConst.instance.whiteDisabled;
    }

    public void BuyPointerUp()
    {
        buttonImage.color = CConst.instance.whiteEnabled;
        CSound.instance.PlaySfx("Button-Click");

        CPurchaser.instance.BuyProduct(DShopMaster.shopTable[new CShopMasterKey(shopKey)].shopLink);
    }
}
