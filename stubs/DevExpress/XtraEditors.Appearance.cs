// Stand-in for DevExpress WinForms controls (a thin layer over Windows Forms): appearance and
// properties objects.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors
{
    /// <summary>
    /// Which colours and font of an AppearanceObject are applied. Setting a colour or font turns
    /// its flag on.
    /// </summary>
    public class AppearanceOptions
    {
        private readonly AppearanceObject owner;
        private bool useBackColor;
        private bool useForeColor;
        private bool useFont;

        internal AppearanceOptions(AppearanceObject owner)
        {
            this.owner = owner;
        }

        public bool UseBackColor
        {
            get => useBackColor;
            set
            {
                useBackColor = value;
                owner.OnChanged();
            }
        }

        public bool UseForeColor
        {
            get => useForeColor;
            set
            {
                useForeColor = value;
                owner.OnChanged();
            }
        }

        public bool UseFont
        {
            get => useFont;
            set
            {
                useFont = value;
                owner.OnChanged();
            }
        }
    }

    /// <summary>
    /// Colours and font for a control. The owning control applies those whose Use flag is on.
    /// </summary>
    public class AppearanceObject
    {
        private Color backColor = Color.Empty;
        private Color foreColor = Color.Empty;
        private Font font;

        public AppearanceObject()
        {
            Options = new AppearanceOptions(this);
        }

        /// <summary>
        /// Raised after any colour, font or option changes.
        /// </summary>
        public event EventHandler Changed;

        public AppearanceOptions Options { get; }

        public Color BackColor
        {
            get => backColor;
            set
            {
                backColor = value;
                Options.UseBackColor = !value.IsEmpty;
            }
        }

        public Color ForeColor
        {
            get => foreColor;
            set
            {
                foreColor = value;
                Options.UseForeColor = !value.IsEmpty;
            }
        }

        public Font Font
        {
            get => font;
            set
            {
                font = value;
                Options.UseFont = value != null;
            }
        }

        internal void OnChanged()
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Copies the enabled colours and font onto the control.
        /// </summary>
        internal void ApplyTo(Control target)
        {
            if (Options.UseBackColor && !backColor.IsEmpty)
                target.BackColor = backColor;
            if (Options.UseForeColor && !foreColor.IsEmpty)
                target.ForeColor = foreColor;
            if (Options.UseFont && font != null)
                target.Font = font;
        }
    }

    /// <summary>
    /// Skin settings of a ProgressBarControl. Only SkinMaskColor2 is used, as the bar colour when
    /// UseDefaultLookAndFeel is false.
    /// </summary>
    public class UserLookAndFeel
    {
        private Color skinMaskColor2 = Color.Empty;
        private string skinName = "";
        private bool useDefaultLookAndFeel = true;

        public event EventHandler Changed;

        public Color SkinMaskColor2
        {
            get => skinMaskColor2;
            set
            {
                skinMaskColor2 = value;
                Changed?.Invoke(this, EventArgs.Empty);
            }
        }

        public string SkinName
        {
            get => skinName;
            set
            {
                skinName = value;
                Changed?.Invoke(this, EventArgs.Empty);
            }
        }

        public bool UseDefaultLookAndFeel
        {
            get => useDefaultLookAndFeel;
            set
            {
                useDefaultLookAndFeel = value;
                Changed?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// Base of the editors' Properties objects. The designer brackets its settings with
    /// BeginInit/EndInit. Settings apply at once, so both do nothing.
    /// </summary>
    public abstract class EditorProperties : ISupportInitialize
    {
        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }

    public class PictureEditProperties : EditorProperties
    {
        private readonly PictureEdit owner;
        private BorderStyles borderStyle = BorderStyles.Default;
        private string nullText = "";
        private ContentAlignment pictureAlignment = ContentAlignment.MiddleCenter;

        internal PictureEditProperties(PictureEdit owner)
        {
            this.owner = owner;
            Appearance = new AppearanceObject();
            Appearance.Changed += (s, e) =>
            {
                Appearance.ApplyTo(owner);
                owner.Invalidate();
            };
        }

        public AppearanceObject Appearance { get; }

        public BorderStyles BorderStyle
        {
            get => borderStyle;
            set
            {
                borderStyle = value;
                owner.Invalidate();
            }
        }

        /// <summary>
        /// Accepted and ignored: there is no context menu.
        /// </summary>
        public CameraMenuItemVisibility ShowCameraMenuItem { get; set; }

        /// <summary>
        /// Accepted and ignored: there is no context menu.
        /// </summary>
        public bool ShowMenu { get; set; }

        /// <summary>
        /// Drawn centred while the editor has no image.
        /// </summary>
        public string NullText
        {
            get => nullText;
            set
            {
                nullText = value ?? "";
                owner.Invalidate();
            }
        }

        /// <summary>
        /// Where the image, drawn at its own size, sits in the editor.
        /// </summary>
        public ContentAlignment PictureAlignment
        {
            get => pictureAlignment;
            set
            {
                pictureAlignment = value;
                owner.Invalidate();
            }
        }
    }

    public class ProgressBarProperties : EditorProperties
    {
        private readonly ProgressBarControl owner;
        private Color endColor = Color.Empty;

        internal ProgressBarProperties(ProgressBarControl owner)
        {
            this.owner = owner;
            LookAndFeel = new UserLookAndFeel();
            LookAndFeel.Changed += (s, e) => owner.Invalidate();
        }

        /// <summary>
        /// Bar colour when no skin colour is in use.
        /// </summary>
        public Color EndColor
        {
            get => endColor;
            set
            {
                endColor = value;
                owner.Invalidate();
            }
        }

        public UserLookAndFeel LookAndFeel { get; }
    }

    public class TextEditProperties : EditorProperties
    {
        private readonly TextEdit owner;

        internal TextEditProperties(TextEdit owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// Applied to the TextBox's PasswordChar.
        /// </summary>
        public char PasswordChar
        {
            get => owner.PasswordChar;
            set => owner.PasswordChar = value;
        }
    }
}
