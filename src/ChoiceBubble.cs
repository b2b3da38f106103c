/*
 * The bubble holding the answer being chosen; it follows the listener as the speech bubble follows
 * the talker (DialogueManager launches it on the listener's dialogueModule).
 */
public class ChoiceBubble : SpeechBubble
{
}
