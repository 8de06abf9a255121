/*
 * Shows the love bottle's fill level and plays its full and collect effects. UpdateBarSize reads
 * CLoveBottle's state to set the bar fill, the opacity and whether the shake script runs. The
 * shake script calls FullAction through the delegate set in Start. A full bottle plays a sound and
 * a grow-then-shrink pulse coroutine. Collecting stops the pulse, resets rotation and scale,
 * spawns pooled love objects and plays the emptying animation.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/*
	Description : The love bottle of this game which can be filled by the player during the game.
*/
public class CUILoveBottle : MonoBehaviour
{
	#region Variable Declaration
	public CShakeRotate shakeRotateScript;
	public Image loveBottleBackground;
	public Image loveBottleBar;
	public Image loveBottleForeground;
	public GameObject chainGameobject;
	public Text loveText;

	public bool isCollecting;
	public GameObject loveInstantiatePos;
	public CLovePooler lovePooler;
	public Animation animation;
	/// <summary>
	/// Number of pooled love objects spawned per collection, 0.1 seconds apart.
	/// </summary>
	private int instanceCount = 5;
	#endregion
	#region private variable
	/// <summary>
	/// Resting scale of the bottle; each scale effect starts from it and returns to it.
	/// </summary>
	private float normalScaleUp = 1.2f;
	private float scaleUpAmount = 0.2f;
	private float scaleUpDuration = 0.8f;
	private Coroutine scaleUpCoroutine;
	#endregion
	#region Event Method
	void Start()
	{
		//Setup Delegate.
		shakeRotateScript.desiredMethod = FullAction;
	}
	#endregion

	#region Private Method
	/// <summary>
	/// Any running pulse is stopped and the scale snapped back first, so a new pulse never overlaps
	/// an old one. The chain is hidden on any call, full or not.
	/// </summary>
	private void FullAction(bool state)
	{
		if(scaleUpCoroutine != null)
		{
			StopCoroutine(scaleUpCoroutine);
			gameObject.transform.localScale = normalScaleUp * Vector3.one;
		}
		//Remove Chain after fill bar
		if(chainGameobject.activeInHierarchy)
			HideChain();
		
		if(state)//Full
		{
			//Play FX
			CSound.instance.PlaySfx("LoveBottle-Full");
			scaleUpCoroutine = StartCoroutine(ScaleUpLoveBottle());
		}
	}
	
	IEnumerator ScaleUpLoveBottle()
	{
		float currentTick = 0f;
		while (currentTick < scaleUpDuration)
		{
			// Scale rises linearly from 1.2 to 1.2 × 1.2 = 1.44 over scaleUpDuration, and the
			// second loop mirrors it back down.
			gameObject.transform.localScale = (normalScaleUp * Vector3.one) * (1f + (scaleUpAmount * currentTick / scaleUpDuration));
			currentTick += Time.deltaTime;
			yield return CConst.instance.waitForEndofFrame;
		}
		
		currentTick = 0f;
		while (currentTick < scaleUpDuration)
		{
			gameObject.transform.localScale = (normalScaleUp * Vector3.one) * (1f + (scaleUpAmount * (scaleUpDuration - currentTick) / scaleUpDuration));
			currentTick += Time.deltaTime;
			yield return CConst.instance.waitForEndofFrame;
		}
		
		// Snaps to the exact resting scale, since the last frame's tick can stop short of the end.
		gameObject.transform.localScale = normalScaleUp * Vector3.one;
		scaleUpCoroutine = null;
	}
	
	private void UpdateTransparancy(bool isMaxCapacity)
	{
		if(isMaxCapacity)
		{
			loveBottleBackground.color = CConst.instance.whiteEnabled;
			loveBottleBar.color = CConst.instance.whiteEnabled;
			loveBottleForeground.color = CConst.instance.whiteEnabled;
		}
		else
		{
			loveBottleBackground.color = CConst.instance.whiteTransparent;
			loveBottleBar.color = CConst.instance.whiteTransparent;
			loveBottleForeground.color = CConst.instance.whiteTransparent;
		}
	}
	
	IEnumerator CollectLoveAnimation(double lovePoint)
	{
		isCollecting = true;
		
		for(int i = 0; i < instanceCount; i++)
		{
			lovePooler.GetLoveBottleLove(loveInstantiatePos.transform.position);
			yield return new WaitForSeconds(0.1f);
		}
		isCollecting = false;
	}
	#endregion
	
	#region PublicMethod	
	public void UpdateBarSize()
	{
		// Offline earnings show the bottle as full and shaking, whatever fillPercentage is.
		if(CLoveBottle.instance.hasOfflineEarning)
		{			
			UpdateTransparancy(true);
			shakeRotateScript.enabled = true;
			loveBottleBar.fillAmount = 1f;
		}
		else
		{
			bool isMaxCapacity = CLoveBottle.instance.fillPercentage >= 100f;
			UpdateTransparancy(isMaxCapacity);
			shakeRotateScript.enabled = isMaxCapacity;
			// fillPercentage runs on a 0–100 scale, so 45 gives a fillAmount of 0.45. A value of
			// 100 or more also turns on shaking and full opacity.
			loveBottleBar.fillAmount = CLoveBottle.instance.fillPercentage / 100f;
		}
	}

	public void LoveBottlePointerDown()
	{
		loveBottleBackground.color = CConst.instance.whiteDisabled;
		loveBottleBar.color = CConst.instance.whiteDisabled;
		loveBottleForeground.color = CConst.instance.whiteDisabled;
	}
	
	public void LoveBottlePointerUp()
	{
		// Pointer up asks CLoveBottle to collect, then restores the full-opacity tint set dim by
		// pointer down.
		CLoveBottle.instance.CollectLoveBottle();
		loveBottleBackground.color = CConst.instance.whiteEnabled;
		loveBottleBar.color = CConst.instance.whiteEnabled;
		loveBottleForeground.color = CConst.instance.whiteEnabled;
	}

	public void CollectLoveBottleAnimation(double lovePoint)
	{
		StartCoroutine (CollectLoveAnimation (lovePoint));
		shakeRotateScript.enabled = false;
		// Clears any tilt the shake left behind, since the shake is switched off on the line
		// above.
		gameObject.transform.localRotation = Quaternion.identity;
		if(scaleUpCoroutine != null)
		{
			StopCoroutine(scaleUpCoroutine);
			scaleUpCoroutine = null;
		}
		gameObject.transform.localScale = normalScaleUp * Vector3.one;
		loveText.text = string.Format("+{0}", CConverter.ToFormatString(lovePoint, 2, false));
		animation.Play ("LoveBottle-ToEmpty");
	}

	public void ShowChain()
	{
		chainGameobject.SetActive (true);
	}
	
	private void HideChain()
	{
		chainGameobject.SetActive (false);
	}
	#endregion
}
