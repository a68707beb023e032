/*
 * Tests line parsing for two sensor formats and the receiver that decides which format to trust
 * across batches. It also covers recording on the sensor clock with a pause, the rotating
 * reconnection plan, and the stored Bluetooth device history. Each of these objects is driven
 * directly with hand-made lines, times and device records, with no real device.
 */
using WinFormsApp1.Modelos;
using WinFormsApp1.Servicios;
using Xunit;

namespace WinFormsApp1.Tests;

public class SensorTests
{
    [Fact]
    public void Protocolo_LineaNuevaConCalidad()
    {
        // Six fields after the Q: prefix; a leading space and a trailing carriage return are
        // tolerated, and Ratio is 20 / 25 = 0.8.
        Assert.True(ProtocoloAngulo.TryParse(" Q:1234,-5.25,1,3,20,25\r", out var l));
        Assert.Equal((1234u, -5.25, true, (ushort)3, 0.8), (l!.SensorMs, l.Angulo!.Value, l.Valida, l.Flags, l.Ratio));
        Assert.False(l.EsDudosaOFallida);

        // A six-field line without Q: is still read; N/A gives a null angle with the invalid flag,
        // so the reading counts as dubious.
        Assert.True(ProtocoloAngulo.TryParse("77,N/A,0,0,0,0", out l));
        Assert.Null(l!.Angulo);
        Assert.True(l.EsDudosaOFallida);

        Assert.True(ProtocoloAngulo.TryParse("Q:78,1.5,1,0,12,25", out l));
        Assert.True(l!.EsDudosaOFallida);   // 12/25 < 0.6
    }

    [Theory]
    [InlineData(null)]
    [InlineData("Q:1,5,1,0,20")]            // cinco campos
    [InlineData("Q:-1,5,1,0,20,20")]        // signo en SensorMs
    [InlineData("Q:1,5,2,0,20,20")]         // validez que no es 0 ni 1
    [InlineData("Q:1,5,1,0,30,20")]         // más válidas que intentadas
    [InlineData("Q:1,5,1,0,20,101")]        // más de 100 intentos
    [InlineData("Q:1,NaN,0,0,20,20")]
    [InlineData("Q:1,5,1,0,9,20")]          // válida con menos de 10 lecturas
    [InlineData("Q:1,N/A,1,0,20,20")]       // válida sin ángulo
    public void Protocolo_RechazaLineasNuevasMalFormadas(string? linea)
    {
        // On rejection the out value is null, never a partial reading.
        Assert.False(ProtocoloAngulo.TryParse(linea, out var l));
        Assert.Null(l);
    }

    [Fact]
    public void Protocolo_LineaAntiguaSinCalidad()
    {
        Assert.True(ProtocoloAngulo.TryParseAntiguo("1000,2.5", out var l));
        // Old lines carry no quality data: TieneCalidad is false and Ratio 1.0, so this one isn't
        // dubious.
        Assert.Equal((1000u, 2.5, false, 1.0), (l!.SensorMs, l.Angulo!.Value, l.TieneCalidad, l.Ratio));
        Assert.False(l.EsDudosaOFallida);
        // Non-finite angles, a non-numeric time and a third field are all rejected.
        Assert.False(ProtocoloAngulo.TryParseAntiguo("1000,NaN", out _));
        Assert.False(ProtocoloAngulo.TryParseAntiguo("1000,Infinity", out _));
        Assert.False(ProtocoloAngulo.TryParseAntiguo("a,1", out _));
        Assert.False(ProtocoloAngulo.TryParseAntiguo("1,2,3", out _));
    }

