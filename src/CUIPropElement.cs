/*
 * Represents one slot in the scrolling prop strip. It shows a prop's icon when unlocked, or a
 * placeholder icon with its unlock level when locked, and carries the prop id and unlocked flag
 * that CUIPlayer reads. Its event handlers forward horizontal drags to
 * CUIPlayer.MoveContentManually and snap the strip when the drag ends. A tap that wasn't a drag
 * snaps to and selects this slot.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[System.Serializable]
public class CUIPropElement : MonoBehaviour
{
    /// <summary>
    /// Passed to CUIPlayer's SnapContentToItem and SelectProp, which index propElementScript with
    /// it, so it has to equal this slot's position in that list.
    /// </summary>
    public int index;
    public string iconId;
    public bool isEnabled;

    public RectTransform iconRectTransform;
    public Image iconImage;
    public Text levelText;
    public Image circleImage;
    public Image markImage;
    private bool isDragging;

    private Vector2 unlockPosition = Vector2.zero;
    private Vector2 lockedPosition = new Vector2(0f, 15f);

    /// <summary>
    /// Hiding also clears isEnabled, so hidden slots are never treated as unlocked.
    /// </summary>
    public void SetActiveGameObject(bool value)
    {
        this.gameObject.SetActive(value);
        isEnabled = value;
    }

    public void SetData(string propId, bool status)
    {
        SetActiveGameObject(true);
        iconId = propId;
        isEnabled = status;

        if (status)
        {
            // Unlocked props show their own icon, centred, with no level label.
            CSpriteRespository propIcon = DPropMaster.GetPropIcon(iconId);
            propIcon.ApplySpriteRepository(ref iconImage);
            iconRectTransform.anchoredPosition = unlockPosition;
            levelText.enabled = false;
        }
        else
        {
            CSpriteRespository propIcon = DPropMaster.GetPropIcon("disabled");
            propIcon.ApplySpriteRepository(ref iconImage);

            // Locked props show the shared "disabled" icon. When an unlock level is known, the
            // icon moves to (0, 15) and "Lv.N" is shown; −1 means no level, so there is no label
            // and no offset.
            int level = DPlayerProp.GetPropLevel(propId);
            if (level != -1)
            {
                iconRectTransform.anchoredPosition = lockedPosition;
                levelText.enabled = true;
                levelText.text = string.Format("Lv.{0}", level);
            }
            else
            {
                iconRectTransform.anchoredPosition = unlockPosition;
                levelText.enabled = false;
            }
        }
    }

    public void SetDisplayProp(bool status)
    {
        if (status)
        {
            // Enlarges the slot under the snapped position by 1.2× and swaps in the active circle
            // sprite.
            transform.localScale = 1.2f * Vector3.one;
            circleImage.sprite = CConst.instance.propCircleActive;
        }
        else
        {
            transform.localScale = Vector3.one;
            circleImage.sprite = CConst.instance.propCircleDefault;
        }
    }

    public void SetDisplayMark(bool status)
    {
        markImage.enabled = status;
    }

    public void PointerDownHandler(BaseEventData data)
    {
        circleImage.color = CConst.instance.whiteDisabled;
        iconImage.color = CConst.instance.whiteDisabled;
    }

    public void PointerUpHandler(BaseEventData data)
    {
        circleImage.color = CConst.instance.whiteEnabled;
        iconImage.color = CConst.instance.whiteEnabled;

        PointerEventData pointerData = (PointerEventData)data;
        /* Cancel pointerUp event when dragging */
        if (isDragging || pointerData.IsScrolling())
        {
            return;
        }

        /* Play sound effect */
        CSound.instance.PlaySfx("Button-Click");

        /* Select this prop element */
        CUIPlayer.instance.SnapContentToItem(index);
        CUIPlayer.instance.SelectProp(index, true);
    }

    public void DragHandler(BaseEventData data)
    {
        isDragging = true;

        /* Move content */
        PointerEventData pointerData = (PointerEventData)data;
        Vector2 delta = pointerData.delta;
        // Vertical movement is dropped so the strip only scrolls horizontally.
        delta.y = 0f;
        CUIPlayer.instance.MoveContentManually(delta);
    }

    public void EndDragHandler(BaseEventData data)
    {
        // Clears the drag flag so the next plain tap selects again, then snaps the strip to the
        // nearest element.
        isDragging = false;
        CUIPlayer.instance.SnapContent();
    }
}
