/*
 * Declares an empty public class with no fields, methods or behaviour.
 */
namespace DMDotNet
{
    public class DmDotNetBridge
    {
    }
}
