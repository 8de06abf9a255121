/*
 * Runs a step-by-step tutorial from master data. Each step id is looked up in DTutorialMaster, and
 * ShowTutorial displays its dialog, object, guide and blocking overlay. It then sets up how the
 * step advances: a pointer-up handler, a condition polled each frame in Update, an immediate
 * branch check, or a custom action. GoToNextProgress and GoToBranchNextProgress move to the next
 * step id. A next id of 0 ends the group, and DetermineGroup then picks the smallest unfinished
 * group. Per-group progress lives in tutorialDict, which LoadData restores in Awake before Start
 * shows the first step, and which SaveData and the cloud methods write out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// One copy is kept in instance. A later copy's Awake skips all setup, so only the first one loads
/// data and caches the blocking image.
/// </summary>
public class CTutorial : MonoBehaviour, IPermanentData {
	// SINGLETON
	public static CTutorial instance = null;
	public enum TUTORIAL { SHOW_JOB_OFFER = 4119 }

	/// <summary>
	/// Progress per tutorial group, keyed by group number. LoadData and InitData replace it as a
	/// whole, LoadCloudData overwrites single entries, and SaveData serializes it.
	/// </summary>
	private Dictionary<int, CTutorialProgress> tutorialDict = new Dictionary<int, CTutorialProgress>();
	/// <summary>
	/// Unfinished groups that DetermineGroup may still start. Each DetermineGroup call removes the
	/// smallest one, so a group is picked at most once until the list is rebuilt by LoadData,
	/// InitData or ReinitUncompletedTutorialGroup.
	/// </summary>
	private List<int> uncompletedTutorialGroups = new List<int>();

	/// <summary>
	/// Step id now on screen; 0 together with currentGroup 0 means no tutorial is active.
	/// </summary>
	private int currentProgress;
	private int currentGroup;
	/// <summary>
	/// Master row for currentProgress, read by Update, IsShowing, DelegateDialogFunction and the
	/// pointer-up handler.
	/// </summary>
	private CTutorialMasterValue currentMasterValue;

	/// <summary>
	/// Last step passed to ShowTutorial, so the next ShowTutorial can tear down what it showed.
	/// </summary>
	private int prevProgress;
	/// <summary>
	/// Copied from the current master row. A value of 0 makes the matching GoTo method end the
	/// group instead of moving to another step.
	/// </summary>
	private int nextProgress;
	private int branchNextProgress;

	private Dictionary<int, CTutorialGuideReclaim> tutorialGuideReclaimDict;
	public CTutorialDialog tutorialDialogScript;
	public CTutorialObject tutorialObjectScript;
	public CTutorialGuide tutorialGuideScript;
	/// <summary>
	/// Object returned by the last ShowTutorialGuide call; continueMethod 10 attaches the
	/// pointer-up handler to it.
	/// </summary>
	private GameObject guideGameobject;
	public CTutorialMaskObject tutorialMaskObjectScript;

	public GameObject tutorialBlockingObject;
	private Image tutorialBlockingImage;

	/// <summary>
	/// A single shared PointerUp entry. Register and Unregister add and remove this same instance,
	/// so removal by reference finds it.
	/// </summary>
	private EventTrigger.Entry nextStepCaller;

	private string checkConditionType = string.Empty;
	private double checkConditionValue = 0f;
	/// <summary>
	/// Per-condition scratch value. Several cases treat 0 as "not sampled yet" and fill it on the
	/// first polled frame, while "delay" uses it as an elapsed-time counter.
	/// </summary>
	private double checkCurrentValue = 0f;

	private Coroutine checkConditionCoroutine;
	private bool monoHasStarted = false;
	private bool isCheckingCondition = false;
	/// <summary>
	/// Set on one frame by the polling switch. Update advances on the following frame, so a met
	/// condition always costs one extra frame.
	/// </summary>
	private bool conditionFullfilled = false;

	private int nextMaskProgress = int.MaxValue;
	/// <summary>
	/// Mask ids still masked; ProcessMaskObjectTutorial rechecks them on every ShowTutorial.
	/// </summary>
	private Queue<int> maskIdQueue = new Queue<int>();

	/// <summary>
	/// SaveData returns early until this is true, so a save before LoadData cannot overwrite the
	/// file with empty progress.
	/// </summary>
	private bool isPermanentDataLoaded = false;
	private string filename = "Tutorial.dat";

	/// <summary>
	/// Serializable wrapper written by BinaryFormatter. Every type in the dictionary, including
	/// CTutorialProgress, must also be serializable for Serialize to succeed.
	/// </summary>
	[Serializable]
	private class CTutorialDataHandler {
		public Dictionary<int, CTutorialProgress> tutorialDict = new Dictionary<int, CTutorialProgress>();
	}


    /// <summary>
    /// Data is loaded and the shared event entry is created here, before Start, so Start's mask
    /// setup and any RegisterNextProgressEvent call have what they need.
    /// </summary>
    private void Awake() {
		if (instance == null) {
			instance = this;

			// init tutorial data
			LoadData();	
			
			// create next progress event
			CreateNextProgressEvent();

			// init tutorial blocking
			tutorialBlockingImage = tutorialBlockingObject.GetComponent<Image>();
		}
	}

	/// <summary>
	/// Masks are set from the loaded progress before a group is chosen. A step is shown only when
	/// DetermineGroup found an unfinished group.
	/// </summary>
	private void Start() {
		// initialize tutorial mask object
		InitializeMaskObjectTutorial();

		// Initialize tutorial
		DetermineGroup();
		if (currentGroup != 0 && currentProgress != 0) {
			ShowTutorial();
		}

		monoHasStarted = true;
	}

	public bool GetMonoHasStarted() {
		return monoHasStarted;
	}

	/// <summary>
	/// On resume, the unfinished list is rebuilt and the smallest unfinished group is chosen again.
	/// If that group differs from the one showing, both groups are rewound to their checkpoints and
	/// the new group is shown. If it is the same group, the in-memory step is kept over the value
	/// DetermineGroup copied from tutorialDict.
	/// </summary>
	private void OnApplicationPause(bool paused) {
		if (!paused) {
			int prev = currentGroup;
			int savedProgress = currentProgress;
			ReinitUncompletedTutorialGroup();
			DetermineGroup();

			if (currentGroup != 0) {
				if (prev != currentGroup) {
					if (prev != 0) {
						tutorialDict[prev].RewindToCheckpoint();
					}
					tutorialDict[currentGroup].RewindToCheckpoint();
					currentProgress = tutorialDict[currentGroup].currentProgress;
					ShowTutorial();
				} else {
					currentProgress = savedProgress;
				}
			}
		}
	}

	/// <summary>
	/// Unknown groups count as unfinished; a known group needs both hasStart and hasEnd set.
	/// </summary>
	public bool IsTutorialGroupFinished(int group) {
		if (!tutorialDict.ContainsKey(group)) {
			return false;
		}

		CTutorialProgress tutorialProgress = tutorialDict[group];
		return (tutorialProgress.hasStart && tutorialProgress.hasEnd);
	}

	public int GetCurrentGroup() {
		return currentGroup;
	}

	public int GetCurrentProgress() {
		return currentProgress;
	}

	/// <summary>
	/// Adds fresh progress for master groups missing from tutorialDict. Groups present in
	/// tutorialDict but absent from the master list are never added to the unfinished list.
	/// </summary>
	private void ReinitUncompletedTutorialGroup() {
		uncompletedTutorialGroups.Clear();
		int[] tutorialGroups = DTutorialMaster.GetTutorialGroup();
		for (int i = 0; i < tutorialGroups.Length; i++) {
			if (!tutorialDict.ContainsKey(tutorialGroups[i])) {
				CTutorialProgress newTutorial = new CTutorialProgress(tutorialGroups[i]);
				tutorialDict.Add(tutorialGroups[i], newTutorial);
			}

			if (!tutorialDict[tutorialGroups[i]].hasEnd) {
				uncompletedTutorialGroups.Add(tutorialGroups[i]);
			}
		}
	}

	public bool IsInTutorial() {
		return (currentProgress != 0 && currentGroup != 0);
	}

	// procedures
	private void ShowTutorialDialog(int dialogId) {
		tutorialDialogScript.ShowTutorialDialog(dialogId);
	}

	private void HideTutorialDialog() {
		tutorialDialogScript.HideTutorialDialog();
	}

	private void ShowTutorialObject(int objectId) {
		tutorialObjectScript.ShowTutorialObject(objectId);
	}

	private void HideTutorialObject(int objectId) {
		tutorialObjectScript.HideTutorialObject(objectId);
	}

	/// <summary>
	/// The returned object is kept so continueMethod 10 can register the pointer-up handler on it.
	/// </summary>
	private void ShowTutorialGuide(int guideId) {
		guideGameobject = tutorialGuideScript.ShowTutorialGuide(guideId);
	}

	private void HideTutorialGuide(int guideId) {
		tutorialGuideScript.HideTutorialGuide(guideId);
	}

	/// <summary>
	/// Resetting checkCurrentValue to 0 makes the lazily sampled cases take a new baseline, and
	/// restarts "delay" from zero.
	/// </summary>
	private void RegisterCheckCondition(string type, double value) {
		isCheckingCondition = true;
		conditionFullfilled = false;

		checkConditionType = type;
		checkConditionValue = value;
		checkCurrentValue = 0f;
	}

	private void UnregisterCheckCondition() {
		isCheckingCondition = false;
		conditionFullfilled = false;
	}

	/// <summary>
	/// Does two jobs each frame: it fast-completes the dialog on a new touch for continueMethod 21,
	/// and it polls the registered condition.
	/// </summary>
	private void Update() {
		if (currentMasterValue != null) {
			// is Tap
			if (currentMasterValue.continueMethod == 21) {
				bool isTouched = false;
	            for (int i = 0, finger_count = Input.touchCount; i < finger_count; i++) {
	                Touch t = Input.touches[i];
	                // Only a touch in its Began phase counts, so holding a finger down triggers at
	                // most once.
	                if (t.phase == TouchPhase.Began) {
	                    isTouched = true;
	                    break;
	                }
	            } 

	            if (isTouched) {
	            	if (!tutorialDialogScript.HasCompleted()) {
		            	tutorialDialogScript.SetAutoComplete();
		            }
	            }
            }
        }

		// is checking condition
		if (isCheckingCondition) {
			if (!conditionFullfilled) {
				// do checking
				if (!CPlayer.instance.GetRunTravelAnimationState()) {
					switch (checkConditionType) {
	                    case "superstar-level": {
	                    	conditionFullfilled = (CSuperstar.instance.currSuperstarLevel >= checkConditionValue);
	                    	break;
	                    }
	                    case "uibot-anim-state": {
	                    	conditionFullfilled = (CUIBot.instance.GetUIBotAnimState() == checkConditionValue);
	                    	break;
	                    }
	                    case "uibottab-anim-state": {
	                    	conditionFullfilled = (CUIBot.instance.GetUIBotTabAnimRunning() == checkConditionValue);
	                    	break;
	                    }
	                    case "canbuy-tap": {
	                    	// Evaluated only when the upgrade price is above 0. For example, a
	                    	// price of 100 with value 50 needs lovePoint of at least 150.
	                    	if (CPlayer.instance.GetCheckUpgradeTapPrice() > 0) {
	                    		conditionFullfilled = CGame.instance.lovePoint >= (CPlayer.instance.GetCheckUpgradeTapPrice() + checkConditionValue);
	                    	}
	                    	break;	
	                    }
	                    case "canbuy-viewer": {
	                    	// The price of the next "Mouse" viewer (index + 1) is read once and
	                    	// cached. If that price is 0, it is read again every frame.
	                    	if (checkCurrentValue == 0) {
	                    		int viewerIndex = CViewerList.instance.viewerList["Mouse"];
	                    		CViewerValue currentViewer = DViewer.viewerTable[new CViewerKey("Mouse", viewerIndex + 1)];
	                    		checkCurrentValue = currentViewer.price;
	                    	}
	                    	conditionFullfilled = CGame.instance.lovePoint >= checkCurrentValue;
	                    	break;
	                    }
	                    case "canbuy-souvenir": {
	                    	if (checkCurrentValue == 0) {
	                    		int souvenirIndex = CSouvenirList.instance.souvenirList["Cheese"];
	                    		CSouvenirValue currentSouvenir = DSouvenir.souvenirTable[new CSouvenirKey("Cheese", souvenirIndex + 1)];
	                    		checkCurrentValue = currentSouvenir.price;
	                    	}
	                    	conditionFullfilled = CGame.instance.lovePoint >= checkCurrentValue;
	                    	break;
	                    }
	                    case "canbuy-merchandise": {
	                    	double currentPrice = CMerchandise.instance.GetMerchandiseRevealPrice();
							conditionFullfilled = (CMerchandise.instance.merchandisePoint >= currentPrice);
	                    	break;
	                    }
	                    case "cancollect-lovebottle": {
	                    	conditionFullfilled = CLoveBottle.instance.IsReadyToCollect();
	                    	break;
	                    }
	                    case "cancollect-mission": {
	                    	conditionFullfilled = CMission.instance.IsMissionCompleted();
	                    	break;
	                    }
	                    case "have-IP-onawake": {
	                    	conditionFullfilled = CMerchandise.instance.HaveMerchandisePointOnAwake();
	                    	conditionFullfilled = conditionFullfilled && !CPlayer.instance.GetRunTravelAnimationState();
	                    	break;
	                    }
	                    case "can-travel": {
	                    	// The required level comes from location requirement key 1 and is
	                    	// cached on the first polled frame.
	                    	if (checkCurrentValue == 0) {
	                    		checkCurrentValue = DLocationReq.locationReqTable[new CLocationReqKey(1)].reqLevel;
	                    	}
	                    	conditionFullfilled = CPlayer.instance.level >= checkCurrentValue;
	                    	break;
	                    }
	                    case "tutorialbonus-chat": {
	                    	conditionFullfilled = (CBonus.instance.chatBonusList["Booming Topic"] <= 0);
	                    	break;
	                    }
	                    case "tutorialbonus-shop": {
	                    	conditionFullfilled = (CBonus.instance.perkBonusList["perks05"] <= 0);
	                    	break;
	                    }
	                    case "uimenu-popup": {
	                    	// With value 0, this holds only when the menu stack is empty.
	                    	conditionFullfilled = (CUIMenu.instance.GetStackCount() <= checkConditionValue);
	                    	break;
	                    }
	                    case "merchpopup-crafted": {
	                    	conditionFullfilled = (CUIMenu.instance.uiMerchandiseScript.GetHasCrafted());
	                    	break;
	                    }
	                    case "uishop-scroll-promo": {
	                    	conditionFullfilled = (CUIShop.instance.IsScrollingToPromoItem() == checkConditionValue);
	                    	break;
	                    }
	                    case "havebought-tap": {
	                    	// Uses the level at the first polled frame as a baseline. With value 1
	                    	// and a baseline of 5, the condition holds once the level reaches 6.
	                    	if (checkCurrentValue == 0) {
	                    		checkCurrentValue = CPlayer.instance.level;
	                    	}
	                    	conditionFullfilled = (CPlayer.instance.level - checkCurrentValue) >= ((int) checkConditionValue);
	                    	break;
	                    }
	                    case "havebought-viewer": {
	                    	// Same baseline scheme as "havebought-tap", but it counts viewers.
	                    	if (checkCurrentValue == 0) {
	                    		checkCurrentValue = CViewerList.instance.GetViewerCount();
	                    	}
	                    	conditionFullfilled = (CViewerList.instance.GetViewerCount() - checkCurrentValue) >= ((int) checkConditionValue);
	                    	break;
	                    }
	                    case "delay": {
	                    	// The check runs before the time is added. With value 0.5 and frames
	                    	// of 0.2 s, the checks see 0, 0.2, 0.4 and 0.6, so the condition is
	                    	// met on the fourth frame and the step advances on the fifth.
	                    	conditionFullfilled = (checkCurrentValue >= checkConditionValue);
	                    	checkCurrentValue += Time.deltaTime;
	                    	break;
	                    }
				    }
				}
			} else {
				// process when success
				UnregisterCheckCondition();
				GoToNextProgress();
			}
	    }
    }

    /// <summary>
    /// Decides right away between nextProgress and branchNextProgress. A type not listed calls
    /// neither, so the step stays where it is.
    /// </summary>
    private void CheckBranchingTutorial(string type, double value) {
    	checkConditionType = type;
		checkConditionValue = value;

        switch (checkConditionType) {
        	case "player-level-prop": {
        		// Takes the main path when any player prop exists at the current level, and the
        		// branch path otherwise.
        		CPlayerPropValue propAtLevel = DPlayerProp.AnyPropWithLevel(CPlayer.instance.level);
		        if (propAtLevel != null) {
					GoToNextProgress();
				} else {
					GoToBranchNextProgress();
				}
				break;
        	}
        	case "uibot-visible-state": {
        		if (CUIBot.instance.GetVisibleState() == checkConditionValue) {
					GoToNextProgress();
				} else {
					GoToBranchNextProgress();
				}
				break;
        	}
        	case "check-uibot-activetab": {
        		if (CUIBot.instance.GetCurrentTab() == checkConditionValue) {
					GoToNextProgress();
				} else {
					GoToBranchNextProgress();
				}
				break;
        	}
        	case "has-offlineearning" : {
        		if (CLoveBottle.instance.HasOfflineEarning()) {
					GoToNextProgress();
				} else {
					GoToBranchNextProgress();
				}
				break;
        	}
        	case "canbuy-viewer": {
                // Reads the live price of the next "Mouse" viewer each time, with no caching as in
                // the polled variant.
                int viewerIndex = CViewerList.instance.viewerList["Mouse"];
        		CViewerValue currentViewer = DViewer.viewerTable[new CViewerKey("Mouse", viewerIndex + 1)];
				if (CGame.instance.lovePoint >= currentViewer.price) {
					GoToNextProgress();
				} else {
					GoToBranchNextProgress();
				}
				break;
        	}
        	case "does-not-own-merchandise": {
        		if (!CMerchandise.instance.IsOwnMerchandise()) {
					GoToNextProgress();
				} else {
					GoToBranchNextProgress();
				}
				break;
        	}
		}
    }

    /// <summary>
    /// Runs one side effect, then advances to nextProgress. "skip-tutorial" returns early because
    /// it has already switched group.
    /// </summary>
    private void DoCustomActionTutorial(string type, double value) {
    	checkConditionType = type;
		checkConditionValue = value;

        switch (checkConditionType) {
        	case "uibot-visible-action": {
				// Starts the animation only when the visible state differs from the value, so the
				// bot ends up in the requested state.
				if (CUIBot.instance.GetVisibleState() != value) {
					CUIBot.instance.StartUIBotAnimation();
				}
				break;
        	}
        	case "give-gem": {
				// ShowTutorial raises maxProgress before this runs, so "<=" holds only when this
				// step is the farthest one reached. That case grants the full amount. When an
				// earlier step is replayed after a rewind, gems are only topped up: with value 50
				// and 20 gems, a pending bonus of 30 is added.
				if (tutorialDict[currentGroup].maxProgress <= currentProgress) {
					CBonus.instance.AddPendingBonus("tutorial", "tutorial", "gem+", ((int) value));
				}
				else {
					if (CGame.instance.gem < ((int) value)) {
						CBonus.instance.AddPendingBonus("tutorial", "tutorial", "gem+", ((int) value) - CGame.instance.gem);
					}
				}
				CBonus.instance.StartProcessPendingBonus();
				break;
        	}
        	case "give-gem-chat": {
				int minGem = CChat.instance.GetChatGemCost();
				// Uses the same first-visit or replay split as "give-gem", with the chat gem cost
				// as the amount; on replay it only acts when gems are below that cost.
				if (tutorialDict[currentGroup].maxProgress <= currentProgress) {
					CGame.instance.UpdateGemValue(minGem);
				}
				else {
					if (CGame.instance.gem < minGem) {
						CGame.instance.UpdateGemValue(minGem);
					}
				}
				break;
        	}
        	case "give-gem-shop": {
				int minGem = CShop.instance.GetTutorialPromoGemCost();
				if (tutorialDict[currentGroup].maxProgress <= currentProgress) {
					CGame.instance.UpdateGemValue(minGem);
				}
				else {
					if (CGame.instance.gem < minGem) {
						CGame.instance.UpdateGemValue(minGem);
					}
				}
				break;
        	}
        	case "generate-chat": {
				CChat.instance.GenerateTutorialChat();
				break;
        	}
        	case "generate-mission": {
				CMission.instance.GenerateMission("Mission1", 0);
				break;
        	}
        	case "generate-promo": {
				CShop.instance.GenerateTutorialPromo();				
				break;
        	}
        	case "uilovebottle-visible": {
        		CLoveBottle.instance.SetUILoveBottleVisibility(value > 0);
				break;
        	}
        	case "uichat-visible": {
				CChat.instance.UpdateChatIconVisibility(value > 0);
				break;
        	}
        	case "uioffer-visible": {
				CJobOffer.instance.UpdateOfferIconVisibility(value > 0);
				break;
        	}
        	case "uispin-visible": {
				CWheelSpin.instance.UpdateSpinIconVisibility(value > 0);
				break;
        	}
        	case "uibotmenu-enable": {
				CUIBot.instance.UpdateMenuButtonEnable(value > 0);
				break;
        	}
        	case "uibotnav-enable":
            {
                CUIBot.instance.UpdateUIBotNavigationEnable(value > 0);
                break;
            }
        	case "uibottab-enable": {
				CUIBot.instance.EnableUIBotTabAtIndex(((int)value));
				break;
        	}
        	case "uibottab-disable": {
				CUIBot.instance.DisableUIBotTabAtIndex(((int)value));
				break;
        	}
        	case "ui-donetutorial": {
				CWheelSpin.instance.UpdateFreeSpinIcon();
				break;
        	}
        	case "travelpopup-showorhidelocation":
            {
                CUIMenu.instance.uiTravelScript.ShowOrHideSelector();
                break;
            }
            case "travelpopup-changeIPcontent-color":
            {
                CUIMenu.instance.uiTravelScript.ChangeIPContentFontColor(value > 0);
                break;
            }
            case "travelpopup-changetvBonuscontent-color":
            {
                CUIMenu.instance.uiTravelScript.ChangeTapViewerBonusContentFontColor(value > 0);
                break;
            }
            case "travelpopup-updatebuttonaction":
            {
                CUIMenu.instance.uiTravelScript.UpdateButtonActionEnability(value > 0);
                break;
            }
            case "merchpopup-close-button" : {
            	CUIMenu.instance.uiMerchandiseScript.SetCloseButtonEnabilityForTutorial(value > 0);
            	break;
            }
            case "back-enabled": {
                CMenuBack.instance.SetBackEnabled(value > 0);
                break;
            }
            case "skip-tutorial": {
                // The current group is removed from the unfinished list but not marked ended, so
                // it can return once the list is rebuilt.
                HideTutorial(currentProgress);
                DetermineGroup();
                if (currentGroup != 0 && currentProgress != 0) {
                    ShowTutorial();
                }
                return;
            }
		}

        // Every case that does not return, including types not listed, advances to the next step.
        GoToNextProgress();
    }

    // mask value
    public bool GetMaskValueDictionary(int maskId) {
    	if (!tutorialMaskObjectScript.HaveMaskKey(maskId)) {
    		// init for the first time
    		tutorialMaskObjectScript.SetValueDictionary(maskId, IsTutorialMasked(maskId));
    	}
    	return tutorialMaskObjectScript.GetValueDictionary(maskId);
    }

    /// <summary>
    /// A mask stays on while its group has not ended and has either not started or stored a step
    /// below the mask's step. For example, mask step 105 is masked at progress 103 and unmasked at
    /// 105. The dictionary indexers throw if the id or group is missing.
    /// </summary>
    public bool IsTutorialMasked(int id){
    	CTutorialMaskObjectValue currentTutorialMaskObject = DTutorialMaskObject.tutorialMaskObjectTable[id];
    	CTutorialProgress tutorialProgress = tutorialDict[currentTutorialMaskObject.tutorialGroup];
    	if(!tutorialProgress.hasEnd){
			if(!tutorialProgress.hasStart || tutorialProgress.currentProgress < currentTutorialMaskObject.tutorialProgress){            
				return true;
			}
		}

		return false;
    }

    /// <summary>
    /// Masked ids are applied at once and queued for later checks; all others get false in the
    /// value dictionary.
    /// </summary>
    private void InitializeMaskObjectTutorial() {
		for (int i = 0, maskIdsCount = DTutorialMaskObject.GetMaskIds().Length; i < maskIdsCount; i++) {
			int currentMaskId = DTutorialMaskObject.GetMaskIds()[i];
			if (IsTutorialMasked(currentMaskId)) {
				// init mask with true
				tutorialMaskObjectScript.DoMask(currentMaskId, true);
				maskIdQueue.Enqueue(currentMaskId);
			} else {
				// normal state
				tutorialMaskObjectScript.SetValueDictionary(currentMaskId, false);
			}
		}
    }

    /// <summary>
    /// Only masks of the current group are rechecked, and others are kept as they are. The
    /// temporary queue keeps re-queued ids from being examined twice in one pass.
    /// </summary>
    private void ProcessMaskObjectTutorial() {
    	if (maskIdQueue.Count == 0) {
    		return;
    	}
    	// checking mask amongst queue
    	Queue<int> tempMaskQueue = new Queue<int>();
    	while (maskIdQueue.Count > 0) {
    		int maskId = maskIdQueue.Dequeue();
    		CTutorialMaskObjectValue currentMaskObject = DTutorialMaskObject.tutorialMaskObjectTable[maskId];
    		if (currentMaskObject.tutorialGroup != currentGroup) {
    			tempMaskQueue.Enqueue(maskId);
    			continue;
    		}
    		
    		if (!IsTutorialMasked(maskId)) {
    			// UNMASK!!
				tutorialMaskObjectScript.DoMask(maskId, false);
			} else {
				tempMaskQueue.Enqueue(maskId);
			}
    	}
    	// enqueue not unmask
    	while (tempMaskQueue.Count > 0) {
    		maskIdQueue.Enqueue(tempMaskQueue.Dequeue());
    	}
    }

    /// <summary>
    /// Reverses what ShowTutorial did for step prev, and does nothing for 0. The dialog and guide
    /// stay up when the next step, looked up through nextTutorialId only, uses the same id, which
    /// avoids closing and reopening them.
    /// </summary>
    private void HideTutorial(int prev) {
    	if (prev == 0) {
    		return;
    	}
    	// Get Master Values
    	CTutorialMasterValue prevMasterValue = DTutorialMaster.GetTutorialMasterById(prev);

    	// dialog
		if (prevMasterValue.dialogId != 0) {
			CTutorialMasterValue nextMasterValue = DTutorialMaster.GetTutorialMasterById(prevMasterValue.nextTutorialId);
			if (nextMasterValue == null || prevMasterValue.dialogId != nextMasterValue.dialogId) {
				HideTutorialDialog();
			}
		}

		// object
		if (prevMasterValue.objectId != 0) {
			HideTutorialObject(prevMasterValue.objectId);
		}

		// guide
		if (prevMasterValue.guideId != 0) {
			CTutorialMasterValue nextMasterValue = DTutorialMaster.GetTutorialMasterById(prevMasterValue.nextTutorialId);
			if (nextMasterValue == null || prevMasterValue.guideId != nextMasterValue.guideId) {
				HideTutorialGuide(prevMasterValue.guideId);
			}
		}

		// hide blocking / next step if exist
		switch (prevMasterValue.continueMethod) {
			case 10: {
				UnregisterNextProgressEvent(guideGameobject);
				HideTutorialBlocking();
				break;
			}
			case 20: {
				UnregisterCheckCondition();
				break;
			}
			case 21: {
				UnregisterCheckCondition();
				HideTutorialBlocking();
				break;
			}
			default: {
				HideTutorialBlocking();
				UnregisterNextProgressEvent(tutorialBlockingObject);
				break;
			}
		}
    }

    /// <summary>
    /// Tears down the previous step, records the farthest step reached, and stops if the step has
    /// no master row. Otherwise it shows the new step's parts and sets up how it advances.
    /// </summary>
    private void ShowTutorial() {
    	// Hide tutorial
		if (prevProgress != 0) {
			HideTutorial(prevProgress);
		}
		
		// get master details
		currentMasterValue = DTutorialMaster.GetTutorialMasterById(currentProgress);
		// Step ids are compared numerically, so maxProgress assumes that later steps have larger
		// ids.
		if (tutorialDict[currentGroup].maxProgress < currentProgress) {
			tutorialDict[currentGroup].maxProgress = currentProgress;
		}

		if (currentMasterValue == null) {
			return;
		}

		// These must be set before the dispatch below. Cases 30 and 40 advance at once and
		// re-enter ShowTutorial, which then hides this step through prevProgress.
		prevProgress = currentProgress;
		nextProgress = currentMasterValue.nextTutorialId;
		branchNextProgress = currentMasterValue.branchNextTutorialId;

		// process mask object
		ProcessMaskObjectTutorial();

		// show object
		if (currentMasterValue.objectId != 0) {
			ShowTutorialObject(currentMasterValue.objectId);
		}
		
		// condition dialog / not
		if (currentMasterValue.dialogId == 0) {
			// show guide
			if (currentMasterValue.guideId != 0) {
				ShowTutorialGuide(currentMasterValue.guideId);
			}

			// procedure based on continuemethod
			switch (currentMasterValue.continueMethod) {
				case 10: { 
					RegisterNextProgressEvent(guideGameobject);
					ShowTutorialBlocking(currentMasterValue);
					break;
				}
				case 20: {
					RegisterCheckCondition(currentMasterValue.conditionType, currentMasterValue.conditionValue);
					break;
				}
				case 21: {
					RegisterCheckCondition(currentMasterValue.conditionType, currentMasterValue.conditionValue);
					ShowTutorialBlocking(currentMasterValue);
					break;
				}
				case 30: {
					CheckBranchingTutorial(currentMasterValue.conditionType, currentMasterValue.conditionValue);
					break;
				}
				case 40: {
					DoCustomActionTutorial(currentMasterValue.conditionType, currentMasterValue.conditionValue);
					break;
				}
				default: {
					ShowTutorialBlocking(currentMasterValue);
					RegisterNextProgressEvent(tutorialBlockingObject);
					break;
				}
			}
		} else {
			// show dialog with on complete action
			ShowTutorialDialog(currentMasterValue.dialogId);
			tutorialDialogScript.SetEndMethod(DelegateDialogFunction);

			// show blocking / not
			switch (currentMasterValue.continueMethod) {
				case 10: {
					ShowTutorialBlocking(currentMasterValue);
					break;
				}
				case 21: {
					ShowTutorialBlocking(currentMasterValue);
					break;
				}
				case 0: {
					ShowTutorialBlocking(currentMasterValue);
					break;
				}
			}
		}
    }
	
	/// <summary>
	/// Picks the smallest unfinished group, marks it started, and resumes at its stored step. With
	/// none left, it hides the current step and zeroes the state so IsInTutorial becomes false.
	/// </summary>
	private void DetermineGroup() {
		if (uncompletedTutorialGroups.Count == 0) {
			HideTutorial(currentProgress);
			currentMasterValue = null;
			currentProgress = 0;
			currentGroup = 0;
		} else {
			int min = uncompletedTutorialGroups.Min();
			CTutorialProgress currentTutorial = tutorialDict[min];
			currentTutorial.hasStart = true;
			currentTutorial.hasEnd = false;
			
			currentProgress = currentTutorial.currentProgress;
			currentGroup = currentTutorial.group;

			uncompletedTutorialGroups.Remove(min);
		}
	}

	/// <summary>
	/// -1 stands for the current group. Marking hasEnd here does not save, so progress persists
	/// only on a later SaveData.
	/// </summary>
	private void EndGroupProgress(int groupValue = -1) {
		if (groupValue == -1) {
			groupValue = currentGroup;
		}
		CAnalytics.instance.SendCustomEvent("Finish Tutorial", new Dictionary<string, object>() {
				{"group", groupValue}
		});

		// Clean up last progress
		HideTutorial(currentProgress);
		tutorialDict[groupValue].hasEnd = true;
	}

	/// <summary>
	/// Called at the end of a dialog; it runs the same continue dispatch as the dialog-less branch
	/// of ShowTutorial.
	/// </summary>
	private void DelegateDialogFunction() {
		// show guide
		if (currentMasterValue.guideId != 0) {
			ShowTutorialGuide(currentMasterValue.guideId);
		}

		// procedure based on continuemethod
		switch (currentMasterValue.continueMethod) {
			case 10: { 
				RegisterNextProgressEvent(guideGameobject);
				ShowTutorialBlocking(currentMasterValue);
				break;
			}
			case 20: {
				RegisterCheckCondition(currentMasterValue.conditionType, currentMasterValue.conditionValue);
				break;
			}
			case 21: {
				RegisterCheckCondition(currentMasterValue.conditionType, currentMasterValue.conditionValue);
				ShowTutorialBlocking(currentMasterValue);
				break;
			}
			case 30: {
				CheckBranchingTutorial(currentMasterValue.conditionType, currentMasterValue.conditionValue);
				break;
			}
			case 40: {
				DoCustomActionTutorial(currentMasterValue.conditionType, currentMasterValue.conditionValue);
				break;
			}
			default: {
				ShowTutorialBlocking(currentMasterValue);
				RegisterNextProgressEvent(tutorialBlockingObject);
				break;
			}
		}
	}

	/// <summary>
	/// Acts only on continueMethod 20 steps. Opening a popup hides the step and clears its
	/// condition, and closing re-shows it, which re-registers the condition and restarts any delay
	/// from zero.
	/// </summary>
	public void PopupActionWhenDelay(bool isPopup) {
		if (currentMasterValue != null) {
			if (currentMasterValue.continueMethod == 20) {
				if (isPopup) {
					HideTutorial(currentProgress);
				} else {
					ShowTutorial();
				}
			}
		}
	}

	/// <summary>
	/// A step counts as showing for continueMethod 0, 10, 21, 30 and 40, and not for 20 or any
	/// other value.
	/// </summary>
	public bool IsShowing() {
		if (currentMasterValue != null) {
			switch (currentMasterValue.continueMethod) {
				case 0:
				case 10:
				case 21:
				case 30:
				case 40:
					return true;
				case 20:
					return false;
				default:
					return false;
			}
		} else {
			return false;
		}
	}

	/// <summary>
	/// When nextProgress is 0 the group ends and the next one is chosen, which may leave nothing to
	/// show. Otherwise the new step is stored in tutorialDict before it is shown.
	/// </summary>
	private void GoToNextProgress() {
		if (nextProgress == 0) {
			EndGroupProgress();
			DetermineGroup();
		}
		else {
			currentProgress = nextProgress;
			tutorialDict[currentGroup].currentProgress = currentProgress;
		}

		if (currentProgress != 0 && currentGroup != 0) {
			ShowTutorial();
		}
	}

	/// <summary>
	/// Same as GoToNextProgress but follows branchNextProgress.
	/// </summary>
	private void GoToBranchNextProgress() {
		if (branchNextProgress == 0) {
			EndGroupProgress();
			DetermineGroup();
		}
		else {
			currentProgress = branchNextProgress;
			tutorialDict[currentGroup].currentProgress = currentProgress;
		}

		if (currentProgress != 0 && currentGroup != 0) {
			ShowTutorial();
		}
	}

	public void TutorialBlockingPointerUp() {
		// Only steps with a dialog react; a pointer-up on the overlay completes an unfinished
		// dialog.
		if (currentMasterValue.dialogId > 0) {
        	if (!tutorialDialogScript.HasCompleted()) {
            	tutorialDialogScript.SetAutoComplete();
            }
		}
	}

	/// <summary>
	/// Built once; every PointerUp on an object holding this entry advances one step.
	/// </summary>
	private void CreateNextProgressEvent() {
		if (nextStepCaller == null) {
			nextStepCaller = new EventTrigger.Entry();
			nextStepCaller.eventID = EventTriggerType.PointerUp;
			nextStepCaller.callback.AddListener( (eventData) => {
				GoToNextProgress();
			});
		}
	}

	public void UnregisterNextProgressEvent(GameObject target) {
		// The target must carry an EventTrigger component.
		EventTrigger evTrigger = target.GetComponent<EventTrigger>();
		if (evTrigger.triggers.IndexOf(nextStepCaller) > -1) {
			evTrigger.triggers.Remove(nextStepCaller);
		}
	}

	public void RegisterNextProgressEvent(GameObject target) {
		EventTrigger evTrigger = target.GetComponent<EventTrigger>();
		// The IndexOf check keeps the entry from being added twice, so one pointer-up advances one
		// step only.
		if (evTrigger.triggers.IndexOf(nextStepCaller) < 0) {
			evTrigger.triggers.Add(nextStepCaller);
		}
	}

	private void HideTutorialBlocking() {
		tutorialBlockingObject.SetActive(false);
	}

	private void ShowTutorialBlocking(float desiredOpacity) {
		if (!tutorialBlockingObject.activeInHierarchy) {
			tutorialBlockingObject.SetActive(true);
		}
		// Black overlay whose alpha is the given opacity.
		tutorialBlockingImage.color = new Color(0f, 0f, 0f, desiredOpacity);
	}

	private void ShowTutorialBlocking(CTutorialMasterValue masterValue) {
		if (!tutorialBlockingObject.activeInHierarchy) {
			tutorialBlockingObject.SetActive(true);
		}
		tutorialBlockingImage.color = new Color(0f, 0f, 0f, masterValue.blockingOpacity);
	}

	// SAVE & LOAD
	public void InitData() {
		tutorialDict = new Dictionary<int, CTutorialProgress>();
		uncompletedTutorialGroups.Clear();
		int[] tutorialGroups = DTutorialMaster.GetTutorialGroup();
		for (int i = 0; i < tutorialGroups.Length; i++) {
			CTutorialProgress newTutorial = new CTutorialProgress(tutorialGroups[i]);
			tutorialDict.Add(tutorialGroups[i], newTutorial);
			uncompletedTutorialGroups.Add(tutorialGroups[i]);
		}
	}

	/// <summary>
	/// A missing or unreadable file lands in the catch, which resets the data and writes a fresh
	/// file. isPermanentDataLoaded is set first there because SaveData refuses to run otherwise.
	/// Unfinished groups are rewound to their checkpoints, and saved groups not in the master list
	/// stay in tutorialDict but never become unfinished.
	/// </summary>
	public void LoadData() {
        if (!CConst.IsPathLoaded()) {
            CConst.LoadPath();
        }
        string path = CConst.internalPath + '/' + filename;

		try {
			if  (File.Exists(path) != true) {
				throw new Exception();
			}

			BinaryFormatter bf = new BinaryFormatter();
			using FileStream file = File.Open(path, FileMode.Open);

			CTutorialDataHandler dataHandler = (CTutorialDataHandler) bf.Deserialize(file);
			file.Close();

			tutorialDict = dataHandler.tutorialDict;

			uncompletedTutorialGroups.Clear();
			int[] tutorialGroups = DTutorialMaster.GetTutorialGroup();
			for (int i = 0; i < tutorialGroups.Length; i++) {
				if (!tutorialDict.ContainsKey(tutorialGroups[i])) {
					CTutorialProgress newTutorial = new CTutorialProgress(tutorialGroups[i]);
					tutorialDict.Add(tutorialGroups[i], newTutorial);
				} else {
					tutorialDict[tutorialGroups[i]] = dataHandler.tutorialDict[tutorialGroups[i]];
				}

				if (!tutorialDict[tutorialGroups[i]].hasEnd) {
					uncompletedTutorialGroups.Add(tutorialGroups[i]);
					tutorialDict[tutorialGroups[i]].RewindToCheckpoint();	
				}
			}
		} catch {
			InitData();
			isPermanentDataLoaded = true;
			SaveData();
		}
		isPermanentDataLoaded = true;
    }

	/// <summary>
	/// When the file exists, the data is written to a "tmp" file that then replaces the target, so
	/// the old file stays intact until the write completes. Any error is swallowed.
	/// </summary>
	public void SaveData() {
		if (!isPermanentDataLoaded) {
			return;
		}

        if (!CConst.IsPathLoaded()) {
            CConst.LoadPath();
        }
        string path = CConst.internalPath + '/' + filename;
        string pathtmp = CConst.internalPath + '/' + "tmp" + filename;

		bool fileExist = File.Exists(path);
		string newPath = fileExist ? pathtmp : path;

		try {
			BinaryFormatter bf = new BinaryFormatter();
			using FileStream file = File.Create(newPath);

			CTutorialDataHandler dataHandler = new CTutorialDataHandler();
			dataHandler.tutorialDict = tutorialDict;
			
			bf.Serialize(file, dataHandler);
			file.Close();

			if (fileExist) {
				File.Replace(pathtmp, path, null);
			}
		} catch {}
    }

    /// <summary>
    /// Writes one entry per group under "tutorialDict_&lt;group&gt;"; Dictionary.Add throws if data
    /// already holds such a key.
    /// </summary>
    public void SaveCloudData (ref Dictionary<string, string> data) {
    	foreach (KeyValuePair<int, CTutorialProgress> entry in tutorialDict) {
    		data.Add(string.Format("tutorialDict_{0}", entry.Key.ToString()), entry.Value.TutorialProgressToString());
    	}
    }

    /// <summary>
    /// Substring(13) strips the 13-character "tutorialDict_" prefix, so "tutorialDict_3" gives
    /// group 3. This neither rebuilds the unfinished list nor refreshes the step on screen.
    /// </summary>
    public void LoadCloudData(Dictionary<string, string> data) {
    	string[] result = data.Keys.Where(s => s.StartsWith("tutorialDict_")).ToArray();
    	for (int i = 0, resultTotalCount = result.Length; i < resultTotalCount; i++) {
    		int group = Convert.ToInt32(result[i].Substring(13));
    		CTutorialProgress tutorialProgress = CTutorialProgress.StringToTutorialProgress(data[result[i]]);
    		if (tutorialDict.ContainsKey(group)) {
    			tutorialDict[group] = tutorialProgress;
    		} else {
    			tutorialDict.Add(group, tutorialProgress);
    		}
    	}
    }
}
