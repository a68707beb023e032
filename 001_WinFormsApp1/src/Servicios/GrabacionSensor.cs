using WinFormsApp1.Modelos;

namespace WinFormsApp1.Servicios;

/// <summary>
/// Crono temporal referido a sensorMs del firmware.
/// </summary>
internal sealed class GrabacionSensor
{
    private readonly System.Diagnostics.Stopwatch _swGrabacion = new();
    private int _ultimoSegundoEmitido = -1;
    private uint _t0Sensor;            // sensorMs de la primera muestra de esta grabación
    private bool _baseSensorPendiente; // fija _t0Sensor con la primera muestra
    private uint _pausaDesdeSensor;    // sensorMs en el que empezó la pausa actual
    private uint _pausadoMs;           // ms acumulados en pausa en esta grabación

    public bool                 EstaGrabando { get; set; }
    public double               TiempoGrabacion => _swGrabacion.Elapsed.TotalSeconds;

    public event EventHandler<MuestraBT>? NuevaMuestra;
    public event EventHandler<double>?    TiempoRestanteActualizado;
    public event EventHandler?            SerieCompletada;

    /// <summary>
    /// Para el cronómetro interno sin modificar EstaGrabando.
    /// </summary>
    public void DetenerReloj() => _swGrabacion.Stop();

    /// <summary>Último sensorMs visto. Para calcular el tiempo pausado.</summary>
    public uint UltimoSensorMs { get; set; }

    /// <summary>Pausada: detiene el reloj; el tiempo que dure la pausa se
    /// descuenta de los sensorMs recibidos al reanudar.</summary>
    public bool Pausada { get; private set; }

    public double DuracionSerie { get; set; } = 60.0;

    public void DetenerGrabacion()
    {
        EstaGrabando     = false;
        Pausada          = false;
        _baseSensorPendiente = false;
        _pausadoMs       = 0;
        _swGrabacion.Reset();
    }

    public void IniciarGrabacion(string idSerie)
    {
        Pausada             = false;
        _ultimoSegundoEmitido = -1;
        _baseSensorPendiente  = true;
        _pausadoMs          = 0;
        EstaGrabando        = true;
        _swGrabacion.Restart();
    }

    /// <summary>Pausa a media serie: el reloj se detiene; al reanudar el
    /// cero crece solo lo que haya durado la pausa.</summary>
    public void PausarGrabacion()
    {
        Pausada = true;
        _pausaDesdeSensor = UltimoSensorMs; // anclar la pausa en el tiempo
        _swGrabacion.Stop();                // SIN limpiar el tiempo transcurrido
    }

    public void ReanudarGrabacion()
    {
        Pausada = false;
        // Pause length is measured on the sensor clock, so UltimoSensorMs must be updated by the
        // caller. For example, paused at 12000 and resumed at 15000 adds 3000 ms.
        _pausadoMs += UltimoSensorMs - _pausaDesdeSensor;
        _swGrabacion.Start();
    }

    public void ProcesarMuestra(uint sensorMs, double? angulo)
    {
        // El firmware manda sensorMs = ms desde su arranque. La referencia es la
        // primera muestra de esta grabación (no el reloj del PC): el tiempo
        // transcurrido no depende del jitter de llegada de las muestras.
        if (_baseSensorPendiente) { _t0Sensor = sensorMs; _baseSensorPendiente = false; }
        // Unsigned subtraction keeps the difference correct even if the firmware's millisecond
        // counter wraps past uint.MaxValue between the base sample and this one.
        uint sincronizado    = sensorMs - _t0Sensor;
        // Clamps to zero instead of underflowing when the accumulated pause is larger than the
        // synchronized time.
        uint transcurridoRel = sincronizado > _pausadoMs ? (uint)(sincronizado - _pausadoMs) : 0;
        double segundos      = transcurridoRel / 1000.0;
        double restante      = DuracionSerie - segundos;
        if (restante < 0) restante = 0;
        // Ceiling fires the event once per whole second. Remaining values of 59.2 and 59.0 both
        // map to 60 and 59 respectively. The initial -1 makes the first sample always emit.
        int segundoRedondeado = (int)Math.Ceiling(restante);
        if (segundoRedondeado != _ultimoSegundoEmitido)
        {
            _ultimoSegundoEmitido = segundoRedondeado;
            TiempoRestanteActualizado?.Invoke(this, restante);
        }
        // Any sample at or past the duration ends the series and is not emitted as a NuevaMuestra.
        if (segundos >= DuracionSerie)
        {
            EstaGrabando = false;
            _swGrabacion.Stop();
            SerieCompletada?.Invoke(this, EventArgs.Empty);
            return;
        }
        // A sample without an angle still advances the countdown and can complete the series.
        if (angulo is not null)
            NuevaMuestra?.Invoke(this, new MuestraBT(segundos, (double)angulo));
    }
}
