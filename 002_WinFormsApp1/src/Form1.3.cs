/*
 * Builds parts of the main form's interface: a language choice added to a configuration context
 * menu, and a framed numeric input made of a caption, a text box inside an inner panel and a unit
 * tag on the right. CrearContenedorConEtiquetaSuperior wires these pieces together. Each Layout of
 * the outer panel runs Ajustar, which sizes and places the pieces, and each Paint runs
 * DibujarBordesEtiquetados, which draws the frame, the unit background and the separator. Both use
 * the same split point from LargoRecortadoUnidades. Focus changes on the text box recolour the
 * caption and repaint the frame, and the static handlers keep the box borderless and as wide as
 * its inner panel.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using WinFormsApp1.Servicios;
using WinFormsApp1.UI;

namespace WinFormsApp1
{
    /// <summary>
    /// Orquestador principal de la aplicación HeelMetrics.
    /// </summary>
    public partial class Form1 : FormularioBase
    {
        // Recursos de fuente compartidos (estáticos y no modificados por instancia).
        private static readonly Font _fuenteConsolas10     = new Font("Consolas", 10f);
        private static readonly Font _fuenteDatosMedicion  = new Font("Consolas", 10.5f);
        private static readonly Font _fuenteConsolas9      = new Font("Consolas", 9f);
        private static readonly Font _fuenteLabelCampo     = new Font("Segoe UI Semibold", 9f);
        private static readonly Font _fuenteUnidad     = new Font("Segoe UI", 10f, FontStyle.Italic);
        private static readonly Color COLOR_FUERA_RANGO           = Color.FromArgb(255, 210, 210);
        private static readonly Color COLOR_CABECERA_RESULTADOS   = Color.FromArgb(242, 245, 248);
        private static readonly Color COLOR_RESUMEN_RESULTADOS    = Color.FromArgb(248, 249, 251);
        private static readonly Font _fuenteRBNormal  = new Font("Segoe UI", 8f, FontStyle.Regular);
        private static readonly Font _fuenteRBNegrita = new Font("Segoe UI", 8f, FontStyle.Bold);

        #region Idioma (English)
        /// <summary>
        /// Appends a separator, a disabled caption item and one checkable item per language to the
        /// given menu; the check marks start from Textos.Actual and Cambiar keeps them in step.
        /// </summary>
        private void CrearSelectorIdioma(ContextMenuStrip ctxConfig)
        {
            var mEs = new ToolStripMenuItem("Español")
            {
                Checked = Textos.Actual == Idioma.Español,
            };
            var mEn = new ToolStripMenuItem("English")
            {
                Checked = Textos.Actual == Idioma.English,
            };
            void Cambiar(Idioma idioma)
            {
                // Choosing the language that is already active does nothing, so a repeated click
                // neither saves nor shows the message.
                if (Textos.Actual == idioma) return;
                Textos.Guardar(idioma);
                // The checks are set from the argument, not re-read from Textos.Actual.
                mEs.Checked = idioma == Idioma.Español;
                mEn.Checked = idioma == Idioma.English;
                MessageBox.Show(Textos.CambioIdioma, Textos.MenuIdioma, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            mEs.Click += (_, _) => Cambiar(Idioma.Español);
            mEn.Click += (_, _) => Cambiar(Idioma.English);
            ctxConfig.Items.Add(new ToolStripSeparator());
            // Disabled so it serves only as a heading above the two language items.
            ctxConfig.Items.Add(new ToolStripMenuItem(Textos.MenuIdioma) { Enabled = false });
            ctxConfig.Items.Add(mEs);
            ctxConfig.Items.Add(mEn);
        }

        #endregion

        #region Layout y componentes de UI
        /// <summary>
        /// Envuelve un TextBox numérico con su etiqueta superior integrada
        /// y una etiqueta de unidad a la derecha de la caja.
        /// </summary>
        private Panel CrearContenedorConEtiquetaSuperior(TextBox tb, string textoEtiqueta, string textoUnidad, Color fondoUnidad)
        {
            // Panel principal
            Panel caja = new Panel { Dock = DockStyle.Fill, BackColor = Color.White };

            // Etiqueta con altura consistente
            Label etiqueta = new Label
            {
                AutoSize = true,
                BackColor = Color.White,
                Text = textoEtiqueta,
                Font = _fuenteLabelCampo,
                ForeColor = Color.FromArgb(60, 60, 60),
                Margin = Padding.Empty,
                TextAlign = ContentAlignment.MiddleLeft
            };

            // Panel interior con bordes
            Panel interior = new Panel { BackColor = Color.White };

            // Unidad a la derecha del mismo cuadro
            Label unidad = new Label
            {
                Text = textoUnidad,
                Font = _fuenteUnidad,
                ForeColor = Color.FromArgb(70, 70, 70),
                BackColor = fondoUnidad,
                Margin = Padding.Empty,
                AutoSize = false,
                TextAlign = ContentAlignment.MiddleCenter
            };
            // Un control puede pasar por toggles de visibilidad/reparentación o layouts
            // sucesivos sin recrearse: en lugar de desenganchar y volver a enganchar
            // nuestros delegados (fácil de desincronizar con Visible=false/Dock), los
            // hacemos defensivamente idempotentes usando una función local compartida.
            void VincularEnfocaParpadeo(TextBox c)
            {
                if (c == null) return;
                // Takes focus only when CanFocus allows it, so while the box cannot take focus,
                // for example before it is shown, this is a no-op.
                EnfocarTextBoxNumerico(c);
                // Removing each handler before adding it leaves exactly one subscription even if
                // this runs again on the same box.
                c.GotFocus -= TbNumerico_GotFocus;
                c.GotFocus += TbNumerico_GotFocus;
                c.LostFocus -= TbNumerico_LostFocus;
                c.LostFocus += TbNumerico_LostFocus;
                // Parent is the inner panel here because the box is added to it before this
                // function is called; resizing that panel then stretches the box through
                // ExpandirCampoNumericoAlContenedor.
                if (c.Parent is not null)
                {
                    c.Parent.SizeChanged -= ExpandirCampoNumericoAlContenedor;
                    c.Parent.SizeChanged += ExpandirCampoNumericoAlContenedor;
                }
                c.Paint -= PintarCampoNumericoPlanoBMP;
                c.Paint += PintarCampoNumericoPlanoBMP;
                // Reapplies the borderless style whenever visibility or parent changes.
                c.VisibleChanged -= EstilizarMarcoTextBoxMinimalista;
                c.VisibleChanged += EstilizarMarcoTextBoxMinimalista;
                c.ParentChanged -= EstilizarMarcoTextBoxMinimalista;
                c.ParentChanged += EstilizarMarcoTextBoxMinimalista;
            }
            // The box must be inside interior before VincularEnfocaParpadeo runs, or the
            // SizeChanged hook would find no parent.
            interior.Controls.Add(tb);
            caja.Controls.Add(etiqueta);
            caja.Controls.Add(interior);
            caja.Controls.Add(unidad);
            // Every layout pass of the outer panel reruns the sizing, so resizes keep caption, box
            // and unit tag aligned.
            caja.Layout += (s, e) => Ajustar(caja, interior, tb, etiqueta, unidad);
            tb.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
            VincularEnfocaParpadeo(tb);
            caja.Paint += (s, e) => DibujarBordesEtiquetados(e, caja, tb, etiqueta, unidad, fondoUnidad);
            // The caption turns blue while the box has focus and dark grey when it leaves;
            // invalidating caja repaints the frame, whose colour also follows tb.Focused.
            tb.GotFocus += (s, e) =>
            {
                etiqueta.ForeColor = Color.FromArgb(0, 120, 215);
                caja.Invalidate();
            };
            tb.LostFocus += (s, e) =>
            {
                etiqueta.ForeColor = Color.FromArgb(60, 60, 60);
                caja.Invalidate();
            };
            // Clicking the caption or the unit tag moves focus to the box with the caret after the
            // last character.
            etiqueta.Click += AbrirEditorNumerico;
            unidad.Click += AbrirEditorNumerico;
            void AbrirEditorNumerico(object s, EventArgs e)
            {
                tb.Focus();
                tb.SelectionStart = tb.Text.Length;
            }

            // Initial sizing, before the panel's first layout pass.
            Ajustar(caja, interior, tb, etiqueta, unidad);
            return caja;
        }

        /// <summary>
        /// Returns the x where the unit tag begins: the panel width minus the larger of a 36-unit
        /// minimum and the unit text width plus 8 units, never below 1. With a 200 px panel, units
        /// scaled 1:1 and "mm" measuring 20 px, 20+8=28 is under 36, so the split is at 164.
        /// </summary>
        private int LargoRecortadoUnidades(Panel caja, Label unidad) => Math.Max(1, caja.ClientSize.Width
            - Math.Max(Escalado.Unidades(this, 36), TextRenderer.MeasureText(unidad.Text, unidad.Font).Width + Escalado.Unidades(this, 8)));

        private void Ajustar(Panel caja, Panel interior, TextBox tb, Label etiqueta, Label unidad)
        {
            // Frame thickness never falls below one pixel, even if scaling rounds it to zero.
            int borde = Math.Max(1, Escalado.Unidades(this, 1));
            int paddingHorizontalInterior = Escalado.Unidades(this, 3);
            int etH = etiqueta.PreferredHeight;
            // Height is caption plus box plus 6 units of spacing plus border; for example 16 + 20
            // + 6 + 1 = 43 at 1:1 scale.
            int totalH = etH + tb.PreferredHeight
                + Escalado.Unidades(this, 6) + borde;
            // Writing only on change keeps the Layout raised by a resize from setting the same
            // values again.
            if (caja.Height != totalH) caja.Height = totalH;
            if (caja.MinimumSize.Height != totalH) caja.MinimumSize = new Size(0, totalH);
            etiqueta.Location = new Point(Escalado.Unidades(this, 8), 0);
            // The frame's top edge runs through the caption's vertical middle, so the caption sits
            // on the line.
            int etiquetaCentro = etH / 2;
            int largoCycle = LargoRecortadoUnidades(caja, unidad);
            int altoCycle = borde;
            interior.Padding = new Padding(paddingHorizontalInterior, 0, paddingHorizontalInterior, 0);
            // The inner panel starts just inside the left border, sits below the caption with a
            // 2-unit gap, and stops at the unit split.
            interior.Bounds = new Rectangle(
                altoCycle,
                etH + Escalado.Unidades(this, 2),
                Math.Max(0, largoCycle - altoCycle),
                tb.PreferredHeight + Math.Max(1, Escalado.Px(this, 2)));
            // The unit tag fills from one pixel past the separator to just inside the right and
            // bottom border; in the 43 px example with centre 8, it is 43-8-2 = 33 px tall.
            unidad.Bounds = new Rectangle(
                largoCycle + 1,
                etiquetaCentro + 1,
                Math.Max(0, caja.ClientSize.Width - largoCycle - 2),
                Math.Max(0, totalH - etiquetaCentro - 2));
            caja.Invalidate();
        }

        private void DibujarBordesEtiquetados(PaintEventArgs e, Panel caja, TextBox tb, Label etiqueta, Label unidad, Color fondoUnidad)
        {
            int etiquetaCentro = etiqueta.PreferredHeight / 2;
            // The frame rectangle starts at the caption centre, and the -1 keeps the right and
            // bottom lines inside the client area.
            Rectangle r = new Rectangle(0, etiquetaCentro, caja.ClientSize.Width - 1, caja.ClientSize.Height - etiquetaCentro - 1);
            // Nothing is drawn while the panel is too small to hold a frame of positive size.
            if (r.Width > 0 && r.Height > 0)
            {
                // Relleno
                using (SolidBrush fondo = new SolidBrush(Color.White))
                    e.Graphics.FillRectangle(fondo, r);

                // Uses the same split as Ajustar, so the painted unit background and separator
                // line up with the unit label.
                int largoLimite = LargoRecortadoUnidades(caja, unidad);

                // Carcasa de unidad sólida y recortada
                using (SolidBrush fondo = new SolidBrush(fondoUnidad))
                    e.Graphics.FillRectangle(fondo, largoLimite + 1, etiquetaCentro + 1, Math.Max(0, r.Right - largoLimite - 1), Math.Max(0, r.Height - 1));

                // Separador sutil interior recortado
                using (Pen separador = new Pen(Color.FromArgb(212, 217, 223), 1f))
                    e.Graphics.DrawLine(separador, largoLimite, etiquetaCentro + 1, largoLimite, r.Bottom - 1);

                // Contorno sólido y absoluto recortado
                using (Pen borde = new Pen(tb.Focused ? Color.FromArgb(0, 120, 215) : Color.FromArgb(180, 185, 190)))
                {
                    // An open polyline runs from the caption's left edge around the frame and back
                    // to its right edge, leaving a gap behind the caption text; it is blue when
                    // the box is focused and grey otherwise.
                    e.Graphics.DrawLines(borde, [
                        new Point(etiqueta.Left, etiquetaCentro),
                        new Point(r.Left, etiquetaCentro),
                        new Point(r.Left, r.Bottom),
                        new Point(r.Right, r.Bottom),
                        new Point(r.Right, etiquetaCentro),
                        new Point(etiqueta.Right, etiquetaCentro)
                    ]);
                }
            }
        }

        private static void EnfocarTextBoxNumerico(TextBox tb)
        {
            if (tb.CanFocus) tb.Focus();
        }

        // El color del marco depende de tb.Focused: el contenedor se repinta al cambiar el foco.
        private static void TbNumerico_GotFocus(object? sender, EventArgs e) => (sender as Control)?.Parent?.Invalidate();

        private static void TbNumerico_LostFocus(object? sender, EventArgs e) => (sender as Control)?.Parent?.Invalidate();

        /// <summary>
        /// Stretches each TextBox in the resized container to the container's right padding: with a
        /// 160 px client width, padding 3 and a box at x=0, the width becomes 157; negative results
        /// clamp to 0.
        /// </summary>
        private static void ExpandirCampoNumericoAlContenedor(object? sender, EventArgs e)
        {
            if (sender is not Control contenedor) return;
            foreach (TextBox tb in contenedor.Controls.OfType<TextBox>())
                tb.Width = Math.Max(0, contenedor.ClientSize.Width - contenedor.Padding.Right - tb.Left);
        }

        private static void PintarCampoNumericoPlanoBMP(object? sender, PaintEventArgs e)
        {
            if (sender is not TextBox tb) return;
            // Outlines the box's edge in its own background colour, covering any edge line drawn
            // there.
            using var borde = new Pen(tb.BackColor);
            e.Graphics.DrawRectangle(borde, 0, 0, tb.Width - 1, tb.Height - 1);
        }

        private static void EstilizarMarcoTextBoxMinimalista(object? sender, EventArgs e)
        {
            // Clears the standard border so only the frame drawn by the outer panel shows.
            if (sender is TextBox tb) tb.BorderStyle = BorderStyle.None;
        }

        #endregion

        /// <summary>
        /// Four ints in left, top, right, bottom order, the same sequential layout as the Win32
        /// RECT structure.
        /// </summary>
        private struct RectanguloVentana
        {
            internal int Izquierda;
            internal int Arriba;
            internal int Derecha;
            internal int Abajo;
        }
    }
}
