/*
 * Shows a project's analysis results in one read-only grid and keeps them current while the form
 * is open. On load, and on each later activation, it captures a snapshot of the project. If the
 * snapshot and the UI language match the last run, it does nothing. Otherwise it cancels the
 * running calculation and computes the new snapshot on the thread pool. It then returns to the UI
 * thread, where a generation counter drops stale results. The grid holds three kinds of rows, told
 * apart by the type of their Tag: side headers, series, and notes. Sizing and custom painting both
 * rely on that Tag type.
 */
using System.ComponentModel;
using System.Drawing.Drawing2D;
using WinFormsApp1.Calculos;
using WinFormsApp1.Modelos;
using WinFormsApp1.Servicios;

namespace WinFormsApp1.UI
{
    public class FormAnalisis : FormularioBase
    {
        private readonly Proyecto _proyecto;
        /// <summary>
        /// The four fonts are owned by the form and disposed in Dispose after the base controls are
        /// torn down.
        /// </summary>
        private readonly Font FUENTE_BASE = new("Segoe UI", 10);
        private readonly Font FUENTE_LBL  = new("Segoe UI", 10, FontStyle.Bold);
        private readonly Font _fuenteAnalisis = new("Consolas", 10.5f);
        private readonly Font _fuenteNota = new("Segoe UI", 9f);
        /// <summary>
        /// Snapshot of the last calculation that was started, used to skip identical
        /// recalculations. It is reset to null on failure so the next activation retries even with
        /// unchanged data.
        /// </summary>
        private InstantaneaAnalisisAngulo? _ultimaCopia;
        private string _estadoInforme = "";
        /// <summary>
        /// Language in effect for the last calculation. A language change forces a recalculation
        /// even when the snapshot is equivalent.
        /// </summary>
        private Idioma _idiomaInforme;
        /// <summary>
        /// Token source of the latest calculation. It is cancelled and disposed whenever a newer
        /// one replaces it, and again on Dispose.
        /// </summary>
        private CancellationTokenSource? _calculo;
        /// <summary>
        /// Incremented on every started calculation. Each calculation captures its own value, and
        /// results whose value no longer matches are discarded on the UI thread.
        /// </summary>
        private int _generacion;
        private GrillaAnalisis? _informe;
        /// <summary>
        /// Prevents AjustarGrilla from re-entering itself while it is still changing sizes and
        /// fonts.
        /// </summary>
        private bool _ajustandoGrilla;

        /// <summary>
        /// Exception from the most recent failed calculation. It is cleared whenever a new
        /// calculation starts.
        /// </summary>
        internal Exception? ErrorActualizacion { get; private set; }
        /// <summary>
        /// Task of the most recent calculation, so callers can await it. It stays completed until
        /// the first update starts.
        /// </summary>
        internal Task ActualizacionPendiente { get; private set; } = Task.CompletedTask;
        internal string EstadoInforme => _estadoInforme;

        /// <summary>
        /// Rows of the last successful result. While this is empty, a new calculation shows the
        /// status note instead of leaving old rows on screen.
        /// </summary>
        internal IReadOnlyList<FilaInformeAnalisis> Filas { get; private set; } = Array.Empty<FilaInformeAnalisis>();

        /// <summary>
        /// Only builds the UI and applies DPI scaling. No calculation starts until OnLoad.
        /// </summary>
        public FormAnalisis(Proyecto proyecto)
        {
            _proyecto = proyecto;
            Text = Servicios.Textos.AnalisisTitulo(proyecto.NombreBarco.ToUpperInvariant());
            Icon = Properties.Resources.icon;
            Font = FUENTE_BASE;
            BackColor = Color.FromArgb(244, 244, 244);
            ClientSize = new Size(1080, 800);
            MinimumSize = new Size(340, 280);
            FormBorderStyle = FormBorderStyle.Sizable;
            StartPosition = FormStartPosition.CenterParent;
            CerrarConEscape = true;
            ConstruirUI();
            Escalado.AplicarDpi(this);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            ActualizarDesdeProyecto();
        }

        protected override void OnActivated(EventArgs e)
        {
            // Las actualizaciones pueden llegar justo antes de Load; después de la primera
            // construcción la ventana se mantiene en memoria y se recalcula al volver a ella.
            if (Vista is not null)
                ActualizarDesdeProyecto();
            // The refresh is requested before the base activation handling runs.
            base.OnActivated(e);
        }

