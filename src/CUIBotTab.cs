/*
 * Holds serializable inspector data for a bottom tab bar: each content area has a camera and a
 * raycaster, and each tab has its visuals and callback hooks.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class CUIBotContent
{
    public Camera contentCamera;
    public RectTransform contentRectTransform;
    public GraphicRaycaster contentRaycaster;

    /// <summary>
    /// Toggles the camera object and input raycasting together, so a hidden content area no longer
    /// renders or receives clicks.
    /// </summary>
    public void SetActive(bool status)
    {
        contentCamera.gameObject.SetActive(status);
        contentRaycaster.enabled = status;
    }
}

[System.Serializable]
public class CUIBotTab
{
    public RectTransform tabRectTransform;
    public Image background;
    public Image icon;
    public GameObject notifIcon;

    public SendAnalyticTabData analyticMethod;
    public RefreshTabContent refreshMethod;
    public PreChangeMethod preChangeMethod;
    public PostChangeMethod postChangeMethod;
    public CheckTabNotif checkTabNotifMethod;
    public UpdateTabNotifSeen updateTabNotifSeen;
}
