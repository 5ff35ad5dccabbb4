/*
 * Names each kind of edit an undo/redo record can carry; MainWindow tags a text box repositioned
 * from its property window with EditRtbProperty.
 */
namespace RenviRo
{
    /// <summary>
    /// 撤销/重做记录的命令类型
    /// </summary>
    public enum CommandTypes
    {
        Add,
        AddSerialize,
        ControlAlign,
        Delete,
        EditBarCodeProperty,
        EditImageProperty,
        EditRtbProperty,
        EditTableProperty,
        FontItalic,
        FontUnderline,
        FontWeight,
        Move,
        RichTextBoxEdit,
        Rotate,
        TextAntiWhiteProperty,
        TextFontFamily,
        TextFontSize
    }
}
