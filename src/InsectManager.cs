/*
 * Tracks which of five insects the player has found, saves each find, and plays the cutscene shown
 * when an insect is discovered. The registry maps each insect to a persistence key. Start loads
 * the stored flags and counts them. OnInsectSeen marks an insect found, stores it, reports the new
 * total to achievements and saves the slot. An Insect_Trigger starts _Play, which walks the player
 * to the insect, opens a bubble on the canvas with an arrow aimed at it, runs the scene's
 * animation and music, then closes the bubble and records the find; LateUpdate keeps the bubble
 * following the insect meanwhile.
 */
using UnityEngine;
using System.Collections;
using Rewired;
using Pikuniku.Achievements;
using Pikuniku.Persistence;

public class InsectManager : MonoBehaviour
{
    /// <summary>
    /// Pairs an insect with the key its found flag is stored under.
    /// </summary>
    [System.Serializable]
    public class InsectClass
    {
        public Insect ID;
        public string ID_Persistence;
        public bool hasBeenFound;

        public InsectClass(Insect ID, string ID_Persistence, bool hasBeenFound)
        {
            this.ID = ID;
            this.hasBeenFound = hasBeenFound;
            this.ID_Persistence = ID_Persistence;
        }

        public void RetrievePersistence()
        {
            // A key that was never saved reads as false.
            hasBeenFound = DataManager.Get<bool>(ID_Persistence, false);
        }
    }

    /// <summary>
    /// Static instance set in Awake; Insect_Trigger reaches the manager only through it.
    /// </summary>
    public static InsectManager S;

    public int TotalDiscovered;

    /// <summary>
    /// Every entry starts unfound; Start overwrites the flags with the stored values.
    /// </summary>
    private InsectClass[] insectsRegistry = new InsectClass[] {
        new InsectClass(Insect.INSECT_HQ,       "INSECT_HQ", false),
        new InsectClass(Insect.INSECT_FOREST,   "INSECT_FOREST", false),
        new InsectClass(Insect.INSECT_MINE,     "INSECT_MINE", false),
        new InsectClass(Insect.INSECT_MOUNTAIN, "INSECT_MOUNTAIN", false),
        new InsectClass(Insect.INSECT_SWAMP,    "INSECT_SWAMP", false),
    };

    /// <summary>
    /// Passed to SlotManager.S.Save whenever a new insect is recorded.
    /// </summary>
    private SavingParameters saveParameters = new SavingParameters(true, true, false, false, false, false, false, false);

    public RectTransform canvas;
    public Camera camComponent;
    public Transform camTransform;
    public RectTransform rectTran;
    public RectTransform Arrow;
    public float fullSize = 560f;
    private bool active;

    public Vector2 insectPosition;
    public Vector2 bubblePosition;

    public UnityEngine.AudioSource audios;

    /// <summary>
    /// Offsets that place the bubble above the insect and to one side; _Play's orientation picks
    /// which one.
    /// </summary>
    private Vector2 leftDirection = new Vector2(.7f, .7f);
    private Vector2 rightDirection = new Vector2(-.7f, .7f);

    private Vector2 canvasPos;
    private Vector2 arrowDirection;
    private Vector2 worldPosition;
    private float rotationZ;
    private int orientation;

    public UnityEngine.UI.RawImage TextureImg;

    public void Awake()
    {
        S = this;
    }

    public void CalculateTotalDiscovered()
    {
        int total = 0;
        for (int i = 0; i < insectsRegistry.Length; i++)
            if (insectsRegistry[i].hasBeenFound)
                total++;

        TotalDiscovered = total;
    }

    void Start()
    {
        for (int i = 0; i < insectsRegistry.Length; i++)
            insectsRegistry[i].RetrievePersistence();

        CalculateTotalDiscovered();
    }

    /// <summary>
    /// Linear search; an insect missing from the registry counts as not collected.
    /// </summary>
    public bool HasAlreadyBeenCollected(Insect insectID)
    {
        for (int i = 0; i < insectsRegistry.Length; i++)
            if (insectsRegistry[i].ID == insectID)
                return insectsRegistry[i].hasBeenFound;

        return false;
    }

