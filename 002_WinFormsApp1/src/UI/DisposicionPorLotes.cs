using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace WinFormsApp1.UI;

/// <summary>
/// Suspende la disposición de un árbol de controles mientras se construye, registrando
/// también los controles que se añadan entretanto, y la reactiva al disponerse empezando
/// por los contenedores más externos.
/// </summary>
internal sealed class DisposicionPorLotes : IDisposable
{
    private readonly HashSet<Control> _controles = new();

    internal DisposicionPorLotes(Control raiz)
    {
        Registrar(raiz);
    }

    private void Registrar(Control control)
    {
        // Each control is suspended and hooked exactly once.
        if (!_controles.Add(control)) return;
        control.SuspendLayout();
        control.ControlAdded += AlAgregar;
        foreach (Control hijo in control.Controls) Registrar(hijo);
    }

    private void AlAgregar(object sender, ControlEventArgs e)
    {
        if (e.Control is not null) Registrar(e.Control);
    }

    public void Dispose()
    {
        static int Profundidad(Control control)
        {
            int profundidad = 0;
            for (Control padre = control.Parent; padre is not null; padre = padre.Parent) profundidad++;
            return profundidad;
        }

        // Handlers come off before resuming, so nothing added during resume gets suspended after
        // the batch.
        foreach (Control control in _controles)
            control.ControlAdded -= AlAgregar;

        // Sorting by depth resumes parents before children. Disposed controls are skipped, and
        // only containers and ToolStrips force a layout.
        foreach (Control control in _controles.Where(c => !c.IsDisposed).OrderBy(Profundidad))
            control.ResumeLayout(control.HasChildren || control is ToolStrip);
        // Clearing the set makes a second Dispose do nothing.
        _controles.Clear();
    }
}
