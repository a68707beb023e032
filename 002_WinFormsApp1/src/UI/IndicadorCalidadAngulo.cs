/*
 * Colors and annotates two status-strip items from the quality readings a BluetoothReal source
 * raises. The constructor subscribes to LecturaConCalidad and replays the source's last reading,
 * so the items are current at once. Each reading turns both items red when doubtful or failed and
 * sets a tooltip with counts, ratio, validity and flags. Restaurar brings back the original color
 * and clears the tooltip, and Dispose unsubscribes.
 */
using System.Globalization;
using WinFormsApp1.Servicios;

namespace WinFormsApp1.UI;

internal sealed class IndicadorCalidadAngulo : IDisposable
{
    private readonly BluetoothReal _fuente;
    private readonly ToolStripItem _angulo, _signo;
    private readonly Color _colorNormal;

    public IndicadorCalidadAngulo(BluetoothReal fuente, ToolStripItem angulo, ToolStripItem signo)
    {
        _fuente = fuente;
        _angulo = angulo;
        _signo = signo;
        _colorNormal = angulo.ForeColor;

        _fuente.LecturaConCalidad += Actualizar;
        if (fuente.UltimaLecturaConCalidad is { } ultima)
            Actualizar(fuente, ultima);
    }

    private void Actualizar(object? sender, LecturaAnguloCalidad lectura)
    {
        if (_angulo.IsDisposed)
            return;

        _angulo.ForeColor = lectura.EsDudosaOFallida ? Color.Red : _colorNormal;
        if (!_signo.IsDisposed)
            _signo.ForeColor = _angulo.ForeColor;

        _angulo.ToolTipText = !lectura.TieneCalidad
            ? Textos.FirmwareSinCalidad
            : string.Format(
                CultureInfo.InvariantCulture,
                "Q: {0}/{1} buenas ({2:P0}) · valida={3} · flags={4}",
                lectura.LecturasValidas,
                lectura.LecturasIntentadas,
                lectura.Ratio,
                lectura.Valida != false ? 1 : 0,
                lectura.Flags);

        // Only a missing angle is written here; otherwise the item's text is left to other code.
        if (lectura.Angulo is null)
            _angulo.Text = "N/A";
    }

    public void Restaurar()
    {
        if (!_angulo.IsDisposed)
        {
            _angulo.ForeColor = _colorNormal;
            _angulo.ToolTipText = "";
        }
        if (!_signo.IsDisposed)
            _signo.ForeColor = _colorNormal;
    }

    public void Dispose()
    {
        _fuente.LecturaConCalidad -= Actualizar;
    }
}
