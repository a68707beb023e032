/*
 * Drives the main window's visible state. AplicarEstadoUI enables or disables menus, buttons and
 * panels from the current EstadoUI and whether a project is open, and it starts or stops the
 * render timer. ConectarLogicaEventos wires the handlers for menus, buttons, timers, the data
 * source and field confirmation; device events from a BluetoothReal source update the status-bar
 * labels that ConfigurarStatusBar lays out. Edits to W, WD, LOA and LCF are written to the
 * session's project and then passed to MarcarCambioYProgramarGuardado, and the autosave timer
 * saves only when _hayCambiosPendientes is set. The ScottPlot chart is styled once,
 * AplicarEscalaGrafica rebuilds its axes from the project's degree scale, and RefrescarGrafica
 * recreates its series from the project; the PDF export also uses RefrescarGrafica to restore
 * highlighting after capturing an all-opaque image.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using WinFormsApp1.Modelos;
using WinFormsApp1.Servicios;
using WinFormsApp1.UI;
using static WinFormsApp1.Servicios.Textos;

namespace WinFormsApp1
{
    public partial class Form1 : UI.FormularioBase
    {
        // ========== UI ==========

        /// <summary>
        /// Cambia el estado de la UI y habilita/deshabilita controles en
        /// consecuencia. NO lanza la medición: solo la refleja. El botón de
        /// papelera depende también del estado de la serie activa.
        /// </summary>
        private void AplicarEstadoUI(EstadoUI nuevo)
        {
            // _estadoUI is stored first, so later readers such as MostrarTodasOpacas see the new
            // state.
            _estadoUI = nuevo;
            bool proyecto = _sesion.Proyecto is not null;
            // Pausada counts as measuring here, so the file, connection and project menus stay
            // locked while a series is paused, not only while samples arrive.
            bool midiendo = nuevo == EstadoUI.Midiendo || nuevo == EstadoUI.Pausada;

            archivoToolStripMenuItem.Enabled = !midiendo;
            medicionToolStripMenuItem.Enabled = proyecto && !midiendo;
            _menuConexion?.ActualizarDisponibilidad(!midiendo);
            if (_btnDatosBarco is not null) _btnDatosBarco.Enabled = proyecto && !midiendo;
            if (_menuVelas is not null) _menuVelas.Enabled = proyecto && !midiendo;
            if (_menuAnalisis is not null) _menuAnalisis.Enabled = proyecto && !midiendo;
            BTN_MEDICION.Enabled = proyecto && !midiendo;
            BTN_RESULT.Enabled = proyecto && !midiendo;
            Serie? actual = SerieActiva();
            bool serieCerrada = actual?.Estado == EstadoSerie.Completa;
            // Play starts from Idle or resumes from Pausada, and Pause is offered only in
            // Midiendo, so the two buttons are never enabled together.
            BTN_PLAY.Enabled = proyecto && (nuevo == EstadoUI.Idle || nuevo == EstadoUI.Pausada);
            BTN_PAUSE.Enabled = proyecto && nuevo == EstadoUI.Midiendo;
            // The trash button works on a paused series, or in Idle only when the active series is
            // Completa. With no active series, serieCerrada is false.
            BTN_BASURA.Enabled = proyecto && (nuevo == EstadoUI.Pausada
                                           || (nuevo == EstadoUI.Idle && serieCerrada));

            // groupBox1 is locked during measurement, while groupBox2, the series panel and the
            // split stay usable whenever a project exists.
            groupBox1.Enabled = proyecto && !midiendo;
            groupBox2.Enabled = proyecto;
            PANEL_SERIES.Enabled = proyecto;
            main_split.Enabled = proyecto;

            // The render timer runs only in Midiendo. In Pausada it is stopped as well, so the
            // chart is not polled for changes while paused.
            if (nuevo == EstadoUI.Midiendo) _timerRender.Start();
            else _timerRender.Stop();
        }

        private void ConfigurarStatusBar()
        {
            // The labels start with their empty texts; the device events wired in
            // ConectarLogicaEventos overwrite them later.
            _lblConexion.Text = Desconectado;
            _lblBateria.Text = BateriaVacia;
            _lblTemp.Text = TempVacia;

            // Clearing first makes the strip hold exactly the items added below, in this
            // left-to-right order.
            statusStrip1.Items.Clear();
            statusStrip1.Items.Add(_lblConexion);
            statusStrip1.Items.Add(_lblDispositivoConectado);
            statusStrip1.Items.Add(new ToolStripSeparator());
            statusStrip1.Items.Add(_lblBateria);
            statusStrip1.Items.Add(new ToolStripSeparator());
            statusStrip1.Items.Add(_lblTemp);
            // Muelle: empuja el filtro y la fecha a la derecha.
            var muelle = new ToolStripStatusLabel { Spring = true };
            statusStrip1.Items.Add(muelle);

            _lblFiltro.Text = EstadoFiltro;
            _lblFiltro.ToolTipText = TooltipFiltro;
            // ShowItemToolTips must be on for _lblFiltro's ToolTipText to appear.
            statusStrip1.ShowItemToolTips = true;
            statusStrip1.Items.Add(_lblFiltro);
            statusStrip1.Items.Add(_sepFiltro);

            statusStrip1.Items.Add(_lblVela);
            statusStrip1.Items.Add(_sepVelaModelo);
            statusStrip1.Items.Add(_lblModelo);
            statusStrip1.Items.Add(_sepModeloFecha);

            statusStrip1.Items.Add(_lblFecha);

            _timerFecha.Tick += (_, _) => ActualizarFecha();
            _timerFecha.Start();
            // Called once directly, so the date shows before the timer's first tick.
            ActualizarFecha();
        }

        private void ActualizarFecha()
        {
            // In a custom format string, "/" is replaced by the current culture's date separator,
            // so the separator shown follows the system locale.
            string texto = DateTime.Now.ToString("dd/MM/yyyy");
            // The label is assigned only when the day has changed, so most ticks leave it
            // untouched.
            if (_lblFecha.Text != texto)
                _lblFecha.Text = texto;
        }

        /// <summary>
        /// Actualiza la etiqueta de VELA y MODELO y sus separadores según
        /// haya datos disponibles en el proyecto actual.
        /// </summary>
        private void ActualizarVelaModeloStatusBar()
        {
            // With no project, the texts are cleared and both separators are hidden; the labels'
            // Visible flags are left as they were.
            if (_sesion.Proyecto is null)
            {
                _lblVela.Text = "";
                _lblModelo.Text = "";
                _sepVelaModelo.Visible = false;
                _sepModeloFecha.Visible = false;
                return;
            }

            // Underscores in the sail number are shown as hyphens, so "ABC_12" is displayed as
            // "ABC-12". The DXT file name removes them instead.
            string? vela = _sesion.Proyecto.NumeroVela?.Replace("_", "-");
            string? modelo = _sesion.Proyecto.Modelo?.Trim();

            bool tieneVela = !string.IsNullOrWhiteSpace(vela);
            bool tieneModelo = !string.IsNullOrWhiteSpace(modelo);

            _lblVela.Text = tieneVela ? vela! : "";
            _lblModelo.Text = tieneModelo ? modelo! : "";

            _lblVela.Visible = tieneVela;
            _lblModelo.Visible = tieneModelo;

            // The separator between sail and model needs both values; the one before the date
            // needs either. For example, with only a model, _sepVelaModelo is hidden and
            // _sepModeloFecha is shown.
            _sepVelaModelo.Visible = tieneVela && tieneModelo;
            _sepModeloFecha.Visible = tieneVela || tieneModelo;
        }

        private void MostrarEstadoFiltro()
        {
            // Keeps the menu check, the status-bar label and its separator in step with
            // FiltroActivo; when the filter is off, both status items are hidden.
            if (_menuFiltro is not null) _menuFiltro.Checked = FiltroActivo;
            _lblFiltro.Visible = FiltroActivo;
            _sepFiltro.Visible = FiltroActivo;
        }

        // ========== Lógica y eventos ==========

        private void ConectarLogicaEventos()
        {
            // Selección de método
            botavaraStripMenuItem1.Click += MenuMetodo_Click;
            // Both method items share one handler.
            tangonesToolStripMenuItem.Click += MenuMetodo_Click;

            // Menú Archivo
            nuevoToolStripMenuItem.Click += (_, _) => NuevoProyecto();
            abrirToolStripMenuItem.Click += (_, _) => AbrirProyecto();
            guardarToolStripMenuItem.Click += (_, _) => GuardarProyecto();

            // Errores de conexión
            _fuenteDatos.ErrorConexion += Fuente_ErrorConexion;

            // Timers de refresco y autoguardado
            _timerRender.Tick += (_, _) => _grafica?.RefrescarSiHayCambios();
            // The timer stops itself on each tick, so each start yields at most one save, and
            // nothing is saved when no change is pending.
            _timerAutoguardado.Tick += async (_, _) =>
            {
                _timerAutoguardado.Stop();
                if (!_hayCambiosPendientes) return;
                // The flag is cleared before the await, so a change flagged while the silent save
                // runs stays pending instead of being wiped afterwards.
                _hayCambiosPendientes = false;
                await GuardarProyectoSilenciosoAsync();
            };

            // Eventos del dispositivo: batería, nombre, temperatura y estado de conexión.
            if (_fuenteDatos is BluetoothReal btDisp)
            {
                // The angle-quality indicator and every handler in this block exist only when the
                // data source is a BluetoothReal; with other sources, the battery, name,
                // temperature and connection labels keep their initial text.
                _indicadorCalidad = new IndicadorCalidadAngulo(btDisp, LBL_ANG, LBL_SIGNO);

                btDisp.BateriaTextoActualizado += (s, txt) => _lblBateria.Text = txt;
                btDisp.NombreDispositivoCambiado += (_, nombre) =>
                {
                    _lblDispositivoConectado.Text = nombre;
                    // An empty or blank device name hides the label.
                    _lblDispositivoConectado.Visible = !string.IsNullOrWhiteSpace(nombre);
                };
                btDisp.TemperaturaActualizada += (s, t) =>
                {
                    _lblTemp.Text = $"🌡 {t}°C";
                    // The thresholds are strict: a reading of exactly 45 shows amber, and exactly
                    // 35 shows the default colour.
                    if (t > 45)
                        _lblTemp.ForeColor = Color.FromArgb(200, 0, 0);
                    else if (t > 35)
                        _lblTemp.ForeColor = Color.FromArgb(200, 140, 0);
                    else
                        _lblTemp.ForeColor = SystemColors.ControlText;
                };

                btDisp.EstadoConexionCambiado += (s, estado) =>
                {
                    switch (estado)
                    {
                        case BluetoothReal.EstadoConexion.PorCable:
                            _lblConexion.Image = Properties.Resources.icono_cable;
                            _lblConexion.Text = Textos.Cable;
                            _lblConexion.ForeColor = Color.FromArgb(0, 130, 0);
                            break;
                        case BluetoothReal.EstadoConexion.PorBluetooth:
                            _lblConexion.Image = Properties.Resources.icono_bt;
                            _lblConexion.Text = Textos.Bluetooth;
                            _lblConexion.ForeColor = Color.FromArgb(0, 130, 0);
                            break;
                        // Any state other than cable or Bluetooth is treated as disconnected. It
                        // also resets the battery, angle, sign and temperature readouts and the
                        // quality indicator, so no stale values remain on screen.
                        default:
                            _lblConexion.Image = null;
                            _lblConexion.Text = Textos.Desconectado;
                            _lblConexion.ForeColor = Color.FromArgb(200, 0, 0);
                            _lblBateria.Text = BateriaVacia;
                            LBL_SIGNO.Text = "";
                            LBL_ANG.Text = AnguloVacio;
                            _indicadorCalidad?.Restaurar();
                            _lblTemp.Text = TempVacia;
                            break;
                    }
                };

            }

            BTN_PLAY.Click += (_, _) => OnPlay();
            BTN_PAUSE.Click += (_, _) => OnPause();
            BTN_BASURA.Click += (_, _) => OnPapelera();
            BTN_MEDICION.Click += (_, _) => AbrirVentanaMedidas();
            BTN_RESULT.Click += (_, _) => AbrirVentanaResultados();
            TS_GUARDARCOMO.Click += (_, _) => GuardarComo();
            TS_PDF.Click += (_, _) => ExportarPDF();

            AsignarEventoExclusion(PANEL_SERIES);

            // Split: proporción del divisor.
            main_split.Resize += SplitContainer1_Resize;
            main_split.SplitterMoved += SplitContainer1_SplitterMoved;
            main_split.RestablecerProporcionSolicitado += RestablecerProporcionSplitter;

            _fuenteDatos.NuevaLectura += Fuente_NuevaLectura;
            _fuenteDatos.NuevaMuestra += Fuente_NuevaMuestra;
            _fuenteDatos.SerieCompletada += Fuente_SerieCompletada;

            AlConfirmarCampo(TXTB_W, () =>
            {
                // _refrescandoWWd keeps this handler from reacting while the fields are being
                // filled from the project; without a project, nothing is stored.
                if (_sesion.Proyecto is null || _refrescandoWWd) return;
                _sesion.Proyecto.FijarW(UI.EntradaNumerica.Parsear(TXTB_W.Text));
                // The text is rewritten from the stored W, not from the parsed input, so it shows
                // whatever FijarW kept, formatted with two decimals.
                TXTB_W.Text = UI.EntradaNumerica.Formatear(_sesion.Proyecto.W, "0.00");
                MarcarCambioYProgramarGuardado();
            });
            AlConfirmarCampo(TXTB_WD, () =>
            {
                if (_sesion.Proyecto is null || _refrescandoWWd) return;
                _sesion.Proyecto.WD = UI.EntradaNumerica.Parsear(TXTB_WD.Text);
                // The single WD value is copied to both the port and starboard WD fields.
                _sesion.Proyecto.WdBabor = _sesion.Proyecto.WD;
                _sesion.Proyecto.WdEstribor = _sesion.Proyecto.WD;
                TXTB_WD.Text = UI.EntradaNumerica.Formatear(_sesion.Proyecto.WD, "0.00");
                MarcarCambioYProgramarGuardado();
            });
            // LOA and LCF share one confirmation path, keyed by the name that is passed to
            // Medidas.Get and Set.
            AlConfirmarCampo(_txtLoa, () => ConfirmarMedidaPrincipal(_txtLoa, "LOA"));
            AlConfirmarCampo(_txtLcf, () => ConfirmarMedidaPrincipal(_txtLcf, "LCF"));
        }

        /// <summary>
        /// Confirma LOA o LCF de la casilla de Resultados: persiste en las Medidas del
        /// proyecto, normaliza el texto y, si cambió algún valor, actualiza el rango del
        /// PD y el aviso de fuera de rango (LOA condiciona el PD).
        /// </summary>
        private void ConfirmarMedidaPrincipal(TextBox campo, string nombre)
        {
            if (_sesion.Proyecto is null) return;
            Medidas medidas = _sesion.Proyecto.Medidas;
            // The previous value is formatted the same way as the confirmed text, so an unchanged
            // entry compares equal as a string. A stored 10.5 gives "10.50", and typing "10.50"
            // returns without saving.
            string anterior = UI.EntradaNumerica.Formatear(medidas.Get(nombre), "0.00");

            // Text that fails FormatoValido is replaced by the previous value, and nothing is
            // stored.
            if (!UI.EntradaNumerica.FormatoValido(campo.Text, 2, 2))
            {
                campo.Text = anterior;
                return;
            }
            if (campo.Text == anterior) return;

            medidas.Set(nombre, UI.EntradaNumerica.Parsear(campo.Text));
            campo.Text = UI.EntradaNumerica.Formatear(medidas.Get(nombre), "0.00");
            // Only LOA affects the PD range, so an LCF change skips the range and out-of-range
            // refresh.
            if (nombre == "LOA")
            {
                ActualizarRangoPD();
                RefrescarEstadoFueraDeRango();
            }
            MarcarCambioYProgramarGuardado();
        }

        /// <summary>
        /// Exporta el proyecto actual a un fichero .DXT.
        /// </summary>
        private void ExportarDxtCompleto()
        {
            if (_sesion.Proyecto is null)
            {
                MessageBox.Show(Textos.PrimeroCreaProyecto,
                    Textos.TitExportarDxt,
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // Confirmar cualquier edición pendiente en VentanaVelas antes de exportar.
            if (_ventanaVelas is not null && !_ventanaVelas.IsDisposed)
                _ventanaVelas.ConfirmarEdicionActual();

            // The file name is the sail number without underscores, so "ABC_12" gives "ABC12.dxt";
            // a null or empty number falls back to the boat name.
            string nVela = _sesion.Proyecto.NumeroVela?.Replace("_", "") ?? "";
            using var sfd = new SaveFileDialog
            {
                Filter = FiltroDxt,
                FileName = string.IsNullOrEmpty(nVela)
                    ? _sesion.Proyecto.NombreBarco + ".dxt" : nVela + ".dxt"
            };
            if (sfd.ShowDialog() != DialogResult.OK) return;

            // Export errors are reported in a message box and not rethrown.
            try
            {
                ExportadorDXT.Generar(_sesion.Proyecto, sfd.FileName);
                MessageBox.Show(DxtExportado, Textos.TitExportarDxt,
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ErrorExportar(ex.Message), Textos.TitError,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void ExportarPDF()
        {
            // Without a project, this returns silently, whereas the DXT export shows a message.
            if (_sesion.Proyecto is null) return;

            using var sfd = new SaveFileDialog
            {
                Filter = FiltroPdf,
                FileName = $"{_sesion.Proyecto.NombreBarco}_{_sesion.Proyecto.NumeroVela}_{Textos.SufijoInforme}.pdf"
            };
            if (sfd.ShowDialog() != DialogResult.OK) return;

            // La gráfica se exporta con todas las series opacas y a escala 1:1.
            MostrarTodasOpacas();
            // The DPI-based scale factor is saved and forced to 1.0, so the 1600x1000 bitmap is
            // rendered without screen scaling; the finally block restores it even if rendering
            // throws.
            double escalaOriginal = formsPlot1.Plot.ScaleFactor;
            formsPlot1.Plot.ScaleFactor = 1.0;
            byte[] grafica;
            try
            {
                grafica = formsPlot1.Plot.GetImageBytes(1600, 1000, ScottPlot.ImageFormat.Bmp);
            }
            finally
            {
                formsPlot1.Plot.ScaleFactor = escalaOriginal;
            }
            // Redrawing from the project puts back the active-series highlighting that
            // MostrarTodasOpacas removed for the capture.
            RefrescarGrafica();

            // Only the PDF generation is inside this try, so a failure while capturing the image
            // is not caught here.
            try
            {
                ExportadorPDF.Generar(sfd.FileName, _sesion.Proyecto, grafica);
                MessageBox.Show(PdfExportado, Textos.TitExportarPdf,
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ErrorExportar(ex.Message), Textos.TitError,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        // ========== Escala de la gráfica ==========

        private int RangoGrados => _sesion.Proyecto?.EscalaGrados ?? 5;

        private void ConfigurarGraficaEstilo()
        {
            var plot = formsPlot1.Plot;
            // The scale factor is set from Escalado.Dpi before any styling.
            AjustarEscalaGrafica(Escalado.Dpi);

            plot.FigureBackground.Color = ScottPlot.Color.FromHex("#FFFFFF");
            plot.DataBackground.Color = ScottPlot.Color.FromHex("#FAFAFA");
            plot.Axes.Left.Label.Text = Textos.EjeAngulo;
            plot.Axes.Bottom.Label.Text = Textos.EjeTiempo;
            plot.Axes.Left.Label.FontSize = 14;
            plot.Axes.Left.Label.Bold = true;
            plot.Axes.Bottom.Label.FontSize = 14;
            plot.Axes.Bottom.Label.Bold = true;

            // The labels start at ±4.5, which is 0.9 of the default 5-degree range;
            // AplicarEscalaGrafica, called at the end, moves them to ±0.9 of the project's range.
            // Positive angles are starboard and negative angles are port.
            _txtEstribor = plot.Add.Text(Textos.Estribor, 1.0, 4.5);
            _txtEstribor.LabelFontColor = ScottPlot.Color.FromHex("#388E3C");
            _txtEstribor.LabelFontSize = 12;
            _txtEstribor.LabelBold = true;
            _txtBabor = plot.Add.Text(Textos.Babor, 1.0, -4.5);
            _txtBabor.LabelFontColor = ScottPlot.Color.FromHex("#D32F2F");
            _txtBabor.LabelFontSize = 12;
            _txtBabor.LabelBold = true;

            var axisColor = ScottPlot.Color.FromHex("#333333");
            plot.Axes.Left.FrameLineStyle.Color = axisColor;
            plot.Axes.Bottom.FrameLineStyle.Color = axisColor;
            plot.Axes.Right.FrameLineStyle.Color = axisColor;
            plot.Axes.Top.FrameLineStyle.Color = axisColor;

            plot.Grid.MajorLineColor = ScottPlot.Color.FromHex("#C8C8C8");
            plot.Grid.MinorLineColor = ScottPlot.Color.FromHex("#ECECEC");

            // A 2-pixel black line at 0 degrees separates the starboard and port halves.
            var hLine = plot.Add.HorizontalLine(0, 2, null, default);
            hLine.Color = ScottPlot.Color.FromHex("#000000");
            hLine.LineWidth = 2;

            // Mouse input is disabled, so the user cannot pan or zoom away from the limits that
            // AplicarEscalaGrafica sets.
            formsPlot1.UserInputProcessor.Disable();
            AplicarEscalaGrafica();
        }

        /// <summary>Ajusta el zoom de la gráfica al factor de escalado del DPI.</summary>
        private void AjustarEscalaGrafica(int dpi)
        {
            // 96 DPI maps to a factor of 1.0, and 144 DPI gives 1.5.
            formsPlot1.Plot.ScaleFactor = dpi / 96.0;
        }

        /// <summary>Aplica la escala activa a los ejes de la gráfica.</summary>
        private void AplicarEscalaGrafica()
        {
            var plot = formsPlot1.Plot;
            int rango = RangoGrados;
            // Up to 5 degrees, ticks fall on every degree. Up to 15, they fall every fifth of the
            // range by integer division, so 10 gives 2, 12 gives 2 and 15 gives 3. Above 15, they
            // fall every 5 degrees, so 30 and 45 both give 5.
            int paso = rango <= 5 ? 1 : rango <= 15 ? rango / 5 : 5;

            var ticksAngulo = new ScottPlot.TickGenerators.NumericManual();
            // Ticks run from -rango to +rango inclusive; with rango 10 and paso 2, that is eleven
            // labels: -10, -8, ..., 10.
            for (int a = -rango; a <= rango; a += paso)
                ticksAngulo.AddMajor(a, a.ToString());
            plot.Axes.Left.TickGenerator = ticksAngulo;

            // The series length is rounded to whole seconds. A labelled major tick goes every 5 s
            // from 0, and every other whole second gets an unlabelled minor tick; for 20 s, the
            // majors are 0, 5, 10, 15 and 20, with minors in between.
            int segundos = (int)Math.Round(SEGUNDOS_SERIE);
            var ticksTiempo = new ScottPlot.TickGenerators.NumericManual();
            for (int s = 0; s <= segundos; s += 5)
                ticksTiempo.AddMajor(s, s.ToString());
            for (int s = 0; s <= segundos; s++)
                if (s % 5 != 0)
                    ticksTiempo.AddMinor(s);
            plot.Axes.Bottom.TickGenerator = ticksTiempo;

            // The text labels are created in ConfigurarGraficaEstilo; if they do not exist yet,
            // moving them is skipped.
            if (_txtEstribor is not null)
                _txtEstribor.Location = new ScottPlot.Coordinates(1.0, rango * 0.9);
            if (_txtBabor is not null)
                _txtBabor.Location = new ScottPlot.Coordinates(1.0, -rango * 0.9);

            // X spans one full series from 0 to SEGUNDOS_SERIE, and Y is symmetric, so the zero
            // line stays centred.
            plot.Axes.SetLimits(0, SEGUNDOS_SERIE, -rango, rango);
            formsPlot1.Refresh();
        }

        /// <summary>Submenú "Escala" bajo Medición, con x5 por defecto.</summary>
        private void ConstruirMenuEscala()
        {
            _menuEscala = new ToolStripMenuItem(Textos.MenuEscala);
            // Each item's Tag holds its degree value, which MostrarEscala reads back. Because
            // foreach gives each iteration its own grados, each lambda passes its own value.
            foreach (int grados in new[] { 5, 10, 15, 30, 45 })
            {
                var item = new ToolStripMenuItem($"x{grados}") { Tag = grados };
                item.Click += (_, _) => CambiarEscala(grados);
                _menuEscala.DropDownItems.Add(item);
            }
            medicionToolStripMenuItem.DropDownItems.Add(_menuEscala);
            MostrarEscala();
        }

        /// <summary>Marca el item del submenú que corresponde a la escala activa.</summary>
        private void MostrarEscala()
        {
            if (_menuEscala is null) return;
            foreach (ToolStripMenuItem item in _menuEscala.DropDownItems)
                item.Checked = (int)item.Tag! == RangoGrados;
        }

        /// <summary>Cambia la escala de la gráfica y persiste la selección del barco.</summary>
        private void CambiarEscala(int grados)
        {
            // Choosing the current scale, or having no project, changes nothing and schedules no
            // save.
            if (_sesion.Proyecto is null || _sesion.Proyecto.EscalaGrados == grados)
                return;
            _sesion.Proyecto.EscalaGrados = grados;
            MostrarEscala();
            // Se apaga el marco de fuera de rango; se reevalúa tras actualizar el rango del PD.
            _ultimoFuera = false;
            _grafica?.MarcoFueraDeRango(false);
            // The axes are rebuilt first; then the PD range and out-of-range state are recomputed
            // for the new scale, and finally the change is marked for autosave.
            AplicarEscalaGrafica();
            ActualizarRangoPD();
            RefrescarEstadoFueraDeRango();
            MarcarCambioYProgramarGuardado();
        }
        /// <summary>
        /// Al pasar a Tangones retira de la gráfica las series cero, que solo
        /// se muestran con Botavara.
        /// </summary>
        private void OcultarSeriesDelMetodoContrario(bool esBotavara)
        {
            if (_grafica is null) return;
            if (!esBotavara)
            {
                // Zero series are numbered 1 to 4 on each side, so eight series are removed.
                // refrescar: false defers drawing to the caller. With Botavara, nothing is removed
                // here, and RefrescarGrafica adds them back.
                for (int i = 1; i <= 4; i++)
                {
                    _grafica.BorrarSerie(SerieId.BaborCero(i), refrescar: false);
                    _grafica.BorrarSerie(SerieId.EstriborCero(i), refrescar: false);
                }
            }
        }

        /// <summary>
        /// Recrea las series de la gráfica a partir del proyecto.
        /// </summary>
        private void RefrescarGrafica()
        {
            if (_sesion.Proyecto is null || _grafica is null) return;
            string? activaId = _sesion.Proyecto.SerieActivaId;
            bool esBotavara = botavaraStripMenuItem1.Checked;
            // When no series is active, every series is highlighted and, unless paused, gets an
            // explicit 1f opacity. When one is active, only that series is highlighted, and null
            // is passed for the opacity.
            bool puedeSeleccionar = activaId is null;
            foreach (Serie serie in _sesion.Proyecto.Series.Values)
            {
                // Series without samples are not drawn.
                if (serie.Muestras.Count == 0)
                    continue;
                // Under Tangones, zero series are skipped, so they are not recreated after
                // OcultarSeriesDelMetodoContrario removed them.
                if (!esBotavara && EsSerieCero(serie.Id))
                    continue;
                bool destacando = puedeSeleccionar || serie.Id == activaId;
                // Paused series are drawn capped and never get the explicit 1f opacity.
                bool capeado = serie.Estado == EstadoSerie.Pausada;
                _grafica.CrearOActualizarSerie(serie, FiltroActivo, destacando,
                    capeado, puedeSeleccionar && !capeado ? 1f : null);
            }
            _grafica.Refrescar();
        }

        /// <summary>
        /// Restaura todas las series a estado no-destacado (opacidad plena).
        /// </summary>
        private void MostrarTodasOpacas()
        {
            if (_sesion.Proyecto is null || _grafica is null) return;
            // Nothing changes while measuring or paused, so the highlighting of the series in
            // progress is kept; an export made then captures the chart as it is.
            if (_estadoUI == EstadoUI.Midiendo || _estadoUI == EstadoUI.Pausada) return;
            // Las series cero solo se muestran con Botavara.
            bool esBotavara = botavaraStripMenuItem1.Checked;
            foreach (var serie in _sesion.Proyecto.Series.Values)
            {
                if (serie.Muestras.Count == 0) continue;
                if (!esBotavara && EsSerieCero(serie.Id)) continue;
                // Every series is drawn highlighted, not capped, and at opacity 1.0.
                _grafica.CrearOActualizarSerie(serie, FiltroActivo, true, false, 1.0f);
            }
            _grafica.Refrescar();
        }
    }
}
