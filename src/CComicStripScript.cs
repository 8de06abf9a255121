/*
 * Plays the intro comic animation, at fastSpeed while a finger is down and at slowSpeed otherwise.
 * Once setComicEnded is called or 19 seconds have passed, the next new touch starts loading the
 * Gameplay scene, records COMIC_SHOWN in PlayerPrefs and stops the comic audio.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class CComicStripScript : MonoBehaviour {
	private bool isComicEnded = false;
	private bool hasLoadGameplay = false;
	private float loadTime = 0f;

	Animator animator;
	private float slowSpeed = .65f;
	private float fastSpeed = 4f;
	public Text continueText;
	AudioSource comicAudioSource;

	// Use this for initialization
	void Awake () {
		loadTime = Time.time;
		animator = this.GetComponent<Animator>();
		comicAudioSource = this.GetComponent<AudioSource>();
		comicAudioSource.volume = CSound.instance.sfxVolume;
		continueText.text = CLocalization.instance.GetStringWithID(900000060, string.Empty).ToUpper();
	}

	public void setComicEnded(){
		isComicEnded = true;
	}
	
	// Update is called once per frame
	void Update () {
		if(isComicEnded || Time.time - loadTime >= 19){
			// load looping screen
			if(!hasLoadGameplay){
				bool hasTouched = false;
				// Only a touch that begins this frame counts, so a finger held down during the
				// comic does not skip ahead.
				for(int i = 0; i < Input.touchCount; ++i){
					if(Input.touches[i].phase == TouchPhase.Began) {
						hasTouched = true;
						break;
					}
				}
				if(hasTouched){
					continueText.text = CLocalization.instance.GetStringWithID(900000061, string.Empty).ToUpper();
					SceneManager.LoadSceneAsync("Gameplay");
					PlayerPrefs.SetInt("COMIC_SHOWN", 1);
					PlayerPrefs.Save();
					// Keeps later touches from starting the scene load again.
					hasLoadGameplay = true;
					comicAudioSource.Stop();
				}
			}
		}else{
			bool isTouching = Input.touchCount > 0;
			animator.speed = isTouching ? fastSpeed : slowSpeed;
		}
	}

	public void PlaySoundWithName(string name){
		comicAudioSource.Stop();
		comicAudioSource.clip = CSound.instance.GetAudioClipByKey(name);
		comicAudioSource.Play();
	}
}