        /// <summary>
        /// Starts a background recalculation when the project or the language changed since the
        /// last run. An unchanged window that regains focus costs only one snapshot capture and one
        /// comparison.
        /// </summary>
        private void ActualizarDesdeProyecto()
        {
            // Activation can still arrive while the form is being disposed, and the grid must not
            // be touched then.
            if (IsDisposed || Disposing) return;
            var copia = InstantaneaAnalisisAngulo.Capturar(_proyecto);
            if (_ultimaCopia?.Equivale(copia) == true
                && _idiomaInforme == Servicios.Textos.Actual)
                return;

            _ultimaCopia = copia;
            _idiomaInforme = Servicios.Textos.Actual;
            // The previous source is cancelled before it is replaced, so its Task.Run and its UI
            // dispatch stop early, and it is disposed right after cancelling.
            _calculo?.Cancel();
            _calculo?.Dispose();
            _calculo = new CancellationTokenSource();
            // The local copy is what CalcularAsync compares against the field once the result is
            // ready.
            int generacion = ++_generacion;
            Text = Servicios.Textos.AnalisisTitulo(copia.Barco.ToUpperInvariant());
            _estadoInforme = Servicios.Textos.AnalisisCalculando;
            // Existing rows stay visible during recalculation; the new status text only appears
            // when the results are presented. Only the very first run, or a run after an error
            // with no rows yet, shows the status note immediately.
            if (Filas.Count == 0) PresentarEstado();
            ErrorActualizacion = null;
            // Not awaited. The task is stored so the UI event returns at once.
            ActualizacionPendiente = CalcularAsync(
                copia, generacion, _calculo.Token);
        }

        /// <summary>
        /// Runs the snapshot's calculation off the UI thread and applies the outcome on the UI
        /// thread. Cancellation is swallowed silently; any other failure becomes an error state.
        /// </summary>
        private async Task CalcularAsync(
            InstantaneaAnalisisAngulo copia, int generacion,
            CancellationToken cancelacion)
        {
            try
            {
                // No hay ninguna ventana de espera al abrir el informe: el cálculo ocurre
                // sobre una copia y no bloquea la ventana de datos ni esta interfaz.
                var resultados = await Task.Run(
                    () => copia.Calcular(cancelacion),
                    cancelacion).ConfigureAwait(false);
                // With ConfigureAwait(false) the code continues on a pool thread, so every change
                // to fields and controls goes through this dispatch.
                await DespachoInterfaz.EjecutarAsync(this, () =>
                {
                    // Si hubo otro cambio mientras se calculaba, no se presenta un resultado viejo.
                    if (generacion != _generacion) return;
                    // Series are mapped to display rows here, on the UI thread, so localized texts
                    // follow the current language.
                    Filas = resultados.Select(PresentarSerie).ToArray();
                    // The status line joins the filter state and a summary built from the total
                    // row count and the count of rows with at least one sample. For example, 6
                    // series of which 4 have samples yields AnalisisResumen(6, 4).
                    _estadoInforme = (copia.Filtrado ? Servicios.Textos.EstadoFiltro
                            : Servicios.Textos.DatosSinFiltrar)
                        + "  ·  " + Servicios.Textos.AnalisisResumen(
                            Filas.Count, Filas.Count(f => f.Valores.Muestras > 0));
                    PresentarFilas();
                }, cancelacion).ConfigureAwait(false);
            }
            catch (OperationCanceledException) { }
            catch (Exception ex)
            {
                // The error is also reported through the dispatcher and is ignored if a newer
                // calculation has started in the meantime.
                try
                {
                    await DespachoInterfaz.EjecutarAsync(this, () =>
                    {
                        if (generacion != _generacion) return;
                        // Forgetting the snapshot makes the next activation recalculate, even
                        // though the data is unchanged.
                        _ultimaCopia = null;
                        ErrorActualizacion = ex;
                        _estadoInforme = Servicios.Textos.AnalisisErrorActualizacion;
                        // Clears the grid and leaves only the error note. Filas itself keeps the
                        // previous results.
                        PresentarEstado();
                    }, cancelacion).ConfigureAwait(false);
                }
                catch (OperationCanceledException) { }
            }
        }

