/// <summary>
/// Cloud type that adds nothing to RbFollowPath, giving MiniCloud_Waker a distinct type to list.
/// </summary>
public class MiniCloud : RbFollowPath
{
}
