/*
 * Settings shared by every scene, reached through GameManager.Common: the layer mask NPCs raycast
 * against to avoid obstacles, the line a locked door says by default and the dialogue sheet every
 * scene shares (dialogueType.Common).
 */
[System.Serializable]
public class GameManager_Common
{
    public int AvoidanceLayer;
    public dialogueSegment DoorLockedDial;
    public dialogueSO CommonDialogues;
}