        /// <summary>
        /// A null Estribor marks the datum series: both its side and its name are "DATUM". true
        /// means starboard and false means port, using the localized header texts. PresentarFilas
        /// groups rows by this side text.
        /// </summary>
        private static FilaInformeAnalisis PresentarSerie(ResultadoSerieAnalisis serie)
        {
            string lado = serie.Estribor is null ? "DATUM"
                : serie.Estribor.Value ? Servicios.Textos.HdrEstribor
                : Servicios.Textos.HdrBabor;
            var nombreSerie = serie.Estribor is null ? "DATUM"
                : Servicios.Textos.NombreSerieAnalisis(lado, serie.Numero, serie.SinPeso);
            return new(serie.Id, nombreSerie, lado, serie.Valores);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Exchange takes the source and nulls the field in one step, so it is cancelled
                // and disposed once even if an update races with disposal.
                var calculo = Interlocked.Exchange(ref _calculo, null);
                calculo?.Cancel();
                calculo?.Dispose();
            }
            base.Dispose(disposing);

            // On the finalizer path, managed fonts are left alone.
            if (!disposing) return;
            FUENTE_BASE.Dispose();
            FUENTE_LBL.Dispose();
            _fuenteAnalisis.Dispose();
            _fuenteNota.Dispose();
        }

        /// <summary>
        /// Non-null after construction, because ConstruirUI runs in the constructor.
        /// </summary>
        internal DataGridView Informe => _informe!;

        // ── Construcción ───────────────────────────────────────────
        private void ConstruirUI()
        {
            // Builds the grid once. Its content is filled later by PresentarFilas or
            // PresentarEstado.
            var contenido = new Panel { Dock = DockStyle.Fill, Padding = new Padding(12) };
            // Paired with ResumeLayout(false) at the end, so child layout is not recalculated
            // while the grid is being configured.
            contenido.SuspendLayout();

            // Datos y explicación en una misma grilla: planilla sobria y legible.
            _informe = new GrillaAnalisis
            {
                Name = "informeAnalisisAngulo",
                Dock = DockStyle.Fill,
                BackgroundColor = Color.White,
                BorderStyle = BorderStyle.None,
                ReadOnly = true,
                RowHeadersVisible = false,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                AllowUserToResizeRows = false,
                AllowUserToOrderColumns = false,
                AllowUserToResizeColumns = false,
                MultiSelect = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect,
                ScrollBars = ScrollBars.Vertical,
                AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.None,
                ColumnHeadersHeightSizeMode =
                    DataGridViewColumnHeadersHeightSizeMode.DisableResizing,
                CellBorderStyle = DataGridViewCellBorderStyle.SingleHorizontal,
                GridColor = Color.FromArgb(232, 232, 232),
                ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.None,
                EnableHeadersVisualStyles = false, Margin = Padding.Empty,
                ClipboardCopyMode = DataGridViewClipboardCopyMode.EnableAlwaysIncludeHeaderText,
            };
            _informe.DefaultCellStyle = new DataGridViewCellStyle
            {
                BackColor = Color.White, ForeColor = Color.FromArgb(50, 50, 50),
                SelectionBackColor = Color.FromArgb(224, 224, 224),
                SelectionForeColor = Color.FromArgb(40, 40, 40),
                WrapMode = DataGridViewTriState.True,
                Alignment = DataGridViewContentAlignment.MiddleCenter,
            };
            _informe.AlternatingRowsDefaultCellStyle.BackColor = Color.FromArgb(248, 248, 248);
            _informe.ColumnHeadersDefaultCellStyle = new DataGridViewCellStyle
            {
                BackColor = Color.FromArgb(232, 232, 232),
                ForeColor = Color.FromArgb(70, 70, 70),
                Alignment = DataGridViewContentAlignment.MiddleCenter,
                SelectionBackColor = Color.FromArgb(232, 232, 232),
                SelectionForeColor = Color.FromArgb(40, 40, 40),
                WrapMode = DataGridViewTriState.True,
            };
            // La calidad se pinta en su propia columna, al centro, con un cuadro de color
            // y la letra R/B/M en el color de acento.
            string[] nombresColumna = { "Serie", "Media", "MinMax", "Error", "Calidad" };
            // Later code addresses columns by position: 0 is the series name (left-aligned, own
            // font), and 4 is the quality column that PintarCalidad paints itself. Both arrays
            // must keep this order.
            string[] titulos = {
                Servicios.Textos.HdrSerie, Servicios.Textos.HdrMediaAnguloCompacta,
                Servicios.Textos.HdrMinMax, Servicios.Textos.HdrErrorAnguloCompacto,
                Servicios.Textos.HdrCalidadAngulo };
            for (int i = 0; i < nombresColumna.Length; i++)
            {
                // MinimumWidth 5 matches the 5-pixel floor that AjustarGrilla applies to computed
                // widths.
                _informe.Columns.Add(new DataGridViewTextBoxColumn
                {
                    Name = nombresColumna[i],
                    HeaderText = titulos[i],
                    SortMode = DataGridViewColumnSortMode.NotSortable,
                    MinimumWidth = 5
                });
            }
            _informe.Columns[0].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            // Column widths are percentages of the grid's client width, so they are recomputed
            // whenever the grid is resized.
            _informe.SizeChanged += (_, _) => AjustarGrilla();
            _informe.CellPainting += PintarCalidad;
            _informe.RowPostPaint += PintarNota;

            contenido.Controls.Add(_informe);
            Controls.Add(contenido);
            contenido.ResumeLayout(false);
        }

