/*
 * Fades a room's mesh out while a collider passing IsPiku() is inside the trigger, and back in
 * once it has left. Alpha moves toward 0 or 1 each frame and is written into a per-object material
 * copy. Appear and Disappear set the target and re-enable the component, and Update switches
 * itself off once the target is reached. A counter of unmatched entries keeps the room transparent
 * until every entry has exited. Start must run CreateTempMaterial before any alpha is written,
 * because mat and color are filled there.
 */
using UnityEngine;
using Sirenix.OdinInspector;
using Rewired;

public class HiddenRoomTrigger : MonoBehaviour
{
    [ReadOnly]
    public bool isTransparent;
    public MeshRenderer meshRenderer;
    public bool onlyOnce;
    private bool doneItOnce;

    [Space]
    [Header("Audio")]
    public bool playSFX;
    public SFX_Object SFX_RoomReveal;
    private Color color;
    private float sfxCooldown;
    private bool alreadyDiscovered = false;
    private Material mat;

    [Space]
    public bool forceStartState;
    [ShowIf("forceStartState", true)]
    public bool startTransparent;
    /// <summary>
    /// Entries not yet matched by an exit: Disappear adds one, Appear subtracts one and clamps the
    /// count at zero.
    /// </summary>
    private int HowMany;

    [A_ProgressBar]
    public float currentAlpha = 1;
    /// <summary>
    /// Alpha units per second, so a full fade from 1 to 0 takes 0.1 seconds.
    /// </summary>
    float speed = 10;

    public void CreateTempMaterial()
    {
        // Reading material gives this renderer its own instance, and assigning it back as
        // sharedMaterial makes later sharedMaterial reads return that same instance.
        mat = meshRenderer.material;
        meshRenderer.sharedMaterial = mat;
        mat.name = name;

        color = mat.color;
        // The RGB values come from the material once, and only alpha is rewritten later.
        color.a = isTransparent ? 0 : 1;
    }

    public void Start()
    {
        CreateTempMaterial();

        ForceState();
    }

    private void ForceState()
    {
         if (!forceStartState)
            return;

        isTransparent = startTransparent;
        currentAlpha = startTransparent ? 0 : 1;
        // The renderer starts hidden when transparent, so nothing is drawn before the first fade.
        meshRenderer.enabled = !startTransparent;

        color.a = currentAlpha;
        mat.color = color;
    }

    void Update()
    {
        if(isTransparent){
            if (currentAlpha > 0.0f) {
                currentAlpha = Mathf.MoveTowards(currentAlpha, 0.0f, Time.deltaTime*speed);
            }
            else{
                // At full transparency the renderer is turned off as well, and Appear or Disappear
                // turns both back on.
                enabled = false;
                meshRenderer.enabled = false;
            }
        }
        else{
            if (currentAlpha < 1.0f) {
                currentAlpha = Mathf.MoveTowards(currentAlpha, 1, Time.deltaTime*speed);
            }
            else{
                enabled = false;
            }
        }

        color.a = currentAlpha;
        mat.color = color;
    }

    private void OnTriggerEnter2D(Collider2D hit)
    {
        if(!hit.IsPiku())
            return;

        // With onlyOnce, the first entry sets doneItOnce and later entries return early. The exit
        // check below then skips Appear every time, so the room stays transparent after the first
        // visit.
        if (onlyOnce) {
            if (!doneItOnce)
                doneItOnce = true;
            else
                return;
        }
        Disappear();
    }

    private void OnTriggerExit2D(Collider2D hit)
    {
        if(!hit.IsPiku())
            return;

        if (onlyOnce && doneItOnce)
            return;

        Appear();
    }


    public void Appear(){
        HowMany--;
        // Two overlapping entries make HowMany 2; the first exit leaves 1 and the room stays
        // transparent, and the second exit reaches 0 and starts the fade-in.
        if (HowMany <= 0) {
            isTransparent = false;
            HowMany = 0;
        }

        meshRenderer.enabled = true;
        enabled = true;
    }

    public void Disappear(){
        // The check comes before the increment, so only the first of several overlapping entries
        // sets the target.
        if (HowMany == 0)  {
            isTransparent = true;
        }
        HowMany++;

        enabled = true;
        meshRenderer.enabled = true;

        // sfxCooldown holds the next time the reveal sound may play, so it plays at most once
        // every 20 seconds.
        if (playSFX && Time.time > sfxCooldown) {
            GameManager.SoundSystem.PlayW_SFX(SFX_RoomReveal, 1);
            sfxCooldown = Time.time + 20;
        }

        if(!alreadyDiscovered) {
            alreadyDiscovered = true;

        }
    }

    /// <summary>
    /// Sets alpha to 0 at once and stops Update, leaving isTransparent and meshRenderer.enabled as
    /// they were.
    /// </summary>
    public void Disappear_INSTANT() {
        enabled = false;
        alreadyDiscovered = true;
        currentAlpha = 0;
        color.a = currentAlpha;
        meshRenderer.sharedMaterial.color = color;
    }
}
