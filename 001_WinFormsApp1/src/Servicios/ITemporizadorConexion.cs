/*
 * Disposable timer contract exposing Start, Stop and whether it is currently Enabled.
 */
namespace WinFormsApp1.Servicios;

public interface ITemporizadorConexion : IDisposable
{
    bool Enabled { get; }

    void Start();

    void Stop();
}
