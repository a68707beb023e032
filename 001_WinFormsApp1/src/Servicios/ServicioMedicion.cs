/*
 * Connects the open project session to a data source. It starts, resumes and pauses recording on
 * the source while keeping the active series' state in step, appends incoming samples to that
 * series, and computes its mean on completion using the project's filter flag. The active series
 * is looked up on every call from SerieActivaId.
 */
using WinFormsApp1.Modelos;

namespace WinFormsApp1.Servicios;

public sealed class ServicioMedicion
{
    private readonly SesionProyecto  _sesion;
    private readonly IFuenteDatos    _fuente;

    public ServicioMedicion(SesionProyecto sesion, IFuenteDatos fuente)
    {
        _sesion = sesion;
        _fuente = fuente;
    }

    public Serie? SerieActiva =>
        _sesion.Proyecto?.SerieActivaId is { } id
            ? _sesion.Proyecto.Series.GetValueOrDefault(id)
            : null;

    /// <summary>
    /// Resuming continues the source's current recording instead of restarting it, and either path
    /// marks the series EnCurso.
    /// </summary>
    public void Iniciar(Serie serie, bool reanudar)
    {
        if (reanudar) _fuente.ReanudarGrabacion();
        else          _fuente.IniciarGrabacion(serie.Id);
        serie.Estado = EstadoSerie.EnCurso;
    }

    public void Pausar()
    {
        _fuente.PausarGrabacion();
        if (SerieActiva is { } s) s.Estado = EstadoSerie.Pausada;
    }

    public Serie? Completar()
    {
        var s = SerieActiva;
        if (s is null) return null;
        s.Estado = EstadoSerie.Completa;
        s.CalcularMedia(_sesion.Proyecto!.FiltroActivo);
        return s;
    }

    public Serie? Recibir(MuestraBT muestra)
    {
        var s = SerieActiva;
        s?.Muestras.Add(muestra);
        return s;   // null si no hay serie activa: el llamador puede no tocar la UI
    }

    public void AlternarFiltro()
    {
        if (_sesion.Proyecto is not { } p) return;
        // Only series that have samples and an already computed mean are recalculated, so
        // unfinished series stay without a mean.
        p.FiltroActivo = !p.FiltroActivo;

        // recalcular medias de todas las series ya capturadas
        foreach (var s in p.Series.Values)
            if (s.Muestras.Count > 0 && s.Media is not null)
                s.CalcularMedia(p.FiltroActivo);
    }
}
