/*
 * Declares enums for item corner anchors, the four directions list items can be laid out in, and
 * snap-to-target progress.
 */
namespace SuperScrollView
{
    public enum ItemCornerEnum
    {
        LeftBottom,
        LeftTop,
        RightTop,
        RightBottom
    }
    public enum ListItemArrangeType
    {
        TopToBottom,
        BottomToTop,
        LeftToRight,
        RightToLeft
    }
    public enum SnapStatus
    {
        NoTargetSet,  
        TargetHasSet,
        SnapMoving,
        SnapMoveFinish
    }
}
