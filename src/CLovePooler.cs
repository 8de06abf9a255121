/*
 * Spawns and recycles floating hearts, the value labels that go with them, and viewer and bottle
 * hearts, keeping each kind in its own list of pre-created instances. A Get method places a free
 * instance at the hit point and picks a short random offset with GeneratePathDelay. It then builds
 * a curved route to the shared target with GeneratePathTarget and starts the sprite and label
 * animations. An instance counts as free while it sits at the parked local position of 999, which
 * the Add methods set and the sprite scripts restore when they finish. When no instance is free,
 * the pool grows by one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base for the heart sprites this pooler drives. StartAnimation receives the first offset and the
/// four-point route, and subclasses keep that route in pathToTarget for the second leg.
/// </summary>
public abstract class CLoveSprite : MonoBehaviour
{
    public RectTransform rectTransform;
    public Image loveImage;
    public float delayTime;

    protected Vector3[] pathToTarget;

    public abstract void ResetAnimation();

    public abstract void StartAnimation(Vector3 pathDelay, Vector3[] pathToTarget);
}

/// <summary>
/// Base for value labels. The pooler calls SetText before StartAnimation and passes the same offset
/// as the paired sprite.
/// </summary>
public abstract class CLoveText : MonoBehaviour
{
    public Text textComponent;
    public Outline outlineComponent;
    public float delayTime;

    protected Vector3[] pathToTarget;

    public abstract void SetText(string value);

    public abstract void ResetAnimation();

    public abstract void StartAnimation(Vector3 pathDelay);
}

public class CLovePooler : MonoBehaviour
{
    /// <summary>
    /// Pairs one sprite with its label, and viewer and bottle entries leave the label fields unset.
    /// Because this is a struct, List.Add stores a copy, so every field must be filled before the
    /// entry is added.
    /// </summary>
    struct SLove
    {
        public RectTransform spriteRectTransform { get; set; }
        public RectTransform textRectTransform { get; set; }
        public CLoveSprite spriteScript { get; set; }
        public CLoveText textScript { get; set; }
    }

    public static float viewerTargetDuration2 = 0.5f;

    public Vector3 targetPosition;
    public Vector3 viewerTargetPosition;

    public Transform normalSpriteContainer;
    public Transform normalTextContainer;
    public Transform criticalSpriteContainer;
    public Transform criticalTextContainer;
    public Transform viewerSpriteContainer;
    public Transform loveBottleSpriteContainer;

    public GameObject normalSpritePrefab;
    public GameObject normalTextPrefab;
    public GameObject criticalSpritePrefab;
    public GameObject criticalTextPrefab;
    public GameObject viewerSpritePrefab;

    public int normalInitCount;
    public int criticalInitCount;
    public int viewerInitCount;
    public int loveBottleInitCount;

    /// <summary>
    /// Each list only grows, since no code shown here removes entries; an entry is reused by being
    /// found at the parked position.
    /// </summary>
    private List<SLove> normalLovePooler = new List<SLove>();
    private List<SLove> criticalLovePooler = new List<SLove>();
    private List<SLove> viewerLovePooler = new List<SLove>();
    private List<SLove> loveBottlePooler = new List<SLove>();

    private Vector3 GeneratePathDelay(Vector3 worldPoint, float delayDistance)
    {
        Vector3 pathDelay = new Vector3();

        // Near the top of the orthographic view (the point plus twice the offset reaches the
        // half-height), the angle is drawn around 180 degrees so the heart drops. Elsewhere it is
        // drawn around 0 degrees so the heart rises. E.g. an angle of 180 gives sin 0 and cos -1,
        // so a distance of 0.75 yields (0, -0.75).
        if (worldPoint.y + delayDistance*2f >= Camera.main.orthographicSize)
        {
            // x and y each draw their own angle, and the int Random.Range excludes its upper
            // bound, so the offset's length is only close to delayDistance.
            pathDelay.x = Mathf.Sin(Mathf.Deg2Rad * UnityEngine.Random.Range(150, 210)) * delayDistance;
            pathDelay.y = Mathf.Cos(Mathf.Deg2Rad * UnityEngine.Random.Range(150, 210)) * delayDistance;
        }
        else
        {
            pathDelay.x = Mathf.Sin(Mathf.Deg2Rad * UnityEngine.Random.Range(-30, 30)) * delayDistance;
            pathDelay.y = Mathf.Cos(Mathf.Deg2Rad * UnityEngine.Random.Range(-30, 30)) * delayDistance;
        }

        return pathDelay;
    }

    private Vector3[] GeneratePathTarget(Vector3 startingPoint, float middleFactorMin, float middleFactorMax, float maxAngle, bool isViewerLove = false)
    {
        // Slots 0 and 3 hold the start and the end, and slots 1 and 2 share one bent middle point,
        // which gives the LeanTween curve a single bend.
        Vector3[] targets = new Vector3[4];

        targets[0] = startingPoint;

        if (!isViewerLove)
            targets[3] = targetPosition;
        else
            targets[3] = viewerTargetPosition;

        // Scaling the sum by a factor near 0.5 puts the middle near the midpoint; e.g. (0,0) and
        // (2,0) with 0.5 give (1,0).
        targets[1] = (targets[0] + targets[3])*UnityEngine.Random.Range(middleFactorMin, middleFactorMax);
       
        float rx = targets[3].x - targets[0].x;
        float ry = targets[3].y - targets[0].y;
        float angle = UnityEngine.Random.Range(-maxAngle, maxAngle);

        // Pushes the middle along a perpendicular of the route by angle times the route's length,
        // with the sign following the x direction. E.g. rx 2, ry 0 and angle 0.1 move (1,0) to
        // (1,-0.2).
        if(rx>0)
        {
            targets[1].x += ry * angle;
            targets[1].y -= rx * angle;
        }
        else
        {
            targets[1].x -= ry * angle;
            targets[1].y += rx * angle;
        }

        targets[2] = targets[1];

        return targets;
    }

    void Start()
    {
        // Fills each pool up front so early hits reuse instances instead of instantiating them.
        for (int i = 0; i < normalInitCount; i++)
        {
           AddNormalLove(false);
        }

        for (int i = 0; i < criticalInitCount; i++)
        {
            AddCriticalLove(false);
        }

        for (int i = 0; i < viewerInitCount; i++)
        {
            AddViewerLove(false);
        }

        for (int i = 0; i < loveBottleInitCount; i++)
        {
            AddLoveBottleLove(false);
        }
    }

    public GameObject AddNormalLove(bool activeStatus)
    {
        GameObject loveSpriteObj = Instantiate(normalSpritePrefab, Vector3.zero, Quaternion.identity);
        // Passing false keeps local values, so the prefab's scale and the parked position apply
        // inside the container.
        loveSpriteObj.transform.SetParent(normalSpriteContainer, false);
        loveSpriteObj.transform.localPosition = Vector3.one * 999f;

        SLove normalLove = new SLove();
        normalLove.spriteRectTransform = loveSpriteObj.GetComponent<RectTransform>();
        normalLove.spriteScript = loveSpriteObj.GetComponent<CNormalLoveSprite>();

        // Passed by ref so the label fields land in this local struct before its copy goes into
        // the list.
        AddNormalText(activeStatus, ref normalLove);

        normalLovePooler.Add(normalLove);

        return loveSpriteObj;
    }

    private GameObject AddNormalText(bool activeStatus, ref SLove normalLove)
    {
        GameObject loveTextObj = Instantiate(normalTextPrefab, Vector3.zero, Quaternion.identity);
        loveTextObj.transform.SetParent(normalTextContainer, false);
        loveTextObj.transform.localPosition = Vector3.one * 999f;

        normalLove.textRectTransform = loveTextObj.GetComponent<RectTransform>();
        normalLove.textScript = loveTextObj.GetComponent<CNormalLoveText>();

        return loveTextObj;
    }

    public void GetNormalLove(string value, Vector3 worldPoint)
    {
        // The offset is computed before z is cleared; GeneratePathDelay reads only y.
        Vector3 pathDelay = GeneratePathDelay(worldPoint, 0.75f);

        worldPoint.z = 0f;

        for (int i = 0; i < normalLovePooler.Count; i++)
        {
            // Only the sprite's local x decides whether a slot is free, and parked instances sit
            // at 999.
            if (normalLovePooler[i].spriteRectTransform.gameObject.transform.localPosition.x >= 900)
            {
                // Uses 100 canvas units per world unit, and the label sits 60 units right of the
                // heart.
                normalLovePooler[i].spriteRectTransform.anchoredPosition = worldPoint* 100f;
                // The curve starts where the offset move ends, so the two legs join.
                normalLovePooler[i].spriteScript.StartAnimation(pathDelay, GeneratePathTarget(worldPoint+pathDelay, 0.45f, 0.55f, 0.15f));
                normalLovePooler[i].textRectTransform.anchoredPosition = worldPoint * 100f + Vector3.right*60f;
                normalLovePooler[i].textScript.SetText(value);
                normalLovePooler[i].textScript.StartAnimation(pathDelay);
                return;
            }
        }

        // No free slot was found, so the pool grows by one and the new last entry is used.
        AddNormalLove(true);

        int lastIndex = normalLovePooler.Count - 1;

        normalLovePooler[lastIndex].spriteRectTransform.anchoredPosition = worldPoint* 100f;
        normalLovePooler[lastIndex].spriteScript.StartAnimation(pathDelay, GeneratePathTarget(worldPoint+pathDelay, 0.45f, 0.55f, 0.15f));
        normalLovePooler[lastIndex].textRectTransform.anchoredPosition = worldPoint*100f + Vector3.right*60f;
        normalLovePooler[lastIndex].textScript.SetText(value);
        normalLovePooler[lastIndex].textScript.StartAnimation(pathDelay);
    }

    public GameObject AddCriticalLove(bool activeStatus)
    {
        GameObject loveSpriteObj = Instantiate(criticalSpritePrefab, Vector3.zero, Quaternion.identity);
        loveSpriteObj.transform.SetParent(criticalSpriteContainer, false);
        loveSpriteObj.transform.localPosition = Vector3.one * 999f;

        SLove criticalLove = new SLove();
        criticalLove.spriteRectTransform = loveSpriteObj.GetComponent<RectTransform>();
        criticalLove.spriteScript = loveSpriteObj.GetComponent<CCriticalLoveSprite>();

        AddCriticalText(activeStatus, ref criticalLove);

        criticalLovePooler.Add(criticalLove);

        return loveSpriteObj;
    }

    private GameObject AddCriticalText(bool activeStatus, ref SLove criticalLove)
    {
        GameObject loveTextObj = Instantiate(criticalTextPrefab, Vector3.zero, Quaternion.identity);
        loveTextObj.transform.SetParent(criticalTextContainer, false);
        loveTextObj.transform.localPosition = Vector3.one * 999f;

        criticalLove.textRectTransform = loveTextObj.GetComponent<RectTransform>();
        criticalLove.textScript = loveTextObj.GetComponent<CCriticalLoveText>();

        return loveTextObj;
    }

    public void GetCriticalLove(string value, Vector3 worldPoint)
    {
        Vector3 pathDelay = GeneratePathDelay(worldPoint, 0.75f);
        
        worldPoint.z = 0f;

        for (int i = 0; i < criticalLovePooler.Count; i++)
        {
            if (criticalLovePooler[i].spriteRectTransform.gameObject.transform.localPosition.x >= 900)
            {
                // Critical hearts use a 1.5 offset, which replaces the 0.75 value before use on
                // both the reuse and growth paths.
                pathDelay = GeneratePathDelay(worldPoint, 1.5f);
                criticalLovePooler[i].spriteRectTransform.anchoredPosition = worldPoint* 100f;
                // Gives a wider spread than normal hearts: a middle factor of 0.35–0.65 and a bend
                // of up to 0.3.
                criticalLovePooler[i].spriteScript.StartAnimation(pathDelay, GeneratePathTarget(worldPoint+pathDelay, 0.35f, 0.65f, 0.3f));
                // The critical label sits 75 units right of its heart.
                criticalLovePooler[i].textRectTransform.anchoredPosition = worldPoint * 100f + Vector3.right*75f;
                criticalLovePooler[i].textScript.SetText(value);
                criticalLovePooler[i].textScript.StartAnimation(pathDelay);
                return;
            }
        }

        AddCriticalLove(true);
        pathDelay = GeneratePathDelay(worldPoint, 1.5f);

        int lastIndex = criticalLovePooler.Count - 1;

        criticalLovePooler[lastIndex].spriteRectTransform.anchoredPosition = worldPoint*100f;
        criticalLovePooler[lastIndex].spriteScript.StartAnimation(pathDelay, GeneratePathTarget(worldPoint+pathDelay, 0.35f, 0.65f, 0.3f));
        criticalLovePooler[lastIndex].textRectTransform.anchoredPosition = worldPoint * 100f + Vector3.right*75f;
        criticalLovePooler[lastIndex].textScript.SetText(value);
        criticalLovePooler[lastIndex].textScript.StartAnimation(pathDelay);
    }

    public GameObject AddViewerLove(bool activeStatus)
    {
        GameObject loveSpriteObj = Instantiate(viewerSpritePrefab, Vector3.zero, Quaternion.identity);
        loveSpriteObj.transform.SetParent(viewerSpriteContainer, false);
        loveSpriteObj.transform.localPosition = Vector2.one*999f;

        SLove viewerLove = new SLove();
        viewerLove.spriteRectTransform = loveSpriteObj.GetComponent<RectTransform>();
        viewerLove.spriteScript = loveSpriteObj.GetComponent<CViewerLoveSprite>();

        viewerLovePooler.Add(viewerLove);

        return loveSpriteObj;
    }

    public void GetViewerLove(Vector3 worldPoint)
    {
        worldPoint.z = 0f;

        for (int i = 0; i < viewerLovePooler.Count; i++)
        {
            if (viewerLovePooler[i].spriteRectTransform.gameObject.transform.localPosition.x >= 900)
            {
                viewerLovePooler[i].spriteRectTransform.anchoredPosition = worldPoint*100f;
                // Viewer hearts skip the offset and head for viewerTargetPosition, and they have
                // no label.
                viewerLovePooler[i].spriteScript.StartAnimation(Vector3.zero, GeneratePathTarget(worldPoint,0.45f,0.55f,0.15f,true));
                return;
            }
        }

        AddViewerLove(true);

        int lastIndex = viewerLovePooler.Count - 1;

        viewerLovePooler[lastIndex].spriteRectTransform.anchoredPosition = worldPoint*100f;
        viewerLovePooler[lastIndex].spriteScript.StartAnimation(Vector3.zero, GeneratePathTarget(worldPoint,0.45f,0.55f,0.15f,true));
    }

    public GameObject AddLoveBottleLove(bool activeStatus)
    {
        // Bottle hearts reuse the normal heart prefab and script but sit under their own
        // container.
        GameObject loveSpriteObj = Instantiate(normalSpritePrefab, Vector3.zero, Quaternion.identity);
        loveSpriteObj.transform.SetParent(loveBottleSpriteContainer, false);
        loveSpriteObj.transform.localPosition = Vector2.one*999f;

        SLove loveBottleLove = new SLove();
        loveBottleLove.spriteRectTransform = loveSpriteObj.GetComponent<RectTransform>();
        loveBottleLove.spriteScript = loveSpriteObj.GetComponent<CNormalLoveSprite>();

        loveBottlePooler.Add(loveBottleLove);

        return loveSpriteObj;
    }

    public void GetLoveBottleLove(Vector3 worldPoint)
    {
        Vector3 pathDelay = GeneratePathDelay(worldPoint, 0.75f);

        worldPoint.z = 0f;

        for (int i = 0; i < loveBottlePooler.Count; i++)
        {
            if (loveBottlePooler[i].spriteRectTransform.gameObject.transform.localPosition.x >= 900)
            {
                loveBottlePooler[i].spriteRectTransform.anchoredPosition = worldPoint*100f;
                loveBottlePooler[i].spriteScript.StartAnimation(pathDelay, GeneratePathTarget(worldPoint+pathDelay, 0.45f, 0.55f, 0.15f));
                return;
            }
        }

        AddLoveBottleLove(true);
        // A newly added bottle heart gets no offset, and its curve begins at the hit point itself.
        pathDelay=Vector3.zero;

        int lastIndex = loveBottlePooler.Count - 1;

        loveBottlePooler[lastIndex].spriteRectTransform.anchoredPosition = worldPoint*100f;
        loveBottlePooler[lastIndex].spriteScript.StartAnimation(pathDelay, GeneratePathTarget(worldPoint, 0.45f, 0.55f, 0.15f));
    }
}
