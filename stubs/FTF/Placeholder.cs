// Stand-in for the namespace FTF.Utilities.Attributes: src names it in a `using` only and uses nothing from it. A namespace
// without types does not exist in C#, so this small internal placeholder type declares it.
namespace FTF.Utilities.Attributes
{
    internal static class FtfAttributesPlaceholder
    {
    }
}
