/*
 * Generates a simulated angle signal from a noisy damped spring, stepping it on a timer created
 * with period 50. Each tick raises NuevaLectura. While recording, each tick also adds 0.05 to the
 * recording time, raises NuevaMuestra, and ends the series with SerieCompletada once DuracionSerie
 * is reached. IniciarGrabacion sets the offset and noise strength from the series id.
 */
using WinFormsApp1.Modelos;

namespace WinFormsApp1.Servicios;

public class SimuladorBluetooth : IFuenteDatos, IDisposable
{
    public event EventHandler<double>? NuevaLectura;
    public event EventHandler<MuestraBT>? NuevaMuestra;
    public event EventHandler? SerieCompletada;

    /// <summary>
    /// Subscriptions are discarded, so handlers attached here are never called.
    /// </summary>
    public event EventHandler<string>? ErrorConexion
    {
        add { }    // No hace nada, el simulador es seguro
        remove { }
    }

    private readonly ITemporizadorConexion _timer;
    private double _tiempoGrabacion;
    private double _offsetSerie;

    private bool _grabando;
    private double _velocidad = 0;
    private double _valorActual = 0;

    private readonly Random _rng = new Random();
    private const double K = 8;
    private const double AMORTIGUACION = 1.2;
    private const double FUERZA_RUIDO = 25;
    private double _fuerzaRuidoSerie = FUERZA_RUIDO;
    public const int MUESTRAS_POR_SEGUNDO = 20;

    public double DuracionSerie { get; set; } = 60;

    public SimuladorBluetooth(IEntornoConexion entorno)
    {
        _timer = entorno.CrearTemporizador(50, () => OnTick(this, EventArgs.Empty));
    }

    public void Dispose()
    {
        _timer.Dispose();
    }

    public void IniciarStreaming()
    {
        _grabando = false;
        _offsetSerie = 0;
        _valorActual = 0;
        _velocidad = 0;
        _timer.Start();
    }

    public void DetenerStreaming()
    {
        _timer.Stop();
        _grabando = false;
        _tiempoGrabacion = 0;
    }

    public void IniciarGrabacion(string idSerie)
    {
        _tiempoGrabacion = 0;
        ConfigurarParametrosSerie(idSerie);
        _grabando = true;

        if (!_timer.Enabled)
            _timer.Start();
    }

    public void ReanudarGrabacion() => _grabando = true;
    public void PausarGrabacion() => _grabando = false;

    public void DetenerGrabacion()
    {
        _grabando = false;
        _tiempoGrabacion = 0;
    }

    public bool EstaStreamingActivo => _timer.Enabled;
    public bool EstaGrabando => _grabando;
    public double TiempoGrabacion => _tiempoGrabacion;

    private void OnTick(object? sender, EventArgs e)
    {
        double dt = 0.05;

        double ruido = (_rng.NextDouble() - 0.5) * _fuerzaRuidoSerie;

        double fuerzaRestauradora = -K * (_valorActual - _offsetSerie);
        double fuerzaAmortiguacion = -AMORTIGUACION * _velocidad;
        double aceleracion = fuerzaRestauradora + fuerzaAmortiguacion + ruido;

        // Velocity is updated first, and the new velocity then moves the value. For example, at
        // value 0 with offset 3, zero velocity and zero noise, the acceleration is 24, the
        // velocity becomes 1.2 and the value becomes 0.06.
        _velocidad += aceleracion * dt;
        _valorActual += _velocidad * dt;

        double lecturaActual = _valorActual;
        NuevaLectura?.Invoke(this, lecturaActual);

        if (_grabando)
        {
            _tiempoGrabacion += dt;
            NuevaMuestra?.Invoke(this, new MuestraBT(_tiempoGrabacion, lecturaActual));

            // Recording is switched off before SerieCompletada is raised, so handlers already see
            // EstaGrabando as false. With DuracionSerie at 60 this happens around the 1200th
            // recorded tick.
            if (_tiempoGrabacion >= DuracionSerie)
            {
                _grabando = false;
                SerieCompletada?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    private void ConfigurarParametrosSerie(string idSerie)
    {
        _offsetSerie = OffsetPorSerie(idSerie);
        // The value starts at the offset with zero velocity, so each recording begins at rest.
        _valorActual = _offsetSerie;
        _velocidad = 0;

        if (idSerie == "BABOR_4")
        {
            _fuerzaRuidoSerie = 70;
        }
        else
        {
            _fuerzaRuidoSerie = FUERZA_RUIDO;
        }
    }

    private static double OffsetPorSerie(string idSerie)
    {
        // Order matters here: the _0_ prefixes are tested before the shorter BABOR and ESTRIBOR
        // prefixes, which would also match them. For example, "BABOR_0_1" gives -0.5, "BABOR_2"
        // gives -3, and any other id gives 0.
        if (idSerie == "DATUM") return 0;

        if (idSerie.StartsWith("BABOR_0_")) return -0.5;
        if (idSerie.StartsWith("ESTRIBOR_0_")) return 0.5;

        if (idSerie.StartsWith("BABOR")) return -3;
        if (idSerie.StartsWith("ESTRIBOR")) return 3;

        return 0;
    }
}
