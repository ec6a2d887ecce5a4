// Stand-in for DevExpress WinForms controls (a thin layer over Windows Forms): forms, panels,
// labels, buttons and editors.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors
{
    public class XtraForm : Form
    {
    }

    public class PanelControl : Panel, ISupportInitialize
    {
        private BorderStyles borderStyle;

        public PanelControl()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            Appearance = new AppearanceObject();
            Appearance.Changed += (s, e) => Appearance.ApplyTo(this);
            BorderStyle = BorderStyles.Default;
        }

        public AppearanceObject Appearance { get; }

        /// <summary>
        /// NoBorder maps to no border, Default and Simple to a single line.
        /// </summary>
        public new BorderStyles BorderStyle
        {
            get => borderStyle;
            set
            {
                borderStyle = value;
                base.BorderStyle = value == BorderStyles.NoBorder ? System.Windows.Forms.BorderStyle.None : System.Windows.Forms.BorderStyle.FixedSingle;
            }
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }

    /// <summary>
    /// A Label that sizes itself to its text, as the designer sizes were measured that way.
    /// </summary>
    public class LabelControl : Label
    {
        public LabelControl()
        {
            AutoSize = true;
            Appearance = new AppearanceObject();
            Appearance.Changed += (s, e) => Appearance.ApplyTo(this);
        }

        public AppearanceObject Appearance { get; }
    }

    public class GroupControl : GroupBox, ISupportInitialize
    {
        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }

    public class SimpleButton : Button
    {
    }

    /// <summary>
    /// A bar filled to Position percent. The fill is LookAndFeel.SkinMaskColor2 when
    /// UseDefaultLookAndFeel is false, else EndColor, else the highlight colour. A disabled bar is
    /// drawn faded.
    /// </summary>
    public class ProgressBarControl : Control
    {
        private int position;

        public ProgressBarControl()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
            SetStyle(ControlStyles.Selectable, false);
            BackColor = SystemColors.Window;
            Properties = new ProgressBarProperties(this);
        }

        public ProgressBarProperties Properties { get; }

        /// <summary>
        /// 0 to 100. Values outside are clamped. A change repaints the bar.
        /// </summary>
        public int Position
        {
            get => position;
            set
            {
                int clamped = value < 0 ? 0 : value > 100 ? 100 : value;
                if (clamped == position)
                    return;
                position = clamped;
                Invalidate();
            }
        }

        protected override Size DefaultSize => new Size(100, 18);

        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Rectangle bounds = ClientRectangle;
            if (bounds.Width > 2 && bounds.Height > 2)
            {
                Color fill = SystemColors.Highlight;
                if (!Properties.LookAndFeel.UseDefaultLookAndFeel && !Properties.LookAndFeel.SkinMaskColor2.IsEmpty)
                    fill = Properties.LookAndFeel.SkinMaskColor2;
                else if (!Properties.EndColor.IsEmpty)
                    fill = Properties.EndColor;
                if (!Enabled)
                    fill = Color.FromArgb((fill.R + BackColor.R) / 2, (fill.G + BackColor.G) / 2, (fill.B + BackColor.B) / 2);

                int width = (bounds.Width - 2) * position / 100;
                if (width > 0)
                {
                    using (SolidBrush brush = new SolidBrush(fill))
                    {
                        e.Graphics.FillRectangle(brush, 1, 1, width, bounds.Height - 2);
                    }
                }
                ControlPaint.DrawBorder(e.Graphics, bounds, SystemColors.ControlDark, ButtonBorderStyle.Solid);
            }
            base.OnPaint(e);
        }
    }

    /// <summary>
    /// Shows Image (also reachable as EditValue) at its own size, placed by
    /// Properties.PictureAlignment, over BackColor and BackgroundImage. With no image it shows
    /// Properties.NullText. The Paint event is raised after the image is drawn, so handlers paint
    /// on top.
    /// </summary>
    public class PictureEdit : Control
    {
        private Image image;

        public PictureEdit()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor, true);
            SetStyle(ControlStyles.Selectable, false);
            Properties = new PictureEditProperties(this);
        }

        /// <summary>
        /// Raised whenever Image (or EditValue) is set to a different value, including null.
        /// </summary>
        public event EventHandler ImageChanged;

        public PictureEditProperties Properties { get; }

        public Image Image
        {
            get => image;
            set
            {
                if (ReferenceEquals(image, value))
                    return;
                image = value;
                Invalidate();
                OnImageChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// The Image. Setting anything that is not an Image clears it.
        /// </summary>
        public object EditValue
        {
            get => image;
            set => Image = value as Image;
        }

        protected override Size DefaultSize => new Size(100, 96);

        protected virtual void OnImageChanged(EventArgs e)
        {
            ImageChanged?.Invoke(this, e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Rectangle bounds = ClientRectangle;
            if (image != null)
            {
                Size size = image.Size;
                int x = AlignOffset(bounds.Width, size.Width, Properties.PictureAlignment, true);
                int y = AlignOffset(bounds.Height, size.Height, Properties.PictureAlignment, false);
                e.Graphics.DrawImage(image, new Rectangle(x, y, size.Width, size.Height));
            }
            else if (Properties.NullText.Length > 0)
            {
                TextRenderer.DrawText(e.Graphics, Properties.NullText, Font, bounds, SystemColors.GrayText, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak);
            }
            if (Properties.BorderStyle != BorderStyles.NoBorder)
                ControlPaint.DrawBorder(e.Graphics, bounds, SystemColors.ControlDark, ButtonBorderStyle.Solid);
            base.OnPaint(e);
        }

        private static int AlignOffset(int space, int length, ContentAlignment alignment, bool horizontal)
        {
            int near = horizontal
                ? (int)(ContentAlignment.TopLeft | ContentAlignment.MiddleLeft | ContentAlignment.BottomLeft)
                : (int)(ContentAlignment.TopLeft | ContentAlignment.TopCenter | ContentAlignment.TopRight);
            int far = horizontal
                ? (int)(ContentAlignment.TopRight | ContentAlignment.MiddleRight | ContentAlignment.BottomRight)
                : (int)(ContentAlignment.BottomLeft | ContentAlignment.BottomCenter | ContentAlignment.BottomRight);
            if (((int)alignment & near) != 0)
                return 0;
            if (((int)alignment & far) != 0)
                return space - length;
            return (space - length) / 2;
        }
    }

    public class TextEdit : TextBox
    {
        public TextEdit()
        {
            Properties = new TextEditProperties(this);
        }

        public TextEditProperties Properties { get; }
    }

    public class ListBoxControl : ListBox
    {
    }
}
