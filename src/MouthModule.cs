/*
 * Animates a mouth through the weight of blend shape 0 on SMR, using a coroutine that Start
 * launches and that loops for the component's lifetime. Open, Close and Babble only set the speed
 * and Behavior. The coroutine reads Behavior each frame and moves the weight toward 0 for OPEN,
 * toward 100 for CLOSE, and back and forth between the two for BABBLE.
 */
using System.Collections;
using UnityEngine;

public class MouthModule : MonoBehaviour
{
    public enum MouthBehavior
    {
        OPEN = 0,
        CLOSE = 1,
        BABBLE = 2,
    }

    public SkinnedMeshRenderer SMR;

    public MouthBehavior Behavior = MouthBehavior.CLOSE;

    public float MinOpen;

    public float MaxOpen = 100f;

    public bool ShouldBabble;

    public bool isBabbling;

    public Vector2 Scale = Vector2.one;

    public bool ShouldBeOpen;

    /// <summary>
    /// Weight units per second. At the default of 900, a full swing from 0 to 100 takes about 0.11
    /// seconds.
    /// </summary>
    private float _speed = 900f;

    private IEnumerator _FakeUpdate()
    {
        // Starts from the renderer's current weight so the first motion has no jump.
        float MouthValue = SMR.GetBlendShapeWeight(0);
        while (true)
        {
            while (Behavior == MouthBehavior.OPEN && MouthValue > 0f)
            {
                MouthValue = Mathf.Clamp(MouthValue - Time.deltaTime * _speed, 0f, 100f);
                SMR.SetBlendShapeWeight(0, MouthValue);
                yield return null;
            }
            while (Behavior == MouthBehavior.CLOSE && MouthValue < 100f)
            {
                MouthValue = Mathf.Clamp(MouthValue + Time.deltaTime * _speed, 0f, 100f);
                SMR.SetBlendShapeWeight(0, MouthValue);
                yield return null;
            }
            // Each half-swing also checks Behavior, so a call to Open or Close in mid-swing ends
            // babbling on the next frame.
            while (Behavior == MouthBehavior.BABBLE)
            {
                while (Behavior == MouthBehavior.BABBLE && MouthValue > 0f)
                {
                    MouthValue = Mathf.Clamp(MouthValue - Time.deltaTime * _speed, 0f, 100f);
                    SMR.SetBlendShapeWeight(0, MouthValue);
                    yield return null;
                }
                while (Behavior == MouthBehavior.BABBLE && MouthValue < 100f)
                {
                    MouthValue = Mathf.Clamp(MouthValue + Time.deltaTime * _speed, 0f, 100f);
                    SMR.SetBlendShapeWeight(0, MouthValue);
                    yield return null;
                }
            }
            // Once the target is reached, the loop waits a frame instead of spinning.
            yield return null;
        }
    }

    public void Start()
    {
        StartCoroutine(_FakeUpdate());
    }

    public void Open(float speed = 900f)
    {
        _speed = speed;
        if (Behavior != MouthBehavior.OPEN)
        {
            Behavior = MouthBehavior.OPEN;
        }
    }

    public void Close(float speed = 900f)
    {
        _speed = speed;
        if (Behavior != MouthBehavior.CLOSE)
        {
            Behavior = MouthBehavior.CLOSE;
        }
    }

    public void Babble(float speed = 900f)
    {
        _speed = speed;
        if (Behavior != MouthBehavior.BABBLE)
        {
            Behavior = MouthBehavior.BABBLE;
        }
    }
}
