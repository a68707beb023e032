using System.Globalization;
using System.Management;
using System.Text.RegularExpressions;
using Windows.Devices.Bluetooth;
using Windows.Devices.Enumeration;
using Windows.Devices.Radios;

namespace WinFormsApp1.Servicios;

/// <summary>
/// Bluetooth serie (SPP) en Windows: búsqueda de equipos enlazados y cercanos, enlace y puerto COM
/// que Windows asigna al servicio serie del equipo. Los fallos son excepciones con el texto que se
/// muestra al usuario.
/// </summary>
internal static class BluetoothSerieWindows
{
    // BTHENUM\{...}_LOCALMFG&0002\7&2A7B1C5E&0&001A7DDA7113_C00000000: la dirección son los 12
    // dígitos hexadecimales que siguen al último '&'.
    private static readonly Regex DireccionPnp = new(@"&([0-9A-F]{12})_[^&\\]*$", RegexOptions.IgnoreCase);
    private static readonly Regex PuertoCaption = new(@"\(COM(\d+)\)");

    /// <summary>
    /// Enlaza el equipo si aún no lo está y devuelve el número del puerto serie de su servicio SPP.
    /// </summary>
    internal static async Task<ulong> EnlazarYResolverPuertoAsync(DispositivoSerie dispositivo, CancellationToken token)
    {
        await ComprobarAdaptadorAsync().ConfigureAwait(false);
        token.ThrowIfCancellationRequested();

        using var equipo = await BluetoothDevice.FromBluetoothAddressAsync(dispositivo.Direccion).AsTask().ConfigureAwait(false)
            ?? throw new InvalidOperationException(Textos.DispositivoNoDisponible);
        string nombre = string.IsNullOrWhiteSpace(equipo.Name) ? dispositivo.Nombre : equipo.Name;
        if (!EsDispositivoCompatible(nombre, dispositivo.Enlazado))
            throw new InvalidOperationException(Textos.DispositivoBluetoothNoCompatible);

        var enlace = equipo.DeviceInformation.Pairing;
        if (!enlace.IsPaired)
        {
            var resultado = await enlace.PairAsync().AsTask().ConfigureAwait(false);
            if (resultado.Status is not (DevicePairingResultStatus.Paired or DevicePairingResultStatus.AlreadyPaired))
                throw new InvalidOperationException(Textos.ErrorEnlace(resultado.Status.ToString()));
        }
        token.ThrowIfCancellationRequested();

        ulong puerto = await Task.Run(() => BuscarPuerto(dispositivo.Direccion), token).ConfigureAwait(false);
        return puerto != 0 ? puerto : throw new InvalidOperationException(Textos.PuertoSerieNoDisponible);
    }

    /// <summary>
    /// Lee la dirección del equipo de un PnP id BTHENUM y el número de puerto de su caption
    /// ("… (COM5)"). False si falta alguno o la dirección es cero (puerto entrante).
    /// </summary>
    internal static bool IntentarLeerPuerto(string pnpId, string caption, out ulong mac, out ulong puerto)
    {
        mac = 0;
        puerto = 0;
        var direccion = DireccionPnp.Match(pnpId);
        var numero = PuertoCaption.Match(caption);
        return pnpId.StartsWith("BTHENUM", StringComparison.OrdinalIgnoreCase)
            && direccion.Success && numero.Success
            && ulong.TryParse(direccion.Groups[1].Value, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out mac)
            && mac != 0
            && ulong.TryParse(numero.Groups[1].Value, NumberStyles.None, CultureInfo.InvariantCulture, out puerto)
            && puerto != 0;
    }

    /// <summary>
    /// Equipos enlazados o cercanos se juzgan igual: por su nombre.
    /// </summary>
    internal static bool EsDispositivoCompatible(string nombre, bool enlazado) =>
        DispositivoSerie.EsNombreIxveRen(nombre);

    /// <summary>
    /// Informa de los equipos enlazados compatibles, con el puerto que ya se conozca de cada uno.
    /// True si algún equipo no pudo comprobarse.
    /// </summary>
    internal static async Task<bool> ExplorarEnlazadosAsync(Dictionary<ulong, ulong> puertos,
        IProgress<DispositivoSerie> progreso, CancellationToken token)
    {
        await ComprobarAdaptadorAsync().ConfigureAwait(false);
        var infos = await DeviceInformation
            .FindAllAsync(BluetoothDevice.GetDeviceSelectorFromPairingState(true))
            .AsTask().ConfigureAwait(false);

        bool incompleta = false;
        foreach (var info in infos.Where(i => EsDispositivoCompatible(i.Name, enlazado: true)))
        {
            token.ThrowIfCancellationRequested();
            try
            {
                using var equipo = await BluetoothDevice.FromIdAsync(info.Id).AsTask().ConfigureAwait(false);
                if (equipo is null)
                {
                    incompleta = true;
                    continue;
                }
                string nombre = string.IsNullOrWhiteSpace(equipo.Name) ? info.Name : equipo.Name;
                progreso.Report(new DispositivoSerie(equipo.BluetoothAddress, nombre, true,
                    puertos.GetValueOrDefault(equipo.BluetoothAddress)));
            }
            catch (Exception)
            {
                incompleta = true;
            }
        }
        return incompleta;
    }

    /// <summary>
    /// Busca equipos cercanos sin enlazar hasta que termina la búsqueda o se cancela. True si la
    /// búsqueda se interrumpió antes de terminar.
    /// </summary>
    internal static async Task<bool> ExplorarAsync(IProgress<DispositivoSerie> progreso, CancellationToken token)
    {
        await ComprobarAdaptadorAsync().ConfigureAwait(false);
        token.ThrowIfCancellationRequested();

        using IExploradorBluetooth explorador = new ExploradorBluetoothWindows();
        explorador.Descubierto += progreso.Report;
        bool incompleta;
        using (token.Register(explorador.Detener))
        {
            explorador.Iniciar();
            incompleta = await explorador.Detenido.ConfigureAwait(false);
        }
        token.ThrowIfCancellationRequested();
        return incompleta;
    }

    private static async Task ComprobarAdaptadorAsync()
    {
        var adaptador = await BluetoothAdapter.GetDefaultAsync().AsTask().ConfigureAwait(false)
            ?? throw new InvalidOperationException(Textos.SinAdaptadorBluetooth);
        var radio = await adaptador.GetRadioAsync().AsTask().ConfigureAwait(false);
        if (radio?.State != RadioState.On)
            throw new InvalidOperationException(Textos.BluetoothApagado);
    }

    private static ulong BuscarPuerto(ulong direccion)
    {
        using var searcher = new ManagementObjectSearcher(
            @"root\CIMV2",
            "SELECT * FROM Win32_PnPEntity WHERE Caption like '%(COM%'");
        foreach (ManagementObject port in searcher.Get())
        {
            if (IntentarLeerPuerto(port["PNPDeviceID"]?.ToString() ?? "", port["Caption"]?.ToString() ?? "",
                    out ulong mac, out ulong puerto) && mac == direccion)
                return puerto;
        }
        return 0;
    }
}
