/*
 * One line of a dialogue row in one language. When hasSprite is set, the '%' in cleanLine is
 * replaced by the code of the input whose Rewired action id is spriteID.
 */
[System.Serializable]
public class DialLine
{
    public string cleanLine;
    public bool hasSprite;
    public int spriteID;
}
