/*
 * Sizes and places one tab button and switches its look between active and inactive, with a
 * separate pressed tint. InitializeTab sets the layout, while SetActive and the pointer handlers
 * change only sprites, colors and draw order.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class CUITab : MonoBehaviour {
    public string type;
    public int inactiveChildIndex;
    public int activeChildIndex;
    public Image iconImage;
    public Sprite iconDisableSprite;
    public Sprite iconEnableSprite;
    public RectTransform rectTransform;
    public Image backgroundImage;
    public Sprite backgroundDisableSprite;
    public Sprite backgroundEnableSprite;
    public Image lineImage;
    
    /// <summary>
    /// Only the width and anchored x change, so the height and y keep their current values.
    /// </summary>
    public void InitializeTab(float width, float x) {
        Vector2 sizeDelta = rectTransform.sizeDelta;
        sizeDelta.x = width;
        rectTransform.sizeDelta = sizeDelta;
        
        Vector2 anchoredPosition = rectTransform.anchoredPosition;
        anchoredPosition.x = x;
        rectTransform.anchoredPosition = anchoredPosition;
    }
    
    public void SetActive(bool isActive) {
        if(isActive) {
            iconImage.sprite = iconEnableSprite;
            backgroundImage.sprite = backgroundEnableSprite;
            
            // Moving the tab in the sibling order changes its draw order, because later siblings
            // under a Unity UI parent draw on top.
            transform.SetSiblingIndex(activeChildIndex);
        }
        else {
            iconImage.sprite = iconDisableSprite;
			backgroundImage.sprite = backgroundDisableSprite;
            
            transform.SetSiblingIndex(inactiveChildIndex);
        }
        
        // The line is shown only while the tab is inactive.
        lineImage.enabled = !isActive;
    }
    
    /// <summary>
    /// Dims all three images with the shared disabled tint until TabPointerUp restores the enabled
    /// tint.
    /// </summary>
    public void TabPointerDown() {
        iconImage.color = CConst.instance.whiteDisabled;
        backgroundImage.color = CConst.instance.whiteDisabled;
        lineImage.color = CConst.instance.whiteDisabled;
    }
    
    public void TabPointerUp() {
        iconImage.color = CConst.instance.whiteEnabled;
        backgroundImage.color = CConst.instance.whiteEnabled;
        lineImage.color = CConst.instance.whiteEnabled;
    }
}
