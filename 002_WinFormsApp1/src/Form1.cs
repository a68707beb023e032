using System;
using System.Drawing;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace WinFormsApp1
{
    public partial class Form1 : UI.FormularioBase
    {
        /// <summary>Duración de una serie en segundos: el "60s" del diseñador y la de la fuente.</summary>
        private const double SEGUNDOS_SERIE = 60;
        // Proporciones del diseño: panel lateral 402 de 1260, datos 55 % de su alto y, de ellos,
        // los campos W/WD 150 de 340.
        private const double PROPORCION_SPLIT_INICIAL = 0.32;
        private const double PROPORCION_DATOS_LATERALES = 0.55;
        private const double PROPORCION_CAMPOS_WWD = 0.44;
        private const int WM_SYSCOMMAND = 0x0112;
        private const int WM_DEVICECHANGE = 0x0219;

        private readonly Servicios.SesionProyecto _sesion = new();
        private readonly Servicios.ServicioMedicion _medicion;
        private readonly Servicios.IFuenteDatos _fuenteDatos;
        private readonly string? _rutaInicial;
        private UI.GestorGrafica? _grafica;
        private UI.EstadoUI _estadoUI;
        private UI.FormVelas? _ventanaVelas;
        private UI.FormAnalisis? _ventanaAnalisis;
        private UI.MenuConexionBluetooth? _menuConexion;
        private UI.IndicadorCalidadAngulo? _indicadorCalidad;
        private ToolStripMenuItem? _menuVelas, _menuAnalisis, _menuFiltro, _menuEscala;
        private ToolStripButton? _btnDatosBarco;
        private readonly UI.TextBoxConPlaceholder _txtLoa = new(), _txtLcf = new();
        private ScottPlot.Plottables.Text? _txtEstribor, _txtBabor;
        /// <summary>Barra de título propia de la ventana; null hasta que exista su handle.</summary>
        private Control? _barraTitulo;

        private readonly ToolStripStatusLabel _lblConexion = new(), _lblDispositivoConectado = new(), _lblBateria = new(),
            _lblTemp = new(), _lblFiltro = new(), _lblVela = new(), _lblModelo = new(), _lblFecha = new();
        private readonly ToolStripSeparator _sepFiltro = new(), _sepVelaModelo = new(), _sepModeloFecha = new();

        private readonly System.Windows.Forms.Timer _timerRender = new() { Interval = 100 };
        private readonly System.Windows.Forms.Timer _timerAutoguardado = new() { Interval = 2000 };
        private readonly System.Windows.Forms.Timer _timerFecha = new() { Interval = 60000 };
        private readonly System.Diagnostics.Stopwatch _swMuestras = new();
        private readonly System.Diagnostics.Stopwatch _swThrottleRender = System.Diagnostics.Stopwatch.StartNew();
        private long _ultimoRenderMs;

        private readonly Dictionary<string, RadioButton> _botonesCero = [];
        private readonly HashSet<(int Columna, int Fila)> _celdasFueraDeRango = [];
        private bool _hayCambiosPendientes, _ultimoFuera, _cambiandoSeleccion, _refrescandoWWd,
            _ajustandoPanelLateral, _ajustandoSplitterPorCodigo, _formularioYaMostrado;
        private double? _altoCamposReferencia;

        /// <param name="rutaInicial">Proyecto .heel que se abre al cargar la ventana, si lo hay.</param>
        /// <param name="simulador">Mide con el simulador del sensor en lugar del sensor real.</param>
        public Form1(string? rutaInicial = null, bool simulador = false)
        {
            InitializeComponent();
            _rutaInicial = rutaInicial;
            var entorno = new UI.EntornoWinForms(this);
            _fuenteDatos = simulador ? new Servicios.SimuladorBluetooth(entorno) : new Servicios.BluetoothReal(entorno);
            _fuenteDatos.DuracionSerie = SEGUNDOS_SERIE;
            _medicion = new Servicios.ServicioMedicion(_sesion, _fuenteDatos);
            ConfigurarStatusBar();
            MostrarEstadoFiltro();
            ActualizarVelaModeloStatusBar();
            ConectarLogicaEventos();
            if (_fuenteDatos is Servicios.BluetoothReal bluetooth)
            {
                _menuConexion = new UI.MenuConexionBluetooth(this, bluetooth);
                menuStrip1.Items.Add(_menuConexion.Item);
            }
            // The designer's ClientSize at 144 dpi: InitializeComponent has already scaled the window
            // to the screen's dpi, so ClientSize no longer gives the design size.
            UI.Escalado.AplicarDpi(this, new Size(1260, 779));
            HandleCreated += (_, _) =>
            {
                CrearBarraTitulo();
                _fuenteDatos.IniciarStreaming();
            };
            Shown += (_, _) =>
            {
                _formularioYaMostrado = true;
                AplicarProporcionAlSplitter();
            };
            FormClosed += (_, _) =>
            {
                GuardarCambiosPendientes();   // an autosave still due is not lost
                _fuenteDatos.DetenerStreaming();
                _fuenteDatos.Dispose();
                _menuConexion?.Dispose();
            };
        }

        /// <summary>
        /// Barra de título propia, sobre el menú: la ventana no tiene la del sistema (CreateParams).
        /// Muestra el título de la ventana y lo sigue, y tiene los botones de minimizar y cerrar.
        /// </summary>
        private void CrearBarraTitulo()
        {
            if (_barraTitulo is not null) return;
            var titulo = new Label { Text = Text, Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft, AutoEllipsis = true };
            var minimizar = new Button { Name = "btnMinimizar", Text = "—", Dock = DockStyle.Right, FlatStyle = FlatStyle.Flat, TabStop = false };
            var cerrar = new Button { Name = "btnCerrar", Text = "✕", Dock = DockStyle.Right, FlatStyle = FlatStyle.Flat, TabStop = false };
            minimizar.FlatAppearance.BorderSize = cerrar.FlatAppearance.BorderSize = 0;
            minimizar.Width = cerrar.Width = SystemInformation.CaptionButtonSize.Width * 2;
            minimizar.Click += (_, _) => WindowState = FormWindowState.Minimized;
            cerrar.Click += (_, _) => Close();
            TextChanged += (_, _) => titulo.Text = Text;
            var barra = new Panel
            {
                Name = "barraTitulo",
                Dock = DockStyle.Top,
                Height = SystemInformation.CaptionHeight,
                BackColor = SystemColors.ActiveCaption,
                ForeColor = SystemColors.ActiveCaptionText,
            };
            barra.Controls.AddRange([titulo, minimizar, cerrar]);
            Controls.Add(barra);
            // The control at the back docks first, so the bar takes the top edge above the menu.
            barra.SendToBack();
            _barraTitulo = barra;
        }

        private System.Windows.Forms.Panel EmbellecerCampoNumerico(TextBox tb, Label etiqueta, string texto, Label unidad) // rótulo + unidad alrededor del TextBox. Devuelve el wrapper que se inserta donde estaba el TextBox.
        {
            tb.BorderStyle = System.Windows.Forms.BorderStyle.None; // el propio wrapper pinta el marco
            tb.Multiline = false;
            tb.BackColor = Color.White;
            tb.MaximumSize = System.Drawing.Size.Empty;
            // The minimum height keeps the docked TextBox tall enough for one line of text inside
            // the borderless wrapper.
            tb.MinimumSize = new System.Drawing.Size(0, tb.PreferredHeight);
            var interior = new System.Windows.Forms.Panel { BackColor = Color.White, Cursor = System.Windows.Forms.Cursors.IBeam };
            var caja = new System.Windows.Forms.Panel
            {
                Name = "campo_" + texto,
                BackColor = Color.White,
                Margin = new Padding(UI.Escalado.Unidades(this, 6), 0, UI.Escalado.Unidades(this, 6), UI.Escalado.Unidades(this, 2)),
                Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right,
                Width = UI.Escalado.Unidades(this, 160),            // referencia inicial
                Cursor = System.Windows.Forms.Cursors.IBeam,     // el I-beam cubre toda la caja, no solo el TextBox
            };
            etiqueta.Text = texto;
            etiqueta.Font = UI.Escalado.Fuente(etiqueta, _fuenteLabelCampo);
            etiqueta.ForeColor = Color.FromArgb(60, 60, 60);
            etiqueta.BackColor = Color.Transparent;
            etiqueta.AutoSize = true;
            etiqueta.Dock = DockStyle.None;
            etiqueta.TextAlign = ContentAlignment.MiddleLeft;
            etiqueta.Padding = new Padding(UI.Escalado.Unidades(this, 3), 0, UI.Escalado.Unidades(this, 3), 0);
            etiqueta.Cursor = System.Windows.Forms.Cursors.IBeam;
            var fondoUnidad = Color.FromArgb(246, 247, 249);
            unidad.AutoSize = false; // ancho controlado
            unidad.Font = UI.Escalado.Fuente(unidad, _fuenteUnidad);
            unidad.ForeColor = Color.FromArgb(110, 116, 124);
            unidad.BackColor = fondoUnidad;
            unidad.Dock = DockStyle.None;
            unidad.Anchor = AnchorStyles.Top | AnchorStyles.Left;
            unidad.Margin = Padding.Empty;
            unidad.Padding = Padding.Empty;
            unidad.TextAlign = ContentAlignment.MiddleCenter;
            unidad.Cursor = System.Windows.Forms.Cursors.IBeam;

            // The pieces are repositioned on every layout pass, so size and DPI changes keep the
            // label and the unit aligned.
            caja.Layout += (_, _) => ColocarPiezasCampo(caja, interior, etiqueta, unidad);
            caja.Paint += (_, e) => PintarMarcoCampo(e, caja, tb, unidad, fondoUnidad);
            interior.Controls.Add(tb);
            caja.Controls.Add(interior);
            caja.Controls.Add(etiqueta);
            caja.Controls.Add(unidad);
            // Bringing the label to the front places it above the interior panel where the two
            // overlap.
            etiqueta.BringToFront();
            tb.Dock = DockStyle.Fill;

            tb.Enter += (_, _) => caja.Invalidate(); // marco de foco
            tb.Leave += (_, _) => caja.Invalidate();

            // Clic en cualquier parte de la caja → foco al TextBox.
            caja.Click += (_, _) => tb.Focus();
            etiqueta.Click += (_, _) => tb.Focus();
            unidad.Click += (_, _) => tb.Focus();
            interior.Click += (_, _) => tb.Focus();
            // This call places the pieces once before the first Layout event, so the returned box
            // is already arranged.
            ColocarPiezasCampo(caja, interior, etiqueta, unidad);
            return caja;
        }

        /// <summary>
        /// Coloca rótulo, TextBox y unidad de un campo con el cálculo de Ajustar (Form1.3).
        /// </summary>
        private void ColocarPiezasCampo(Panel caja, Panel interior, Label etiqueta, Label unidad) =>
            Ajustar(caja, interior, (TextBox)interior.Controls[0], etiqueta, unidad);

        /// <summary>
        /// Pinta el marco de un campo con DibujarBordesEtiquetados (Form1.3): azul mientras el TextBox
        /// tiene el foco.
        /// </summary>
        private void PintarMarcoCampo(PaintEventArgs e, Panel caja, TextBox tb, Label unidad, Color fondoUnidad) =>
            DibujarBordesEtiquetados(e, caja, tb, caja.Controls.OfType<Label>().First(l => l != unidad), unidad, fondoUnidad);
        protected override void WndProc(ref Message m)
        {
            // The guard is needed because this message can arrive while the window handle is being
            // created, before _barraTitulo exists.
            if (m.Msg == 0x0024 && _barraTitulo != null) // WM_GETMINMAXINFO
                ActualizarMarcoMaximizado(m.HWnd);
            // SC_MAXIMIZE never reaches the base handler. From minimized it becomes a WindowState
            // change, and in any other state the command ends here with no effect.
            if (m.Msg == WM_SYSCOMMAND && (m.WParam.ToInt64() & 0xFFF0L) == 0xF030L) // SC_MAXIMIZE
            {
                if (WindowState == FormWindowState.Minimized)
                    WindowState = FormWindowState.Maximized;
                return;
            }
            base.WndProc(ref m);
            // Device changes are handled after base processing. Only a BluetoothReal source is
            // told to rescan, and other sources ignore the event.
            if (m.Msg == WM_DEVICECHANGE)
            {
                long evento = m.WParam.ToInt64(); // re-escaneo ante cambios de dispositivos, llegada (0x8000) o retirada (0x8004)
                if (evento == 0x7L || evento == 0x8000L || evento == 0x8004L)
                {
                    if (_fuenteDatos is Servicios.BluetoothReal bt) bt.NotificarCambioUSB();
                }
            }
        }

        /// <summary>
        /// With no project loaded the filter counts as off.
        /// </summary>
        private bool FiltroActivo => _sesion.Proyecto?.FiltroActivo ?? false; // el flag vive en el modelo y se guarda con el proyecto

        private void AlternarFiltro()
        {
            if (_sesion.Proyecto == null) return;
            _medicion.AlternarFiltro();
            MostrarEstadoFiltro();
            // This must run after AlternarFiltro because the out-of-range state is computed from
            // the filtered or raw data.
            RefrescarEstadoFueraDeRango(); // el "fuera de rango" depende del filtro
            var proyecto = _sesion.Proyecto;
            foreach (var serie in proyecto.Series.Values)
            {
                if (serie.Muestras.Count > 0)
                    ActualizarTextBoxMedia(serie);
            }
            RefrescarGrafica();
            MarcarCambioYProgramarGuardado(); // el flag del filtro se guarda con el proyecto
        }

        private void OnPlay()
        {
            if (_sesion.Proyecto == null) return;
            var b = SerieActiva();
            if (b == null) { MessageBox.Show(Servicios.Textos.SeleccionaSerie, Servicios.Textos.TitSinSerie, MessageBoxButtons.OK, MessageBoxIcon.Information); return; }
            // Both checks return before Iniciar, so a refused Play leaves the series and the chart
            // untouched.
            if (!_fuenteDatos.EstaStreamingActivo) { MessageBox.Show(Servicios.Textos.SinSensor, Servicios.Textos.TitSensorNoConectado, MessageBoxButtons.OK, MessageBoxIcon.Warning); return; } // avisa antes de arrancar el cronómetro
            // La serie seleccionada ya tenía medición → confirmación para limpiarla y volver a empezar (sustituye, no apila).
            if (b.Estado == Modelos.EstadoSerie.Completa && MessageBox.Show(Servicios.Textos.SerieYaTieneDatos(b.Id), Servicios.Textos.TitSerieConDatos, MessageBoxButtons.OKCancel, MessageBoxIcon.Question) != DialogResult.OK) return;
            // The model and the chart are both cleared before Iniciar, so a repeat measurement
            // replaces the stored samples instead of appending to them.
            if (b.Estado == Modelos.EstadoSerie.Completa) { b.Limpiar(); _grafica?.BorrarSerie(b.Id, true); ActualizarTextBoxMedia(b); ActualizarMarcaBoton(b); }
            // Play tras Pausa = CONTINUAR la misma medición; en cualquier otro caso, una medición nueva desde cero.
            if (_estadoUI == UI.EstadoUI.Pausada) _medicion.Iniciar(b, reanudar: true);
            else
            {
                _medicion.Iniciar(b, reanudar: false);
                _grafica?.PrepararNuevaSerie(b.Id);
                LBL_TIME.Text = $"{SEGUNDOS_SERIE:00}s";
            }
            AplicarEstadoUI(UI.EstadoUI.Midiendo);
            ForzarEstiloSeleccionado(b.Id); AtenuarBotonesExcepto(b.Id); // la serie en medida conserva el estilo "seleccionada"
            RefrescarGrafica(); // los puntos nuevos llegan por el evento NuevaMuestra
        }

        private void OnPause()  // detiene la recepción y conserva lo ya medido
        {
            // Pause is accepted only while measuring, so a repeated click or a click while idle
            // leaves the state unchanged.
            if (_estadoUI != UI.EstadoUI.Midiendo) return;
            _medicion.Pausar();
            RestaurarBotonesSerie();
            AplicarEstadoUI(UI.EstadoUI.Pausada);
            _grafica?.RefrescarSiHayCambios();
        }

        private void OnPapelera() // descartar la medición en pausa / eliminar la serie activa
        {
            var b = SerieActiva();
            if (b == null) return;
            // Discarding a paused measurement does not save, because nothing was persisted yet.
            // Deleting a finished series below does save.
            if (_estadoUI == UI.EstadoUI.Pausada) // descartar parcial de la serie que se estaba midiendo (confirmación previa)
            {
                if (MessageBox.Show(Servicios.Textos.DescartarParciales(b.Id), Servicios.Textos.TitDescartar, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) != DialogResult.OK) return;
                // Recording is stopped before the series is cleared so no late sample lands in the
                // emptied series.
                _fuenteDatos.DetenerGrabacion();
                _grafica?.BorrarSerie(b.Id, true);
                b.Limpiar(); ActualizarTextBoxMedia(b); ActualizarMarcaBoton(b);
                RefrescarEstadoFueraDeRango();
                RestaurarBotonesSerie();
                AplicarEstadoUI(UI.EstadoUI.Idle);
                LBL_TIME.Text = $"{SEGUNDOS_SERIE:00}s";
                _grafica?.Refrescar();
                return;
            }
            // Any other combination, such as Midiendo, or Idle with an unsaved series, falls
            // through and does nothing.
            if (_estadoUI == UI.EstadoUI.Idle && b.Estado == Modelos.EstadoSerie.Completa)  // eliminar serie finalizada
            {
                if (MessageBox.Show(Servicios.Textos.EliminarRegistrados(b.Id), Servicios.Textos.TitEliminarSerie, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) != DialogResult.OK) return;
                _grafica?.BorrarSerie(b.Id, true);
                b.Limpiar(); ActualizarTextBoxMedia(b); ActualizarMarcaBoton(b);
                AplicarEstadoUI(UI.EstadoUI.Idle);
                _grafica?.Refrescar();
                GuardarProyecto();
            }
        }

        private async void Fuente_SerieCompletada(object sender, EventArgs e)  // llega en el hilo de la UI
        {
            try
            {
                var b = _medicion.Completar();   // null si terminó sin medición
                // This return leaves the whole method, so a completion with no measurement also
                // skips the save below.
                if (b == null) return;
                ActualizarTextBoxMedia(b);
                ActualizarMarcaBoton(b);
                RefrescarEstadoFueraDeRango();
                AplicarEstadoUI(UI.EstadoUI.Idle);
                RestaurarBotonesSerie();
                RefrescarGrafica();
                LBL_TIME.Text = $"{SEGUNDOS_SERIE:00}s";
            }
            catch (Exception)
            {
                // best-effort: el feedback visual no debe tumbar la app.
            }
            // The save runs even if the refresh above threw, because that catch swallows UI errors
            // so the finished measurement still reaches disk.
            try
            {
                await GuardarProyectoAsync();
            }
            catch (Exception ex)
            {
                MessageBox.Show(Servicios.Textos.NoSePudoGuardarMedicion(ex.Message), Servicios.Textos.TitErrorGuardar, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        private void Fuente_NuevaMuestra(object sender, Modelos.MuestraBT m)  // valor crudo → modelo + gráfica (llega en el hilo de la UI)
        {
            // The stopwatch restarts on every sample, including those that arrive while no
            // measurement is running, because it runs before the null check.
            _swMuestras.Restart();
            var s = _medicion.Recibir(m);   // null si no estaba midiendo
            if (s == null) return;
            _grafica?.AnadirPunto(s.Id, m.Tiempo, m.Angulo);
            // The range is symmetric and both limits count as inside. With RangoGrados 10, ±10.0
            // is in range and 10.01 or -10.01 is out.
            bool fuera = m.Angulo > RangoGrados || m.Angulo < -RangoGrados;
            if (fuera != _ultimoFuera) // solo en la transición se avisa al gestor del marco rojo
            {
                _grafica?.MarcoFueraDeRango(fuera);
                _ultimoFuera = fuera;
            }
            // Math.Max keeps the countdown from going negative when samples arrive past the series
            // length. With SEGUNDOS_SERIE 30 and Tiempo 12.3, 17.7 remains and Ceiling shows
            // "18s".
            double restante = Math.Max(0, SEGUNDOS_SERIE - m.Tiempo);
            LBL_TIME.Text = $"{(int)Math.Ceiling(restante):00}s";
            // 67 ms is about 1000/15. Samples keep being added to the chart between renders, and
            // only the repaint is skipped.
            if (_swThrottleRender.ElapsedMilliseconds - _ultimoRenderMs >= 67L) { _ultimoRenderMs = _swThrottleRender.ElapsedMilliseconds; _grafica?.Refrescar(); } // repintado limitado a ~15 Hz
        }

        private void Fuente_NuevaLectura(object sender, double angulo) // valor crudo → panel de tiempo real (solo feedback visual), llega en el hilo de la UI
        {
            LBL_SIGNO.Text = angulo < 0 ? "-" : "";
            LBL_ANG.Text = UI.EntradaNumerica.Formatear(Math.Abs(angulo), "0.00", "") + " °";
        }

        private void Fuente_ErrorConexion(object sender, string mensaje)  // error definitivo → parar la recepción, quitar la serie en vivo y aviso (hilo de la UI)
        {
            var s = SerieActiva();
            // Partial data is dropped only if the active series was actually measuring. A finished
            // series is left intact.
            if (s != null && s.Estado == Modelos.EstadoSerie.EnCurso) { _fuenteDatos.DetenerGrabacion(); _grafica?.BorrarSerie(s.Id, true); s.Limpiar(); ActualizarTextBoxMedia(s); ActualizarMarcaBoton(s); RestaurarBotonesSerie(); }
            AplicarEstadoUI(UI.EstadoUI.Idle);
            LBL_TIME.Text = $"{SEGUNDOS_SERIE:00}s";
            _grafica?.Refrescar();
            MessageBox.Show(mensaje, Servicios.Textos.TitErrorConexion, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
        // Si la ventana ya existe y no está cerrada, se restaura y se activa; si no, se crea una nueva.
        private void AbrirVentanaAnalisis()
        {
            if (_sesion.Proyecto == null) return;
            if (_ventanaAnalisis != null && !_ventanaAnalisis.IsDisposed) { if (_ventanaAnalisis.WindowState == FormWindowState.Minimized) _ventanaAnalisis.WindowState = FormWindowState.Normal; _ventanaAnalisis.Activate(); return; }
            // FormClosed clears the field, so the next open builds a fresh window on the project
            // that is current at that moment.
            _ventanaAnalisis = new UI.FormAnalisis(_sesion.Proyecto); _ventanaAnalisis.FormClosed += (_, _) => _ventanaAnalisis = null; _ventanaAnalisis.Show(this);
        }

        private void AbrirVentanaVelas()
        {
            // Ventana NO modal sobre el proyecto vivo: sus cambios marcan dirty y autoguardan.
            if (_sesion.Proyecto == null) { MessageBox.Show(Servicios.Textos.PrimeroCreaProyecto, Servicios.Textos.TitVelas, MessageBoxButtons.OK, MessageBoxIcon.Information); return; }
            if (_ventanaVelas != null && !_ventanaVelas.IsDisposed) { if (_ventanaVelas.WindowState == FormWindowState.Minimized) _ventanaVelas.WindowState = FormWindowState.Normal; _ventanaVelas.BringToFront(); _ventanaVelas.Activate(); return; }
            _ventanaVelas = new UI.FormVelas(_sesion.Proyecto);
            _ventanaVelas.DatosModificados += (_, _) => MarcarCambioYProgramarGuardado();
            // The window's own changes already schedule an autosave, and this close handler adds
            // an immediate save on top.
            _ventanaVelas.FormClosed += (_, _) => { _ventanaVelas = null; GuardarProyecto(); }; // guardado final al cerrar
            _ventanaVelas.Show(this);
        }

        private void AbrirVentanaMedidas()
        {
            if (_sesion.Proyecto == null) return;
            // The field still being edited is committed first so the dialog reads the current
            // value from the project.
            ConfirmarEdicionActual();
            using var ventana = new UI.FormMedidas(_sesion.Proyecto);
            if (ventana.ShowDialog(this) == DialogResult.OK)
            {
                // Al aceptar, los valores nuevos se persisten de inmediato.
                RefrescarWWdDesdeProyecto();
                GuardarProyecto();
            }
        }

        private void AbrirVentanaResultados()
        {
            if (_sesion.Proyecto == null) return;
            ConfirmarEdicionActual();
            using var ventana = new UI.FormResultados(_sesion.Proyecto);
            // Los valores editados durante la sesión se avisan al vuelo, sin tener que cerrar la ventana.
            ventana.ValoresActualizados += (_, _) => { RefrescarWWdDesdeProyecto(); MarcarCambioYProgramarGuardado(); };
            ventana.ShowDialog(this);
            // This runs whatever the dialog result is, so edits already announced through
            // ValoresActualizados are persisted when the window closes.
            RefrescarWWdDesdeProyecto();
            GuardarProyecto();               // persiste los valores editados de la ventana Resultados
        }

        private void AbrirDatosBarco()
        {
            if (_sesion.Proyecto == null) { MessageBox.Show(Servicios.Textos.PrimeroCreaProyecto, Servicios.Textos.TitDatosBarco, MessageBoxButtons.OK, MessageBoxIcon.Information); return; }
            using var ventana = new UI.FormDatosBarco(_sesion.Proyecto);
            if (ventana.ShowDialog(this) == DialogResult.OK)
            {
                MarcarCambioYProgramarGuardado();
                ActualizarTituloVentana();
                LBL_NAME.Text = _sesion.Proyecto.NombreBarco.ToUpperInvariant();
                ActualizarVelaModeloStatusBar(); // el modelo puede haber cambiado
            }
        }

        private async Task GuardarProyectoAsync()
        {
            // Without a project or a path this returns silently, so nothing is written and no
            // error is shown.
            if (_sesion.Proyecto == null || _sesion.Ruta == null) return;
            await _sesion.GuardarAsync();
        }

        private void NuevoProyecto()
        {
            using (var ventana = new UI.DialogoNuevoProyecto())
            {
                if (ventana.ShowDialog(this) != DialogResult.OK) return;
                var nombre = WinFormsApp1.Servicios.SesionProyecto.NombrePredeterminado(ventana.NombreBarco, ventana.Modelo, ventana.NumeroVela, DateTime.Now.Year);
                using var sfd = new SaveFileDialog { Filter = Servicios.Textos.FiltroHeel, FileName = nombre };
                if (sfd.ShowDialog() != DialogResult.OK) return;
                // The side windows are closed before Crear because they hold references to the
                // previous project.
                _ventanaVelas?.Close(); _ventanaAnalisis?.Close(); // un proyecto nuevo no debe heredar las vistas de otro
                // As when opening a project, pending edits go to the previous project's file first.
                GuardarCambiosPendientes();
                using var actualizacion = new WinFormsApp1.UI.DisposicionPorLotes(this); // crear + pintar sin redibujos parciales
                var metodo = botavaraStripMenuItem1.Checked ? "Botavara" : "Tangones";
                _sesion.Crear(metodo, ventana.NombreBarco, ventana.Modelo, ventana.NumeroVela, sfd.FileName);
                // An immediate save creates the file at the chosen path, so later autosaves have a
                // target.
                GuardarProyecto();
                ActualizarTituloVentana();
                RecargarUIDesdeProyecto();
                AplicarEstadoUI(UI.EstadoUI.Idle);
            }
        }

        private void AbrirProyecto()
        {
            using var ofd = new OpenFileDialog { Filter = Servicios.Textos.FiltroHeelTodos };
            if (ofd.ShowDialog() != DialogResult.OK) return;
            AbrirProyectoDesdeRuta(ofd.FileName);
        }

        private void GuardarProyecto() // guardado sincrónico del proyecto actual al .heel en curso
        {
            if (_sesion.Proyecto == null || _sesion.Ruta == null) return;
            try { _sesion.Guardar(); }
            catch (Exception ex) { MessageBox.Show(Servicios.Textos.NoSePudoGuardar(ex.Message), Servicios.Textos.TitErrorGuardar, MessageBoxButtons.OK, MessageBoxIcon.Warning); }
        }

        private void RecargarUIDesdeProyecto()
        {
            if (_sesion.Proyecto == null) return;
            _grafica?.BorrarTodas();
            _ultimoFuera = false; _grafica?.MarcoFueraDeRango(false); // sin esto el rojo de un barco anterior se arrastraba
            MostrarEscala();
            AplicarEscalaGrafica();
            ActualizarRangoPD();
            RefrescarEstadoFueraDeRango();
            LBL_NAME.Text = _sesion.Proyecto.NombreBarco.ToUpperInvariant();
            MostrarEstadoFiltro();
            // Any Metodo other than "Tangones" is shown as Botavara.
            if (_sesion.Proyecto.Metodo == "Tangones") MenuMetodo_Click(tangonesToolStripMenuItem, EventArgs.Empty);
            else MenuMetodo_Click(botavaraStripMenuItem1, EventArgs.Empty);
            RefrescarWWdDesdeProyecto();
            foreach (var s in _sesion.Proyecto.Series.Values)
            {
                // Only series with samples get a chart series. The text box and button mark are
                // updated for all series, so empty ones are reset too.
                if (s.Muestras.Count > 0) _grafica?.CrearOActualizarSerie(s, FiltroActivo, esActiva: true, enCurso: false);
                ActualizarTextBoxMedia(s);
                ActualizarMarcaBoton(s);
            }
            RefrescarGrafica();
            ActualizarVelaModeloStatusBar();
        }

        private void ActualizarTituloVentana() => Text = _sesion.Ruta == null ? "HeelMetrics" : $"HeelMetrics — {_sesion.Ruta}";

        private void GuardarComo()   // "Guardar como": copia completa a otro lugar y pasa a trabajar sobre esa copia.
        {
            if (_sesion.Proyecto == null) return;
            using var dlg = new SaveFileDialog
            {
                Filter = Servicios.Textos.FiltroHeel,
                FileName = _sesion.Ruta != null ? Path.GetFileName(_sesion.Ruta)
                         : _sesion.Proyecto.NombreBarco + "_" + _sesion.Proyecto.NumeroVela.Replace("_", "") + ".heel",
            };
            if (dlg.ShowDialog() != DialogResult.OK) return;
            try
            {
                _sesion.GuardarComo(dlg.FileName);
                ActualizarTituloVentana();         // el título refleja el destino final
            }
            catch (Exception ex)
            {
                MessageBox.Show(Servicios.Textos.NoSePudoGuardarNueva(ex.Message), Servicios.Textos.TitErrorGuardar, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        public void AbrirProyectoDesdeRuta(string ruta)   // llamable desde Program.Main (doble clic / argumento)
        {
            // Falla en disco/permisos → no tumbar la app
            Modelos.Proyecto proyecto; try { proyecto = Servicios.GestorProyecto.Cargar(ruta); } catch { proyecto = null; }
            if (proyecto == null) { MessageBox.Show(Servicios.Textos.NoSePudoAbrir, Servicios.Textos.TitError, MessageBoxButtons.OK, MessageBoxIcon.Error); return; }
            // Disposing this object at the end of the method closes the batched update, including
            // on the early returns.
            using var actualizacion = new WinFormsApp1.UI.DisposicionPorLotes(this); // cargar + pintar sin redibujos parciales
            ConfirmarEdicionActual();      // confirma el campo en edición
            _ventanaVelas?.Close(); _ventanaAnalisis?.Close(); // sus datos pertenecen al proyecto anterior
            // Pending edits are written to the previous project's path before Establecer switches
            // the session. The timer is stopped so a later tick cannot save the old changes over
            // the newly opened file.
            GuardarCambiosPendientes();
            _sesion.Establecer(proyecto, ruta);          // a partir de aquí, el proyecto vivo es este
            RecargarUIDesdeProyecto();
            AplicarEstadoUI(UI.EstadoUI.Idle);
            ActualizarTituloVentana();
        }

        /// <summary>
        /// Writes an autosave that is still due now, and stops the timer so a later tick cannot
        /// write the old changes over another project's file.
        /// </summary>
        private void GuardarCambiosPendientes()
        {
            if (_hayCambiosPendientes) { GuardarProyecto(); _timerAutoguardado.Stop(); _hayCambiosPendientes = false; }
        }

        private void MarcarCambioYProgramarGuardado()   // "proyecto sucio" + guardado diferido
        {
            _hayCambiosPendientes = true;
            // Stop followed by Start restarts the countdown, so each new change pushes the
            // autosave back and a burst of edits ends in a single save.
            _timerAutoguardado.Stop();
            _timerAutoguardado.Start();
        }

        private async Task GuardarProyectoSilenciosoAsync() // como GuardarProyecto pero sin molestar al operador si falla
        {
            if (_sesion.Proyecto == null || _sesion.Ruta == null) return;
            // Every exception is swallowed here, so a failure leaves the project unsaved without
            // any message.
            try { await _sesion.GuardarAsync(); } catch { }
        }

        /// <summary>
        /// With no project the argument is null, and RangoGradosValido receives that null.
        /// </summary>
        private (double min, double max) RangoValidoGrados => Calculos.CalculadoraResultados.RangoGradosValido(_sesion.Proyecto?.Medidas.Get("LOA"));
    }
}
