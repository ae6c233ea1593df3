/*
 * Enumerates node kinds. Scalar kinds are 1–7, CONTAINER is bit 3 (8), and the expression-based
 * kinds start at 32.
 */
namespace LanriLin.DMDotNet
{
    public enum NodeTypes
    {
        None = 0,
        CHAR = 1,
        INT = 2,
        DOUBLE = 3,
        STRING = 4,
        DATE = 5,
        BOOL = 6,
        CURRENCY = 7,
        CONTAINER = (1 << 3),
        EXPRESSION = (1 << 5),
        LIST = 33,
        RECORD = 34,
        TABLE = 35,
        /// <summary>
        /// Combines bits 5 and 2 into 36, which falls between TABLE and EVENT.
        /// </summary>
        REFERENCE = ((1 << 5) | (1 << 2)),
        EVENT = 37,
        MODULE = 38,
        MODULE_IN = 39,
        MODULE_OUT = 40,
        EDITABLE_EXPRESSION = 41,
    };
}
