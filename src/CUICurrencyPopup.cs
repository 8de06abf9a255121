/*
 * Builds a list of currency conversion rows, one for each entry of DLoveCurrency.loveCurrency. It
 * reuses tagged child elements already under the content transform before making new ones from the
 * prefab. ShowCurrencyPopup disables scrolling, activates the popup, builds the rows and starts
 * the show animation, and SetActiveScrollRect turns scrolling back on. The row list is kept
 * between shows and rebuilt only when its count differs from the currency count.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CUICurrencyPopup : MonoBehaviour
{
    public GameObject popup;
    public Animator animator;
    public Text popupTitle;
    public ScrollRect scrollRect;
    public GameObject prefabGameObject;
    public RectTransform contentTransform;
    public Image buttonCloseImage;

    /// <summary>
    /// Holds the rows filled by the last build; its count is what decides whether a later show
    /// skips the rebuild.
    /// </summary>
    private List<CUICurrencyElement> elementList = new List<CUICurrencyElement>();
    /// <summary>
    /// Largest extra scale a row gets. Row i gets i * 0.3 / count, so later rows grow toward a
    /// scale of 1.3.
    /// </summary>
    private const float maxSizeAddition = 0.3f;

    public void ShowCurrencyPopup()
    {
        this.scrollRect.enabled = false;
        popup.SetActive(true);
        InitializePopup();
        animator.Play("Currency-Popup");
    }

    public void SetActiveScrollRect()
    {
        this.scrollRect.enabled = true;
    }

    private void InitializePopup()
    {
        this.popupTitle.text = CConverter.ToTitleCase(CLocalization.instance.GetStringWithID(900000014));
        int currencyLength = DLoveCurrency.GetCurrencyLength();

        // Check if the popup already initialized or not
        if(this.elementList.Count == currencyLength)
            return;

        // Else, initialize everything
        this.elementList.Clear();
        // Passing true includes inactive children, so rows from earlier builds are found too. The
        // tag check below skips anything not tagged CurrencyElement, including contentTransform
        // itself.
        RectTransform[] rectTrans = contentTransform.GetComponentsInChildren<RectTransform>(true);
        int rTransLength = rectTrans.Length;
        // i counts filled rows and j walks the existing RectTransforms. i advances only on a
        // tagged match, and once j passes the array every remaining row is instantiated. For
        // example, 5 currencies and 3 tagged children give 3 reused rows and 2 new ones. Tagged
        // children beyond the currency count are left untouched.
        for(int i = 0, j = 0; i < currencyLength; )
        {
            if(j < rTransLength)
            {
                if(rectTrans[j].CompareTag("CurrencyElement"))
                {
                    // Set scale
                    float scaleAddition = (i * maxSizeAddition) / currencyLength;

                    CUICurrencyElement element = rectTrans[j].GetComponent<CUICurrencyElement>();
                    
                    // If first row
                    if(i == 0)
                        element.UpdateElement(scaleAddition, DLoveCurrency.loveCurrency[0], string.Empty);
                    else
                        element.UpdateElement(scaleAddition, DLoveCurrency.loveCurrency[i], DLoveCurrency.loveCurrency[i-1]);
                    
                    this.elementList.Add(element);

                    i++;
                }

                j++;
                continue;
            }

            // Set scale
            float scaleAdditionInst = (i * maxSizeAddition) / currencyLength;
        
            GameObject elementObject = GameObject.Instantiate(prefabGameObject, Vector3.zero, Quaternion.identity);
            // worldPositionStays is false, so the prefab keeps its local layout under the content
            // transform.
            elementObject.transform.SetParent(contentTransform, false);
            CUICurrencyElement currencyElement = elementObject.GetComponent<CUICurrencyElement>();

            // If first row
            if(i == 0)
                currencyElement.UpdateElement(scaleAdditionInst, DLoveCurrency.loveCurrency[0], string.Empty);
            else
                currencyElement.UpdateElement(scaleAdditionInst, DLoveCurrency.loveCurrency[i], DLoveCurrency.loveCurrency[i-1]);
            
            this.elementList.Add(currencyElement);

            i++;
        }
    }

    public void PlayHideAnim()
    {
        animator.Play("Currency-Hide");
    }

    public void HideCurrencyPopup()
    {
        popup.SetActive(false);
    }

    public void ProcessingStackMenu()
    {
        // The popup is deactivated before CUIMenu advances its menu stack.
        this.HideCurrencyPopup();
        CUIMenu.instance.ProcessingStackMenu();
    }

    public void ButtonClosePointerDown()
    {
        this.buttonCloseImage.color = CConst.instance.whiteDisabled;
    }

    public void ButtonClosePointerUp()
    {
        this.buttonCloseImage.color = CConst.instance.whiteEnabled;
        CSound.instance.PlaySfx("Button-Click");
        CUIMenu.instance.PopMenu();
    }
}
