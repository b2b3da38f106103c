/*
 * The expression a dialogue row is said with; DialogueManager turns it into a face and a voice clip.
 * NOTHING keeps the current face.
 */
public enum DialExpression
{
    NEUTRAL,
    MAD,
    HAPPY,
    CUTE,
    EXCITED,
    THINKING,
    PASSIVE,
    ANNOYED,
    YELLING,
    SURPRISED,
    SAD,
    NOTHING
}
