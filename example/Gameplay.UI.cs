/*
 * Creates the top bar, bottom bar and menu. It then sets the bottom bar's hidden offset, moves the
 * player UI onto the first bottom tab's content camera and turns off every light-effect image.
 */
using UnityEngine;

public static partial class Scenes
{
	static CUIBot uiBot;

	static partial void AddUI()
	{
		CUITop top = SceneBuilder.Add<CUITop>();
		top.topIconAnimators = new Animator[3];
		top.topIconBaloonTypes = new[] { "tap", "viewer", "crit" };
		uiBot = SceneBuilder.Add<CUIBot>();
		uiBot.tabs = new CUIBotTab[5];
		uiBot.contents = new CUIBotContent[5];
		SceneBuilder.Add<CUIMenu>();
	}

	static partial void ConfigureUI()
	{
		uiBot.hiddenY = -420f;
		CUIPlayer player = Object.FindObjectOfType<CUIPlayer>();
		// The player's old bottom camera object is destroyed before its reference is pointed at
		// content 0's camera.
		Object.Destroy(player.uiBotPlayerCamera.gameObject);
		player.uiBotPlayerCamera = uiBot.contents[0].contentCamera;

		foreach (CLightEffect light in Object.FindObjectsOfType<CLightEffect>())
		{
			light.lightImage.enabled = false;
		}
	}
}
