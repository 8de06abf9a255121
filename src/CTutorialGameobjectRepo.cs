using UnityEngine;

public class CTutorialGameobjectRepo : MonoBehaviour
{
	public GameObject repoObject;

	// the repo sits on an always active object named as in the tutorial tables
	public static CTutorialGameobjectRepo GetRepo(string repoName)
	{
		GameObject repo = GameObject.Find(repoName);
		if (repo == null)
		{
			return null;
		}
		return repo.GetComponent<CTutorialGameobjectRepo>();
	}
}
