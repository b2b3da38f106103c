/*
 * One answer offered after a dialogue row: its text per language (indexed by languageEnum) and the
 * ID of the row it leads to, in the same sheet (empty: the dialogue ends).
 */
[System.Serializable]
public class DialChoice
{
    public string[] choiceLines;
    public string resultSegment;

    // The answer's text in that language, or in the first language given when it has none.
    public string GetChoiceLine(languageEnum language)
    {
        if (choiceLines == null || choiceLines.Length == 0)
        {
            return string.Empty;
        }
        int index = (int)language;
        if (index < choiceLines.Length && choiceLines[index] != null)
        {
            return choiceLines[index];
        }
        return choiceLines[0];
    }
}
