using WinFormsApp1.Servicios;
using Xunit;

namespace WinFormsApp1.Tests;

public class BluetoothTests
{
    private const string PnpSaliente = @"BTHENUM\{00001101-0000-1000-8000-00805F9B34FB}_LOCALMFG&0002\7&2A7B1C5E&0&001A7DDA7113_C00000000";

    [Fact]
    public void PuertoBluetooth_DireccionDelPnpIdYNumeroDelCaption()
    {
        Assert.True(BluetoothSerieWindows.IntentarLeerPuerto(PnpSaliente, "Standard Serial over Bluetooth link (COM5)", out var mac, out var puerto));
        Assert.Equal((0x001A7DDA7113UL, 5UL), (mac, puerto));
    }

    [Theory]
    [InlineData(@"BTHENUM\{00001101-0000-1000-8000-00805F9B34FB}_LOCALMFG&0000\7&2A7B1C5E&0&000000000000_00000000", "Standard Serial over Bluetooth link (COM6)")]
    [InlineData(PnpSaliente, "Standard Serial over Bluetooth link")]
    [InlineData(PnpSaliente, "Standard Serial over Bluetooth link (COMx)")]
    [InlineData(@"USB\VID_10C4&PID_EA60\0001&001A7DDA7113_C", "Silicon Labs CP210x (COM3)")]
    [InlineData(@"BTHENUM\{00001101-0000-1000-8000-00805F9B34FB}_LOCALMFG&0002\7&2A7B1C5E&0&001A7DDA71_C00000000", "Serial (COM5)")]
    public void PuertoBluetooth_RechazaFormasIncompletas(string pnpId, string caption)
    {
        Assert.False(BluetoothSerieWindows.IntentarLeerPuerto(pnpId, caption, out _, out _));
    }

    [Fact]
    public void Compatibilidad_PorNombreDelEquipo()
    {
        Assert.True(BluetoothSerieWindows.EsDispositivoCompatible("IxveRen-A12", enlazado: true));
        Assert.True(BluetoothSerieWindows.EsDispositivoCompatible("mi ixveren", enlazado: false));
        Assert.False(BluetoothSerieWindows.EsDispositivoCompatible("Auriculares", enlazado: true));
        Assert.False(BluetoothSerieWindows.EsDispositivoCompatible(" ", enlazado: false));
    }

    [Theory]
    [InlineData("D: fw=2 sn=A12-3 t=1", "IxveRen-A12-3")]
    [InlineData("D:sn=B7", "")]
    [InlineData("D: sn=-", "")]
    [InlineData("D: sn=ABCDEFGHIJ0123456789", "")]
    [InlineData("D: sn=A_1", "")]
    [InlineData("B: sn=A12", "")]
    public void NombreDesdeDiagnostico_TomaElNumeroDeSerieDeLaLineaD(string linea, string nombre)
    {
        Assert.Equal(nombre, BluetoothReal.NombreDesdeDiagnostico(linea));
    }

    [Fact]
    public void EntornoWinForms_SinVentanaNoEjecutaEnOtroHilo()
    {
        using var propietario = new Control();
        var entorno = new UI.EntornoWinForms(propietario);
        int? hilo = null;
        Task.Run(() => entorno.Publicar(() => hilo = Environment.CurrentManagedThreadId)).Wait();
        Assert.Null(hilo);
        _ = propietario.Handle;
        entorno.Publicar(() => hilo = Environment.CurrentManagedThreadId);
        Assert.Equal(Environment.CurrentManagedThreadId, hilo);
    }

    [Fact]
    public async Task BusquedaYConexion_SinAdaptadorTerminanEnSuMensaje()
    {
        var progreso = new Progress<DispositivoSerie>(_ => Assert.Fail("no hay equipos"));
        var enlazados = await Assert.ThrowsAsync<InvalidOperationException>(() =>
            BluetoothSerieWindows.ExplorarEnlazadosAsync(new Dictionary<ulong, ulong>(), progreso, CancellationToken.None));
        Assert.Equal(Textos.SinAdaptadorBluetooth, enlazados.Message);
        var cercanos = await Assert.ThrowsAsync<InvalidOperationException>(() =>
            BluetoothSerieWindows.ExplorarAsync(progreso, CancellationToken.None));
        Assert.Equal(Textos.SinAdaptadorBluetooth, cercanos.Message);

        using var fuente = new BluetoothReal(new EntornoManual(), new PreferenciaBluetooth(Path.Combine(Carpeta.Nueva(), "c.json")));
        var conexion = await Assert.ThrowsAsync<InvalidOperationException>(() =>
            fuente.ConectarDispositivoAsync(new DispositivoSerie(0x001A7DDA7113, "IxveRen-1", false), CancellationToken.None));
        Assert.Equal(Textos.SinAdaptadorBluetooth, conexion.Message);
        Assert.False(fuente.EstaStreamingActivo);
    }
}
