/*
 * Casing styles for text formatting, from none through camel and pascal.
 */
namespace FuseBox
{
    public enum Format
    {
        NONE,

        // THIS REWRITES THE TEXT!
        UPPER,

        LOWER,
        TITLE,

        // THESE ARE ONLY FOR WRAPPING
        CAMEL,
        PASCAL
    }
}
