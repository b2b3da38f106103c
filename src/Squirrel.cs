using UnityEngine;
using Sirenix.OdinInspector;

public class Squirrel : MonoBehaviour
{
    private const string Bool_Run_STRING = "RUN";

    private int Bool_Run_ID;

    public Animator animator;
    public Transform bodyTransform;
    public float speed;
    public float cooldownDuration = 5f;
    public VisibilityDetectorGroup vd;
    public MeshRenderer[] renderers;

    Vector3 startPosition;
    public Collider2D collido;

    Bounds collidoBounds;

    Piku lastAskedPiku;
    bool isRunning;

    float CheckForResetTime;

    void Start()
    {
        startPosition = bodyTransform.position;
        Bool_Run_ID = Animator.StringToHash(Bool_Run_STRING);
        collidoBounds = collido.bounds;
    }

    public void OnTriggerEnter2D(Collider2D collision)
    {
        if (!collision.IsPiku())
            return;

        lastAskedPiku = LevelSpecific.S.lastAskedPiku;

        StartRunning();
    }

    [Button(ButtonSizes.Small)]
    public void StartRunning()
    {
        lastAskedPiku.LookPassiveAt(bodyTransform);

        collido.enabled = false;
        isRunning = true;

        animator.SetBool(Bool_Run_ID, true);
        this.enabled = true;
    }

    private void Update()
    {
        #if UNITY_EDITOR
        collidoBounds = collido.bounds;
        #endif

        if (isRunning)
        {
            if (vd.isVisible)
            {
                bodyTransform.Translate(0, Time.deltaTime * speed, 0);
            }

            else
                Disappear();
        }

        else
        {
            if(Time.time > CheckForResetTime)
            {
                if (CheckForReset())
                    Reset();

                else
                    CheckForResetTime = Time.time + cooldownDuration;
            }
        }
    }

    private void SetRenderers(bool shouldBeEnabled)
    {
        for (int i = 0; i < renderers.Length; i++)
        {
            renderers[i].enabled = shouldBeEnabled;
        }
    }

    private void Disappear()
    {
        lastAskedPiku.LookStopPassive(bodyTransform);

        isRunning = false;
        
        SetRenderers(false);
        animator.SetBool(Bool_Run_ID, false);
        CheckForResetTime = Time.time + cooldownDuration;
    }

    private void Reset()
    {
        if (!Application.isPlaying)
            return;

        bodyTransform.position = startPosition;
        SetRenderers(true);

        isRunning = false;
        this.enabled = false;
        collido.enabled = true;

        animator.SetBool(Bool_Run_ID, false);
    }

    private bool CheckForReset()
    {
        if (LevelSpecific.S.PikuCam.IsVisible(collidoBounds))
            return false;

        return true;
    }
}
