/*
 * Runs a cloud save popup. When the player is logged in with Facebook, it saves or loads data
 * through CPlayfabManager and shows the status; otherwise it offers a connect button. Awake
 * registers this component's handlers as CPlayfabManager's save and load callbacks by plain
 * assignment, so the most recently awakened instance receives the results. Pressing save or load
 * starts the request, shows an animated status and locks the buttons until the callback reports. A
 * successful load then reloads the Loading scene two seconds later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;

public class CUIMenuCloudSave : MonoBehaviour 
{
	[SerializeField] GameObject _popup = null;
    [SerializeField] Animator _animator = null;
    [SerializeField] Text _popupTitle = null;
    [SerializeField] Image _closeButtonImage = null;

    [Header("Disconnected Group")]
    [SerializeField] GameObject _disconnectedLayout = null;
    [SerializeField] Text _connectButtonDescText = null;
    [SerializeField] Image _connectButtonImage = null;
    [SerializeField] Text _connectButtonText = null;

    [Header("Connected Group")]
    [SerializeField] GameObject _connectedLayout = null;
    [SerializeField] Text _cloudStatusText = null;
    [SerializeField] CLoadingText _cloudStatusTextScript = null;
    [SerializeField] Image _cloudSaveButtonImage = null;
    [SerializeField] Text _cloudSaveButtonText = null;
    [SerializeField] Image _cloudLoadButtonImage = null;
    [SerializeField] Text _cloudLoadButtonText = null;
    /// <summary>
    /// ID of the status string currently shown; 0 means none and is set again on each show.
    /// </summary>
    private int _currentStatusId = 0;

    /// <summary>
    /// False while a save or load is pending. Close, save and load ignore presses then, but connect
    /// does not check it.
    /// </summary>
    private bool _isButtonEnabled = true;
    public bool IsButtonEnabled { get { return _isButtonEnabled; } }

	/// <summary>
	/// Localized string IDs for each status message.
	/// </summary>
	int CLOUD_SAVING = 334000021;
	int CLOUD_SAVING_SUCCESS = 334000024;
	int CLOUD_SAVING_FAILED = 334000027;
	int CLOUD_LOADING = 334000031;
	int CLOUD_LOADING_SUCCESS = 334000034;
	int CLOUD_LOADNG_FAILED = 334000037;

    void Awake()
    {
        // Assigning replaces any handler set before, so these must be in place before a save or
        // load starts from this popup.
        CPlayfabManager.instance.AfterCloudSave = new AfterCloudSaveCallback(CloudSaveCallbackHandler);
        CPlayfabManager.instance.CloudLoadCallback = new AfterCloudLoadCallback(CloudLoadCallbackHandler);
    }

    public void ShowCloudPopup(){
        _popup.SetActive(true);
        LocalizePopup();
        InitializePopup();
        _animator.Play("CloudSave-Popup");
	}

    /// <summary>
    /// Chooses the layout from FB.IsLoggedIn and clears any status left from an earlier show. It is
    /// also registered as the after-profile callback when connecting.
    /// </summary>
    private void InitializePopup(){
        bool isConnected = FB.IsLoggedIn;
        _disconnectedLayout.SetActive(!isConnected);
        _connectedLayout.SetActive(isConnected);
        _currentStatusId = 0;
        _cloudStatusText.text = string.Empty;
    }

	private void LocalizePopup()
	{
		// Fills the title and button labels only while the 334000 flag in CLocalization is unset.
		if(!CLocalization.instance.CheckHasLocalized(334000))
		{
			_popupTitle.text = CConverter.ToTitleCase(CLocalization.instance.GetStringWithID(900000062));
			_connectButtonDescText.text = CLocalization.instance.GetStringWithID(334000001);
            _connectButtonText.text = CLocalization.instance.GetStringWithID(900000053).ToUpper();
			_cloudSaveButtonText.text = CLocalization.instance.GetStringWithID(334000002);
			_cloudLoadButtonText.text = CLocalization.instance.GetStringWithID(334000003);
		}
	}

    /// <summary>
    /// Locking hides the close button image, gives save and load the inactive green sprite and
    /// turns their text disabled-green. The button image colors stay white in both states.
    /// </summary>
    void SetButtonEnabled(bool value)
    {
        _isButtonEnabled = value;
        _closeButtonImage.enabled = value;
        if(value)
        {
            _cloudSaveButtonImage.color = CConst.instance.whiteEnabled;
            _cloudSaveButtonImage.sprite = CConst.instance.buttonGreenActive;
            _cloudSaveButtonText.color = CConst.instance.whiteEnabled;
            _cloudLoadButtonImage.color = CConst.instance.whiteEnabled;
            _cloudLoadButtonImage.sprite = CConst.instance.buttonGreenActive;
            _cloudLoadButtonText.color = CConst.instance.whiteEnabled;
        }
        else
        {
            _cloudSaveButtonImage.color = CConst.instance.whiteEnabled;
            _cloudSaveButtonImage.sprite = CConst.instance.buttonGreenInactive;
            _cloudSaveButtonText.color = CConst.instance.greenDisabled;
            _cloudLoadButtonImage.color = CConst.instance.whiteEnabled;
            _cloudLoadButtonImage.sprite = CConst.instance.buttonGreenInactive;
            _cloudLoadButtonText.color = CConst.instance.greenDisabled;
        }
    }
    
	public void PlayHideAnim()
    {
        _animator.Play("CloudSave-Hide");
    }

    public void HideCloudPopup()
    {
        _popup.SetActive(false);
    }

    public void ProcessingStackMenu()
    {
        HideCloudPopup();
        CUIMenu.instance.ProcessingStackMenu();
    }

	public void CloseButtonPointerDown()
	{
		if(_isButtonEnabled) {
            this._closeButtonImage.color = CConst.instance.whiteDisabled;
        }
	}

	public void CloseButtonPointerUp()
	{
		this._closeButtonImage.color = CConst.instance.whiteEnabled;
        // Up always restores the color, but it plays the click and pops the menu only when buttons
        // are enabled, so the popup can't be closed while a request is pending.
        if(_isButtonEnabled) {
            CSound.instance.PlaySfx("Button-Click");
            CUIMenu.instance.PopMenu();
        }
	}

	public void ConnectButtonPointDown()
	{
		this._connectButtonImage.color = CConst.instance.whiteDisabled;
	}

	public void ConnectButtonPointerUp()
	{
        this._connectButtonImage.color = CConst.instance.whiteEnabled;
        CSound.instance.PlaySfx("Button-Click");
        CCustomAction.instance.UpdateActionData("FBLogin", 1);
        CCustomAction.instance.FacebookLogin(true);
        // The layouts are chosen again from FB.IsLoggedIn once CCustomAction reports the profile
        // was set.
        CCustomAction.instance.afterSetProfileCallback = InitializePopup;
    }
    public void CloudSavePointerDown()
    {
        if(_isButtonEnabled) {
		    this._cloudSaveButtonImage.color = CConst.instance.whiteDisabled;
        }
    }
    public void CloudSavePointerUp()
    {
        this._cloudSaveButtonImage.color = CConst.instance.whiteEnabled;
        if(_isButtonEnabled) {
            CSound.instance.PlaySfx("Button-Click");
            CPlayfabManager.instance.SavePlayerReadOnlyData();
            // Passing true shows the status through the animated CLoadingText script until a
            // callback replaces it with a plain message.
            UpdateStatusText(CLOUD_SAVING, true);
            SetButtonEnabled(false);
        }
    }
    void CloudSaveCallbackHandler()
    {
        // AnyErrorWhenSaving decides the message, and the buttons unlock in either case.
        if(CPlayfabManager.instance.AnyErrorWhenSaving) {
            UpdateStatusText(CLOUD_SAVING_FAILED);
        } else {
            UpdateStatusText(CLOUD_SAVING_SUCCESS);
        }
        SetButtonEnabled(true);
    }
    public void CloudLoadPointerDown()
    {
        if(_isButtonEnabled) {
		    this._cloudLoadButtonImage.color = CConst.instance.whiteDisabled;
        }
    }
    public void CloudLoadPointerUp()
    {
        this._cloudLoadButtonImage.color = CConst.instance.whiteEnabled;
        if(_isButtonEnabled) {
            CSound.instance.PlaySfx("Button-Click");
            CPlayfabManager.instance.LoadPlayerReadOnlyData(string.Empty);
            UpdateStatusText(CLOUD_LOADING, true);
            SetButtonEnabled(false);
        }
    }

    void CloudLoadCallbackHandler()
    {
        // A failed load unlocks the buttons so the player can retry. A successful one keeps them
        // locked because the scene is about to reload.
        if(CPlayfabManager.instance.AnyErrorWhenLoading)
        {
            UpdateStatusText(CLOUD_LOADNG_FAILED);
            SetButtonEnabled(true);
        }
        else
        {
            // The success text keeps the animated style during the two-second wait before the
            // restart.
            UpdateStatusText(CLOUD_LOADING_SUCCESS, true);
            StartCoroutine(RestartGame(2f));
        }
    }

    /// <summary>
    /// Waits delay seconds of scaled time and then loads the Loading scene. Unity stops the
    /// coroutine if this GameObject is deactivated first.
    /// </summary>
    IEnumerator RestartGame(float delay) {
        yield return new WaitForSeconds(delay);
        CGame.instance.LoadScene("Loading");
    }

    /// <summary>
    /// Loading texts go through CLoadingText.SetInitialWord with the script enabled. Final messages
    /// disable the script first and then set the label directly.
    /// </summary>
    void UpdateStatusText(int textId, bool isLoadingText = false)
    {        
        if(isLoadingText) {
            _currentStatusId = textId;
            _cloudStatusTextScript.enabled = true;
            _cloudStatusTextScript.SetInitialWord(CLocalization.instance.GetStringWithID(_currentStatusId));
        } else {
            _currentStatusId = textId;
            _cloudStatusTextScript.enabled = false;
            _cloudStatusText.text = CLocalization.instance.GetStringWithID(_currentStatusId);
        }
    }
}
