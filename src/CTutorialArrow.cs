/*
 * Places a tutorial arrow on a canvas beside a target's world position and bobs it back and forth
 * along a single axis. InitWithDirection converts the world position to canvas units, rotates the
 * arrow for the chosen side, and works out a start, a min and a max anchored position. Update then
 * loops through three timed phases: start to max, max to min, and min back to start. Each phase
 * lerps from the position captured when the previous phase ended, with currentTick counting the
 * phase's elapsed seconds. HideArrow deactivates the object, and Unity does not call Update on
 * inactive objects, so the loop stops.
 */
using UnityEngine;

public class CTutorialArrow : MonoBehaviour
{
    public RectTransform rectTransform;

    /// <summary>
    /// Scale from world units to anchored-position units; a target at world x 2.5 lands at anchored
    /// x 250.
    /// </summary>
    private float worldToCanvasMultiplier = 100.0f;

    private Vector2 rectPosition;
    private Vector2 rectPositionMin;
    private Vector2 rectPositionMax;
    private Vector2 currRectPosition;
    /// <summary>
    /// Offset on each side of the start position that bounds the bob; min is start minus this and
    /// max is start plus it.
    /// </summary>
    private float animPosTransition;
    private float animPosXMax;
    private float animPosXMin;
    private float animPosYMax;
    private float animPosYMin;
    private float initialPosX;
    private float initialPosY;
    /// <summary>
    /// Current phase: 0 moves toward max, 1 toward min, 2 back to the start position.
    /// </summary>
    private int animState;
    private float currentTick;

    /// <summary>
    /// Durations in seconds of the three phases, in the order Update runs them.
    /// </summary>
    public float iniToMaxTime = 0.25f;
    public float maxToMinTime = 0.5f;
    public float minToIniTime = 0.25f;

	/// <summary>
	/// Only direction codes 2, 4, 6 and 8 set rotation and positions; any other code keeps the
	/// values from the previous call. targetDistance is in canvas units and is added after scaling.
	/// Example: direction 2, target (1, 2), distance 50, transition 10 gives a start of (100, 250),
	/// with y moving between 240 and 260 and x fixed.
	/// </summary>
	public void InitWithDirection(int direction, Vector3 targetPos, float targetDistance, float targetTransition)
    {
        this.gameObject.SetActive(true);
        this.animPosTransition = targetTransition;
        switch (direction)
        {
            // Arrow above the target, unrotated, moving vertically.
            case 2:
                this.gameObject.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, 0f);
                this.initialPosX = targetPos.x * this.worldToCanvasMultiplier;
                this.initialPosY = targetPos.y * this.worldToCanvasMultiplier + targetDistance;
                this.animPosXMin = this.animPosXMax = this.initialPosX;
                this.animPosYMin = this.initialPosY - this.animPosTransition;
                this.animPosYMax = this.initialPosY + this.animPosTransition;
                break;
            // Arrow left of the target, rotated 90 degrees, moving horizontally.
            case 4:
                this.gameObject.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, 90f);
                this.initialPosX = targetPos.x * this.worldToCanvasMultiplier - targetDistance;
                this.initialPosY = targetPos.y * this.worldToCanvasMultiplier;
                this.animPosYMin = this.animPosYMax = this.initialPosY;
                this.animPosXMin = this.initialPosX - this.animPosTransition;
                this.animPosXMax = this.initialPosX + this.animPosTransition;
                break;
            // Arrow right of the target, rotated 270 degrees, moving horizontally.
            case 6:
                this.gameObject.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, 270f);
                this.initialPosX = targetPos.x * this.worldToCanvasMultiplier + targetDistance;
                this.initialPosY = targetPos.y * this.worldToCanvasMultiplier;
                this.animPosYMin = this.animPosYMax = this.initialPosY;
                this.animPosXMin = this.initialPosX - this.animPosTransition;
                this.animPosXMax = this.initialPosX + this.animPosTransition;
                break;
            // Arrow below the target, rotated 180 degrees, moving vertically.
            case 8:
                this.gameObject.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, 180f);
                this.initialPosX = targetPos.x * this.worldToCanvasMultiplier;
                this.initialPosY = targetPos.y * this.worldToCanvasMultiplier - targetDistance;
                this.animPosXMin = this.animPosXMax = this.initialPosX;
                this.animPosYMin = this.initialPosY - this.animPosTransition;
                this.animPosYMax = this.initialPosY + this.animPosTransition;
                break;
        }
        rectPosition = new Vector2(initialPosX, initialPosY);
        rectPositionMin = new Vector2(animPosXMin, animPosYMin);
        rectPositionMax = new Vector2(animPosXMax, animPosYMax);
        // Snaps to the start and resets phase and tick, so re-initialising mid-animation restarts
        // cleanly from phase 0.
        rectTransform.anchoredPosition = rectPosition;
        this.animState = 0;
        this.currRectPosition = this.rectPosition;
        this.currentTick = 0f;
    }

	public void HideArrow()
    {
        this.gameObject.SetActive(false);
    }
	
	void Update()
    {
	    if (this.animState == 0)
        {
            if (this.currentTick < this.iniToMaxTime)
            {
                // t is currentTick / iniToMaxTime and stays below 1 inside this branch, so the
                // last frame may stop short of max; the next phase starts from wherever the arrow
                // actually stopped.
                this.rectTransform.anchoredPosition = Vector2.Lerp(this.currRectPosition, this.rectPositionMax, this.currentTick / this.iniToMaxTime);
                this.currentTick += Time.deltaTime;
            }
            else
            {
                // Captures the actual position rather than the phase target, which keeps the
                // motion continuous between phases.
                this.currRectPosition = this.rectTransform.anchoredPosition;
                this.animState = 1;
                // The tick starts at this frame's deltaTime rather than 0, so the switching frame
                // counts toward the new phase.
                this.currentTick = Time.deltaTime;
            }
        }
        else if (this.animState == 1)
        {
            if (this.currentTick < this.maxToMinTime)
            {
                this.rectTransform.anchoredPosition = Vector2.Lerp(this.currRectPosition, this.rectPositionMin, this.currentTick / this.maxToMinTime);
                this.currentTick += Time.deltaTime;
            }
            else
            {
                this.currRectPosition = this.rectTransform.anchoredPosition;
                this.animState = 2;
                this.currentTick = Time.deltaTime;
            }
        }
        else if (this.animState == 2)
        {
            if (this.currentTick < this.minToIniTime)
            {
                this.rectTransform.anchoredPosition = Vector2.Lerp(this.currRectPosition, this.rectPosition, this.currentTick / this.minToIniTime);
                this.currentTick += Time.deltaTime;
            }
            else
            {
                this.currRectPosition = this.rectTransform.anchoredPosition;
                this.animState = 0;
                this.currentTick = Time.deltaTime;
            }
        }
	}
}
