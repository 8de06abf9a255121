/*
 * Drives the bottom tab bar and its sliding panel. Start wires tabs 0 to 4 to their screens'
 * refresh, analytics and notification callbacks. Clicking another tab runs the old tab's hooks,
 * swaps the content and tab sprites, refreshes, marks notifications seen and animates the icons.
 * Clicking the current tab slides the panel between visibleY and hiddenY. animState and
 * tabAnimRunning report running animations to other code, and notification icons are rechecked
 * every half second.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class CUIBot : MonoBehaviour
{
	public static CUIBot instance = null;

	public CUIBotTab[] tabs;
	public CUIBotContent[] contents;
	public RectTransform panelRectTransform;
	public float visibleY;
	public float hiddenY;
	public float animDuration = 0.25f;
	public float tabAnimDuration = 0.2f;

	public Image menuButtonImage;
	public GameObject menuNotifIcon;
	public Text missionText;
	public Animator missionAnimator;

	private int currentTab = 0;
	private int visibleState = CGameVisibilityType.Visible;
	private int animState = 0;
	private int tabAnimRunning = 0;
	private bool menuButtonEnabled = true;
	private bool navigationEnabled = true;
	private bool[] tabEnabled;
	private Vector3 activeIconScale = Vector3.one * 1.2f;

	void Awake()
	{
		if (instance == null)
		{
			instance = this;
			// Every tab starts enabled. Start indexes contents by tab, so contents must be at
			// least as long as tabs.
			tabEnabled = new bool[tabs.Length];
			for (int i = 0; i < tabs.Length; ++i)
			{
				tabEnabled[i] = true;
			}
		}
	}

	void Start()
	{
		// Tabs are wired by position, so the tab array order must match these screens. Tabs 0, 3
		// and 4 get no notification check.
		tabs[0].refreshMethod = CUIPlayer.instance.UpdateAllDisplay;
		tabs[0].analyticMethod = CPlayer.instance.SendAnalyticData;
		tabs[1].refreshMethod = CUIViewer.instance.UpdateAllDisplay;
		tabs[1].analyticMethod = CViewerList.instance.SendAnalyticData;
		tabs[1].checkTabNotifMethod = CViewerList.instance.CheckViewerCondition;
		tabs[1].updateTabNotifSeen = CViewerList.instance.UpdateViewerNotifSeen;
		tabs[2].refreshMethod = CUISouvenir.instance.UpdateAllDisplay;
		tabs[2].analyticMethod = CSouvenirList.instance.SendAnalyticData;
		tabs[2].checkTabNotifMethod = CSouvenirList.instance.CheckSouvenirCondition;
		tabs[2].updateTabNotifSeen = CSouvenirList.instance.UpdateSouvenirNotifSeen;
		tabs[3].refreshMethod = CUITravel.instance.UpdateAllDisplay;
		tabs[3].analyticMethod = CMerchandise.instance.SendAnalyticData;
		tabs[4].refreshMethod = CUIShop.instance.UpdateAllDisplay;
		tabs[4].analyticMethod = CShop.instance.SendAnalyticData;

		for (int i = 0; i < tabs.Length; ++i)
		{
			contents[i].SetActive(i == currentTab);
			SetTabDisplay(i, i == currentTab);
		}
		tabs[currentTab].icon.transform.localScale = activeIconScale;

		RefreshContent();
		UpdateMissionDisplay(false);
		// Notification icons refresh every half second, starting at once.
		InvokeRepeating("RefreshNotificationIcon", 0f, 0.5f);
	}

	public int GetCurrentTab()
	{
		return currentTab;
	}

	public int GetVisibleState()
	{
		return visibleState;
	}

	public int GetUIBotAnimState()
	{
		return animState;
	}

	public int GetUIBotTabAnimRunning()
	{
		return tabAnimRunning;
	}

	public void TabPointerDown(int index)
	{
		// A pressed tab is dimmed. TabClicked restores its color when the tab is enabled.
		tabs[index].icon.color = CConst.instance.whiteDisabled;
	}

	public void TabClicked(int index)
	{
		if (!tabEnabled[index])
			return;

		tabs[index].icon.color = CConst.instance.whiteEnabled;
		// With navigation locked, the pressed color is still restored before the click is ignored.
		if (!navigationEnabled)
			return;

		CSound.instance.PlaySfx("Button-Click");
		// Clicking the current tab toggles the panel. Clicking another tab switches to it and, if
		// the panel is hidden, also starts sliding it open; that request is ignored while a slide
		// runs.
		if (index == currentTab)
		{
			StartUIBotAnimation();
			return;
		}

		ChangeTab(index);
		if (visibleState != CGameVisibilityType.Visible)
		{
			StartUIBotAnimation();
		}
	}

	private void ChangeTab(int index)
	{
		int oldTab = currentTab;
		if (tabs[oldTab].preChangeMethod != null)
			tabs[oldTab].preChangeMethod();
		if (tabs[oldTab].analyticMethod != null)
			tabs[oldTab].analyticMethod();

		contents[oldTab].SetActive(false);
		SetTabDisplay(oldTab, false);
		currentTab = index;
		SetTabDisplay(index, true);
		// New content is activated only when the panel is visible, and a later slide-open
		// activates it.
		contents[index].SetActive(visibleState == CGameVisibilityType.Visible);

		RefreshContent();
		// A tab is marked seen only when it reports a pending notification and has a seen handler.
		if (tabs[index].checkTabNotifMethod != null && tabs[index].checkTabNotifMethod() && tabs[index].updateTabNotifSeen != null)
			tabs[index].updateTabNotifSeen();
		UpdateNotificationIcon(index);

		if (tabs[index].postChangeMethod != null)
			tabs[index].postChangeMethod();

		StartCoroutine(TabAnimation(oldTab, index));
	}

	private void SetTabDisplay(int index, bool isActive)
	{
		Sprite background;
		// The first and last tabs use the left and right end sprites, and every other tab uses the
		// middle ones.
		if (index == 0)
			background = isActive ? CConst.instance.tabLeftActive : CConst.instance.tabLeftInactive;
		else if (index == tabs.Length - 1)
			background = isActive ? CConst.instance.tabRightActive : CConst.instance.tabRightInactive;
		else
			background = isActive ? CConst.instance.tabMidActive : CConst.instance.tabMidInactive;

		tabs[index].background.sprite = background;
	}

	private IEnumerator TabAnimation(int oldTab, int newTab)
	{
		tabAnimRunning = 1;
		float tick = 0f;
		while (tick < tabAnimDuration)
		{
			tabs[oldTab].icon.transform.localScale = Vector3.Lerp(activeIconScale, Vector3.one, tick / tabAnimDuration);
			tabs[newTab].icon.transform.localScale = Vector3.Lerp(Vector3.one, activeIconScale, tick / tabAnimDuration);
			tick += Time.deltaTime;
			yield return CConst.instance.waitForEndofFrame;
		}

		tabs[oldTab].icon.transform.localScale = Vector3.one;
		tabs[newTab].icon.transform.localScale = activeIconScale;
		tabAnimRunning = 0;
	}

	public void StartUIBotAnimation()
	{
		// A slide already in progress ignores new requests.
		if (animState != 0)
			return;

		StartCoroutine(UIBotAnimation(visibleState == CGameVisibilityType.Visible ? CGameVisibilityType.Hidden : CGameVisibilityType.Visible));
	}

	private IEnumerator UIBotAnimation(int targetState)
	{
		animState = 1;
		// Content is activated before sliding in and deactivated only after sliding out, so it
		// stays shown during the whole slide.
		if (targetState == CGameVisibilityType.Visible)
			contents[currentTab].SetActive(true);

		Vector2 position = panelRectTransform.anchoredPosition;
		float startY = position.y;
		float endY = targetState == CGameVisibilityType.Visible ? visibleY : hiddenY;
		float tick = 0f;
		while (tick < animDuration)
		{
			position.y = Mathf.Lerp(startY, endY, tick / animDuration);
			panelRectTransform.anchoredPosition = position;
			tick += Time.deltaTime;
			yield return CConst.instance.waitForEndofFrame;
		}

		position.y = endY;
		panelRectTransform.anchoredPosition = position;
		// visibleState changes only at the end, so during a slide it still reports the starting
		// state.
		visibleState = targetState;
		if (targetState == CGameVisibilityType.Visible)
			RefreshContent();
		else
			contents[currentTab].SetActive(false);

		animState = 0;
	}

	public void RefreshContent()
	{
		if (tabs[currentTab].refreshMethod != null)
			tabs[currentTab].refreshMethod();
	}

	public void EnableUIBotTabAtIndex(int index)
	{
		tabEnabled[index] = true;
		tabs[index].icon.color = CConst.instance.whiteEnabled;
	}

	public void DisableUIBotTabAtIndex(int index)
	{
		// A disabled tab turns transparent and ignores clicks until EnableUIBotTabAtIndex restores
		// it.
		tabEnabled[index] = false;
		tabs[index].icon.color = CConst.instance.whiteTransparent;
	}

	public void UpdateUIBotNavigationEnable(bool value)
	{
		navigationEnabled = value;
	}

	public void UpdateMenuButtonEnable(bool value)
	{
		menuButtonEnabled = value;
		menuButtonImage.color = value ? CConst.instance.whiteEnabled : CConst.instance.whiteTransparent;
	}

	public void MenuButtonClicked()
	{
		if (!menuButtonEnabled)
			return;

		menuButtonImage.color = CConst.instance.whiteEnabled;
		CSound.instance.PlaySfx("Button-Click");
		// Opens the main menu by pushing it on the menu stack and processing the stack.
		CUIMenu.instance.AddStack("Main");
		CUIMenu.instance.ProcessingStackMenu();
	}

	public void UpdateMissionDisplay(bool isAnimate)
	{
		bool missionCompleted = CMission.instance.IsMissionCompleted();
		// No active mission clears the text. A completed mission shows a fixed localized text and
		// plays the completion animation only when isAnimate is true.
		if (CMission.instance.activeMission.missionId == string.Empty)
			missionText.text = string.Empty;
		else
			missionText.text = missionCompleted ? CLocalization.instance.GetStringWithID(312000003) : CMission.instance.GetMissionText();
		if (isAnimate && missionCompleted)
			missionAnimator.Play("Mission-Complete");

		UpdateNotificationIcon(-1);
	}

	void RefreshNotificationIcon()
	{
		UpdateNotificationIcon(-1);
	}

	public void UpdateNotificationIcon(int index)
	{
		// A negative index rechecks every tab plus the menu icon, and a tab index rechecks just
		// that tab.
		for (int i = 0; i < tabs.Length; ++i)
		{
			if (index < 0 || index == i)
				tabs[i].notifIcon.SetActive(tabs[i].checkTabNotifMethod != null && tabs[i].checkTabNotifMethod());
		}

		if (index < 0)
		{
			// The menu icon shows when an achievement notification, a completed mission or a free
			// wheel spin is available.
			menuNotifIcon.SetActive(CAchievement.instance.NotificationAvailableCount() > 0
				|| CMission.instance.IsMissionCompleted()
				|| CWheelSpin.instance.AnyFreeSpin());
		}
	}
}
