/*
 * An entry of a dialogue sheet (dialogueSO.list, by ID): the row said for that ID.
 */
[System.Serializable]
public class DialObject
{
    public DialRow row;

    public DialRow GetRow()
    {
        return row;
    }
}
