/*
 * Holds small shared types: control-name fragments for lines and shapes, the twelve alignment
 * choices, and OwnerValue, which declares no members.
 */
namespace RenviRo
{
    /// <summary>
    /// 控件名称中的类型
    /// </summary>
    public enum ControlNameEnum
    {
        line,
        shape
    }

    /// <summary>
    /// 对齐方式
    /// </summary>
    public enum AlignTypes
    {
        HorizontalLeftAlign,
        HorizontalMiddle,
        HorizontalRightAlign,
        VerticalTopAlign,
        VerticalCenter,
        VerticalBottomAlign,
        LeftAlign,
        RightAlign,
        UpperAlign,
        BottomAlign,
        HorizontalCenterAlign,
        VerticalCenterAlign
    }

    /// <summary>
    /// 主窗口所属的值
    /// </summary>
    public class OwnerValue
    {
    }
}
