/*
 * Keeps a serial link to a sensor board over either a USB cable or a Bluetooth serial port,
 * reconnects on its own, and turns the incoming text lines into angle readings, battery status and
 * recording samples. IniciarStreaming starts a thread-pool timer that runs AutoConnectCallback
 * every 4 s. Under a one-slot semaphore, each cycle prefers a cached or freshly found USB port,
 * falls back to known Bluetooth candidates, and runs the slower scan with Bluetooth name lookup at
 * most once per 20 s. ConectarAAsync opens a port and attaches SerialPort_DataReceived, which
 * splits the text into lines and posts them through the injected environment to the UI side, where
 * ProcesarLote dispatches them. Two UI timers detect silence and send heartbeats on cable, and
 * DesconectarForzado clears all connection state before every open and on timeout, stop and
 * dispose.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Management;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Windows.Devices.Bluetooth;
using Windows.Devices.Enumeration;
using WinFormsApp1.Modelos;

namespace WinFormsApp1.Servicios
{
    public class BluetoothReal : IFuenteDatos, IDisposable
    {
        /// <summary>
        /// Lowercase substrings matched against lowercased WMI captions to recognise the cable's
        /// serial bridge; Bluetooth-enumerated entries are skipped before this check.
        /// </summary>
        private static readonly string[] USB_KEYWORDS = new[] { "cp210", "heel", "silicon labs" };

        public event EventHandler<double> NuevaLectura;
        public event EventHandler<MuestraBT> NuevaMuestra;
        public event EventHandler<LecturaAnguloCalidad> LecturaConCalidad;
        /// <summary>
        /// Holds the newest reading from the latest processed batch; it is reset to null when the
        /// UI side starts receiving from a different port object.
        /// </summary>
        public LecturaAnguloCalidad UltimaLecturaConCalidad { get; private set; }
        public event EventHandler SerieCompletada;
        public event EventHandler<string> ErrorConexion;
        public event EventHandler<bool> ConexionCambiada;
        public event EventHandler<EstadoConexion> EstadoConexionCambiado;
        public event EventHandler<string> NombreDispositivoCambiado;
        public event EventHandler<int> BateriaActualizada;
        public event EventHandler<double> TiempoRestanteActualizado;
        public event EventHandler<string> BateriaTextoActualizado;
        public event EventHandler<string> DiagnosticoCompletado;
        /// <summary>Temperatura interna del chip en °C, de la línea B:.</summary>
        public event EventHandler<int> TemperaturaActualizada;

        /// <summary>Nombre del dispositivo conectado (nombre Bluetooth, o el de la línea D: por cable);
        /// "" si no se conoce o no hay conexión.</summary>
        internal string NombreDispositivoConectado => EstaStreamingActivo ? _nombreDispositivoConectado : "";
        /// <summary>
        /// Owns the recording state and clock; the constructor re-raises its events with this
        /// object as sender.
        /// </summary>
        private readonly GrabacionSensor _grabacion = new GrabacionSensor();
        /// <summary>
        /// Volatile because the connection path and the UI-side line processing (D: lines on cable)
        /// both write it.
        /// </summary>
        private volatile string _nombreDispositivoConectado = "";
        public bool EstaStreamingActivo { get; private set; }
        /// <summary>
        /// Keyed by COM number, not MAC; read at connect time to publish the Bluetooth name of the
        /// opened port.
        /// </summary>
        private readonly Dictionary<ulong, string> _nombresBluetooth = new();
        /// <summary>
        /// Keyed by MAC; EscanearPuertos clears and rebuilds it on every full scan, and manual
        /// connects add to it.
        /// </summary>
        private readonly Dictionary<ulong, DispositivoSerie> _candidatosBluetooth = new();
        /// <summary>
        /// MAC to the UTC time before which that device is skipped; written from the timeout timer,
        /// the connection path and line processing.
        /// </summary>
        private readonly ConcurrentDictionary<ulong, DateTime> _reintentosBluetooth = new();
        private readonly PreferenciaBluetooth _preferenciaBluetooth;
        private DispositivoSerie _equipoBluetoothActual;
        /// <summary>
        /// Stays false until the first decoded angle arrives over Bluetooth; at that point the
        /// device is saved as preference once per connection.
        /// </summary>
        private bool _preferenciaConfirmada;
        private readonly PlanReconexionBluetooth _planReconexion = new();
        private SerialPort _serialPort;
        private ulong _comActual; // 0 = desconectado
        private volatile bool _esCableActual; // true = USB cable, false = Bluetooth
        private bool _arranqueHecho; // fast-path USB al iniciar streaming (cable enchufado antes de abrir)
        /// <summary>
        /// Used both for the global gate on _ultimoIntentoFallido and for the per-device retry time
        /// in _reintentosBluetooth.
        /// </summary>
        private const double BACKOFF_SEG = 15.0;

        private volatile bool _disposed;
        private readonly ITemporizadorConexion _timerTimeout;
        private readonly ITemporizadorConexion _timerHeartbeat;
        /// <summary>
        /// Thread-pool timer, unlike the two UI timers created through the environment.
        /// </summary>
        private readonly System.Threading.Timer _timerAutoConect;
        private readonly IEntornoConexion _entorno;
        /// <summary>
        /// Serialises manual connects, auto-connect cycles and USB notifications so that only one
        /// of them opens or closes a port at a time.
        /// </summary>
        private readonly SemaphoreSlim _lockConexion = new(1, 1);
        /// <summary>
        /// Cancelled by Dispose so a pending manual connect stops waiting for the lock or the
        /// pairing step.
        /// </summary>
        private readonly CancellationTokenSource _cierreConexion = new();

        /// <summary>
        /// Second guard inside ConectarAAsync; a call made while another attempt is in flight
        /// returns false without trying.
        /// </summary>
        private volatile bool _conectando;
        private DateTime _ultimoIntentoFallido = DateTime.MinValue;
        private DateTime _ultimoEscaneoCompleto = DateTime.MinValue;
        /// <summary>
        /// Stored as raw ticks so Volatile.Read and Volatile.Write can share it between the serial
        /// thread and the timeout timer.
        /// </summary>
        private long _ultimaRecepcionTicks;
        private volatile bool _primeraLineaRecibida;
        private const int TIMEOUT_MS = 3000;        // timeout normal (datos fluyendo)
        private const int TIMEOUT_INICIAL_MS = 10000; // timeout extendido al abrir el puerto (antes del primer dato)

        /// <summary>
        /// Last Bluetooth port chosen or resolved; it is printed by DiagnosticarPuertos.
        /// </summary>
        private ulong _comHeelCache;
        private ulong _comCableCache; // 0 = desconocido
        private const double ESCANEO_COMPLETO_SEG = 20.0;
        /// <summary>
        /// Text after the last newline of a read, prepended to the next read so that a line split
        /// across two events is rebuilt.
        /// </summary>
        private string _restoLinea = "";
        private readonly ReceptorAngulos _receptorAngulos = new ReceptorAngulos();
        /// <summary>
        /// The port whose lines the UI side last handled; when it differs from the current one, the
        /// angle receptor is reset.
        /// </summary>
        private SerialPort _puertoProcesadoUI;

        /// <summary>Detención por desconexión física (sin cable ni señal): libera el puerto y prepara reintento.</summary>
        private void DesconectarForzado()
        {
            // Corte con streaming activo: posponer el candidato antes de
            // limpiar el puntero a qué equipo está conectado.
            if (EstaStreamingActivo) _planReconexion.Posponer(DateTime.UtcNow);

            EstaStreamingActivo = false;
            EstaGrabando = false;             // aborta medición en curso; nada se guarda
            _grabacion.DetenerReloj();
            _esCableActual = false;
            _comActual = 0;
            _nombreDispositivoConectado = "";
            _equipoBluetoothActual = null;
            _preferenciaConfirmada = false; // próxima conexión válida confirma la preferencia
            _primeraLineaRecibida = false;
            // _serialPort is cleared before closing so that a late DataReceived on the old port
            // fails its sp != _serialPort check and is dropped.
            var viejo = _serialPort;
            _serialPort = null;
            if (viejo != null)
            {
                // Each teardown step has its own try so that a failure in one step does not skip
                // the next ones.
                try { viejo.DataReceived -= SerialPort_DataReceived; } catch { }
                try { if (viejo.IsOpen) viejo.Close(); } catch { }
                try { viejo.Dispose(); } catch { }
            }
            // Timer stops and events run on the UI side; after Dispose, MarshalUI drops this
            // block, so Dispose handles the timers itself.
            MarshalUI(() =>
            {
                _timerTimeout.Stop();
                _timerHeartbeat.Stop();
                ConexionCambiada?.Invoke(this, false);
                EstadoConexionCambiado?.Invoke(this, EstadoConexion.Desconectado);
                NombreDispositivoCambiado?.Invoke(this, "");
            });
        }

        /// <summary>
        /// Manual connect to a chosen device: it pairs the device and resolves its COM port,
        /// registers it as a candidate, then opens the port. The token is linked so both the caller
        /// and Dispose can cancel. It throws InvalidOperationException while a recording is running
        /// or when the port does not open.
        /// </summary>
        internal async Task ConectarDispositivoAsync(DispositivoSerie dispositivo, CancellationToken token)
        {
            using var cierre = CancellationTokenSource.CreateLinkedTokenSource(token, _cierreConexion.Token);
            await _lockConexion.WaitAsync(cierre.Token);
            try
            {
                cierre.Token.ThrowIfCancellationRequested();
                if (EstaGrabando)
                    throw new InvalidOperationException(Textos.DetenerMedicionParaConectar);

                // The recording check is repeated after this await because a recording may have
                // started while pairing ran.
                ulong puerto = await BluetoothSerieWindows.EnlazarYResolverPuertoAsync(dispositivo, cierre.Token);
                cierre.Token.ThrowIfCancellationRequested();
                if (EstaGrabando)
                    throw new InvalidOperationException(Textos.DetenerMedicionParaConectar);

                // Records the device under its MAC and its port and removes any backoff for it, so
                // this attempt and later auto cycles treat it as fresh.
                _comHeelCache = puerto;
                _nombresBluetooth[puerto] = dispositivo.Nombre;
                _candidatosBluetooth[dispositivo.Direccion] = dispositivo with { Puerto = puerto, Enlazado = true };
                _reintentosBluetooth.TryRemove(dispositivo.Direccion, out _);
                _ultimoIntentoFallido = DateTime.MinValue;

                // Still returns false, and so throws, if another ConectarAAsync attempt is in
                // flight.
                if (!await ConectarAAsync(puerto, ignorarBackoff: true, esCable: false))
                    throw new InvalidOperationException(Textos.NoPudoAbrirPuerto);
            }
            finally
            {
                _lockConexion.Release();
            }
        }

        /// <summary>
        /// Matches only a live Bluetooth connection on exactly this COM number.
        /// </summary>
        internal bool EsPuertoBluetoothActual(ulong puerto) =>
            !_esCableActual && _comActual == puerto && EstaStreamingActivo;

        internal bool EsDispositivoBluetoothActual(ulong direccion) =>
            !_esCableActual && EstaStreamingActivo && _equipoBluetoothActual?.Direccion == direccion;

        /// <summary>
        /// The direccion parameter is a COM number, as used by the $"COM{direccion}" name. The
        /// method returns true once the port is open and wired. Without ignorarBackoff, it skips
        /// when the last failed Bluetooth attempt was less than 15 s ago. Example: a failure at t=0
        /// followed by a call at t=10 s returns false without trying.
        /// </summary>
        private async Task<bool> ConectarAAsync(ulong direccion, bool ignorarBackoff = false, bool esCable = false)
        {
            if (_disposed || _conectando)
                return false;
            if (!ignorarBackoff && (DateTime.UtcNow - _ultimoIntentoFallido).TotalSeconds < BACKOFF_SEG)
                return false; // aún en backoff

            _conectando = true;

            string puertoWin = $"COM{direccion}";

            // Resolvemos el candidato seleccionado si estamos intentando Bluetooth
            var equipoCandidato = esCable ? null : _candidatosBluetooth.Values.FirstOrDefault(e => e.Puerto == direccion);

            SerialPort candidato = null;
            try
            {
                // Raises the disconnected events for any previous link before the connected events
                // below.
                DesconectarForzado(); // liberar antes de tomar el nuevo

                // 115200 baud with DTR and RTS held low.
                candidato = new SerialPort(puertoWin, 115200)
                {
                    ReadTimeout = 1000,
                    WriteTimeout = 1000,
                    DtrEnable = false,
                    RtsEnable = false
                };

                var sp = candidato;
                // Open can block, so it runs on the thread pool; the rest of the method then
                // continues off the UI thread.
                await Task.Run(() => sp.Open()).ConfigureAwait(false);

                // Dispose may have run during Open; the new port is then released and never
                // published.
                if (_disposed)
                {
                    sp.Dispose();
                    return false;
                }

                // Resets the watchdog so the 10 s first-data limit counts from this open, and
                // drops any partial line from an earlier port.
                _primeraLineaRecibida = false;
                Volatile.Write(ref _ultimaRecepcionTicks, DateTime.UtcNow.Ticks);
                _restoLinea = "";

                // Must be assigned before the handler is attached, because the handler ignores any
                // port that is not _serialPort.
                _serialPort = sp;
                sp.DataReceived += SerialPort_DataReceived;
                _comActual = direccion;
                _esCableActual = esCable;
                _equipoBluetoothActual = equipoCandidato;
                _nombreDispositivoConectado = (!esCable && _nombresBluetooth.TryGetValue(direccion, out var nombreBT)) ? nombreBT : "";
                EstaStreamingActivo = true;

                MarshalUI(() =>
                {
                    _timerTimeout.Start();
                    // The heartbeat runs only for cable connections; Bluetooth relies on the
                    // silence timeout alone.
                    if (esCable) _timerHeartbeat.Start();
                    ConexionCambiada?.Invoke(this, true);
                    EstadoConexionCambiado?.Invoke(this, esCable ? EstadoConexion.PorCable : EstadoConexion.PorBluetooth);
                    NombreDispositivoCambiado?.Invoke(this, NombreDispositivoConectado);
                });

                if (esCable)
                {
                    // Sent once right after a cable open; a write failure is ignored and left to
                    // the silence watchdog.
                    try { sp.Write("H?"); } catch { }
                }

                return true;
            }
            catch (Exception)
            {
                // A Bluetooth failure sets the global failure time and gives the candidate a 15 s
                // retry delay; a cable failure forgets the cached port so the next cycle searches
                // again.
                if (!esCable)
                {
                    _ultimoIntentoFallido = DateTime.UtcNow;
                    
                    // Posponer el candidato usando su dirección MAC
                    if (equipoCandidato != null)
                    {
                        _reintentosBluetooth[equipoCandidato.Direccion] = DateTime.UtcNow.AddSeconds(BACKOFF_SEG);
                    }
                }
                else
                {
                    if (_comCableCache == direccion) _comCableCache = 0; // cable enchufado pero puerto no abre
                }
                // Returns to a clean disconnected state and raises the events, whatever step
                // failed.
                DesconectarForzado();
                candidato?.Dispose();
                return false;
            }
            finally
            {
                // Always cleared, including on the early return after Dispose.
                _conectando = false;
            }
        }

        /// <summary>
        /// Unlike the timer callback, this waits for the lock, so a USB notification runs after the
        /// current operation instead of being dropped; exceptions are swallowed.
        /// </summary>
        private async Task EjecutarExclusivoAsync(Func<Task> operacion)
        {
            if (_disposed) return;
            await _lockConexion.WaitAsync().ConfigureAwait(false);
            try
            {
                if (_disposed) return;
                await operacion().ConfigureAwait(false);
            }
            catch
            {
                // error silenciado intencionalmente, estamos en background
            }
            finally
            {
                _lockConexion.Release();
            }
        }

        /// <summary>
        /// async void timer callback; WaitAsync(0) skips this tick when another operation holds the
        /// lock, so ticks never queue up behind a slow connect.
        /// </summary>
        private async void AutoConnectCallback(object state)
        {
            if (_disposed) return;
            if (!await _lockConexion.WaitAsync(0).ConfigureAwait(false)) return;
            try
            {
                if (_disposed) return;
                await AutoConectarSiEsPosible().ConfigureAwait(false);
            }
            catch
            {
                // error silenciado intencionalmente, estamos en background
            }
            finally
            {
                _lockConexion.Release();
            }
        }

        /// <summary>
        /// One decision per cycle, in order: move from Bluetooth to a present cable, stay put while
        /// connected, try the first USB search once, reuse the cached cable, then try Bluetooth
        /// candidates or run a full scan.
        /// </summary>
        private async Task AutoConectarSiEsPosible()
        {
            var sp = _serialPort;
            // Idle means no port object, or a port that is no longer open.
            bool idle = sp == null || !sp.IsOpen;

            // conectado por Bluetooth con el cable presente → pasar al cable, salvo durante una
            // grabación: se pasa en el primer ciclo tras terminarla.
            if (!idle && !_esCableActual && !EstaGrabando && _comCableCache > 0 && PuertoExiste(_comCableCache))
            {
                await ConectarAAsync(_comCableCache, ignorarBackoff: true, esCable: true).ConfigureAwait(false);
                return;
            }

            if (!idle) return; // conectado: nada más que hacer hasta que caiga

            ulong usb = 0, uno = 0;

            // fast-path USB al iniciar streaming: buscar el cable antes del escaneo completo.
            if (!_arranqueHecho)
            {
                // Set before searching, and not reset in this class, so this fast path runs at
                // most once per instance.
                _arranqueHecho = true;
                ulong usbArr = await Task.Run(BuscarComUsbCable).ConfigureAwait(false);
                if (usbArr > 0)
                {
                    _comCableCache = usbArr;
                    await ConectarAAsync(usbArr, ignorarBackoff: true, esCable: true).ConfigureAwait(false);
                    return;
                }
            }

            // ya conocemos el cable por cache: reconexion sin reescanear
            if (_comCableCache > 0)
            {
                // GetPortNames is a cheap check compared with a WMI query.
                if (PuertoExiste(_comCableCache))
                {
                    await ConectarAAsync(_comCableCache, ignorarBackoff: true, esCable: true).ConfigureAwait(false);
                    return;
                }
                _comCableCache = 0; // cache obsoleto: la plaqueta no estaba, re-escanear
            }

            // escaneo WMI pesado solo cada 20s; entretanto se prueban los
            // candidatos Bluetooth ya conocidos.
            if ((DateTime.UtcNow - _ultimoEscaneoCompleto).TotalSeconds < ESCANEO_COMPLETO_SEG)
            {
                // Inside the 20 s window only known Bluetooth candidates are tried. Example: a
                // full scan at t=0 means a cycle at t=8 s only tries candidates, and a cycle at
                // t=20 s scans again.
                await IntentarCandidatosBluetoothAsync().ConfigureAwait(false);
                return;
            }
            // Stamped before scanning, so a scan that throws still waits 20 s before the next
            // attempt.
            _ultimoEscaneoCompleto = DateTime.UtcNow;

            // Names are resolved first because EscanearPuertos keeps only BTHENUM ports whose MAC
            // appears in this map.
            var macToName = await ResolverNombresBluetoothAsync().ConfigureAwait(false);
            (usb, uno) = await Task.Run(() => EscanearPuertos(macToName)).ConfigureAwait(false);

            if (usb > 0)
                _comCableCache = usb; // cachear para reconectar sin escanear (WMI)

            if (uno > 0)
                _comHeelCache = uno;    // cachear el Bluetooth preferido

            // A cable found by the scan always wins over Bluetooth.
            if (usb > 0)
            {
                await ConectarAAsync(usb, ignorarBackoff: true, esCable: true).ConfigureAwait(false);
            }
            else
            {
                await IntentarCandidatosBluetoothAsync().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Orders the candidates by saved preference, keeps those whose COM port exists and whose
        /// retry time has passed, and lets the reconnection plan choose one; a failed open
        /// postpones the plan.
        /// </summary>
        private async Task IntentarCandidatosBluetoothAsync()
        {
            if (_disposed)
                return;

            var ahora = DateTime.UtcNow;
            // The sequence is lazy, so the port checks and retry checks run while the plan
            // enumerates it.
            var disponibles = _preferenciaBluetooth.Ordenar(_candidatosBluetooth.Values)
                .Where(e => PuertoExiste(e.Puerto)
                         && (!_reintentosBluetooth.TryGetValue(e.Direccion, out var reintentoEn) || reintentoEn <= ahora));
            // El plan de reconexión elige el siguiente candidato disponible.
            var candidato = _planReconexion.Siguiente(disponibles, ahora);

            if (candidato is not null)
            {
                _comHeelCache = candidato.Puerto;
                if (!await ConectarAAsync(candidato.Puerto, ignorarBackoff: true, esCable: false).ConfigureAwait(false))
                    _planReconexion.Posponer(DateTime.UtcNow);
            }
        }

        /// <summary>
        /// Fire-and-forget handler for a USB change; it waits for the connection lock and then
        /// searches only for the cable.
        /// </summary>
        public void NotificarCambioUSB()
        {
            _ = EjecutarExclusivoAsync(async () =>
            {
                ulong usb = await Task.Run(BuscarComUsbCable).ConfigureAwait(false);
                if (usb > 0)
                {
                    _comCableCache = usb; // cachear para reconectar sin escanear
                    // ya conectados por ese mismo cable, o grabando: no reabrir el puerto. Tras la
                    // grabación, el ciclo de auto-conexión pasa al cable de la cache.
                    if (_serialPort?.IsOpen == true && (EstaGrabando || _comActual == usb && _esCableActual)) return;
                    await ConectarAAsync(usb, ignorarBackoff: true, esCable: true).ConfigureAwait(false);
                }
                else
                {
                    // With the cable gone, only a cable connection is dropped; a Bluetooth link is
                    // left alone.
                    _comCableCache = 0; // cable desconectado: siguiente fast-path re-escanea
                    if (_esCableActual)
                        DesconectarForzado();
                }
            });
        }

        /// <summary>
        /// Forwards to the recording object; this class adds no checks.
        /// </summary>
        public double DuracionSerie
        {
            get => _grabacion.DuracionSerie;
            set => _grabacion.DuracionSerie = value;
        }

        public bool EstaGrabando
        {
            get => _grabacion.EstaGrabando;
            private set => _grabacion.EstaGrabando = value;
        }
        public double TiempoGrabacion => _grabacion.TiempoGrabacion;

        /// <summary>Constructor de producción: servicios respaldados por el host real (WinForms + hardware).</summary>
        public BluetoothReal(IEntornoConexion entorno)
            : this(entorno, new PreferenciaBluetooth(null))
        {
        }

        // Orquesta la captura a través de un entorno inyectado: temporizadores
        // y despacho UI mediante `entorno`, y selección persistida del
        // dispositivo vía `preferencia`.
        internal BluetoothReal(IEntornoConexion entorno, PreferenciaBluetooth preferencia)
        {
            _entorno = entorno;
            _preferenciaBluetooth = preferencia;

            // The recording object's events are re-raised with this object as sender.
            _grabacion.NuevaMuestra += (_, muestra) => NuevaMuestra?.Invoke(this, muestra);
            _grabacion.TiempoRestanteActualizado += (_, tiempo) =>
                TiempoRestanteActualizado?.Invoke(this, tiempo);
            _grabacion.SerieCompletada += (_, _) => SerieCompletada?.Invoke(this, EventArgs.Empty);

            // Heartbeat: envía "H" cada segundo, solo por cable USB.
            _timerHeartbeat = _entorno.CrearTemporizador(1000, () =>
            {
                // Takes a local copy because DesconectarForzado can clear _serialPort on another
                // thread between the check and the write.
                var sp = _serialPort;
                if (_esCableActual && sp != null && sp.IsOpen)
                    try { sp.Write("H"); } catch { /* error de escritura: el watchdog de recepcion detectara la caida si la hay */ }
            });

            // Detección de desconexión por silencio de datos (no por intentar escribir):
            // algunos drivers dejan el puerto abierto tras apagar el equipo, sin error de escritura.
            // Si dejan de llegar datos (3 s con datos fluyendo, 10 s al abrir, antes de la
            // primera línea) cortamos igual.
            _timerTimeout = _entorno.CrearTemporizador(1000, () =>
            {
                // Example: after the first line, data last seen 3.2 s ago passes the 3000 ms limit
                // and the link is cut; before the first line, up to 10 s of silence is allowed.
                if (!EstaStreamingActivo) return;
                long ultimaTicks = Volatile.Read(ref _ultimaRecepcionTicks);
                var ultimaRecepcion = new DateTime(ultimaTicks, DateTimeKind.Utc);
                double elapsedMs = (DateTime.UtcNow - ultimaRecepcion).TotalMilliseconds;
                int thresholdMs = _primeraLineaRecibida ? TIMEOUT_MS : TIMEOUT_INICIAL_MS;
                if (elapsedMs < thresholdMs) return;

                // A silent Bluetooth device gets its own 15 s retry delay, so the next cycles try
                // other candidates first.
                if (!_esCableActual)
                {
                    if (_equipoBluetoothActual is DispositivoSerie equipo)
                        _reintentosBluetooth[equipo.Direccion] = DateTime.UtcNow.AddSeconds(BACKOFF_SEG);
                }

                // A recording in progress is aborted and reported; DesconectarForzado below would
                // also stop it, but without the error message.
                if (EstaGrabando)
                {
                    EstaGrabando = false;
                    _grabacion.DetenerReloj();
                    DispararError(Textos.ErrorConexionMsg);
                }
                DesconectarForzado(); // fuerza una reconexion limpia en el siguiente ciclo
            });

            // El temporizador de auto-conexión se crea detenido; IniciarStreaming()
            // lo pone en marcha cada 4 s.
            _timerAutoConect = new System.Threading.Timer(AutoConnectCallback, null, Timeout.Infinite, Timeout.Infinite);
        }

        /// <summary>
        /// Inicia el bucle de auto-conexión (cada 4 s): gestión de la conexión y parseo de datos,
        /// sin iniciar una grabación.
        /// </summary>
        public void IniciarStreaming()
        {
            if (_disposed)
                return;
            // Due time 0 makes the first cycle run at once; later cycles run every 4 s.
            _timerAutoConect.Change(0, 4000);
        }

        /// <summary>Stop reconnection and streaming logic. Ends any ongoing active recording.</summary>
        public void DetenerStreaming()
        {
            // A callback that is already running may still finish its connect after this; only new
            // ticks are stopped.
            _timerAutoConect.Change(Timeout.Infinite, Timeout.Infinite);
            DesconectarForzado();       // siempre desconectar
        }

        public void Dispose()
        {
            // Sets the flag and cancels first so that pending connects, callbacks and MarshalUI
            // calls see disposal before the port is torn down.
            if (_disposed) return;
            _disposed = true;
            _cierreConexion.Cancel();

            try { _timerAutoConect.Change(Timeout.Infinite, Timeout.Infinite); } catch { }
            try { _timerAutoConect.Dispose(); } catch { }

            // The UI-side part of this call is dropped after disposal, so the two UI timers are
            // disposed directly below.
            DesconectarForzado();

            try { _timerHeartbeat.Dispose(); } catch { }
            try { _timerTimeout.Dispose(); } catch { }
        }

        /// <summary>
        /// The four recording controls forward to the recording object without touching the
        /// connection.
        /// </summary>
        public void DetenerGrabacion()
        {
            _grabacion.DetenerGrabacion();
        }

        public void IniciarGrabacion(string idSerie)
        {
            _grabacion.IniciarGrabacion(idSerie);
        }

        public void PausarGrabacion()
        {
            _grabacion.PausarGrabacion();
        }

        public void ReanudarGrabacion()
        {
            _grabacion.ReanudarGrabacion();
        }

        /// <summary>
        /// Every event that reaches the UI passes through here and is dropped once disposed.
        /// </summary>
        private void MarshalUI(Action accion)
        {
            if (_disposed) return;
            _entorno.Publicar(accion);
        }

        private void DispararError(string msg)
        {
            MarshalUI(() => ErrorConexion?.Invoke(this, msg));
        }

        /// <summary>
        /// Rebuilds the Bluetooth candidate list from the BTHENUM COM entries whose MAC, as 12
        /// uppercase hex digits, is in macToName and whose name is compatible. It returns the first
        /// USB keyword port and the port of the top preferred candidate, with 0 meaning none found.
        /// </summary>
        private (ulong usb, ulong transporte) EscanearPuertos(Dictionary<string, string> macToName)
        {
            ulong usb = 0, transporte = 0;
            _candidatosBluetooth.Clear();

            using var searcher = new ManagementObjectSearcher(
                @"root\CIMV2",
                "SELECT * FROM Win32_PnPEntity WHERE Caption like '%(COM%'");

            foreach (ManagementObject port in searcher.Get())
            {
                string caption = port["Caption"]?.ToString() ?? "";
                string pnpId = port["PNPDeviceID"]?.ToString() ?? "";
                // PnP IDs of Bluetooth-enumerated serial ports begin with BTHENUM.
                bool esBthEnum = pnpId.StartsWith("BTHENUM");

                if (esBthEnum)
                {
                    if (BluetoothSerieWindows.IntentarLeerPuerto(pnpId, caption, out ulong mac, out ulong puerto)
                        && macToName.TryGetValue(mac.ToString("X12"), out string nombre)
                        && BluetoothSerieWindows.EsDispositivoCompatible(nombre, enlazado: true))
                    {
                        _nombresBluetooth[puerto] = nombre;
                        _candidatosBluetooth[mac] = new DispositivoSerie(mac, nombre, true, puerto);
                    }
                }
                else
                {
                    // The first USB match is kept; if its number did not parse, usb is still 0 and
                    // later entries are still checked.
                    if (usb > 0) continue;
                    string captionLower = caption.ToLowerInvariant();
                    foreach (string kw in USB_KEYWORDS)
                    {
                        if (captionLower.Contains(kw))
                        {
                            usb = ExtraerNumeroCom(caption);
                            break;
                        }
                    }
                }
            }

            // Returns the port of the preferred candidate, or 0 if there is none.
            transporte = _preferenciaBluetooth
                .Ordenar(_candidatosBluetooth.Values)
                .FirstOrDefault()?.Puerto ?? 0;
            return (usb, transporte);
        }

        /// <summary>Solo cable USB: nunca resuelve Bluetooth (rutas de notificación de cable).</summary>
        private ulong BuscarComUsbCable()
        {
            // Returns the COM number of the first non-Bluetooth keyword port with a parseable
            // number, or 0; it changes no fields, so it can run outside the lock.
            using var searcher = new ManagementObjectSearcher(
                @"root\CIMV2",
                "SELECT * FROM Win32_PnPEntity WHERE Caption like '%(COM%'");

            foreach (ManagementObject port in searcher.Get())
            {
                string caption = port["Caption"]?.ToString() ?? "";
                string captionLower = caption.ToLowerInvariant();
                string pnpId = port["PNPDeviceID"]?.ToString() ?? "";

                if (pnpId.StartsWith("BTHENUM")) continue;
                bool esUsb = false;
                foreach (string kw in USB_KEYWORDS)
                {
                    if (captionLower.Contains(kw)) { esUsb = true; break; }
                }
                if (!esUsb) continue;

                ulong num = ExtraerNumeroCom(caption);
                if (num > 0) return num;
            }
            return 0;
        }

        // MAC (12 hex mayúsculas) -> nombre de cada dispositivo BT emparejado con nombre
        // compatible; el nombre se confirma con BluetoothDevice.FromIdAsync(id).
        private static async Task<Dictionary<string, string>> ResolverNombresBluetoothAsync()
        {
            // Only paired devices are queried, and the name filter runs before each device is
            // opened, to avoid opening unrelated devices.
            var map = new Dictionary<string, string>();
            var infos = await DeviceInformation
                .FindAllAsync(BluetoothDevice.GetDeviceSelectorFromPairingState(true))
                .AsTask().ConfigureAwait(false);

            foreach (var info in infos.Where(info => DispositivoSerie.EsNombreIxveRen(info.Name)))
            {
                try
                {
                    using var device = await BluetoothDevice.FromIdAsync(info.Id).AsTask().ConfigureAwait(false);
                    if (device is not null)
                    {
                        // Falls back to the enumeration name when the device reports a blank name,
                        // then checks the name again.
                        string nombre = string.IsNullOrWhiteSpace(device.Name) ? info.Name : device.Name;
                        if (DispositivoSerie.EsNombreIxveRen(nombre))
                            map[device.BluetoothAddress.ToString("X12")] = nombre;
                    }
                }
                catch { /* dispositivo inaccesible: se ignora */ }
            }
            return map;
        }

        /// <summary>
        /// Reads the number inside the last "(COM...)" of a caption. Example: "USB Serial (COM7)"
        /// gives parenthStart 15 and ")" at 16, so "7" parses to 7. A caption without "(COM" gives
        /// -1 + 4 = 3, which fails the &gt; 3 test and returns 0.
        /// </summary>
        private ulong ExtraerNumeroCom(string caption)
        {
            int parenthStart = caption.LastIndexOf("(COM") + 4;
            int parenthEnd = caption.IndexOf(")", parenthStart);
            if (parenthStart > 3 && parenthEnd > parenthStart)
            {
                string numStr = caption.Substring(parenthStart, parenthEnd - parenthStart);
                if (ulong.TryParse(numStr, out ulong num))
                    return num;
            }
            return 0;
        }

        /// <summary>
        /// Compares against the names Windows currently reports, such as "COM7".
        /// </summary>
        private static bool PuertoExiste(ulong numCom) =>
            Array.IndexOf(SerialPort.GetPortNames(), $"COM{numCom}") >= 0;

        // =====================================================================
        // DIAGNÓSTICO: consulta directa WMI de todos los puertos COM del sistema
        // =====================================================================
        public void DiagnosticarPuertos()
        {
            // Runs the WMI query on the thread pool and posts the report through
            // DiagnosticoCompletado; a query failure becomes an error line in the text.
            if (_disposed) return;
            Task.Run(() =>
            {
                var sb = new System.Text.StringBuilder();
                sb.AppendLine("=== PUERTOS COM DETECTADOS ===\n");
                try
                {
                    using var searcher = new ManagementObjectSearcher(
                        @"root\CIMV2",
                        "SELECT * FROM Win32_PnPEntity WHERE Caption like '%(COM%'");
                    foreach (ManagementObject port in searcher.Get())
                    {
                        string caption = port["Caption"]?.ToString() ?? "(sin caption)";
                        string pnpId   = port["PNPDeviceID"]?.ToString() ?? "(sin pnpid)";
                        sb.AppendLine($"Nombre: {caption}");
                        sb.AppendLine($"PnP ID: {pnpId}");
                        sb.AppendLine("---");
                    }
                    sb.AppendLine($"\nEstado: comActual={_comActual}, cable={_esCableActual}, " +
                                  $"cacheCable=COM{_comCableCache}, cacheBT=COM{_comHeelCache}");
                }
                catch (Exception ex)
                {
                    sb.AppendLine($"Error: {ex.Message}");
                }
                MarshalUI(() => DiagnosticoCompletado?.Invoke(this, sb.ToString()));
            });
        }
        // =====================================================================

        private void SerialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            // Runs on the serial port's event thread; events from a replaced or closed port are
            // ignored.
            SerialPort sp = sender as SerialPort;
            if (sp == null || sp != _serialPort || !sp.IsOpen)
                return;

            const int RESTO_MAX = 4096;
            // A remainder longer than 4096 characters without a newline is discarded, so a stream
            // with no newlines cannot grow without limit.
            if (_restoLinea.Length > RESTO_MAX) _restoLinea = "";

            string combinado;
            try
            {
                // A failed read drops this event and keeps the previous remainder.
                combinado = _restoLinea + sp.ReadExisting();
            }
            catch
            {
                return;
            }

            var lineas = new List<string>();
            int idx;
            // Example: the remainder "ab" plus the input "c\r\nde\n" gives the lines "abc" and
            // "de" and an empty remainder; blank lines are skipped.
            while ((idx = combinado.IndexOf('\n')) >= 0)
            {
                string l = combinado.Substring(0, idx).Trim('\r', ' ');
                combinado = combinado.Substring(idx + 1);
                if (l.Length > 0) lineas.Add(l);
            }
            _restoLinea = combinado;
            if (lineas.Count == 0) return;

            // Only complete lines refresh the watchdog, so a stream of bytes without newlines
            // still times out.
            Volatile.Write(ref _ultimaRecepcionTicks, DateTime.UtcNow.Ticks);
            _primeraLineaRecibida = true;

            MarshalUI(() =>
            {
                // Checked again on the UI side because the port may have changed or disconnected
                // after the post.
                if (sp != _serialPort || !EstaStreamingActivo) return;
                if (sp != _puertoProcesadoUI)
                {
                    _puertoProcesadoUI = sp;
                    _receptorAngulos.Reiniciar();
                    UltimaLecturaConCalidad = null;
                }
                ProcesarLote(lineas);
            });
        }

        /// <summary>
        /// Handles one batch on the UI side. D: lines set the device name on cable only, and B:
        /// lines update the battery. Every line, including those two kinds, then goes to the angle
        /// receptor, whose readings drive preference, recording and events.
        /// </summary>
        private void ProcesarLote(List<string> lineas)
        {
            LecturaAnguloCalidad ultimaLectura = null;

            foreach (string linea in lineas)
            {
                if (_esCableActual && linea.StartsWith("D:", StringComparison.Ordinal))
                {
                    string nombre = NombreDesdeDiagnostico(linea);
                    if (nombre.Length > 0 && nombre != _nombreDispositivoConectado)
                    {
                        _nombreDispositivoConectado = nombre;
                        NombreDispositivoCambiado?.Invoke(this, nombre);
                    }
                    continue;
                }

                if (linea.StartsWith("B:", StringComparison.Ordinal))
                {
                    ProcesarLineaBateria(linea);
                }
            }

            foreach (LecturaAnguloCalidad lectura in _receptorAngulos.ProcesarLote(lineas))
            {
                // The first decoded reading on a Bluetooth link saves the device as preferred,
                // resets the plan and clears its retry delay, once per connection.
                if (!_esCableActual && !_preferenciaConfirmada
                    && _equipoBluetoothActual is DispositivoSerie equipoActual)
                {
                    _preferenciaBluetooth.Guardar(equipoActual);
                    _planReconexion.Reiniciar();
                    _reintentosBluetooth.TryRemove(equipoActual.Direccion, out _);
                    _preferenciaConfirmada = true;
                }

                _grabacion.UltimoSensorMs = lectura.SensorMs;
                UltimaLecturaConCalidad = ultimaLectura = lectura;

                // Samples are recorded only while recording and not paused; doubtful or failed
                // readings are passed as a null angle.
                if (EstaGrabando && !_grabacion.Pausada)
                    _grabacion.ProcesarMuestra(lectura.SensorMs,
                        lectura.EsDudosaOFallida ? (double?)null : lectura.Angulo);

                LecturaConCalidad?.Invoke(this, lectura);
            }

            // NuevaLectura fires at most once per batch, with the last reading's angle, and not
            // when that angle is null.
            if (ultimaLectura?.Angulo is { } angulo)
                NuevaLectura?.Invoke(this, angulo);
        }
        /// <summary>
        /// Builds a name from the sn= token of a D: line. Example: "D: sn=AB12 x" gives
        /// "IxveRen-AB12" if DispositivoSerie accepts that name; a value of "-" or one longer than
        /// 19 characters gives "".
        /// </summary>
        internal static string NombreDesdeDiagnostico(string linea)
        {
            if (!linea.StartsWith("D:", StringComparison.Ordinal))
                return "";
            var match = Regex.Match(linea, @"(?:^|\s)sn=([A-Za-z0-9-]+)(?=\s|$)");
            if (!match.Success || match.Groups[1].Value == "-" || match.Groups[1].Value.Length > 19)
                return "";
            string nombre = "IxveRen-" + match.Groups[1].Value;
            return DispositivoSerie.EsNombreIxveRen(nombre) ? nombre : "";
        }
        /// <summary>
        /// Splits the comma-separated fields after "B:": percent, minutes left, temperature,
        /// current, minutes to charge. Example: "B:80,125,31,0" gives 80 %, 31 °C and the text "🔋
        /// 80% (2h 05m)". A missing or unparsable field counts as 65535 for the time fields and 0
        /// for the others; a bad percent stops the method before any event.
        /// </summary>
        private void ProcesarLineaBateria(string linea)
        {
            string[] partes = linea.Substring(2).Split(',');
            if (partes.Length == 0 || !int.TryParse(partes[0], out int pct)) return;

            BateriaActualizada?.Invoke(this, pct);
            int minutos = partes.Length > 1 && int.TryParse(partes[1], out int m) ? m : 65535;
            int tempC = partes.Length > 2 && int.TryParse(partes[2], out int t) ? t : 0;
            int mA = partes.Length > 3 && int.TryParse(partes[3], out int a) ? a : 0;
            int minutosCarga = partes.Length > 4 && int.TryParse(partes[4], out int mc) ? mc : 65535;

            TemperaturaActualizada?.Invoke(this, tempC);

            string texto = $"🔋 {pct}%";
            // A positive current shows the current and, when known, the time to charge; otherwise
            // the remaining time is shown when known.
            if (mA > 0)
            {
                texto += $"  ⚡ {mA} mA";
                if (minutosCarga != 65535 && minutosCarga > 0)
                    texto += $" · {minutosCarga / 60}h {minutosCarga % 60:00}m";
            }
            else if (minutos != 65535)
            {
                texto += $" ({minutos / 60}h {minutos % 60:00}m)";
            }
            BateriaTextoActualizado?.Invoke(this, texto);
        }

        /// <summary>
        /// Values passed by EstadoConexionCambiado: the cable link is PorCable, the Bluetooth link
        /// is PorBluetooth.
        /// </summary>
        public enum EstadoConexion
        {
            Desconectado = 0,
            PorCable = 1,
            PorBluetooth = 2,
        }
    }
}
