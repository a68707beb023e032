/*
 * Sizes layouts for a vertical stack. AjustarTabla docks a TableLayoutPanel to the top and
 * rebuilds its column styles. AjustarLectura keeps a text box exactly as tall as its wrapped text.
 * It recomputes on size, text and font changes, remembers the last inputs to skip repeated work,
 * and guards against the reentry its own changes cause.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace WinFormsApp1.UI;

internal static class DisenoVertical
{
    public static void AjustarTabla(TableLayoutPanel tabla, params int[] columnasDatos)
    {
        tabla.Dock = DockStyle.Top;
        tabla.ColumnStyles.Clear();
        // Listed column indexes get 100 percent and share the remaining width. Every other column
        // sizes to its content, and listed indexes outside ColumnCount have no effect.
        for (int columna = 0; columna < tabla.ColumnCount; columna++)
            tabla.ColumnStyles.Add(columnasDatos.Contains(columna)
                ? new ColumnStyle(SizeType.Percent, 100)
                : new ColumnStyle(SizeType.AutoSize));
    }

    public static void AjustarLectura(TextBox campo, bool unaLineaSiCabe = false)
    {
        campo.Multiline = !unaLineaSiCabe;
        campo.WordWrap = true;
        campo.ScrollBars = ScrollBars.None;
        (int Ancho, System.Drawing.Font Fuente, string Texto, int Dpi, int Alto) anterior = (-1, null, null, -1, 0);
        bool ajustando = false;

        void Ajustar()
        {
            // Changing Multiline or Height raises SizeChanged, which calls back here. This flag
            // stops that recursion.
            if (ajustando) return;
            int ancho = Math.Max(1, campo.ClientSize.Width - Escalado.Px(campo, 4));
            // Nothing changes when width, font instance, text and DPI match the last pass and the
            // height is still at least the larger of the last result and the preferred height.
            if (anterior.Ancho == ancho && ReferenceEquals(anterior.Fuente, campo.Font) &&
                anterior.Texto == campo.Text && anterior.Dpi == Escalado.Dpi &&
                campo.Height >= Math.Max(anterior.Alto, campo.PreferredHeight)) return;
            ajustando = true;
            try
            {
                // An empty field is measured as one space, so it still gets a single line's
                // height.
                string texto = campo.Text.Length > 0 ? campo.Text : " ";
                // With unaLineaSiCabe, the box stays single-line only while the unwrapped text
                // fits the width.
                bool varias = !unaLineaSiCabe ||
                    TextRenderer.MeasureText(texto, campo.Font, System.Drawing.Size.Empty,
                        TextFormatFlags.SingleLine | TextFormatFlags.NoPadding).Width > ancho;
                if (campo.Multiline != varias) campo.Multiline = varias;
                int alto = varias
                    ? TextRenderer.MeasureText(texto, campo.Font,
                        new System.Drawing.Size(ancho, int.MaxValue),
                        TextFormatFlags.WordBreak | TextFormatFlags.NoPadding).Height +
                      Escalado.Px(campo, 8)
                    : campo.PreferredHeight;
                // The height never drops below the box's preferred height.
                alto = Math.Max(campo.PreferredHeight, alto);
                if (campo.Height != alto) campo.Height = alto;
                anterior = (ancho, campo.Font, campo.Text, Escalado.Dpi, alto);
            }
            finally
            {
                ajustando = false;
            }
        }

        campo.SizeChanged += (_, _) => Ajustar();
        campo.TextChanged += (_, _) => Ajustar();
        campo.FontChanged += (_, _) => Ajustar();
        Ajustar();
    }
}
