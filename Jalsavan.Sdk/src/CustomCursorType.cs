/*
 * Internal cursor kinds: hand and grab, pen, eraser, drag, rulers, shape and text tools.
 */
namespace Jalsavan.Sdk
{
    /// <summary>
    /// 表格中光标类型
    /// </summary>
    enum CustomCursorType
    {
        Hand,
        HandGrab,
        Pen,
        Eraser,
        EraserHit,
        Rectangle,
        PrivotecHand,
        Drag,
        RulerBlack,
        RulerWhite,
        Ellipse,
        Line,
        Text
    }
}
