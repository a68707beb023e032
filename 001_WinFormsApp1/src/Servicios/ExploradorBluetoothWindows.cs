using System.Globalization;
using Windows.Devices.Bluetooth;
using Windows.Devices.Enumeration;

namespace WinFormsApp1.Servicios;

/// <summary>
/// Busca equipos Bluetooth cercanos sin enlazar con el observador de dispositivos de Windows. La
/// búsqueda se detiene al terminar la enumeración o con <see cref="Detener"/>.
/// </summary>
internal sealed class ExploradorBluetoothWindows : IExploradorBluetooth
{
    private const string PropiedadDireccion = "System.Devices.Aep.DeviceAddress";

    private readonly DeviceWatcher _observador;
    private readonly TaskCompletionSource<bool> _detenido = new(TaskCreationOptions.RunContinuationsAsynchronously);

    public event Action<DispositivoSerie>? Descubierto;

    /// <summary>True cuando Windows interrumpió la búsqueda antes de terminarla.</summary>
    public Task<bool> Detenido => _detenido.Task;

    public ExploradorBluetoothWindows()
    {
        _observador = DeviceInformation.CreateWatcher(
            BluetoothDevice.GetDeviceSelectorFromPairingState(false),
            [PropiedadDireccion],
            DeviceInformationKind.AssociationEndpoint);
        _observador.Added += (_, info) =>
        {
            // La dirección llega como texto "00:1a:7d:da:71:13".
            if (info.Properties.TryGetValue(PropiedadDireccion, out var valor) && valor is string texto
                && ulong.TryParse(texto.Replace(":", ""), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out var direccion)
                && direccion != 0)
                Descubierto?.Invoke(new DispositivoSerie(direccion, info.Name, false));
        };
        _observador.EnumerationCompleted += (_, _) => Detener();
        _observador.Stopped += (observador, _) =>
            _detenido.TrySetResult(observador.Status == DeviceWatcherStatus.Aborted);
    }

    public void Iniciar() => _observador.Start();

    public void Detener()
    {
        if (_observador.Status is DeviceWatcherStatus.Started or DeviceWatcherStatus.EnumerationCompleted)
            _observador.Stop();
    }

    public void Dispose() => Detener();
}
