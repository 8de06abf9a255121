/*
 * Initializes the Facebook SDK once and activates the app when initialization completes.
 */
using UnityEngine;
using Facebook.Unity;

public class CFBHandler : MonoBehaviour
{
	public void InitFacebook()
	{
		if (!FB.IsInitialized)
		{
			FB.Init(FB.ActivateApp);
		}
	}
}
