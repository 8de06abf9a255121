/*
 * Walks a new player through the opening tutorial steps, read through
 * CTutorial.GetCurrentProgress. It checks dialog typing, the blocking overlay, arrow placement,
 * blocked input and the branch that waits for love. It also checks that the step reward and mask
 * 4118 are applied, and that a restart resumes at a checkpoint without paying the reward again.
 * Taps fire the EventTrigger PointerUp directly, and helpers advance the player to set steps.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class TutorialTests
{
	static CTutorial T { get { return CTutorial.instance; } }

	static void Tap(Host h, GameObject target)
	{
		// Fires only PointerUp on the target's EventTrigger, since the handlers under test listen
		// for it.
		target.GetComponent<EventTrigger>().Fire(EventTriggerType.PointerUp);
		h.Wait(0.1f);
	}

	/* a dialog step on the dim overlay: let it type a little, a tap completes the line, another goes on */
	static void TapThrough(Host h)
	{
		h.Wait(0.3f);
		Tap(h, T.tutorialBlockingObject);
		Tap(h, T.tutorialBlockingObject);
	}

	static GameObject ViewerTab()
	{
		// Tab 1 is the viewer tab. The tutorial guide moves its RectTransform under its own parent
		// while that step is active.
		return CUIBot.instance.tabs[1].tabRectTransform.gameObject;
	}

	/* a new player past the welcome line and the tap upgrade (its prop popup closed), at the viewer tab step */
	static Host ToViewerTabStep()
	{
		Host h = TestGame.StartInGameplay();
		TapThrough(h);
		// A million love points lets the tap-upgrade step pay for UpgradePlayer. PopMenu then
		// closes the popup that the upgrade opens.
		CGame.instance.lovePoint = 1000000d;
		h.Wait(3f);
		h.Do("call CUIPlayer.UpgradePlayer");
		h.Do("call CUIMenu.PopMenu");
		h.Wait(1.5f);
		return h;
	}

	[Fact]
	public void NewPlayerTutorialTypesDialogsTapsOnAndPointsArrows()
	{
		Host h = TestGame.StartInGameplay();
		h.Wait(0.2f);
		Assert.Equal(1002, T.GetCurrentProgress());
		// Mid-typing, the text after the colour tag is the part not yet typed.
		Assert.Contains("Welcome to the stag<color=#FFFFFF>", h.Do("show CTutorialDialog"));
		Assert.True(T.tutorialBlockingObject.activeSelf);
		Assert.True(T.IsShowing());
		Assert.True(CTutorial.instance.tutorialObjectScript.transform.GetChild(0).gameObject.activeSelf);
		h.Do("key Escape");
		// While the tutorial is showing, Escape opens no popup: the stack stays empty.
		Assert.Equal(0, CUIMenu.instance.GetStackCount());

		h.Do("touch 360 640");
		h.Wait(0.5f);
		h.Do("pause");
		h.Do("resume");
		h.Wait(0.5f);
		// Touches during the dialog earn no love, and pausing and resuming keep the same step.
		Assert.Equal(0d, CGame.instance.lovePoint);
		Assert.Contains("earn <color=#FF0000>Love Points</color>.<color=#FFFFFF></color>", h.Do("show CTutorialDialog"));
		Assert.Equal(1002, T.GetCurrentProgress());
		Tap(h, T.tutorialBlockingObject);
		Assert.Equal(1003, T.GetCurrentProgress());
		Assert.False(CTutorial.instance.tutorialObjectScript.transform.GetChild(0).gameObject.activeSelf);
		Assert.False(T.tutorialBlockingObject.activeSelf);

		// Touches repeat, at most 12 times, until the step leaves 1003.
		for (int i = 0; i < 12 && T.GetCurrentProgress() == 1003; i++) h.Do("touch 360 640");
		h.Wait(1.5f);
		Assert.Equal(1004, T.GetCurrentProgress());
		Assert.True(T.tutorialBlockingObject.activeSelf);
		Transform button = CUIPlayer.instance.upgButtonImage.transform;
		RectTransform arrow = T.tutorialGuideScript.tutorialArrowScript.rectTransform;
		Assert.True(arrow.gameObject.activeSelf);
		Assert.Same(T.tutorialGuideScript.newParent, button.parent);
		// The arrow sits at the upgrade button's x times 100, and 60 to 100 units above its y.
		Assert.Equal(button.position.x * 100f, arrow.anchoredPosition.x, 1);
		Assert.InRange(arrow.anchoredPosition.y - button.position.y * 100f, 60f, 100f);
	}

	[Fact]
	public void ConditionBranchActionAndMaskFollowThePlayer()
	{
		Host h = TestGame.StartInGameplay();
		TapThrough(h);
		CGame.instance.lovePoint = 1000000d;
		h.Wait(3f);
		Assert.Equal(1004, T.GetCurrentProgress());
		h.Do("call CUIBot.TabClicked 1");
		// During step 1004 a click on the viewer tab is ignored, so the tab stays 0. Mask 4118
		// keeps the free-spin image disabled.
		Assert.Equal(0, CUIBot.instance.GetCurrentTab());
		Assert.True(T.GetMaskValueDictionary(4118));
		Assert.Equal(CConst.instance.whiteDisabled, CWheelSpin.instance.uiFreeSpinScript.freeSpinImage.color);
		Assert.NotEqual(CConst.instance.whiteEnabled, CWheelSpin.instance.uiFreeSpinScript.freeSpinImage.color);

		h.Do("call CUIPlayer.UpgradePlayer");
		h.Do("call CUIMenu.PopMenu");
		h.Wait(1.5f);
		Assert.Equal(1006, T.GetCurrentProgress());
		Assert.Same(T.tutorialGuideScript.newParent, ViewerTab().transform.parent);
		Tap(h, ViewerTab());
		Assert.Equal(1, CUIBot.instance.GetCurrentTab());
		Assert.NotSame(T.tutorialGuideScript.newParent, ViewerTab().transform.parent);
		Assert.Equal(1009, T.GetCurrentProgress());
		Assert.True(T.GetMaskValueDictionary(4118));

		int gem = CGame.instance.gem;
		TapThrough(h);
		h.Wait(3f);
		Assert.Equal(1011, T.GetCurrentProgress());
		// Finishing step 1009 grants 10 gems and clears mask 4118, which enables the spin image
		// again.
		Assert.Equal(gem + 10, CGame.instance.gem);
		Assert.False(T.GetMaskValueDictionary(4118));
		Assert.Equal(CConst.instance.whiteEnabled, CWheelSpin.instance.uiFreeSpinScript.freeSpinImage.color);
	}

	[Fact]
	public void BranchWaitsForLoveWhenAViewerCannotBeBought()
	{
		Host h = ToViewerTabStep();
		// With no love a viewer cannot be bought. The branch then waits at 1008 with no dialog
		// showing, and moves on only once love is added.
		CGame.instance.lovePoint = 0d;
		Tap(h, ViewerTab());
		h.Wait(1.5f);
		Assert.Equal(1008, T.GetCurrentProgress());
		Assert.False(T.IsShowing());
		h.Wait(1f);
		Assert.Equal(1008, T.GetCurrentProgress());
		CGame.instance.lovePoint = 1000000d;
		h.Wait(0.2f);
		Assert.Equal(1009, T.GetCurrentProgress());
	}

	[Fact]
	public void RestartResumesAtCheckpointAndFinishedTutorialStaysDone()
	{
		Host h = ToViewerTabStep();
		// Saved because ToViewerTabStep made its own folder, which the restarts must reuse.
		string dir = Application.persistentDataPath;
		Tap(h, ViewerTab());
		TapThrough(h);
		h.Wait(3f);
		Assert.Equal(1011, T.GetCurrentProgress());
		int gem = CGame.instance.gem;
		h.Do("quit");

		h = TestGame.StartInGameplay(dir);
		h.Wait(1.5f);
		// The restart resumes at the 1006 checkpoint. Replaying the step leaves the gems
		// unchanged, so the reward is not granted twice.
		Assert.Equal(1006, T.GetCurrentProgress());
		Assert.Contains("The <color=#FF0000>Viewer</color> tab", h.Do("show CTutorialDialog"));
		Tap(h, ViewerTab());
		TapThrough(h);
		h.Wait(3f);
		Assert.Equal(gem, CGame.instance.gem);
		TapThrough(h);
		Assert.True(T.IsTutorialGroupFinished(100));
		Assert.False(T.IsShowing());
		Assert.False(T.tutorialBlockingObject.activeSelf);
		h.Do("quit");

		h = TestGame.StartInGameplay(dir);
		h.Wait(1f);
		Assert.True(T.IsTutorialGroupFinished(100));
		Assert.False(T.IsShowing());
		Assert.False(T.tutorialDialogScript.dialogGameobject.activeSelf);
		Assert.False(T.GetMaskValueDictionary(4118));
		Assert.Equal(gem, CGame.instance.gem);
	}
}
