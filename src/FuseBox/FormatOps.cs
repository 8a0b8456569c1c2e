/*
 * Combinable bit flags for text formatting options; UP_SPACE | NO_CRLN is 5.
 */
using System;

namespace FuseBox
{
    [Flags]
    public enum FormatOps
    {
        UP_SPACE = 1,
        NO_SPACE = 2,
        NO_CRLN = 4
    }
}
