/*
 * Animates a big face in a room mesh. The eyes ease toward a clamped look target, the eyelids open
 * or close through a blend shape, and the material colour fades when dialogue reports an
 * expression. Update runs three jobs: eyes every frame while enabled, eyelids and colour only
 * while their flags are set. Open, Close and SwitchColor re-enable the component. Start subscribes
 * to dialogueModule events; the speech start and end handlers do nothing.
 */
using UnityEngine;
using Sirenix.OdinInspector;

public class Ending_BigFace : MonoBehaviour {
    private Material mat;
    private Color col;

    public float eyesSpeed = 5;
    public bool isUpdatingEyelids;
    public float eyeLids_speed = 3;
    public Transform eyesWrapper;
    public SkinnedMeshRenderer smr_room;
    public float limit_X;
    public float limit_Y;
    public Transform transform_eyesParent;
    public Transform lookTarget;
    private Vector3 defaultEyesPos;
    private Vector3 currentEyesPos;
    private Color oldColor;
    private Color newColor;

    public LocalPerlinMove perlin;

    private float eyeLids_lerp;

    public bool isOpen;

    private float colorLerp_duration = 2;
    private float colorLerp_currentTime;
    private bool isUpdatingColor;
    [Space]

    public dialogueModule dm;
    public NewMouth mouth;

    [Space]
    public Color color_neutral;
    public Color color_mad;
    public Color color_excited;
    public Color color_sad;

    // Use this for initialization
    void Start () {
        // Reading .material creates a per-renderer copy; assigning it back as shared keeps later
        // colour writes on this renderer only.
        mat = smr_room.material;
        smr_room.sharedMaterial = mat;
        col = mat.color;

        // The rest position is captured once in world space; the eye limits are measured around
        // it.
        currentEyesPos = defaultEyesPos = eyesWrapper.position;

        if (isOpen)
        {
            eyeLids_lerp = 1;
            perlin.enabled = true;
        } else
        {
            eyeLids_lerp = 0;
            // Starting closed leaves Update off until Open or SwitchColor is called.
            this.enabled = false;
            perlin.enabled = false;
        }
        UpdateSMR(eyeLids_lerp);

        dm.Event_Act += OnRoomAct;
        dm.Event_SpeechStart += OnRoomSpeechStart;
        dm.Event_SpeechEnd += OnRoomSpeedEnd;
    }

    private void OnRoomSpeedEnd()
    {
    }

    private void OnRoomSpeechStart()
    {
    }

    private void OnRoomAct(expressionEnum expression)
    {
        switch (expression)
        {
            // none and any unlisted expression fade to neutral over 1 s.
            case expressionEnum.none:
            default:
                SwitchColor(color_neutral,1);
                break;
            case expressionEnum.mad:
                LevelSpecific.S.PikuCam.Shake(1f * 0.5f, 2.5f * 0.5f);
                // mad also shakes the camera and fades much faster, in 0.2 s.
                SwitchColor(color_mad, 0.2f);
                break;
            case expressionEnum.sad:
                SwitchColor(color_sad, 1);
                break;
            case expressionEnum.excited:
                SwitchColor(color_excited, 1);
                break;
        }
    }

    [Button]
    public void Open()
    {
        this.enabled = true;
        perlin.enabled = true;
        isOpen = true;
        isUpdatingEyelids = true;
    }

    [Button]
    public void Close()
    {
        this.enabled = true;
        isOpen = false;
        isUpdatingEyelids = true;
    }

    void Update () {
        UpdateEyesPosition(Time.deltaTime);

        if(isUpdatingEyelids)
        {
            UpdateEyelids(Time.deltaTime);
        }

        if (isUpdatingColor)
        {
            UpdateColor(Time.deltaTime);
        }
    }


    private void UpdateEyelids(float timeStep)
    {
        if (isOpen)
        {
            eyeLids_lerp += timeStep * eyeLids_speed;
            if (eyeLids_lerp >= 1)
            {
                eyeLids_lerp = 1; isUpdatingEyelids = false;
            }
        }
        else
        {
            // Closing ends by stopping the perlin motion and snapping the eyes back to rest.
            eyeLids_lerp -= timeStep * eyeLids_speed;
            if (eyeLids_lerp <= 0)
            {
                eyeLids_lerp = 0;
                isUpdatingEyelids = false;
                perlin.enabled = false;
                eyesWrapper.position = defaultEyesPos;

            }
        }

        UpdateSMR(EasingFunction.EaseOutSine(0, 1, eyeLids_lerp));

    }

    private void UpdateSMR(float lerp)
    {
        // The weight is the inverse of openness: 1 gives 0 and 0 gives 100. For example, 0.25
        // gives 75.
        smr_room.SetBlendShapeWeight(0, (1-lerp) * 100);
    }


    private void UpdateEyesPosition(float timeStep)
    {
        Vector3 target = defaultEyesPos;

        if (lookTarget)
        {
            // Keeps the eyes within ±limit of rest. For example, rest x 2, limit 0.5 and target x
            // 5 give 2.5.
            target.x = Mathf.Clamp(lookTarget.position.x, defaultEyesPos.x-limit_X, defaultEyesPos.x+limit_X);
            target.y = Mathf.Clamp(lookTarget.position.y, defaultEyesPos.y-limit_Y, defaultEyesPos.y + limit_Y);
        }

        // Moves timeStep·eyesSpeed of the remaining distance each frame, e.g. 0.08 at 0.016 s and
        // speed 5.
        eyesWrapper.position = Vector3.Lerp(eyesWrapper.position, target, timeStep* eyesSpeed);
    }

    public void LookAt(Transform target)
    {
        lookTarget = target;
    }

    public void StopLookAt()
    {
        lookTarget = null;
    }
    [Button]
    public void SwitchColor(Color color, float duration)
    {
        // Fades start from the current colour, so a switch during a fade continues from where it
        // was.
        oldColor = col;
        newColor = color;
        colorLerp_currentTime = 0;
        colorLerp_duration = duration;

        isUpdatingColor = true;
        this.enabled = true;
    }

    private void UpdateColor(float timeStep)
    {
        float lerp = colorLerp_currentTime / colorLerp_duration;

        // lerp is computed before time advances, and the last frame clamps it to 1 so the colour
        // lands exactly on the target.
        if(lerp >=1)
        {
            lerp = 1;
            isUpdatingColor = false;
        }else
        {
            colorLerp_currentTime += timeStep;
        }
        col = Color.Lerp(oldColor, newColor, lerp);
        mat.color = col;
    }
}
