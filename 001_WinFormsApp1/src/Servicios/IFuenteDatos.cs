/*
 * Contract for a disposable data source that streams readings and samples and records series by
 * id, reporting completion and connection errors through events. Streaming and recording have
 * separate start and stop calls, and EstaStreamingActivo and EstaGrabando expose each state.
 */
using WinFormsApp1.Modelos;

namespace WinFormsApp1.Servicios;

public interface IFuenteDatos : IDisposable
{
    event EventHandler<double>? NuevaLectura;
    event EventHandler<MuestraBT>? NuevaMuestra;
    event EventHandler? SerieCompletada;
    event EventHandler<string>? ErrorConexion;

    void IniciarStreaming();
    void DetenerStreaming();
    void IniciarGrabacion(string idSerie);
    void ReanudarGrabacion();
    void PausarGrabacion();
    void DetenerGrabacion();

    double DuracionSerie { get; set; }
    bool EstaStreamingActivo { get; }
    bool EstaGrabando { get; }
    double TiempoGrabacion { get; }
}
