/*
 * One callback of a dialogue row (see DialCallbackEnum).
 */
[System.Serializable]
public class DialCallback
{
    public DialCallbackEnum callbackType;
    public string stringParam;
}
