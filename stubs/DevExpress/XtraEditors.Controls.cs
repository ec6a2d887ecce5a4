// Stand-in for DevExpress WinForms controls (a thin layer over Windows Forms): editor enums.
namespace DevExpress.XtraEditors.Controls
{
    /// <summary>
    /// Border of a PanelControl or PictureEdit. Default and Simple draw a single line, NoBorder
    /// none.
    /// </summary>
    public enum BorderStyles
    {
        Default,
        NoBorder,
        Simple
    }

    /// <summary>
    /// Accepted for the designer's sake. There is no context menu here, so it has no effect.
    /// </summary>
    public enum CameraMenuItemVisibility
    {
        Auto
    }
}
