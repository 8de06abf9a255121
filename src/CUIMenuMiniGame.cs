/*
 * Drives the mini-game invitation popup. Showing it activates the popup, fills the title,
 * description and preview image for the current mini-game ID from DMiniGames.miniGameTable and
 * CLocalization, then plays the show animation. The close button sends a decline analytics event
 * and pops the menu. The play button records that the mini-game was played, saves game data,
 * pauses music, sends an accept event and loads the mini-game scene. Pointer-down handlers only
 * dim the button images, and the matching pointer-up handlers restore them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CUIMenuMiniGame : MonoBehaviour
{
    public GameObject popup;
    public Animator animator;
    public Image closeButtonImage;
    public Image playButtonImage;
    
    [SerializeField] Text _miniGameTitle;
    [SerializeField] Text _miniGameDescription;
    [SerializeField] CSpriteRespository[] _miniGamePreviews;
    [SerializeField] Image _miniGamePreviewImage;

    CMiniGameValue _miniGameValue;
    /// <summary>
    /// Starts at 1001, and ShowMiniGamePopup passes this field back into SetPopupContent, so the
    /// popup shows this entry unless the field is changed elsewhere.
    /// </summary>
    int _minigameID = 1001;
    
    public void ShowMiniGamePopup()
    {
        popup.SetActive(true);
        SetPopupContent(_minigameID);
        animator.Play("MiniGame-Popup");
    }

    void SetPopupContent(int miniGameID)
    {
        _minigameID = miniGameID;
        _miniGameValue = DMiniGames.miniGameTable[_minigameID];

        _miniGameTitle.text = CLocalization.instance.GetStringWithID(_miniGameValue.titleID, string.Empty);
        _miniGameDescription.text = CLocalization.instance.GetStringWithID(_miniGameValue.descriptionID, string.Empty);

        int previewsLength = _miniGamePreviews.Length;
        for (int i = 0; i < previewsLength; i++)
        {
            // Each preview entry is matched by its name parsed as an integer, so entry names must
            // be numeric. The first match wins, and if none matches the image keeps its previous
            // sprite.
            int miniGameId = Convert.ToInt32(_miniGamePreviews[i].name);
            if (miniGameId == _minigameID)
            {
                _miniGamePreviewImage.sprite = _miniGamePreviews[i].sprite;
                break;
            }
        }
    }

    public void CloseMiniGamePointerDown()
    {
        closeButtonImage.color = CConst.instance.whiteDisabled;
    }

    public void CloseMiniGamePointerUp()
    {
        // Tag analytics
        CAnalytics.instance.SendCustomEvent("MINI_GAME_POPUP", new Dictionary<string, object>
        {
            {"action", "decline"}
        });

        closeButtonImage.color = CConst.instance.whiteEnabled;
        CSound.instance.PlaySfx("Button-Click", 0f, false);
        CUIMenu.instance.PopMenu();
    }

    public void PlayHideAnim()
    {
        animator.Play("MiniGame-Hide");
    }

    public void HideStatisticPopup()
    {
        popup.SetActive(false);
    }

    public void ProcessingStackMenu()
    {
        HideStatisticPopup();
        CUIMenu.instance.ProcessingStackMenu();
    }
    
    public void PlayButtonPointerDown()
    {
        playButtonImage.color = CConst.instance.whiteDisabled;
    }

    public void PlayerButtonPointerUp()
    {
        CSound.instance.PlaySfx("Button-Click", 0f, false);
        playButtonImage.color = CConst.instance.whiteEnabled;

        // Mark minigame as played
        if (!PlayerPrefs.HasKey("HAS_PLAY_MINIGAME"))
        {
            PlayerPrefs.SetInt("HAS_PLAY_MINIGAME", 1);
            PlayerPrefs.Save();
        }
        
        // Save Data
        CPermanentStorage.instance.SaveData();
        // Written before the LoadScene call at the end, which replaces the current scene.
        CPersistentDynamicData.SaveToDynamicMap("LP_RATE", CGame.instance.GetTotalRate());
        
        // Pause BGM
        CSound.instance.PauseAllBgm();

        // Tag Analytics
        CAnalytics.instance.SendCustomEvent("MINI_GAME_POPUP", new Dictionary<string, object>
        {
            {"action", "accept"}
        });

        // Load Mini Game Scene
        UnityEngine.SceneManagement.SceneManager.LoadScene("MG_MatchTheBeat");
    }
}
