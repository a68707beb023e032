/*
 * Disposable Bluetooth scanner contract: Iniciar and Detener control it, and each discovered
 * DispositivoSerie is raised through Descubierto.
 */
namespace WinFormsApp1.Servicios;

internal interface IExploradorBluetooth : IDisposable
{
    event Action<DispositivoSerie>? Descubierto;

    Task<bool> Detenido { get; }

    void Iniciar();

    void Detener();
}
