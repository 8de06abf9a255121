/*
 * Shows a tutorial popup that cycles through pages on a timer. Every three seconds, Update moves
 * to the next page, wrapping to the first. ContentTransition slides the new page in from the right
 * while the current one slides out to the left, and it lights only the matching circle indicator.
 * The "got it" button plays a hide animation. DisablePopup turns off the black box, fires
 * OnTutorialPopupClosed and deactivates the popup. CMTBTutorialContent bundles one page's object,
 * rect and description text.
 */
using System;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public delegate void OnTutorialPopupClosedCallback();

/// <summary>
/// Serializable so page entries built by SetClassProperties are stored in the scene and edited in
/// the inspector.
/// </summary>
[Serializable]
public class CMTBTutorialContent{
	[SerializeField] private GameObject _contentGameobject;
	[SerializeField] private RectTransform _contentRectTransform;
	[SerializeField] private Text _contentText;
	private int _localizationID;

	/// <summary>
	/// The given object must carry a RectTransform, since it is fetched here and later moved by
	/// UIMoveTo.
	/// </summary>
	public CMTBTutorialContent(GameObject obj, Text txt){
		this._contentGameobject = obj;
		this._contentRectTransform = _contentGameobject.GetComponent<RectTransform>();
		this._contentText = txt;
	}

	public GameObject ContentGameobject{
		get{ return this._contentGameobject;}
	}

	public RectTransform ContentRectTransform{
		get{return this._contentRectTransform;}
	}

	public Text ContentText{
		get{return this._contentText;}
	}

	/// <summary>
	/// Looks up the text once at call time; the stored id is not used again in this class.
	/// </summary>
	public void SetTextLocalizationID(int localizationID){
		this._localizationID = localizationID;
		this._contentText.text = CLocalization.instance.GetStringWithID(this._localizationID,string.Empty);
	}
}

public class CMTBTutorialPopup : MonoBehaviour {
	#region instance members
	
	//blackbox
	[SerializeField] private Image _blackBoxImage;
	
	//animator
	[SerializeField] private Animator _animator;
	
	//contents
	[SerializeField] private CMTBTutorialContent[] _contents;
	/// <summary>
	/// Seconds each page stays before Update starts the next transition.
	/// </summary>
	private const float CONTENT_SHOW_DURATION = 3f; //secs
	private int _activeContentIdx;
	private int _contentCount;
	
	//button and texts
	[SerializeField] private Image[] _circleSliderImage;
	[SerializeField] private Color _circleActiveColor;
	[SerializeField] private Color _circleInactiveColor;
	[SerializeField] private Text _gotItButtonText;
	
	//callback event
	public OnTutorialPopupClosedCallback OnTutorialPopupClosed;
	
	//content animation
	private const float CONTENT_TRANSITION_DURATION = 0.5f; //s
	/// <summary>
	/// Horizontal slide distance, taken from the first page's width in Start.
	/// </summary>
	private float _contentWidth;
	
	//transition 
	private float _currentShowTick;
	
	#endregion
	
	#region set gameobject references automatically
	/// <summary>
	/// Run from the component's context menu in the editor; "CircleGroup" must have at least as
	/// many children as "Content", because circles are matched to pages by index.
	/// </summary>
	[ContextMenu("Set Class Properties")]
	private void SetClassProperties(){
		#region black box
		GameObject tmp = GameObject.Find("BlackBox");
		if(tmp != null){
			_blackBoxImage = tmp.GetComponent<Image>();
		}
		#endregion
		
		#region animator
		_animator = gameObject.GetComponent<Animator>();
		#endregion
		
		#region contents
		Transform contentGroup = this.transform.FindChild("Content");
		
		if(contentGroup != null){
			
			Transform circleGroup = this.transform.FindChild("CircleGroup");
			int contentCount = contentGroup.childCount;
			_contents = new CMTBTutorialContent[contentCount];
			_circleSliderImage = new Image[contentCount];
			
			for(int i = 0; i < contentCount; i++){
				GameObject contentGO = contentGroup.GetChild(i).gameObject;
				
				//content text
				Text contentText = contentGO.transform.FindChild("Description").GetComponent<Text>();
				
				//constructor
				_contents[i] = new CMTBTutorialContent(contentGO,contentText);
				
				//circles
				_circleSliderImage[i] = circleGroup.GetChild(i).GetComponent<Image>();
			}
		}
		#endregion
	}
	#endregion
	
