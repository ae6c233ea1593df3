/*
 * Declares an empty public tree class that has no members.
 */
namespace DmDotNetCS
{
    public class DMModelTree
    {
    }
}
