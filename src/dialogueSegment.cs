/*
 * A reference to one dialogue row: its ID in the sheet its dialogueType names.
 */
[System.Serializable]
public class dialogueSegment
{
    public string ID;
    public dialogueType dialType;

    private dialogueSegment() : this(string.Empty)
    {
    }

    public dialogueSegment(string ID) : this(ID, dialogueType.SceneSpecific)
    {
    }

    public dialogueSegment(string ID, dialogueType dialType)
    {
        this.ID = ID;
        this.dialType = dialType;
    }

    // The row this segment names in its sheet, or null when the sheet or the ID is missing.
    public DialRow GetSegment(LevelSpecific level)
    {
        dialogueSO sheet;
        switch (dialType)
        {
            case dialogueType.Common:
                sheet = GameManager.Common != null ? GameManager.Common.CommonDialogues : null;
                break;
            case dialogueType.LocationSpecific:
                sheet = level ? level.LocationDialogues : null;
                break;
            default:
                sheet = level ? level.SceneDialogues : null;
                break;
        }

        DialObject dialObject;
        if (sheet == null || string.IsNullOrEmpty(ID) || !sheet.list.TryGetValue(ID, out dialObject) || dialObject == null)
        {
            return null;
        }
        return dialObject.GetRow();
    }
}
