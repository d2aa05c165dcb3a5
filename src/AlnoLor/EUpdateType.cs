/*
 * Three update phases with explicit values 0, 1 and 2.
 */
namespace AlnoLor
{
    public enum EUpdateType
    {
        UPDATE = 0,
        LATE_UPDATE = 1,
        FIXED_UPDATE = 2,
    }
}
