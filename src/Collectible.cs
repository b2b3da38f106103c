/*
 * Makes a coin that plays a short animation when a Piku touches it and then adds one coin credit.
 * Collected is persistent and registered with ObjectManager in Awake, so a coin already taken is
 * deactivated in Start. The component stays disabled until Launch. This means Update only runs
 * during the animation, and the trigger, which still receives callbacks while the component is
 * disabled, ignores touches while the animation is playing. The animation has a pop phase and then
 * a burst phase, and it ends in OnDone, which plays particles, hides the mesh and credits the
 * coin.
 */
using Pikuniku.Persistence;
using Sirenix.OdinInspector;
using UnityEngine;

public class Collectible : PersistentMonoBehaviour<Collectible, PersistentAttributes>
{
    [ReadOnly] public int UniqueID = -1;

    public Transform meshTransform;
    public Collider2D collido;
    public MeshRenderer meshRenderer;

    Vector3 CurrentScale = Vector3.one;
    Vector3 CurrentPosition = Vector3.zero;
    Vector3 CurrentAngle = Vector3.zero;

    float CurrentDuration;

    [Pikuniku.Persistence.Persistent]
    public bool Collected;

    public float FullDuration = 0.4f;

    bool ShouldExplode;

    public ParticleSystem particles;
    public GameObject go;
    public SFX_Object SFX;

    void OnValidate()
    {
        // An ID is only generated outside play mode, and only while UniqueID is not positive, so a
        // coin keeps its ID once it has one.
        if (Application.isPlaying || UniqueID > 0) return;
        SetNewID();
    }
    [Button(ButtonSizes.Small)]
    public void SetNewID()
    {
        UniqueID = PribezaHelpers.GetRandomID();
        // Renaming to "Coin_" plus the ID ties the GameObject name to the ID.
        name = "Coin_" + UniqueID;
    }

    #region UnityFonctions
 
    void Awake()
    {
        ObjectManager.S.Register(this);
    }

    void Start()
    {
        if (Collected)
        {
            gameObject.SetActive(false);
        }
        // Disabling here keeps Update idle until Launch switches the component back on.
        enabled = false;
    }
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (enabled) return;

        if (collision.IsPiku()) Launch();
    }
    #endregion

    /// <summary>
    /// Déclenche l'animation du coin
    /// </summary>
    public void Launch()
    {
        meshRenderer.enabled = true;
        collido.enabled = false;
        // The animation begins at scale 1.25, which is also where phase one's lerp starts.
        CurrentScale = Vector3.one * 1.25f;
        meshTransform.localScale = Vector3.one * 1.25f;
        CurrentDuration = 0;
        if (SFX)
            GameManager.SoundSystem.PlayW_SFX(SFX, meshTransform.position);

        enabled = true;
    }


    public void Update()
    {
        // The values from the previous frame are applied first, so the transform always lags the
        // computed animation by one frame.
        meshTransform.localScale = CurrentScale;
        meshTransform.localPosition = CurrentPosition;
        meshTransform.localEulerAngles = CurrentAngle;

        if (!ShouldExplode)
        {
            // Phase one lasts 75% of FullDuration, which is 0.3 s at the default 0.4. Over it the
            // mesh shrinks from 1.25 to 1, rises 0.5 units and makes one full turn about Y.
            float d = CurrentDuration / (FullDuration * 0.75f);

            CurrentScale.x = CurrentScale.y = CurrentScale.z = Mathf.Lerp(1.25f, 1f, EasingFunction.EaseOutCubic(0, 1, d));
            CurrentPosition.y = Mathf.Lerp(0f, 0.5f, EasingFunction.EaseOutQuart(0, 1, d));
            CurrentAngle.y =  Mathf.Lerp(0f, 360f, EasingFunction.EaseOutCubic(0, 1, d));
            // MoveTowards clamps at the target, so d reaches exactly 1 and the Approximately check
            // is bound to pass.
            CurrentDuration = Mathf.MoveTowards(CurrentDuration, FullDuration * 0.75f, Time.deltaTime);

            if (Mathf.Approximately(d, 1))
            {
                ShouldExplode = true;
                CurrentDuration = 0;
            }
        }
        else
        {
            // Phase two takes the remaining 25% (0.1 s by default) and swells the mesh from 1 to
            // 1.3 before OnDone.
            float p = CurrentDuration / (FullDuration * 0.25f);
            CurrentScale.x = CurrentScale.y = CurrentScale.z = Mathf.Lerp(1f, 1.3f, EasingFunction.EaseInSine(0, 1, p));
            CurrentDuration = Mathf.MoveTowards(CurrentDuration, FullDuration * 0.25f, Time.deltaTime);
            if (Mathf.Approximately(p, 1))
            {
                OnDone();
            }
        }
    }

    public void OnDone()
    {
        // Disabling the component and clearing ShouldExplode reset the animation state, so a later
        // Launch starts again from phase one.
        enabled = false;
        ShouldExplode = false;
        particles.Play();
        meshRenderer.enabled = false;
        Collected = true;
        InventoryManager.S.Coins.AddCredit(1);
    }
}
