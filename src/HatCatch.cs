/*
 * Makes a hat pick-up hover and gives its HatSO to the inventory when a Piku touches it. Start
 * hides the object at once if the inventory already holds the hat. Otherwise it subscribes to the
 * visibility detector, so Update only runs the hover while the hat is on screen. On trigger, the
 * renderer and collider are switched off straight away, so the hat can't be caught twice. A
 * coroutine then freezes the Piku, waits for the inventory's add animation and gives control back
 * to the player.
 */
using System.Collections;
using DitzelGames.FastIK;
using Sirenix.OdinInspector;
using UnityEngine;

public class HatCatch : MonoBehaviour
{
    public HatSO hat;
    public Transform objTransform;

    public bool ToRemove;

    [ReadOnly] public bool HasBeenCollected;
    public Collider2D collido;
    public Renderer rendo;

    public VisibilityDetector visibDetector;

    public float hoverSpeed = 3f;
    public float HoverOffset = 0.5f;
    private float CurrentOffset;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (!collision.IsPiku()) return;


        StartCoroutine(_CatchHat(LevelSpecific.S.lastAskedPiku));

        rendo.enabled = false;
        collido.enabled = false;

        HasBeenCollected = true;
    }

    IEnumerator _CatchHat(Piku piku)
    {
        piku.BehaviorStart_StickTo(direction.none);

        yield return null;
        yield return InventoryManager.S._AddHatWithAnimation(hat, false);

        yield return null;
        piku.PlayerInput();

        HasBeenCollected = true;
    }

    bool CheckIfAlreadyCollected()
    {
        return InventoryManager.S.Hat_AlreadyInInventory(hat);
    }

    void DisableHat()
    {
        collido.enabled = false;
        gameObject.SetActive(false);
        HasBeenCollected = true;
    }


    void Start()
    {
        if (CheckIfAlreadyCollected())
        {
            DisableHat();
            return;
        }

        if (visibDetector == null) return;
        visibDetector.Event_OnVisibilityChange += OnVisibilityChanged;
    }

    void OnVisibilityChanged(bool isVisible)
    {
        enabled = isVisible;
    }

    void Update()
    {
        // The sine is mapped from -1..1 to 0..1 and then scaled. With HoverOffset 0.5 the mesh
        // swings between 0 and 0.5 units below its parent, and never above it.
        CurrentOffset = (Mathf.Sin(Time.time * hoverSpeed) + 1f) / 2f * HoverOffset;
        objTransform.localPosition = Vector2.down * CurrentOffset;
    }


    [Button(ButtonSizes.Medium)]
    public void SetupInEditor()
    {
    }
}
