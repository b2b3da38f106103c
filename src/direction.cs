/*
 * A horizontal orientation whose value is the sign used in movement (left -1, right 1, none 0);
 * stop means "keep the current orientation".
 */
public enum direction
{
    left = -1,
    none = 0,
    right = 1,
    stop = 2
}
