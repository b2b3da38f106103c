/*
 * One row of a dialogue sheet: its lines in every language (indexed by languageEnum), the expression
 * and effects it is said with, whether it goes on by itself (ShouldCut, after CutDuration seconds a
 * line), the callbacks run after its lines and the choices offered then.
 */
[System.Serializable]
public class DialRow
{
    public DialLocal[] LOCALS;
    public DialExpression expression;
    public DialTextFX[] TEXTFX = new DialTextFX[0];
    public bool ShouldCut;
    public float CutDuration;
    public DialCallback[] CALLBACKS = new DialCallback[0];
    public DialChoice[] CHOICES = new DialChoice[0];

    public bool hasChoices
    {
        get { return CHOICES != null && CHOICES.Length > 0; }
    }

    // The lines in that language, or in the first language given when the row has none in it.
    public DialLocal GetLocalDial(languageEnum language)
    {
        if (LOCALS == null || LOCALS.Length == 0)
        {
            return null;
        }
        int index = (int)language;
        if (index < LOCALS.Length && LOCALS[index] != null)
        {
            return LOCALS[index];
        }
        return LOCALS[0];
    }
}
