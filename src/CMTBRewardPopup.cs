/*
 * Runs a reward popup for a finished mini game: ShowPopup plays a sound, turns on the black box,
 * and loads each reward element with its icon, score range and localized texts. It then activates
 * the object. StartFillTransition arms a per-frame ramp in Update that raises every element's
 * score from 0 to the final points over four seconds. When the ramp ends, a coroutine scales the
 * claim button up. The first claim click fires OnRewardPopupClaimed, shows the back text and hides
 * the button. The light group spins every frame throughout.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public delegate void OnRewardPopupCLaimedCallback();

public class CMTBRewardPopup : MonoBehaviour {

	#region instance members

	//blackbox
	[SerializeField] private Image _blackBoxImage;
	[SerializeField] private Transform _lightGroupTransform;

	//animator
	[SerializeField] private Animator _animator;

	//texts
	[SerializeField] private Text _yourRewardText;

	//reward elements
	[SerializeField] private CMGRewardElement[] _rewardElements;
	/// <summary>
	/// Set from _rewardElements.Length only in SetPopupRewardData, so it stays 0 until a popup is
	/// shown, and UpdateFillPoints touches no element before then.
	/// </summary>
	private int _elementCount;

	//claim button
	[SerializeField] private RectTransform _claimButtonRectTransform;
	[SerializeField] private AnimationCurve _claimButtonAnimationCurve;
	[SerializeField] private Text _claimButtonText;

	//back text
	[SerializeField] private CLoadingText _backTextScript;

	//callbacks
	public OnRewardPopupCLaimedCallback OnRewardPopupClaimed;

	//possible reward id
	private List<int> _possibleRewards;

	//score
	private float _finalPoints;

	private const float FILL_TRANSITION_DURATION = 4f;
	/// <summary>
	/// While true, Update advances _currentFillTick and pushes interpolated scores; cleared once
	/// the tick reaches FILL_TRANSITION_DURATION, so the claim button is started only once per
	/// fill.
	/// </summary>
	private bool _isFilling;
	private float _currentFillTick;

	private const float CLAIM_BUTTON_ANIMATION_DURATION = 0.8f;
	/// <summary>
	/// Never cleared in this class, so only the first claim click on this instance has any effect.
	/// </summary>
	private bool _isClaimButtonClicked;

	/// <summary>
	/// Degrees per second around the z axis, scaled by Time.deltaTime.
	/// </summary>
	private const float ROTATION_SPEED = 30f;
	
	#endregion

	#region set gameobject references automatically
	/// <summary>
	/// Unity calls Reset in the editor to fill the serialized fields. Every named child must exist,
	/// or GetComponent on the null result throws. Reward elements are read in the child order of
	/// "Reward Layout", and that order decides which score range and reward id each one gets.
	/// </summary>
	void Reset(){

		#region black box
		GameObject tmp = GameObject.Find("BlackBox");
		if(tmp != null){
			_blackBoxImage = tmp.GetComponent<Image>();
		}
		#endregion
		
		#region animator
		_animator = gameObject.GetComponent<Animator>();
		#endregion

		#region light group
		_lightGroupTransform = transform.FindChild("Light Group");
		#endregion

		#region texts
		_yourRewardText = transform.FindChild("Your Reward Text").GetComponent<Text>();
		#endregion

		#region reward elements
		Transform rewardLayoutTransform = transform.FindChild("Reward Layout");
		int rewardElementCount = rewardLayoutTransform.childCount;
		_rewardElements = new CMGRewardElement[rewardElementCount];

		for(int i = 0; i < rewardElementCount; i++){
			Transform child = rewardLayoutTransform.GetChild(i);
			_rewardElements[i] = child.GetComponent<CMGRewardElement>();
		}
		#endregion

		#region claim button
		_claimButtonRectTransform = transform.FindChild("Claim Button").GetComponent<RectTransform>();
		// Linear 0 to 1 curve, so the claim button grows at a constant rate unless the curve is
		// edited in the inspector.
		_claimButtonAnimationCurve = AnimationCurve.Linear(0f,0f,1f,1f);
		_claimButtonText = _claimButtonRectTransform.transform.FindChild("Button Circle").FindChild("Text").GetComponent<Text>();
		#endregion

		#region back text
		_backTextScript = transform.FindChild("Back Text").GetComponent<CLoadingText>();
		#endregion
	}
	#endregion

	#region main methods

	public void SetBlackBoxEnabled(){
		_blackBoxImage.enabled = true;
	}
	
	public void ShowPopup(int miniGameID,List<int> possibleReward, float finalPoints){
		CSound.instance.PlaySfx("MinigameReward-Popup");
		SetBlackBoxEnabled();
		SetPopupRewardData(miniGameID,possibleReward,finalPoints);
		gameObject.SetActive(true);
	}

	private void RunPopupAnimation(string animationName){
		_animator.Play(animationName);
	}

	/// <summary>
	/// possibleReward and the mini game's reward list must each have at least as many entries as
	/// _rewardElements, since both are indexed by element position.
	/// </summary>
	private void SetPopupRewardData(int miniGameID, List<int> possibleReward, float finalPoints){
		_possibleRewards = possibleReward;
		_finalPoints = finalPoints;
		_elementCount = _rewardElements.Length;
		List<CMiniGameRewardValue> allRewardElements = DMiniGameReward.GetMiniGameRewardByMiniGameID(miniGameID);

		//set element data
		int previousPoint = 0;
		for(int i = 0; i < _elementCount; i++){
			_rewardElements[i].SetIconID(possibleReward[i]);
			// Each element's range starts where the previous one ended; reward points of 100, 250
			// and 500 give ranges 0–100, 100–250 and 250–500.
			_rewardElements[i].SetMinMaxScore(previousPoint,allRewardElements[i].point);
			previousPoint = allRewardElements[i].point;
			CRewardJSONValue rewardJSONValue = DRewardJSON.rewardJSONTable[possibleReward[i]];
			_rewardElements[i].SetTextLocalizationID(rewardJSONValue.titleID,rewardJSONValue.descriptionID);
		}

		//texts
		_yourRewardText.text = CLocalization.instance.GetStringWithID(900000063,string.Empty).ToUpper();
		_claimButtonText.text = CLocalization.instance.GetStringWithID(900000064,string.Empty).ToUpper();
	}

	public void StartFillTransition(){
		_currentFillTick = 0f;
		_isFilling = true;
	}

	private void StartShowingClaimButton(){
		CSound.instance.PlaySfx("Mission-Complete");
		// Scales from the button's current scale to full size over 0.8 seconds along the
		// serialized curve.
		StartCoroutine(GUIScaleTo(_claimButtonRectTransform,_claimButtonRectTransform.localScale,new Vector3(1f,1f,1f),CLAIM_BUTTON_ANIMATION_DURATION,_claimButtonAnimationCurve));
	}

	private IEnumerator GUIScaleTo(RectTransform rectTransform, Vector3 scaleFrom, Vector3 scaleTo, float duration,
	                               AnimationCurve animationCurve = null) {

		if(animationCurve == null){
			animationCurve = AnimationCurve.Linear(0f,0f,1f,1f);
		}
		
		WaitForEndOfFrame weof = new WaitForEndOfFrame();
		
		rectTransform.localScale = scaleFrom;
		
		float currentTick = 0f;
		while(currentTick < duration){
			// Normalized time drives the curve; with a 0.8 s duration and 0.4 s elapsed, a linear
			// curve yields 0.5, halfway between scaleFrom and scaleTo.
			float scaleValue = animationCurve.Evaluate(currentTick/duration);
			rectTransform.localScale = scaleFrom + (scaleTo - scaleFrom) * scaleValue;
			currentTick += Time.deltaTime;
			yield return weof;
		}
		
		// The loop exits before the ratio reaches exactly 1, so the end scale is set explicitly.
		rectTransform.localScale = scaleTo;
		yield break;
	}

	public void OnClaimButtonClicked(){

		if(_isClaimButtonClicked){
			return;
		}

		CSound.instance.PlaySfx("Button-Click");

		// The callback runs before the button is hidden and the flag is set, so listeners still
		// see the button active.
		if(OnRewardPopupClaimed != null){
			OnRewardPopupClaimed();
		}

		_backTextScript.SetInitialWord(CLocalization.instance.GetStringWithID(500000001,string.Empty));
		// The back text is given its localized word before being enabled.
		_backTextScript.enabled = true;
		_claimButtonRectTransform.gameObject.SetActive(false);

		_isClaimButtonClicked = true;
	}
	#endregion

	#region helper methods
	private void UpdateFillPoints(float fillPoints){
		for(int i = 0; i < _elementCount; i++){
			_rewardElements[i].SetScore(fillPoints);
		}
	}
	#endregion

	#region life cycle methods

	/// <summary>
	/// The light turns regardless of fill state; in the four-second fill it rotates 120 degrees.
	/// </summary>
	void Update(){
		if(_isFilling){
			if(_currentFillTick < FILL_TRANSITION_DURATION){
				// Uses the tick before this frame's increment; with 200 final points and 1 s
				// elapsed, every element gets 200 × 1 / 4 = 50.
				UpdateFillPoints(_finalPoints * _currentFillTick/FILL_TRANSITION_DURATION);
			}

			_currentFillTick += Time.deltaTime;

			// Once the tick passes the duration, the exact final score is pushed, because the
			// interpolation step above never reaches it.
			if(_currentFillTick >= FILL_TRANSITION_DURATION){
				UpdateFillPoints(_finalPoints);
				StartShowingClaimButton();
				_isFilling = false;
			}
		}

		//animate light
		_lightGroupTransform.Rotate(0f,0f,ROTATION_SPEED * Time.deltaTime);
	}

	#endregion

}