        /// <summary>
        /// Rebuilds every row from Filas. Each side gets a header row (Tag string), each series
        /// gets a row (Tag FilaInformeAnalisis), and the status and explanation notes follow (Tag
        /// NotaInforme). The previous selection and scroll position are kept.
        /// </summary>
        private void PresentarFilas()
        {
            // Se vuelve a la fila que estaba marcada (por id), si esa serie sigue
            // existiendo. Y el scroll queda donde estaba.
            string? seleccion = (_informe!.CurrentRow?.Tag as FilaInformeAnalisis)?.Id;
            int scroll = _informe.FirstDisplayedScrollingRowIndex;

            _informe.SuspendLayout();
            try
            {
                // Row heights are set by hand in AjustarGrilla, which measures notes that span the
                // whole row width.
                _informe.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.None;
                _informe.Rows.Clear();
                string? lado = null;
                foreach (var fila in Filas)
                {
                    // A header is added whenever the side differs from the previous row, so
                    // grouping depends on the order of Filas. For example, Estribor, Estribor,
                    // Babor produces two headers.
                    if (lado != fila.Lado)
                    {
                        lado = fila.Lado;
                        int encabezado = _informe.Rows.Add(lado, "", "", "", "");
                        _informe.Rows[encabezado].Tag = lado;
                    }
                    var v = fila.Valores;
                    // The minimum and maximum appear as "[min - max]" with three decimals. The
                    // error appears as "± e (p %)" with a two-decimal percentage, or with the
                    // undefined-percentage text when there is no percentage. A missing value shows
                    // as a dash.
                    int indice = _informe.Rows.Add(
                        fila.Nombre,
                        FmtAnalisis(v.Media),
                        v.Minimo is null ? "—" : $"[{FmtAnalisis(v.Minimo)} - {FmtAnalisis(v.Maximo)}]",
                        v.Error is null ? "—" : $"± {FmtAnalisis(v.Error)} " +
                            $"({(v.PorcentajeError is not null ? Fmt(v.PorcentajeError) + " %" : Servicios.Textos.PorcentajeNoDefinido)})",
                        Codigo(v.Calidad));
                    var row = _informe.Rows[indice];
                    row.Tag = fila;
                    // The tooltip separates zero samples, fewer than 4 samples, and "n = count"
                    // for 4 or more.
                    row.Cells[0].ToolTipText = fila.Lado + ": " + fila.Nombre + " · "
                        + (v.Muestras == 0 ? Servicios.Textos.AnalisisSinMuestras
                            : v.Muestras < 4 ? Servicios.Textos.AnalisisPocasMuestras
                            : $"n = {v.Muestras}");
                    row.Cells[4].ToolTipText = NombreCalidad(v.Calidad);
                }
                // The status note is the only note drawn in the bold summary font.
                AgregarNota(_estadoInforme, true);
                AgregarNota(Servicios.Textos.AnalisisExplicacion);
                AgregarNota(Servicios.Textos.AnalisisCriterios);
                AjustarGrilla();
            }
            finally { _informe.ResumeLayout(true); }

            _informe.ClearSelection();
            // When a series was selected, the row carrying the same id becomes current again if
            // that series still exists.
            var aConservar = _informe.Rows.Cast<DataGridViewRow>()
                .FirstOrDefault(r => (r.Tag as FilaInformeAnalisis)?.Id == seleccion);
            if (aConservar is not null)
                _informe.CurrentCell = aConservar.Cells[0];
            // The old scroll index is restored only if it still falls inside the new row count.
            if (scroll >= 0 && scroll < _informe.RowCount)
                _informe.FirstDisplayedScrollingRowIndex = scroll;
        }

