using System;
using System.Drawing;
using System.Windows.Forms;

namespace WinFormsApp1.UI;

/// <summary>
/// Panel desplazable cuya pila vertical se estira a todo su ancho. Los controles lo
/// adaptan al ancho mediante el tamaño máximo, preservando su anchura intrínseca como
/// mínimo para no comprimir listas ni campos y dejar para ellos la barra de
/// desplazamiento horizontal.
/// </summary>
internal sealed class PanelVertical : Panel
{
    private bool _distribuyendo;
    public PanelVertical()
    {
        AutoScroll = true;
    }
    protected override void OnLayout(LayoutEventArgs levent)
    {
        // Setting child widths triggers layout again; this guard stops recursion.
        if (_distribuyendo) return;
        _distribuyendo = true;
        try
        {
            // Si la barra vertical aparece durante la pasada, el primer alto obtenido debe
            // repartirse de nuevo. Al cabo de un número finito de iteraciones, o cuando el ancho
            // se estabiliza, se conserva el último resultado.
            for (int intento = 0; intento < 3; intento++)
            {
                // Width is recomputed on every pass because a scrollbar may have changed
                // ClientSize. Math.Max keeps it positive when padding exceeds the client width.
                int anchoCliente = Math.Max(1, ClientSize.Width - Padding.Horizontal);
                foreach (Control control in Controls)
                {
                    // The minimum width is reset so controls can shrink. A maximum height of 0
                    // leaves height unbounded.
                    control.MinimumSize = new Size(0, control.MinimumSize.Height);
                    control.MaximumSize = new Size(anchoCliente, 0);
                    control.Width = anchoCliente;
                }
                base.OnLayout(levent);
                // The loop stops once the width is stable, after at most three passes.
                if (anchoCliente == Math.Max(1, ClientSize.Width - Padding.Horizontal)) break;
            }
        }
        finally
        {
            _distribuyendo = false;
        }
    }
}
