/*
 * Drives ServicioMedicion with the Bluetooth simulator on a manual clock, wiring the simulator's
 * sample and completion events to Recibir and Completar. It checks start, pause, resume,
 * completion and the filter toggle on one series. Two smaller tests cover the numeric key filter
 * and the null results when no active series exists.
 */
using WinFormsApp1.Calculos;
using WinFormsApp1.Modelos;
using WinFormsApp1.Servicios;
using Xunit;

namespace WinFormsApp1.Tests;

public class MedicionTests
{
    [Fact]
    public void SerieConSimulador_IniciaPausaReanudaYCompletaConSuMedia()
    {
        var sesion = new SesionProyecto();
        sesion.Crear("Botavara", "Ana", "", "ESP_7", Path.Combine(Carpeta.Nueva(), "m.heel"));
        var p = sesion.Proyecto!;
        var entorno = new EntornoManual();
        // With DuracionSerie = 1 the series ends at 20 samples; each tick gives one reading, and
        // sample i gets time (i + 1) × 0.05 s, as the checks below show.
        using var sim = new SimuladorBluetooth(entorno) { DuracionSerie = 1 };
        var medicion = new ServicioMedicion(sesion, sim);
        Serie? completada = null;
        var lecturas = 0;
        sim.NuevaLectura += (_, _) => lecturas++;
        sim.NuevaMuestra += (_, m) => medicion.Recibir(m);
        sim.SerieCompletada += (_, _) => completada = medicion.Completar();
        // Single fails if the simulator registered no timer or more than one on the manual
        // environment.
        var timer = entorno.Temporizadores.Single();

        // Streaming alone produces readings but records no sample.
        sim.IniciarStreaming();
        timer.Avanzar(3);
        Assert.Equal(3, lecturas);

        p.SerieActivaId = SerieId.Babor1;
        var serie = medicion.SerieActiva!;
        medicion.Iniciar(serie, reanudar: false);
        timer.Avanzar(8);
        Assert.Equal(EstadoSerie.EnCurso, serie.Estado);
        Assert.Equal(8, serie.Muestras.Count);

        // While paused, readings keep arriving (3 + 8 + 5 = 16) but no sample is stored.
        medicion.Pausar();
        timer.Avanzar(5);
        Assert.Equal(EstadoSerie.Pausada, serie.Estado);
        Assert.Equal(8, serie.Muestras.Count);
        Assert.Equal(16, lecturas);

        medicion.Iniciar(serie, reanudar: true);
        // Only 12 more samples are needed to reach 20; the extra ticks after completion add none
        // because recording has stopped.
        timer.Avanzar(20);
        Assert.Same(serie, completada);
        Assert.Equal(EstadoSerie.Completa, serie.Estado);
        Assert.Equal(20, serie.Muestras.Count);
        Assert.Equal(0.45, serie.Muestras[8].Tiempo, 9);   // sin hueco por la pausa
        Assert.False(sim.EstaGrabando);
        Assert.Equal(serie.Muestras.Average(m => m.Angulo), serie.Media!.Value, 9);
        Assert.True(serie.Media < -1);                      // babor: ángulos negativos

        // Toggling the filter recomputes the mean from FiltroAngulos.Filtrar, and toggling back
        // restores the plain average.
        medicion.AlternarFiltro();
        Assert.True(p.FiltroActivo);
        Assert.Equal(FiltroAngulos.Filtrar(serie.Muestras).Average(), serie.Media!.Value, 9);
        medicion.AlternarFiltro();
        Assert.Equal(serie.Muestras.Average(m => m.Angulo), serie.Media!.Value, 9);
    }

    [Fact]
    public void EntradaNumerica_LaComaDelTextoCuentaComoSeparador()
    {
        var separador = new KeyPressEventArgs(',');
        // The third argument is the caret position and the last three stay equal across cases; the
        // comma already in 1,5 counts as the separator, so a second one is rejected.
        UI.EntradaNumerica.FiltrarTecla(separador, "1,5", 3, 0, 3, 2);
        Assert.True(separador.Handled);
        var decimal3 = new KeyPressEventArgs('7');
        UI.EntradaNumerica.FiltrarTecla(decimal3, "12,34", 5, 0, 3, 2);
        Assert.True(decimal3.Handled);
        var entero = new KeyPressEventArgs('7');
        // A digit typed at position 2, before the comma in 12,3, is accepted.
        UI.EntradaNumerica.FiltrarTecla(entero, "12,3", 2, 0, 3, 2);
        Assert.False(entero.Handled);
    }

    [Fact]
    public void SinSerieActiva_LasMuestrasNoSeGuardan()
    {
        var sesion = new SesionProyecto();
        sesion.Crear("Botavara", "Ana", "", "1", "x.heel");
        var medicion = new ServicioMedicion(sesion, new SimuladorBluetooth(new EntornoManual()));
        // A new project has no active series, so Recibir and Completar both return null instead of
        // storing anything.
        Assert.Null(medicion.Recibir(new MuestraBT(0, 1)));
        Assert.Null(medicion.Completar());
        sesion.Proyecto!.SerieActivaId = "NO_EXISTE";
        Assert.Null(medicion.SerieActiva);
    }
}