        /// <summary>
        /// The text is also stored in the first cell, but PintarCalidad suppresses cell content for
        /// note rows, and PintarNota draws the text across the full row width.
        /// </summary>
        private void AgregarNota(string texto, bool resumen = false)
        {
            int indice = _informe!.Rows.Add(texto, "", "", "", "");
            _informe.Rows[indice].Tag = new NotaInforme(texto, resumen);
        }

        /// <summary>
        /// Replaces all rows with the single status note. It does nothing before the grid exists.
        /// </summary>
        private void PresentarEstado()
        {
            if (_informe is null) return;
            _informe.Rows.Clear();
            AgregarNota(_estadoInforme, true);
            AjustarGrilla();
        }

        protected override void AlCambiarEscala() => AjustarGrilla();

        /// <summary>
        /// Recomputes fonts, padding, header height, column widths and row heights from the current
        /// scale. It is skipped during re-entry, while the base form is preparing its layout, or
        /// while Vista is applying a style.
        /// </summary>
        private void AjustarGrilla()
        {
            // Uses Vista's 14-point styled version of a font when Vista exists, otherwise the font
            // itself.
            Font Fuente(Font fuente) => Vista?.FuenteEstilo(fuente, 14f) ?? fuente;

            if (_informe is null || _ajustandoGrilla || PreparandoDiseno
                || Vista?.Aplicando == true)
                return;
            _ajustandoGrilla = true;
            try
            {
                _informe.DefaultCellStyle.Font =
                    Vista?.FuenteEstilo(_fuenteAnalisis, 15f) ?? _fuenteAnalisis;
                _informe.ColumnHeadersDefaultCellStyle.Font = Fuente(FUENTE_LBL);
                _informe.Columns[0].DefaultCellStyle.Font = Fuente(FUENTE_BASE);
                // Padding is 10 px through Escalado.Px, with at least 1 horizontally and at least
                // 2 vertically at half the horizontal value. If Px returns 15, the padding becomes
                // 15, 7, 15, 7.
                int relleno = Math.Max(1, Escalado.Px(this, 10));
                _informe.DefaultCellStyle.Padding = new Padding(
                    relleno, Math.Max(2, relleno / 2), relleno, Math.Max(2, relleno / 2));
                // Leaves room for two wrapped header lines plus 4 px, and never less than the
                // scaled 54 px.
                _informe.ColumnHeadersHeight = Math.Max(
                    _informe.ColumnHeadersDefaultCellStyle.Font.Height * 2 + 4,
                    Escalado.Px(this, 54));
                // The vertical scroll bar's width is always subtracted. It comes from the grid's
                // own VScrollBar control, or from the system value if no such control exists.
                int scroll = _informe.Controls.OfType<VScrollBar>().Select(b => b.Width)
                    .DefaultIfEmpty(SystemInformation.VerticalScrollBarWidth).Max();
                int disponible = Math.Max(25, _informe.ClientSize.Width - scroll - 2);
                int restante = disponible;
                // The shares add up to 1.00. The last column takes whatever is left, which absorbs
                // the rounding. With 999 px, the first four get 209, 129, 249 and 279, and the
                // last gets 133.
                ReadOnlySpan<double> porcentajes = [0.21, 0.13, 0.25, 0.28, 0.13];
                for (int i = 0; i < 5; i++)
                {
                    // The remainder can fall below 5 on very narrow grids; the width assignment
                    // below clamps it.
                    int ancho = i == 4 ? restante
                        : Math.Max(5, (int)Math.Floor(disponible * porcentajes[i]));
                    _informe.Columns[i].Width = Math.Max(5, ancho);
                    restante -= ancho;
                }

                foreach (DataGridViewRow row in _informe.Rows)
                {
                    if (row.Tag is NotaInforme nota)
                    {
                        var fuenteNota = Vista?.FuenteEstilo(
                            nota.Resumen ? FUENTE_LBL : _fuenteNota, 12f) ?? FUENTE_BASE;
                        // Notes are measured against the full available width minus the padding,
                        // because PintarNota draws them across every column.
                        int alturaTexto = TextRenderer.MeasureText(nota.Texto, fuenteNota,
                            new Size(Math.Max(1, disponible - relleno * 2), int.MaxValue),
                            TextFormatFlags.WordBreak | TextFormatFlags.NoPadding).Height;
                        row.Height = Math.Max(row.MinimumHeight, alturaTexto + relleno * 2);
                        // Note rows stay white even when selected.
                        row.DefaultCellStyle.BackColor = Color.White;
                        row.DefaultCellStyle.SelectionBackColor = Color.White;
                        continue;
                    }

                    // Side headers use a 42 px minimum and series rows 46 px, both scaled and
                    // never below 12.
                    row.MinimumHeight = Math.Max(12,
                        Escalado.Px(this, row.Tag is string ? 42 : 46));
                    if (row.Tag is string)
                    {
                        row.DefaultCellStyle.Font = Fuente(FUENTE_LBL);
                        row.DefaultCellStyle.BackColor = Color.FromArgb(223, 223, 223);
                        row.DefaultCellStyle.ForeColor = Color.FromArgb(50, 50, 50);
                        row.DefaultCellStyle.SelectionBackColor =
                            row.DefaultCellStyle.BackColor;
                        row.DefaultCellStyle.SelectionForeColor =
                            row.DefaultCellStyle.ForeColor;
                    }
                    // The preferred height covers all wrapped cells, so a long series name or
                    // value grows its row past the minimum.
                    row.Height = Math.Max(row.MinimumHeight,
                        row.GetPreferredHeight(row.Index, DataGridViewAutoSizeRowMode.AllCellsExceptHeader, true));
                }
            }
            finally { _ajustandoGrilla = false; }
        }

