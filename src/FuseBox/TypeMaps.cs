/*
 * Field-map patterns; BuildTypeMap sends UNITY through its own field filter.
 */
namespace FuseBox
{
    public enum TypeMaps
    {
        UNITY
    }
}
