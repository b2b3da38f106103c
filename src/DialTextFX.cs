/*
 * Effects on a dialogue row's bubble: a shake when it opens, waving letters.
 */
public enum DialTextFX
{
    SHAKE,
    WAVE
}