    [Fact]
    public void Receptor_FormatoAntiguoSeConfirmaTrasSeisLecturas()
    {
        var r = new ReceptorAngulos();
        // Nothing is returned before the old format is confirmed; the repeated 100 and the B: line
        // add no reading.
        Assert.Empty(r.ProcesarLote(["100,1", "100,1", "200,2", "B:80,1,2,3,4", "300,3"]));
        Assert.Empty(r.ProcesarLote(["400,4", "500,5"]));
        // The sixth distinct reading, 600, confirms the format, and the batch returns all seven
        // buffered times in order with the repeated 700 dropped; afterwards each line comes back
        // at once.
        var lecturas = r.ProcesarLote(["600,6", "700,7", "700,7"]);
        Assert.Equal([100u, 200, 300, 400, 500, 600, 700], lecturas.Select(x => x.SensorMs));
        Assert.Single(r.ProcesarLote(["800,8"]));

        r.Reiniciar();
        // Reiniciar clears the confirmation, so a single old line again returns nothing.
        Assert.Empty(r.ProcesarLote(["100,1"]));
    }

    [Fact]
    public void Receptor_FormatoNuevoGanaYDescartaLoAntiguo()
    {
        var r = new ReceptorAngulos();
        Assert.Empty(r.ProcesarLote(["100,1", "200,2", "300,3", "400,4", "500,5"]));
        // New-format lines win at once: the five buffered old readings and 600 are discarded, the
        // repeated 601 is dropped, and 602 is returned despite N/A.
        var lecturas = r.ProcesarLote(["600,6", "Q:601,1.5,1,0,20,20", "Q:601,1.5,1,0,20,20", "Q:602,N/A,0,0,0,20"]);
        Assert.Equal([601u, 602], lecturas.Select(x => x.SensorMs));
        // Once the new format has been seen, old lines return nothing, even six in a row.
        Assert.Empty(r.ProcesarLote(["700,7", "800,8", "900,9", "1000,1", "1100,1", "1200,1"]));
    }

    [Fact]
    public void Grabacion_PausaSobreElRelojDelSensorYCompleta()
    {
        var g = new GrabacionSensor { DuracionSerie = 2 };
        var muestras = new List<MuestraBT>();
        var restantes = new List<double>();
        var completada = 0;
        g.NuevaMuestra += (_, m) => muestras.Add(m);
        g.TiempoRestanteActualizado += (_, s) => restantes.Add(s);
        g.SerieCompletada += (_, _) => completada++;

        g.IniciarGrabacion("BABOR_1");
        // Times are relative to the first sensor ms, so 50 000 gives 0 and 50 400 gives 0.4; a
        // null angle produces no sample.
        g.ProcesarMuestra(50_000, 1);
        g.ProcesarMuestra(50_400, 2);
        g.ProcesarMuestra(50_500, null);
        // UltimoSensorMs is set by hand before pause and resume, and the 3 000 ms between them are
        // left out, so 54 000 gives (54 000 - 50 000 - 3 000) / 1000 = 1.0 s.
        g.UltimoSensorMs = 50_500;
        g.PausarGrabacion();
        Assert.True(g.Pausada);
        g.UltimoSensorMs = 53_500;
        g.ReanudarGrabacion();
        g.ProcesarMuestra(54_000, 3);
        Assert.Equal([(0, 1), (0.4, 2), (1.0, 3)], muestras.Select(m => (m.Tiempo, m.Angulo)));
        // Remaining time was reported only as 2.0 and 1.0, not at every sample.
        Assert.Equal([2.0, 1.0], restantes);
        Assert.Equal(0, completada);

        // At 55 000 the elapsed time reaches the 2 s of DuracionSerie: the series completes,
        // recording stops, that sample is not added and 0 is reported.
        g.ProcesarMuestra(55_000, 4);
        Assert.Equal(1, completada);
        Assert.False(g.EstaGrabando);
        Assert.Equal(3, muestras.Count);
        Assert.Equal(0, restantes[^1]);

        g.IniciarGrabacion("BABOR_1");
        // A new recording restarts the time base at its own first sample.
        g.ProcesarMuestra(90_000, 5);
        Assert.Equal(0, muestras[^1].Tiempo);
    }

