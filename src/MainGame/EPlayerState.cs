/*
 * Internal player states: NONE is 0, then IDLE 1, RUN 2, DEAD 3.
 */
namespace MainGame
{
    internal enum EPlayerState
    {
        NONE = 0,
        IDLE,
        RUN,
        DEAD
    }
}
