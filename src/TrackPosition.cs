/*
 * Which side of its target the action key UI shows on: away from the player, centred, left or right.
 */
public enum TrackPosition
{
    AccordingToNpc,
    ForceCenter,
    ForceLeft,
    ForceRight
}
