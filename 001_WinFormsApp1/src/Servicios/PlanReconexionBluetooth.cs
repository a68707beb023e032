/*
 * Chooses which paired IxveRen device to try reconnecting to next, rotating through the candidates
 * and spacing attempts by a fixed interval. All state sits behind one lock, so Siguiente, Posponer
 * and Reiniciar can be called from different threads. Each successful pick records the address and
 * moves the next allowed time forward by Intervalo.
 */
using System.Collections.Generic;
using System.Linq;

namespace WinFormsApp1.Servicios;

internal sealed class PlanReconexionBluetooth
{
    private readonly object _sync = new();
    private readonly HashSet<ulong> _intentados = new();
    private DateTime _proximoIntento = DateTime.MinValue;

    /// <summary>
    /// Returns null while the wait runs or when no paired IxveRen device with a nonzero port
    /// exists. Otherwise it returns the first untried address in the caller's order.
    /// </summary>
    internal DispositivoSerie? Siguiente(IEnumerable<DispositivoSerie> ordenados, DateTime ahora)
    {
        lock (_sync)
        {
            if (ahora < _proximoIntento) return null;
            var candidatos = ordenados
                .Where(e => e.Enlazado && e.EsIxveRen && e.Puerto != 0)
                .DistinctBy(e => e.Direccion)
                .ToArray();
            if (candidatos.Length == 0) return null;
            // Once every candidate has been tried, the record is cleared and the rotation restarts
            // at the first one. For example, with A and B both already tried, the call returns A
            // again.
            var candidato = candidatos.FirstOrDefault(e => !_intentados.Contains(e.Direccion));
            if (candidato is null)
            {
                _intentados.Clear();
                candidato = candidatos[0];
            }
            _intentados.Add(candidato.Direccion);
            _proximoIntento = ahora + Intervalo;
            return candidato;
        }
    }

    internal void Posponer(DateTime ahora)
    {
        lock (_sync) _proximoIntento = ahora + Intervalo;
    }

    internal void Reiniciar()
    {
        lock (_sync)
        {
            _intentados.Clear();
            _proximoIntento = DateTime.MinValue;
        }
    }

    internal static readonly TimeSpan Intervalo = TimeSpan.FromSeconds(15);
}