    /// <summary>
    /// The defaults describe a device the reconnection plan accepts: that name, paired, port 5.
    /// </summary>
    private static DispositivoSerie Equipo(ulong dir, string nombre = "IxveRen-1", bool enlazado = true, ulong puerto = 5) =>
        new(dir, nombre, enlazado, puerto);

    [Fact]
    public void PlanReconexion_RotaEntreCandidatosValidosCadaQuinceSegundos()
    {
        var plan = new PlanReconexionBluetooth();
        var t0 = new DateTime(2026, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        // Only 4 and 5 are candidates: 1 is not paired, 2 has another name, 3 has port 0, and the
        // second 4 repeats the first.
        DispositivoSerie[] equipos = [Equipo(1, enlazado: false), Equipo(2, "Otro"), Equipo(3, puerto: 0), Equipo(4), Equipo(4), Equipo(5)];

        Assert.Equal(4UL, plan.Siguiente(equipos, t0)!.Direccion);
        // A request 14 s after the first attempt gets nothing; at 15 s the next candidate is
        // offered, and at 30 s the rotation wraps back to 4.
        Assert.Null(plan.Siguiente(equipos, t0.AddSeconds(14)));
        Assert.Equal(5UL, plan.Siguiente(equipos, t0.AddSeconds(15))!.Direccion);
        Assert.Equal(4UL, plan.Siguiente(equipos, t0.AddSeconds(30))!.Direccion);
        plan.Posponer(t0.AddSeconds(50));
        // After Posponer at 50 s, a request at 60 s still gets nothing; Reiniciar then makes the
        // next request succeed at once.
        Assert.Null(plan.Siguiente(equipos, t0.AddSeconds(60)));
        plan.Reiniciar();
        Assert.Equal(4UL, plan.Siguiente(equipos, t0.AddSeconds(60))!.Direccion);
        Assert.Null(plan.Siguiente([Equipo(2, "Otro")], t0.AddSeconds(100)));
    }

    [Fact]
    public void Preferencia_HistorialPorUltimoUso_YFicheroCorruptoIgnorado()
    {
        // The file sits in a subfolder that does not exist yet.
        var ruta = Path.Combine(Carpeta.Nueva(), "sub", "conexion.json");
        var pref = new PreferenciaBluetooth(ruta);
        Assert.Null(pref.Ultimo);
        pref.Guardar(Equipo(0xA, "IxveRen-A"));
        pref.Guardar(Equipo(0xB, "IxveRen-B"));
        pref.Guardar(Equipo(0, "IxveRen-0"));            // dirección no válida
        pref.Guardar(Equipo(0xC, " "));                  // nombre vacío
        // Entries with address 0 or a blank name are not saved, so B stays the last one.
        Assert.Equal(new EquipoBluetoothGuardado(0xB, "IxveRen-B"), pref.Ultimo);

        var leida = new PreferenciaBluetooth(ruta);
        Assert.Equal(0xBUL, leida.Ultimo!.Direccion);
        // A second instance reads the same file; ordering puts saved devices first by last use, B
        // before A, then the rest by name.
        var orden = leida.Ordenar([Equipo(0xD, "b"), Equipo(0xA), Equipo(0xE, "a"), Equipo(0xB)]);
        Assert.Equal([0xBUL, 0xA, 0xE, 0xD], orden.Select(e => e.Direccion));
        // The static overload puts the given address first and orders the rest by name.
        Assert.Equal([0xAUL, 0xE, 0xD], PreferenciaBluetooth.Ordenar([Equipo(0xD, "b"), Equipo(0xE, "a"), Equipo(0xA)], 0xA).Select(e => e.Direccion));

        File.WriteAllText(ruta, "{ no es json");
        // An unreadable file gives no last device instead of an error, while a single object with
        // Direccion and Nombre is still read.
        Assert.Null(new PreferenciaBluetooth(ruta).Ultimo);
        File.WriteAllText(ruta, "{\"Direccion\":12,\"Nombre\":\"IxveRen-12\"}");
        Assert.Equal(12UL, new PreferenciaBluetooth(ruta).Ultimo!.Direccion);
    }
}
