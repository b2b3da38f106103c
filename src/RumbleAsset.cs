/*
 * A controller vibration: the level of each motor, how long a one-shot lasts, and its envelope over
 * that time (0..1 on both axes). Played through PlayerManager.S.GetPlayer(i).Vibrate_OneShot/Loop.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Rumble_NAME", menuName = "Rumble")]
public class RumbleAsset : ScriptableObject
{
    [Range(0f, 1f)] public float LowMotor = 0.5f;
    [Range(0f, 1f)] public float HighMotor = 0.5f;
    public float Duration = 0.2f;
    public AnimationCurve Envelope = AnimationCurve.Linear(0f, 1f, 1f, 0f);
}
