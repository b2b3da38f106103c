/*
 * The faces a character can make (eyes and mouth assets hold one look per value).
 */
public enum expressionEnum
{
    none,
    closed,
    surprised,
    happy,
    mad,
    cute,
    passive,
    excited,
    sad,
    desperate,
    angry
}
