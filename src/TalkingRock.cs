/*
 * Declares an NPC subtype that adds no members.
 */
using UnityEngine;

public class TalkingRock : NPC
{
}