        // La calidad se pinta como un cuadro de color dentro de su celda, con la inicial
        // (R/B/M) centrada en el color de acento.
        private void PintarCalidad(object? sender, DataGridViewCellPaintingEventArgs e)
        {
            // In note rows only the unselected background is painted, for every column, so the
            // text in the first cell never appears and the selection does not show.
            if (e.RowIndex >= 0
                && _informe!.Rows[e.RowIndex].Tag is NotaInforme)
            {
                e.PaintBackground(e.ClipBounds, false);
                e.Handled = true;
                return;
            }
            // Only the quality cell of series rows is custom painted. Every other cell uses the
            // default painting.
            if (e.RowIndex < 0 || e.ColumnIndex != 4
                || _informe!.Rows[e.RowIndex].Tag is not FilaInformeAnalisis fila) return;
            // Passing true paints the selection background, so the badge sits on the highlighted
            // row.
            e.PaintBackground(e.ClipBounds, true);
            var calidad = fila.Valores.Calidad;
            Color fondo = calidad switch
            {
                CalidadAngulo.Bueno => Color.FromArgb(219, 242, 229),
                CalidadAngulo.Regular => Color.FromArgb(255, 239, 204),
                CalidadAngulo.Malo => Color.FromArgb(252, 224, 224),
                _ => Color.FromArgb(237, 237, 237)
            };
            Color trazo = calidad switch
            {
                CalidadAngulo.Bueno => Color.FromArgb(25, 112, 69),
                CalidadAngulo.Regular => Color.FromArgb(140, 92, 14),
                CalidadAngulo.Malo => Color.FromArgb(162, 47, 52),
                _ => Color.FromArgb(120, 120, 120)
            };
            int margen = Math.Max(2, Escalado.Px(this, 7));
            // The badge is a square of the scaled 32 px, at least 18, shrunk to fit inside the
            // cell after margins. In a 100×46 cell with a 7 px margin it is min(86, 32, 32) = 32.
            int tamano = Math.Max(2, Math.Min(e.CellBounds.Width - margen * 2,
                Math.Min(e.CellBounds.Height - margen * 2,
                    Math.Max(18, Escalado.Px(this, 32)))));
            var insignia = new Rectangle(
                e.CellBounds.Left + (e.CellBounds.Width - tamano) / 2,
                e.CellBounds.Top + (e.CellBounds.Height - tamano) / 2, tamano, tamano);
            // If the cell is too small to hold a badge, only the background painted above remains.
            if (insignia.Width <= 2 || insignia.Height <= 2) { e.Handled = true; return; }
            using var brush = new SolidBrush(fondo);
            e.Graphics.FillRectangle(brush, insignia);
            string letra = Codigo(calidad);
            var fuenteCalidad = Vista?.FuenteEstilo(FUENTE_LBL, 14f) ?? FUENTE_LBL;
            TextRenderer.DrawText(e.Graphics, letra, fuenteCalidad,
                insignia, trazo,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter
                | TextFormatFlags.SingleLine);
            e.Handled = true;
        }