    /// <summary>
    /// Check if the player has already collected every insects.
    /// </summary>
    public bool HasCollectedEveryInsect()
    {
        // Returns false at the first unfound entry, so true means all five are found.
        for (int i = 0; i < insectsRegistry.Length; i++)
            if (!insectsRegistry[i].hasBeenFound)
                return false;

        return true;
    }

    /// <summary>
    /// Enregistrer que l'insect est vu et sauvegarder la progression.
    /// </summary>
    public void OnInsectSeen(Insect insectID)
    {
        for (int i = 0; i < insectsRegistry.Length; i++)
        {
            if (insectsRegistry[i].ID == insectID)
            {
                // An insect that is already found does nothing here, so repeat calls neither save
                // again nor report again.
                if (!insectsRegistry[i].hasBeenFound)
                {
                    // Evaluated before this find is counted, so it compares the previous total
                    // with the registry size.
                    bool shouldProncmnce = TotalDiscovered < insectsRegistry.Length;

                    insectsRegistry[i].hasBeenFound = true;
                    DataManager.Set(insectsRegistry[i].ID_Persistence, true);
                    CalculateTotalDiscovered();

                    if (shouldProncmnce)
                        AchievementManager.S.InsectsDiscovered(TotalDiscovered);

                    SlotManager.S.Save(saveParameters, true);
                }
                return;
            }
        }
    }

    /// <summary>
    /// Cutscene coroutine; expects trigger.scene to be set and orientation to be -1 or 1, as
    /// Insect_Trigger.ActionOn passes.
    /// </summary>
    public IEnumerator _Play(Insect_Trigger trigger, NPC npc, int orientation)
    {
        // The trigger is turned off first so the scene cannot be started twice while it plays.
        trigger.Desactivate();

        active = true;
        // Moves the cutscene camera over the scene bounds but keeps the camera's own z depth.
        Vector3 newCamPos = trigger.scene.camBounds.position;
        newCamPos.z = camTransform.position.z;
        camTransform.position = newCamPos;
        camComponent.orthographicSize = CameraHelper.CalculateOrthographicSize(trigger.scene.camBounds.size);
        camComponent.enabled = true;
        GameManager.SoundSystem.WorldMusic.Pause(1f);

        LevelSpecific.S.Piku.LookIntenselyAt(trigger.transform);
        // The walk target is 1.5 units from the insect on the orientation side; e.g. orientation
        // -1 gives the insect's x minus 1.5. The facing is cast from the negated orientation.
        LevelSpecific.S.Piku.WalkTo(trigger.transform.position + Vector3.right * 1.5f * orientation, (direction)(-orientation));
        LevelSpecific.S.Piku.height = 1.4f;
        while (!LevelSpecific.S.Piku.onTarget)
            yield return null;
        LevelSpecific.S.Piku.LookIntenselyAt(trigger.transform);
        yield return Yields.WaitForASec;

        //Affichage de la fenetre
        worldPosition = trigger.transform.position;
        this.orientation = orientation;

        // Viewport coordinates run from 0 to 1; subtracting 0.5 and scaling by the canvas size
        // gives a position relative to the canvas centre, e.g. viewport x 0.75 on a 1920-wide
        // canvas gives 480.
        canvasPos = LevelSpecific.S.PikuCam.camComp.WorldToViewportPoint(worldPosition);
        canvasPos.x = (canvasPos.x - 0.5f) * canvas.sizeDelta.x;
        canvasPos.y = (canvasPos.y - 0.5f) * canvas.sizeDelta.y;

        // Angle of the vector from the insect's canvas point to the bubble, plus 90 degrees,
        // applied as the arrow's z rotation.
        arrowDirection = (rectTran.localPosition - (Vector3)canvasPos).normalized;
        rotationZ = Mathf.Atan2(arrowDirection.y, arrowDirection.x) * Mathf.Rad2Deg;
        Arrow.localEulerAngles = Vector3.forward * (rotationZ + 90);

        // Shifts the bubble half of fullSize along a diagonal; with orientation 1 and fullSize 560
        // that adds (-196, 196).
        canvasPos += (orientation == 1 ? rightDirection : leftDirection) * fullSize * 0.5f;
        rectTran.localPosition = canvasPos;

        // Turns on LateUpdate, which makes the bubble track the insect from here on.
        enabled = true;

        // Grows the bubble from (0,0,1) to full size over about 0.5 s; z stays 1 throughout.
        for (float i = 0; i < .5f; i += Time.deltaTime)
        {
            rectTran.localScale = Vector3.Lerp(Vector3.forward, Vector3.one, EasingFunction.EaseOutBack(0f, 1f, i / .5f));
            yield return null;
        }

        rectTran.localScale = Vector3.one;

        yield return Yields.WaitForASec;

        // Matches the music to the animation; e.g. 12 s of music over a 10 s clip gives pitch 1.2,
        // so both end together.
        if (trigger.shouldAdjustPitch)
            audios.pitch = trigger.scene.music.length / trigger.scene.clip.length;
        else
            audios.pitch = 1;

        audios.clip = trigger.scene.music;
        audios.Play();
        trigger.scene.animator.Play(trigger.scene.id);

        var currentTime = 0f;
        // Waits the clip's length in scaled time instead of querying the animator.
        while (currentTime < trigger.scene.clip.length)
        {
            currentTime += Time.deltaTime;
            yield return null;
        }

        yield return Yields.WaitForASec;
        GameManager.SoundSystem.WorldMusic.Resume(1f);

        for (float i = 0; i < .5f; i += Time.deltaTime)
        {
            rectTran.localScale = Vector3.Lerp(Vector3.one, Vector3.zero + Vector3.forward, EasingFunction.EaseInBack(0f, 1f, i / .5f));
            yield return null;
        }

        rectTran.localScale = Vector3.zero;

        active = false;

        LevelSpecific.S.Piku.LookStopIntense(trigger.transform);
        LevelSpecific.S.Piku.forceOrientation = direction.none;
        LevelSpecific.S.Piku.Reset_BodyHeight();
        LevelSpecific.S.Piku.PlayerInput();

        // The find is recorded only after the whole scene has played.
        OnInsectSeen(trigger.InsectID);
        camComponent.enabled = false;
        enabled = false;
    }

