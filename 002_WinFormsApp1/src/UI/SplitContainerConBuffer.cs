/*
 * Extends SplitContainer so that a thin, semi-transparent guide bar in the system highlight colour
 * follows the splitter while it is dragged, and so that a left double-click on the bar raises
 * RestablecerProporcionSolicitado. The guide is a separate borderless form that is created lazily,
 * moved in screen coordinates on each SplitterMoving, and hidden from SplitterMoved and from
 * mouse-up, capture loss, key-up, Escape, focus loss and the container becoming invisible. The
 * container never changes SplitterDistance itself on a double-click; the subscriber decides what
 * proportion to restore.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace WinFormsApp1.UI
{
    public class SplitContainerConBuffer : SplitContainer
    {
        /// <summary>
        /// Null until the first drag; it is replaced whenever it has been disposed, and it is
        /// disposed with the container.
        /// </summary>
        private GuiaDivisor? _guia;

        public event EventHandler? RestablecerProporcionSolicitado;

        public SplitContainerConBuffer()
        {
            DoubleBuffered = true;
            // Without this style the control would not raise the double-click that
            // OnMouseDoubleClick handles.
            SetStyle(ControlStyles.StandardDoubleClick, true);

            SplitterMoving += MostrarGuia;
            SplitterMoved += (_, _) => { OcultarGuia(); };
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);

            if (e.Button == MouseButtons.Left && !IsSplitterFixed && SplitterRectangle.Contains(e.Location))
            {
                // The guide is hidden before subscribers run, so a layout change they make is not
                // covered by a stale guide.
                OcultarGuia();
                RestablecerProporcionSolicitado?.Invoke(this, EventArgs.Empty);
            }
        }

        private void MostrarGuia(object? sender, SplitterCancelEventArgs e)
        {
            // A cancelled, hidden, disabled or fixed splitter hides any guide still showing
            // instead of moving it.
            if (e.Cancel || !Visible || !Enabled || IsSplitterFixed)
            {
                OcultarGuia();
                return;
            }

            Form? ventana = FindForm();
            if (ventana is null)
            {
                OcultarGuia();
                return;
            }

            // The thickness is at least 2 pixels. It is centred on the splitter; for example,
            // SplitX 200, SplitterWidth 4 and thickness 2 give x = 201 over the full client
            // height.
            int grosor = Math.Max(2, Escalado.Unidades(this, 3));
            Rectangle relativo = Orientation == Orientation.Vertical
                ? new Rectangle(e.SplitX + (SplitterWidth - grosor) / 2, 0, grosor, ClientSize.Height)
                : new Rectangle(0, e.SplitY + (SplitterWidth - grosor) / 2, ClientSize.Width, grosor);

            if (_guia is null || _guia.IsDisposed)
                _guia = new GuiaDivisor();

            _guia.Bounds = RectangleToScreen(relativo);
            // Showing with the owning form as owner keeps the guide above that window.
            if (!_guia.Visible)
                _guia.Show(ventana);
        }

        private void OcultarGuia()
        {
            if (_guia is not null && !_guia.IsDisposed)
                _guia.Hide();
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            // The finally block hides the guide even if base handling throws.
            try { base.OnMouseUp(e); }
            finally { OcultarGuia(); }
        }

        protected override void OnMouseCaptureChanged(EventArgs e)
        {
            base.OnMouseCaptureChanged(e);
            if (!Capture)
                OcultarGuia();
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            try { base.OnKeyUp(e); }
            finally { OcultarGuia(); }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Escape hides the guide before base processing of the key.
            if (e.KeyCode == Keys.Escape)
                OcultarGuia();

            base.OnKeyDown(e);
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            OcultarGuia();
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (!Visible)
                OcultarGuia();
        }

        protected override void Dispose(bool disposing)
        {
            // Only the managed path disposes the guide form.
            if (disposing)
                _guia?.Dispose();

            base.Dispose(disposing);
        }

        private sealed class GuiaDivisor : Form
        {
            public GuiaDivisor()
            {
                FormBorderStyle = FormBorderStyle.None;
                ShowInTaskbar = false;
                StartPosition = FormStartPosition.Manual;
                BackColor = SystemColors.Highlight;
                Opacity = 0.80;
            }

            /// <summary>
            /// The guide appears without taking activation, so the form being dragged keeps focus.
            /// </summary>
            protected override bool ShowWithoutActivation => true;

            protected override CreateParams CreateParams
            {
                get
                {
                    CreateParams cp = base.CreateParams;
                    // Adds three extended window style bits to the base parameters.
                    cp.ExStyle |= 0x08000000 | 0x00000080 | 0x00000020;
                    return cp;
                }
            }
        }
    }
}
