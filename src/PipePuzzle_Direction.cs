/*
 * The four sides of a pipe puzzle piece, also used as a piece's orientation. Each value is the piece's
 * z rotation in degrees for that orientation: turning clockwise (UP, RIGHT, DOWN, LEFT) lowers the
 * angle by 90, which Mathf.LerpAngle follows the short way round.
 */
public enum PipePuzzle_Direction
{
    UP = 0,
    RIGHT = 270,
    DOWN = 180,
    LEFT = 90
}