	#region life cycle methods
	/// <summary>
	/// Needs at least two pages, because pages 0 and 1 get fixed texts below. Only page 0 is left
	/// visible, and circle 0 keeps its inspector colour until the first transition.
	/// </summary>
	void Awake(){
		#region contents
		_contentCount = _contents.Length;
		//initially set content inactive
		for(int i = 1; i < _contentCount; i++){
			_contents[i].ContentGameobject.SetActive(false);
			_circleSliderImage[i].color = _circleInactiveColor;
		}
		#endregion

		#region static texts
		_contents[0].SetTextLocalizationID(501010001);
		_contents[1].SetTextLocalizationID(501010002);
		_gotItButtonText.text = CLocalization.instance.GetStringWithID(324000003,string.Empty);
		#endregion
	}

	void Start() {
		_contentWidth = _contents[0].ContentRectTransform.rect.width;
		// If the rect reports a width of zero or less, a fixed 516 is used, so pages still slide
		// fully off screen.
		if(_contentWidth <= 0f){
			_contentWidth = 516f;
		}
	}

	#endregion
	
	#region main methods
	public void ShowPopup(){
		SetBlackBoxEnabled();
		this.gameObject.SetActive(true);
	}

	public void SetBlackBoxEnabled(){
		_blackBoxImage.enabled = true;
	}

	private void SetBlackBoxDisabled(){
		_blackBoxImage.enabled = false;
	}
	
	private void RunPopupAnimation(string animationName){
		_animator.Play(animationName);
	}

	/// <summary>
	/// Turns off the black box and notifies listeners before the object deactivates.
	/// </summary>
	public void DisablePopup(){

		SetBlackBoxDisabled();

		if(OnTutorialPopupClosed != null){
			OnTutorialPopupClosed();
		}

		this.gameObject.SetActive(false);
	}

	/// <summary>
	/// Only plays the hide animation; closing happens through DisablePopup, which is not called
	/// from here.
	/// </summary>
	public void OnGotItButtonClicked(){
		CSound.instance.PlaySfx("Button-Click");
		RunPopupAnimation("TutorialPopup-Hide");
	}
	#endregion
	
	#region helper methods

	private int GetNextContentIndex(int activeIdx){
		// Wraps around; with three pages, index 2 goes to 0.
		return (activeIdx + 1)%_contentCount;
	}
	
	/// <summary>
	/// The incoming page is activated before its slide starts. _activeContentIdx is updated only
	/// after both coroutines start, so the outgoing slide uses the previous index.
	/// </summary>
	private void ContentTransition(int toIdx){
		//1. set the next content active
		_contents[toIdx].ContentGameobject.SetActive(true);
		
		//2. start motion coroutine
		StartCoroutine(UIMoveTo(_contents[toIdx].ContentRectTransform,new Vector2(_contentWidth,0f),new Vector2(0f,0f),CONTENT_TRANSITION_DURATION));
		// The outgoing page ends one width to the left and stays active.
		StartCoroutine(UIMoveTo(_contents[_activeContentIdx].ContentRectTransform,new Vector2(0f,0f), new Vector2(-_contentWidth,0f),CONTENT_TRANSITION_DURATION));

		//3. update circles
		for(int i = 0; i < _contentCount; i++){
			// Exactly one circle, the one for the new page, gets the active colour.
			_circleSliderImage[i].color = (i == toIdx ? _circleActiveColor : _circleInactiveColor);
		}
		
		_activeContentIdx = toIdx;
	}
	
	private IEnumerator UIMoveTo(RectTransform rectTransform, Vector2 startPos, Vector2 endPos, float duration) {
		
		WaitForEndOfFrame weof = new WaitForEndOfFrame();
		
		float currentTick = 0f;
		rectTransform.anchoredPosition = startPos;
		while(currentTick < duration){
			// Linear motion; 0.25 s into a 0.5 s slide with width 516, the incoming page sits at x
			// = 258.
			rectTransform.anchoredPosition = Vector2.Lerp(startPos,endPos,currentTick/duration);
			currentTick += Time.deltaTime;
			yield return weof;
		}
		
		rectTransform.anchoredPosition = endPos;
		yield break;
	}
	#endregion

	#region life cycle methods
	void Update(){
		// The timer starts at 0 when the component is created, so the first slide happens about
		// three seconds after the popup begins updating.
		if(_currentShowTick >= CONTENT_SHOW_DURATION){
			ContentTransition(GetNextContentIndex(_activeContentIdx));
			_currentShowTick = 0f;
		}

		_currentShowTick += Time.deltaTime;
	}
	#endregion
}