        /// <summary>
        /// Draws a note's text after the row is painted. The text spans the summed column widths,
        /// matching the width AjustarGrilla used to measure its height.
        /// </summary>
        private void PintarNota(object? sender, DataGridViewRowPostPaintEventArgs e)
        {
            if (_informe!.Rows[e.RowIndex].Tag is not NotaInforme nota) return;
            int margen = Math.Max(2, Escalado.Px(this, 10));
            int ancho = _informe.Columns.Cast<DataGridViewColumn>().Sum(c => c.Width);
            var area = new Rectangle(e.RowBounds.Left + margen, e.RowBounds.Top + margen,
                Math.Max(1, ancho - margen * 2), Math.Max(1, e.RowBounds.Height - margen * 2));
            var fuente = Vista?.FuenteEstilo(nota.Resumen ? FUENTE_LBL : _fuenteNota, 12f) ?? FUENTE_BASE;
            TextRenderer.DrawText(e.Graphics, nota.Texto, fuente,
                area, Color.FromArgb(85, 85, 85),
                TextFormatFlags.Left | TextFormatFlags.Top | TextFormatFlags.WordBreak
                | TextFormatFlags.NoPadding);
        }

        /// <summary>
        /// Letter shown in the quality cell and badge. Regular always uses a literal "R", and any
        /// other value gets a dash.
        /// </summary>
        private static string Codigo(CalidadAngulo c) => c switch
        {
            CalidadAngulo.Bueno => Servicios.Textos.CalidadBuenoAbreviada,
            CalidadAngulo.Regular => "R",
            CalidadAngulo.Malo => Servicios.Textos.CalidadMaloAbreviada,
            _ => "—"
        };

        /// <summary>
        /// Full quality name used in the tooltip. A value without a grade falls back to the
        /// no-samples text.
        /// </summary>
        private static string NombreCalidad(CalidadAngulo c) => c switch
        {
            CalidadAngulo.Bueno => Servicios.Textos.CalidadBueno,
            CalidadAngulo.Regular => Servicios.Textos.CalidadRegular,
            CalidadAngulo.Malo => Servicios.Textos.CalidadMalo,
            _ => Servicios.Textos.AnalisisSinMuestras
        };

        /// <summary>
        /// Angle values use three decimals; the percentage uses two.
        /// </summary>
        private static string FmtAnalisis(double? v) =>
            EntradaNumerica.Formatear(v, "0.000", "—");
        private static string Fmt(double? v) => EntradaNumerica.Formatear(v, "0.00", "—");

        /// <summary>
        /// Resumen selects the bold font for measuring and drawing the note.
        /// </summary>
        private sealed record NotaInforme(string Texto, bool Resumen);

        /// <summary>
        /// DoubleBuffered is protected on Control, so a subclass is needed to enable it and reduce
        /// flicker from the custom cell and row painting.
        /// </summary>
        private sealed class GrillaAnalisis : DataGridView
        {
            internal GrillaAnalisis() => DoubleBuffered = true;
        }
    }
}