    /// <summary>
    /// Runs only while _Play keeps the component enabled; it uses the same mapping as _Play but
    /// moves the bubble smoothly instead of snapping it.
    /// </summary>
    private void LateUpdate()
    {
        // posiition
        canvasPos = LevelSpecific.S.PikuCam.camComp.WorldToViewportPoint(worldPosition);
        canvasPos.x = (canvasPos.x - 0.5f) * canvas.sizeDelta.x;
        canvasPos.y = (canvasPos.y - 0.5f) * canvas.sizeDelta.y;

        // direction
        arrowDirection = (rectTran.localPosition - (Vector3)canvasPos).normalized;
        rotationZ = Mathf.Atan2(arrowDirection.y, arrowDirection.x) * Mathf.Rad2Deg;
        Arrow.localEulerAngles = Vector3.forward * (rotationZ + 90);

        canvasPos += (orientation == 1 ? rightDirection : leftDirection) * fullSize * 0.5f;
        // Moves toward the target at rate 20 per second; at 60 fps each frame covers about a third
        // of the remaining distance.
        rectTran.localPosition = Vector2.Lerp(rectTran.localPosition, canvasPos, Time.deltaTime * 20f);
    }

    /// <summary>
    /// Uses the bounds height unless the screen aspect would leave the width uncovered, then
    /// returns half; e.g. bounds 10 by 4 on 16:9 gives 4 × 1.78 ≈ 7.1 &lt; 10, so height becomes 10
    /// / 1.78 ≈ 5.63 and the result is about 2.81.
    /// </summary>
    float CalculateOrthographicSize(Bounds bounds)
    {
        float orthographicSize = bounds.size.y;
        float screenRatio = (float)Screen.width / (float)Screen.height;
        float targetRatio = orthographicSize * screenRatio;
        if (targetRatio < bounds.size.x)
        {
            targetRatio = bounds.size.x;
            orthographicSize = targetRatio / screenRatio;
        }

        float distance = orthographicSize / 2f;
        return distance;
    }
}
