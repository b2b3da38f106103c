/*
 * A dialogue row's lines in one language, said one bubble after the other.
 */
[System.Serializable]
public class DialLocal
{
    public DialLine[] LINES;
}
