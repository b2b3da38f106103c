/*
 * The mayor robot's small body without legs: an NPC that only talks, looks and acts.
 */
public class MayorRobot_NoLegs : NPC
{
}
