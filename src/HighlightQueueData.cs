/*
 * Holds a highlight type with a reference transform and position.
 */
using UnityEngine;

public class HighlightQueueData {

	public string highlightType;
	public Transform refElement;
	public Vector3 refPosition;
}
