/*
 * The screen transitions a door, scene switch or teleport point can ask for; TransitionModule.GetTransition
 * gives the effect drawing each one.
 */
public enum TransitionType
{
    CIRCLE,
    PRETTY_LITTLE_CIRCLES,
    HORIZONTAL_DOORS,
    SWIPE_UP,
    SWIPE_DOWN,
    SWIPE_LEFT,
    SWIPE_RIGHT
}
