/*
 * Shows a trophy gift box. On Start it hides itself if TrophiesManager already has a state for the
 * trophy. Otherwise it subscribes to visibility changes and builds the trophy display with
 * per-instance material copies tinted black. While the box is visible and not yet collected,
 * Update jiggles it every 2–4 seconds. When Piku touches its trigger, Launch starts _OnCatch. The
 * box shrinks and shakes, then the trophy is moved just beyond the camera and pops out while its
 * tint fades from black to white. A notification is shown, the trophy shrinks away, and the object
 * hides itself, calls the trophy's catch handler and saves with mode-dependent parameters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;
using Pikuniku;
using Pikuniku.Persistence;
using static Collider2DExtension;

[SelectionBase]
public class GiftBox : MonoBehaviour
{
    public Trophy trophy;
    const string dial_trophyFound = "trophy_found";
    public staticDialSO dialogueSheet;

    public VisibilityDetector vd;

    [Space]
    public bool isCollected = false;

    /// <summary>
    /// Copies of the trophy's materials, so tinting changes only this box and not the shared
    /// assets.
    /// </summary>
    private Material[] runtime_materials;
    private static Color startColor = Color.black;
    private static Color endColor = Color.white;

    /// <summary>
    /// The small base sits two units lower, so the trophy is offset down to rest on it.
    /// </summary>
    private static Vector3 pos_smallBase = new Vector3(0, -2, 0);
    private static Vector3 pos_largeBase = new Vector3(0, 0, 0);

    public Collider2D collido;

    public MeshRenderer meshRenderer_runtimeTrophy;
    public MeshRenderer meshRenderer_runtimeBase;
    private Material mat_runtimeBase;

    public Transform transform_trophyWrapper;
    public MeshFilter meshFilter_trophy;
    public MeshFilter meshFilter_trophyBase;
    public Mesh mesh_baseS;
    public Mesh mesh_baseL;

    public SFX_Object SFX_GetTrophy;

    public Transform transform_boxWrapper;
    public AutoJuicer autoJuicer_boxRot;
    private static Vector3 scale_boxBeforeExplosion = Vector3.one * 0.45f;

    public Transform transform_trophyToScale;
    public Transform transform_circle;

    /// <summary>
    /// Time.time of the next shake. It starts at 0, so the first shake happens on the first enabled
    /// frame.
    /// </summary>
    float nextTick;

    SavingParameters saveParameters = new SavingParameters(true, true, true, true, false, false, false, false);
    SavingParameters saveParameters_multi = new SavingParameters(true, true, false, false, false, false, false, false);

    /// <summary>
    /// Set once collection begins. It blocks further trigger entries, visibility toggles and
    /// shakes.
    /// </summary>
    private bool collectionStarted = false;

    public ParticleSystem particles_boom;
    public GameObject go_trophy;

    private Color currentColor = Color.white;
    private Color tmpColor = Color.white;

    private void Start()
    {
        if (hasAlreadyBeenCollected())
        {
            return;
        }

        vd.Event_OnVisibilityChange += OnVisibilityChanged;
        SetupTrophy();
    }

    /// <summary>
    /// lerp 0 gives black and 1 gives white; 0.5 gives mid grey. Each trophy material keeps its own
    /// alpha, while the base takes the full colour including alpha.
    /// </summary>
    public void SetTint(float lerp)
    {
        currentColor = Color.Lerp(startColor, endColor, lerp / 1);

        for (int i = 0; i < runtime_materials.Length; i++)
        {
            tmpColor = currentColor;
            tmpColor.a = runtime_materials[i].color.a;
            runtime_materials[i].color = tmpColor;         
        }

        mat_runtimeBase.color = currentColor;
    }

    [Button]
    private void SetupTrophy()
    {
        meshFilter_trophyBase.sharedMesh = trophy.useLargeBase ? mesh_baseL : mesh_baseS;
        meshFilter_trophy.sharedMesh = trophy.mesh;
        transform_trophyWrapper.localScale = Vector3.one * trophy.scale;
        transform_trophyWrapper.localPosition = (trophy.useLargeBase ? pos_largeBase : pos_smallBase) + trophy.offset;


        // SetupTrophy must run before any SetTint call, because SetTint reads runtime_materials
        // and mat_runtimeBase.
        runtime_materials = new Material[trophy.UNLIT_materials.Length];
        for (int i = 0; i < runtime_materials.Length; i++)
        {
            runtime_materials[i] = new Material(trophy.UNLIT_materials[i]);
        }

        meshRenderer_runtimeTrophy.sharedMaterials = runtime_materials;

        // Renderer.material returns an instance owned by this renderer. Assigning it back as
        // sharedMaterial means tinting mat_runtimeBase affects only this base.
        mat_runtimeBase = meshRenderer_runtimeBase.material;
        meshRenderer_runtimeBase.sharedMaterial = mat_runtimeBase;


        SetTint(0);
    }

    public void PutInFrontOfCam()
    {
        // Places the trophy one unit past the camera rig's z.
        float camZ = LevelSpecific.S.PikuCam.camRig.position.z;
        var pos = go_trophy.transform.position;
        pos.z = camZ + 1;
        go_trophy.transform.position = pos;
    }

    /// <summary>
    /// Any state other than None counts as collected. The object is then deactivated, and Start
    /// skips the subscription and setup.
    /// </summary>
    private bool hasAlreadyBeenCollected()
    {
        if (TrophiesManager.S.GetTrophyState(trophy) == TrophyState.None)
            return false;

        this.gameObject.SetActive(false);
        return true;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collectionStarted)
            return;

        if (!collision.IsPiku())
            return;

        // The coroutine is given LevelSpecific.S.lastAskedPiku, not the Piku that owns the
        // colliding collider.
        Launch(LevelSpecific.S.lastAskedPiku);
        collectionStarted = true;
    }

    private void OnVisibilityChanged(bool isVisible)
    {
        if (collectionStarted)
            return;

        if (isCollected)
        {
            return;
        }

        // Update runs only while the box is visible, so shakes stop off screen.
        this.enabled = isVisible;
    }


    private void Update()
    {
        if (nextTick > Time.time)
            return;

        if (collectionStarted)
            return;

        nextTick = Time.time + UnityEngine.Random.Range(2f, 4f);

        Shake();
    }

    private void Shake()
    {
        autoJuicer_boxRot.Launch_Rotation(Vector3.forward * 15, 0.75f, AutoJuicer.EasingTypes.SPRING);
    }

    private IEnumerator _OnCatch(Piku piku)
    {
        collectionStarted = true;
        // Unsubscribes so a later visibility change can't re-enable Update mid-animation.
        vd.Event_OnVisibilityChange -= OnVisibilityChanged;
        collido.enabled = false;
        piku.BehaviorStart_StickToWithOrientation(transform_boxWrapper);
        piku.LookIntenselyAt(transform_boxWrapper);

        GameManager.SoundSystem.PlayW_SFX(SFX_GetTrophy, 1);

        for (float i = 0; i < 1f; i += Time.deltaTime)
        {
            // Over one second the box eases down to 0.45 scale while a sine wobble grows in
            // amplitude. At i = 0.5 the wobble reaches up to 7.5 degrees.
            transform_boxWrapper.localScale = Vector3.Lerp(Vector3.one, scale_boxBeforeExplosion, EasingFunction.EaseInSine(0, 1, i / 1f));
            transform_boxWrapper.localEulerAngles = Vector3.forward * (Mathf.Sin(Time.time * 100) * 15 * i / 1);
            
            yield return null;
        }

        transform_boxWrapper.localScale = scale_boxBeforeExplosion;

        PutInFrontOfCam();

        yield return Yields.WaitForASemiSec;      


        transform_boxWrapper.gameObject.SetActive(false);
        go_trophy.gameObject.SetActive(true);


        particles_boom.Play();

        for (float i = 0; i < 0.4f; i += Time.deltaTime)
        {
            // The scale reaches 1.5 by 0.25 s through EaseOutBack. LerpUnclamped lets the
            // overshoot go past 1.5, and the clamp holds the scale there for the rest of the 0.4
            // s. The circle shrinks from 4.5 to 0 over the full 0.4 s, and the tint completes by
            // 0.25 s.
            transform_trophyToScale.localScale = Vector3.LerpUnclamped(Vector3.zero, Vector3.one * 1.5f, EasingFunction.EaseOutBack(0, 1, Mathf.Clamp01(i / 0.25f)));
            transform_circle.localScale = Vector3.Lerp(Vector3.one * 4.5f, Vector3.zero, i / 0.4f);
            transform_trophyToScale.localEulerAngles = Vector3.forward * EasingFunction.Spring(1, 0,i / 0.4f) * -30f;

            SetTint(Mathf.Clamp01(i / 0.25f));

            yield return null;
        }

        NotificationsManager.S.AddNotification(dial_trophyFound, trophy.ID, dialogueSheet);

        // Final values are snapped because the loop ends just short of its end fractions.
        transform_circle.localScale = Vector3.zero;
        transform_trophyToScale.localEulerAngles = Vector3.zero;
        transform_trophyToScale.localScale = Vector3.one * 1.5f;
        SetTint(1);

        yield return Yields.WaitFor3Secs;

        for (float i = 0; i < 0.75f; i += Time.deltaTime)
        {
            transform_trophyToScale.localScale = Vector3.LerpUnclamped(Vector3.one * 1.5f, Vector3.zero, EasingFunction.EaseInBack(0, 1, i / 0.75f));
            yield return null;
        }        

        piku.PlayerInput();
        piku.LookStopIntense();


        this.gameObject.SetActive(false);

        trophy.OnTrophyCatch();
        if (SlotManager.S)
        {
            // Solo play saves with saveParameters, and any other mode saves with
            // saveParameters_multi.
            if (GameManager.CurrentPlayMode == PlayMode.Solo) SlotManager.S.Save(saveParameters, true);
            else SlotManager.S.Save(saveParameters_multi, true);
        }
    }


    /// <summary>
    /// Marks the box collected and disables its collider before the coroutine starts. The coroutine
    /// then sets collectionStarted on its first step.
    /// </summary>
    [Button(ButtonSizes.Medium)]
    public void Launch(Piku piku)
    {
        isCollected = true;
        collido.enabled = false;

        StartCoroutine(_OnCatch(piku));
    }
}
