/*
 * A TextBox that draws a grey hint over its client area after the native control has painted, but
 * only while it is empty, unfocused and the hint is non-empty. Focus changes and hint changes
 * invalidate the control, so the hint appears and disappears.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace WinFormsApp1.UI
{
    // TextBox WinForms con placeholder hecho en C#, sin dependencias de terceros.
    internal sealed class TextBoxConPlaceholder : TextBox
    {
        private const int WM_PAINT = 0x000F;
        private const int WM_PRINT = 0x0317;
        private const int WM_PRINTCLIENT = 0x0318;

        private string _placeholderText = "";

        /// <summary>Texto de ayuda que se dibuja mientras la caja está vacía y sin foco.</summary>
        public string PlaceholderText
        {
            get => _placeholderText;
            set
            {
                // A null value is stored as empty, which turns drawing off.
                _placeholderText = value ?? "";
                Invalidate();
            }
        }

        protected override void WndProc(ref Message m)
        {
            // Base painting runs first, so the hint is drawn over the native output.
            base.WndProc(ref m);

            bool dibujar = m.Msg is WM_PAINT or WM_PRINT or WM_PRINTCLIENT;
            if (!dibujar || TextLength > 0 || Focused || string.IsNullOrEmpty(PlaceholderText))
                return;

            using Graphics g = m.Msg == WM_PAINT || m.WParam == IntPtr.Zero
                ? CreateGraphics()
                : Graphics.FromHdc(m.WParam);

            // For print messages that carry a device context in WParam, drawing goes into that
            // context; otherwise it goes to the window. The clear wipes the native output first.
            g.Clear(BackColor);

            // Any alignment other than Center or Right draws left-aligned.
            TextFormatFlags alineacion = TextAlign switch
            {
                HorizontalAlignment.Center => TextFormatFlags.HorizontalCenter,
                HorizontalAlignment.Right => TextFormatFlags.Right,
                _ => TextFormatFlags.Left
            };

            // NoPrefix keeps an ampersand literal, and SingleLine with VerticalCenter places the
            // hint mid-height.
            TextRenderer.DrawText(
                g,
                PlaceholderText,
                Font,
                ClientRectangle,
                SystemColors.GrayText,
                BackColor,
                alineacion | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPrefix);
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            Invalidate();
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            Invalidate();
        }
    }
}
