/*
 * Shows a popup for a newly unlocked prop, and can equip it. SetProp must store the id and type
 * first, since InitializePropPopup and the buttons read them. Showing dims the screen, pauses
 * pending bonus processing, fills icon and description, and plays the show animation. Both buttons
 * pop the menu. HidePropPopup switches the player panel to the prop's tab and continues the menu
 * stack.
 */
using UnityEngine;
using UnityEngine.UI;

public class CUIPropPopup : MonoBehaviour
{
    public GameObject propPopup;
    public Animator propAnimator;

    /* Prop popup related components */
    public Text popupTitle;
    public string propId;
    public string propType;
    public Image rewardImage;
    public Image equipButtonImage;
    public Text equipButtonText;
    public Image laterButtonImage;
    public Text laterButtonText;
    public Text rewardDesc;

    public void ShowPropPopup()
    {
        CConst.instance.popupBlackbox.SetActive(true);
        CBonus.instance.StopProcessingPendingBonus();

        propPopup.SetActive(true);
        InitializePropPopup();
        propAnimator.Play("Prop-Popup");
    }

    public void SetProp(string id, string type)
    {
        propId = id;
        propType = type;
    }

    public void InitializePropPopup()
    {
        // Button and title labels are localized only the first time, guarded by the localization
        // flag; later shows reuse them.
        if (!CLocalization.instance.CheckHasLocalized(321000))
        {
            popupTitle.text =
                CLocalization.instance.GetStringWithID(321000001);
            equipButtonText.text =
                CLocalization.instance.GetStringWithID(321000002);
            laterButtonText.text =
                CLocalization.instance.GetStringWithID(321000003);
            CLocalization.instance.SetHasLocalized(321000);
        }

        // The icon and description come from propId, so SetProp has to be called before the popup
        // is shown.
        CSpriteRespository propIcon = DPropMaster.GetPropIcon(propId);
        propIcon.ApplySpriteRepository(ref rewardImage);

        rewardDesc.text = CLocalization.instance.GetStringWithID(
            DPropMaster.propTable[new CPropKey(propId)].desc);
    }

    public void EquipButtonPointerDown()
    {
        equipButtonImage.color = CConst.instance.whiteDisabled;
    }

    public void EquipButtonClicked()
    {
        CSound.instance.PlaySfx("Button-Click");
        // Equipping has to come before SnapContentToActiveProp, which reads the equipped id to
        // find the slot to centre. The strip is only re-centred when the player panel shows this
        // prop's type.
        CProps.instance.ChangeProp(propType, propId);

        /* 현재 보이는 프로퍼티 타입과 비교 */
        if (propType == CUIPlayer.instance.GetActiveTabType())
        {
            CUIPlayer.instance.SnapContentToActiveProp();
        }

        CUIMenu.instance.PopMenu();

        // The button color is restored after the menu pop, undoing the tint from
        // EquipButtonPointerDown.
        equipButtonImage.color = CConst.instance.whiteEnabled;
    }

    public void LaterButtonPointerDown()
    {
        laterButtonImage.color = CConst.instance.whiteDisabled;
    }

    public void LaterButtonClicked()
    {
        CSound.instance.PlaySfx("Button-Click");
        CUIMenu.instance.PopMenu();

        // The button color is restored after the menu pop, undoing the tint from
        // LaterButtonPointerDown.
        laterButtonImage.color = CConst.instance.whiteEnabled;
    }

    public void PlayHideAnim()
    {
        propAnimator.Play("Prop-Hide");
    }

    public void HidePropPopup()
    {
        /* Hide Popup */
        propPopup.SetActive(false);
        
        /* 초기화 순서에 따라 위치 잡기 */
        CUIPlayer.instance.SetActivePropTabByType(propType);

        /* Check stack */
        CUIMenu.instance.ProcessingStackMenu();
    }
}
