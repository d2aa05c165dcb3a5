/*
 * Stage kinds; NONE is 0, so it is the default enum value.
 */
namespace MainGame.Stage
{
    public enum EStageType
    {
        NONE = 0,

        INIT = 1,
        MAIN = 2,
    }
}
