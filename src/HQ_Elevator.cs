/*
 * An HQ elevator. _Open fades the cache that hides its inside (meshRenderer_cache, alpha 1 → 0) while
 * the doors slide apart; _Close does the reverse. Using it (its ActionModule) opens it, walks the user
 * in to walkPos and sets them at walkPos's depth, closes, and then either leaves for sceneToLoad or
 * rides to the destination elevator, which opens there to let the user out. isDone is set on the
 * elevator the ride ends at once the user is out and has control back.
 */
using System.Collections;
using UnityEngine;

public class HQ_Elevator : MonoBehaviour
{
    public ActionModule am;
    public Transform walkPos;
    public MeshRenderer meshRenderer_cache;
    public Transform[] doors;
    public Vector3[] doors_openOffset;
    public float doorsDuration = 0.75f;

    [Space]
    public SceneSO sceneToLoad;
    public TransitionType transitionType = TransitionType.SWIPE_UP;
    public HQ_Elevator destination;

    [Space]
    public SFX_Object SFX_Open;
    public SFX_Object SFX_Close;

    [ReadOnly] public bool isDone;
    [ReadOnly] public bool isOpen;

    private Vector3[] doors_closedPosition;

    private void Awake()
    {
        CaptureDoors();
    }

    // The doors' closed places, taken while they are shut (again if the doors are set later).
    private void CaptureDoors()
    {
        doors_closedPosition = new Vector3[doors.Length];
        for (int i = 0; i < doors.Length; i++)
            doors_closedPosition[i] = doors[i].localPosition;
    }

    private void Start()
    {
        if (am != null)
            am.Event_Activation += OnActivation;
    }

    public void SetCacheAlpha(float alpha)
    {
        Material material = meshRenderer_cache.material;
        if (material != null)
        {
            Color color = material.color;
            color.a = alpha;
            material.color = color;
        }
    }

    private void SetDoors(float openLerp)
    {
        if (doors_closedPosition == null || doors_closedPosition.Length != doors.Length)
            CaptureDoors();

        for (int i = 0; i < doors.Length; i++)
        {
            Vector3 offset = i < doors_openOffset.Length ? doors_openOffset[i] : Vector3.zero;
            doors[i].localPosition = doors_closedPosition[i] + offset * openLerp;
        }
    }

    public IEnumerator _Open()
    {
        return _MoveDoors(true, SFX_Open);
    }

    public IEnumerator _Close()
    {
        return _MoveDoors(false, SFX_Close);
    }

    // Opening fades the cache out while the doors slide apart, then hides the cache; closing does the reverse.
    private IEnumerator _MoveDoors(bool open, SFX_Object sfx)
    {
        isOpen = open;
        if (sfx != null)
            GameManager.SoundSystem.PlayW_SFX(sfx, transform.position);

        meshRenderer_cache.enabled = true;
        for (float t = 0f; t < doorsDuration; t += Time.deltaTime)
        {
            float f = EasingFunction.EaseInOutCubic(0f, 1f, t / doorsDuration);
            SetCacheAlpha(open ? 1f - f : f);
            SetDoors(open ? f : 1f - f);
            yield return null;
        }
        SetCacheAlpha(open ? 0f : 1f);
        SetDoors(open ? 1f : 0f);
        if (open)
            meshRenderer_cache.enabled = false;
    }

    public void OnActivation(NPC npc, int param)
    {
        StartCoroutine(_Ride(npc));
    }

    private IEnumerator _Ride(NPC npc)
    {
        isDone = false;
        am.Disable();

        npc.BehaviorStart_StickTo(direction.none);
        yield return _Open();

        npc.WalkTo(walkPos, direction.none);
        while (!npc.onTarget)
            yield return null;
        npc.SetDepth(walkPos.position.z);

        yield return _Close();

        if (sceneToLoad != null)
        {
            TransitionModule.S.SceneTransition_Smooth(sceneToLoad, true, transitionType);
            yield break;
        }

        HQ_Elevator arrival = destination != null ? destination : this;
        if (destination != null)
        {
            destination.isDone = false;
            yield return TransitionModule.S._Close(1f, TransitionModule.S.GetTransition(transitionType));
            npc.Teleport(destination.walkPos, true, true);
            npc.SetDepth(destination.walkPos.position.z);
            LevelSpecific.S.PikuCam.InstantMove(npc.bodyTransform.position, true);
            yield return TransitionModule.S._Open(1f, TransitionModule.S.GetTransition(transitionType));
        }

        yield return arrival._Open();
        npc.SetDepth(0f);
        yield return arrival._Close();

        npc.PlayerInput();
        am.Enable();
        arrival.isDone = true;
    }
}
