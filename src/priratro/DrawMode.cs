/*
 * Drawing modes; toolbar buttons whose Tag names a member select that mode.
 */
namespace priratro
{
    //画板模式
    public enum DrawMode
    {
        None,
        Cursor,
        Pen,
        Select,
        Rubber,
        Text,
        Image,
        Line,
        Arrow,
        Rectangle,
        Circle,
        Cha,
        Gou
    }
}
