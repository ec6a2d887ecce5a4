// Stand-in for DevExpress WinForms controls (a thin layer over Windows Forms): the Windows UI
// button panel.
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.ButtonPanel;

namespace DevExpress.XtraBars.Docking2010
{
    public enum ButtonStyle
    {
        PushButton
    }

    /// <summary>
    /// Holds the image address the designer sets. No image is drawn.
    /// </summary>
    public class ImageUri
    {
        public string Uri { get; set; } = "";
    }

    public class WindowsUIButtonImageOptions
    {
        public ImageUri ImageUri { get; } = new ImageUri();
    }

    public class WindowsUIButton : IBaseButton
    {
        /// <summary>
        /// The designer's 14-value form. Only caption, imageOptions, style, enabled, visible and
        /// tag are kept. The other values are accepted and ignored.
        /// </summary>
        public WindowsUIButton(string caption, bool useCaption, WindowsUIButtonImageOptions imageOptions, ButtonStyle style, string toolTip, int width, bool enabled, object superTip, bool visible, bool isChecked, bool useImage, object tag, int groupIndex, bool isLeft)
        {
            Caption = caption;
            ImageOptions = imageOptions;
            Style = style;
            Enabled = enabled;
            Visible = visible;
            Tag = tag;
        }

        /// <summary>
        /// Changing Caption, Enabled or Visible after the button is in a panel leaves the shown
        /// button as it was in this stub, until the panel's Buttons collection changes; DevExpress
        /// updates the panel at once.
        /// </summary>
        public string Caption { get; set; }

        public WindowsUIButtonImageOptions ImageOptions { get; }

        public ButtonStyle Style { get; set; }

        public bool Enabled { get; set; }

        public bool Visible { get; set; }

        public object Tag { get; set; }
    }

    /// <summary>
    /// A gap between buttons.
    /// </summary>
    public class WindowsUISeparator : IBaseButton
    {
    }

    public class ButtonEventArgs : EventArgs
    {
        public ButtonEventArgs(IBaseButton button)
        {
            Button = button;
        }

        /// <summary>
        /// The clicked WindowsUIButton.
        /// </summary>
        public IBaseButton Button { get; }
    }

    public delegate void ButtonEventHandler(object sender, ButtonEventArgs e);

    /// <summary>
    /// Text colours of the panel's buttons while the pointer is over them and while pressed.
    /// </summary>
    public class WindowsUIButtonAppearance
    {
        public AppearanceObject Hovered { get; } = new AppearanceObject();

        public AppearanceObject Pressed { get; } = new AppearanceObject();
    }

    /// <summary>
    /// A row of flat buttons, one per visible WindowsUIButton, centred in the panel. A separator
    /// leaves a small gap. Clicking a button raises ButtonClick with that WindowsUIButton.
    /// </summary>
    public class WindowsUIButtonPanel : Panel
    {
        private const int SeparatorWidth = 16;
        private const int MinButtonWidth = 80;

        public WindowsUIButtonPanel()
        {
            Buttons = new BaseButtonCollection();
            Buttons.Changed += (s, e) => RebuildButtons();
        }

        public event ButtonEventHandler ButtonClick;

        public WindowsUIButtonAppearance AppearanceButton { get; } = new WindowsUIButtonAppearance();

        public BaseButtonCollection Buttons { get; }

        /// <summary>
        /// Accepted and ignored: buttons never have background images here.
        /// </summary>
        public bool UseButtonBackgroundImages { get; set; }

        protected virtual void OnButtonClick(ButtonEventArgs e)
        {
            ButtonClick?.Invoke(this, e);
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            ArrangeButtons();
        }

        private void RebuildButtons()
        {
            SuspendLayout();
            for (int i = Controls.Count - 1; i >= 0; i--)
            {
                if (Controls[i] is PanelButton old)
                {
                    Controls.RemoveAt(i);
                    old.Dispose();
                }
            }
            foreach (IBaseButton item in Buttons)
            {
                if (item is WindowsUIButton source && source.Visible)
                    Controls.Add(new PanelButton(this, source));
            }
            ResumeLayout(true);
        }

        private void ArrangeButtons()
        {
            int height = Math.Max(23, Math.Min(ClientSize.Height - 16, 40));
            int top = (ClientSize.Height - height) / 2;

            int total = 0;
            foreach (IBaseButton item in Buttons)
                total += ItemWidth(item);

            int x = (ClientSize.Width - total) / 2;
            foreach (IBaseButton item in Buttons)
            {
                PanelButton button = FindButton(item);
                if (button != null)
                    button.SetBounds(x, top, ItemWidth(item), height);
                x += ItemWidth(item);
            }
        }

        private int ItemWidth(IBaseButton item)
        {
            if (item is WindowsUISeparator)
                return SeparatorWidth;
            PanelButton button = FindButton(item);
            if (button == null)
                return 0;
            int textWidth = TextRenderer.MeasureText(button.Text, button.Font).Width + 24;
            return Math.Max(MinButtonWidth, textWidth);
        }

        private PanelButton FindButton(IBaseButton item)
        {
            foreach (Control control in Controls)
            {
                if (control is PanelButton button && ReferenceEquals(button.Source, item))
                    return button;
            }
            return null;
        }

        /// <summary>
        /// The Windows Forms button shown for one WindowsUIButton.
        /// </summary>
        private class PanelButton : Button
        {
            private readonly WindowsUIButtonPanel panel;

            public PanelButton(WindowsUIButtonPanel panel, WindowsUIButton source)
            {
                this.panel = panel;
                Source = source;
                Text = source.Caption;
                Enabled = source.Enabled;
                FlatStyle = FlatStyle.Flat;
                UseVisualStyleBackColor = false;
            }

            public WindowsUIButton Source { get; }

            protected override void OnClick(EventArgs e)
            {
                base.OnClick(e);
                panel.OnButtonClick(new ButtonEventArgs(Source));
            }

            protected override void OnMouseEnter(EventArgs e)
            {
                base.OnMouseEnter(e);
                ShowColour(panel.AppearanceButton.Hovered);
            }

            protected override void OnMouseLeave(EventArgs e)
            {
                base.OnMouseLeave(e);
                ResetForeColor();
            }

            protected override void OnMouseDown(MouseEventArgs mevent)
            {
                base.OnMouseDown(mevent);
                ShowColour(panel.AppearanceButton.Pressed);
            }

            protected override void OnMouseUp(MouseEventArgs mevent)
            {
                base.OnMouseUp(mevent);
                if (ClientRectangle.Contains(mevent.Location))
                    ShowColour(panel.AppearanceButton.Hovered);
                else
                    ResetForeColor();
            }

            /// <summary>
            /// Only the fore colour of the Hovered and Pressed appearances is shown in this stub;
            /// their back colour and font are ignored, while DevExpress applies them too.
            /// </summary>
            private void ShowColour(AppearanceObject appearance)
            {
                if (appearance.Options.UseForeColor && !appearance.ForeColor.IsEmpty)
                    ForeColor = appearance.ForeColor;
            }
        }
    }
}
