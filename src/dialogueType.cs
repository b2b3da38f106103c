/*
 * Which sheet a dialogueSegment's ID is looked up in: the scene's (LevelSpecific.SceneDialogues),
 * the location's (LevelSpecific.LocationDialogues) or the sheet shared by every scene
 * (GameManager.Common.CommonDialogues).
 */
public enum dialogueType
{
    SceneSpecific,
    Common,
    LocationSpecific
}
