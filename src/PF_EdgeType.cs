/*
 * The kind of move a PF_Edge stands for.
 */
public enum PF_EdgeType
{
    Walk,
    Jump,
    Fall
}
