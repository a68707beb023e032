/*
 * Builds the main window when it loads and keeps the side panel, splitter and toolbar in
 * proportion afterwards. Form1_Load adds the extra toolbar button and menus, styles the numeric
 * boxes and rebuilds the W/WD/LOA/LCF grid. It then sets the SinProyecto state, translates the
 * designer texts and wires the side panel, and opens a start-up file last if one was given.
 * AjustarPanelLateral runs on every layout pass of tableLayoutPanel1 and uses
 * _ajustandoPanelLateral to stop itself from running again while it is still working.
 * AplicarProporcionAlSplitter sets _ajustandoSplitterPorCodigo so that the resize and
 * splitter-moved handlers ignore the change it makes itself. Picking a language saves it and moves
 * the check mark, but does not re-translate any control.
 */
using WinFormsApp1.Calculos;
using WinFormsApp1.Modelos;
using WinFormsApp1.Servicios;
using WinFormsApp1.UI;

namespace WinFormsApp1;

public partial class Form1
{
    /// <summary>
    /// A click on the plot clears the active series. Nothing happens if no project is open, if no
    /// series is active, or while a measurement is running or paused.
    /// </summary>
    private void FormsPlot1_MouseDown(object? sender, MouseEventArgs e)
    {
        if (_sesion.Proyecto == null) return;
        if (_estadoUI == EstadoUI.Midiendo || _estadoUI == EstadoUI.Pausada) return;
        if (_sesion.Proyecto.SerieActivaId == null) return;

        _sesion.Proyecto.SerieActivaId = null;
        // _cambiandoSeleccion is true only while DesmarcarTodo runs, so any code that reads it can
        // tell the unchecking came from here and not from the user.
        _cambiandoSeleccion = true;
        DesmarcarTodo(PANEL_SERIES);
        _cambiandoSeleccion = false;
        // The UI state is applied again and the plot is redrawn so that controls and the chart
        // reflect that no series is active.
        AplicarEstadoUI(_estadoUI);
        RefrescarGrafica();
    }

    /// <summary>
    /// Copies localized strings from Textos onto controls created by the designer. Form1_Load calls
    /// it after AplicarEstadoUI, so these texts are the last ones written.
    /// </summary>
    private void TraducirControlesDesigner()
    {
        // MenusPrincipales
        archivoToolStripMenuItem.Text = Textos.MenuArchivo;
        medicionToolStripMenuItem.Text = Textos.MenuMedicion;
        metodoToolStripMenuItem.Text = Textos.MenuMetodo;
        nuevoToolStripMenuItem.Text = Textos.MenuNuevo;
        abrirToolStripMenuItem.Text = Textos.MenuAbrir;
        guardarToolStripMenuItem.Text = Textos.MenuGuardar;
        TS_GUARDARCOMO.Text = Textos.MenuGuardarComo;
        TS_PDF.Text = Textos.MenuExportarPdf;
        botavaraStripMenuItem1.Text = Textos.MenuBotavara;
        tangonesToolStripMenuItem.Text = Textos.MenuTangones;

        // Botones del toolbar
        BTN_MEDICION.Text = Textos.BtnMedidas; BTN_MEDICION.ToolTipText = Textos.BtnMedidas;
        BTN_RESULT.Text = Textos.BtnResultados; BTN_RESULT.ToolTipText = Textos.BtnResultados;

        // Títulos de groupbox
        groupBox1.Text = Textos.GrpDatosMedicion;
        groupBox2.Text = Textos.GrpResultados;
        GROUPBOX_SERIES.Text = Textos.GrpSeries;

        // Cabeceras + texto de los RadioButton de la tabla (17.2)
        LBL_DATOS_B.Text = Textos.HdrBabor;
        LBL_DATOS_E.Text = Textos.HdrEstribor;

        // Both arrays hold four buttons in order, so index i gets the label for button number i +
        // 1; for example, BABOR_3 gets BotonBabor(3).
        RadioButton[] bordas = { BABOR_1, BABOR_2, BABOR_3, BABOR_4 };
        RadioButton[] bandas = { ESTRIBOR_1, ESTRIBOR_2, ESTRIBOR_3, ESTRIBOR_4 };
        for (int i = 0; i < 4; i++)
        {
            bordas[i].Text = Textos.BotonBabor(i + 1);
            bandas[i].Text = Textos.BotonEstribor(i + 1);
        }
    }

    /// <summary>
    /// Menú "Idioma" alineado a la derecha, con una opción por idioma y la del idioma
    /// actual marcada.
    /// </summary>
    private void ConstruirMenuIdioma()
    {
        // Right alignment places the language menu at the far end of menuStrip1. Each option
        // starts checked or unchecked from Textos.Actual when it is built.
        var menuIdioma = new ToolStripMenuItem(Textos.MenuIdioma)
        {
            Alignment = ToolStripItemAlignment.Right
        };
        var mEs = new ToolStripMenuItem("Español") { Checked = Textos.Actual == Idioma.Español };
        var mEn = new ToolStripMenuItem("English") { Checked = Textos.Actual == Idioma.English };
        mEs.Click += (_, _) => AplicarIdioma(Idioma.Español);
        mEn.Click += (_, _) => AplicarIdioma(Idioma.English);
        menuIdioma.DropDownItems.Add(mEs);
        menuIdioma.DropDownItems.Add(mEn);
        menuStrip1.Items.Add(menuIdioma);
    }

    /// <summary>
    /// Guarda el idioma elegido, mueve la marca del menú y avisa de que se aplica al reiniciar.
    /// </summary>
    private void AplicarIdioma(Idioma idioma)
    {
        // Choosing the language already in use does nothing: nothing is saved and no message is
        // shown.
        if (Textos.Actual == idioma) return;
        Textos.Guardar(idioma);
        string elegido = idioma == Idioma.Español ? "Español" : "English";
        // The options are found again by searching every top-level drop-down for items captioned
        // exactly "Español" or "English". This works only while those captions match the literals
        // in ConstruirMenuIdioma.
        foreach (ToolStripMenuItem opcion in menuStrip1.Items.OfType<ToolStripMenuItem>()
                     .SelectMany(m => m.DropDownItems.OfType<ToolStripMenuItem>())
                     .Where(o => o.Text is "Español" or "English"))
            opcion.Checked = opcion.Text == elegido;
        MessageBox.Show(Textos.CambioIdioma, Textos.MenuIdioma, MessageBoxButtons.OK, MessageBoxIcon.Information);
    }

    /// <summary>
    /// All setup runs inside one try block. If a step throws, the error is written to stderr and
    /// shown in a message box, and every step after it is skipped.
    /// </summary>
    private void Form1_Load(object sender, EventArgs e)
    {
        try
        {
            // 15.2: Botón de datos del barco en el toolbar
            _btnDatosBarco = new ToolStripButton
            {
                DisplayStyle = ToolStripItemDisplayStyle.Image,
                Image = Properties.Resources.Info_icon,
                BackgroundImageLayout = ImageLayout.Zoom,
                ToolTipText = Textos.TooltipDatosBarco,
                AutoSize = false,
                BackColor = SystemColors.Control,
                Margin = new Padding(3),
                Size = new Size(36, 36)
            };
            _btnDatosBarco.Click += (_, _) => AbrirDatosBarco();
            // Inserting at index 0 puts the ship-data button ahead of the toolbar buttons created
            // by the designer.
            toolStrip1.Items.Insert(0, _btnDatosBarco);

            // 15.2: Menú exportar DXT
            var menuExportarDxt = new ToolStripMenuItem(Textos.MenuExportarDxt);
            menuExportarDxt.Click += (_, _) => ExportarDxtCompleto();
            archivoToolStripMenuItem.DropDownItems.Add(menuExportarDxt);

            // Menú de velas
            _menuVelas = new ToolStripMenuItem(Textos.MenuVelas) { Enabled = false };
            _menuVelas.Click += (_, _) => AbrirVentanaVelas();
            menuStrip1.Items.Add(_menuVelas);

            // Menú de análisis
            _menuAnalisis = new ToolStripMenuItem(Textos.MenuAnalisis)
            {
                Name = "menuAnalisis",
                Enabled = false
            };
            _menuAnalisis.Click += (_, _) => AbrirVentanaAnalisis();
            menuStrip1.Items.Add(_menuAnalisis);

            ConstruirMenuEscala();

            _menuFiltro = new ToolStripMenuItem(Textos.MenuFiltro) { ToolTipText = Textos.TooltipFiltro };
            _menuFiltro.Click += (_, _) => AlternarFiltro();
            medicionToolStripMenuItem.DropDownItems.Add(_menuFiltro);
            // Without ShowItemToolTips on the drop-down, the ToolTipText of the filter item would
            // not be displayed.
            medicionToolStripMenuItem.DropDown.ShowItemToolTips = true;

            ConstruirMenuIdioma();

            ConfigurarGraficaEstilo();
            // Toolbar items were laid out for 96 DPI and are scaled to the current Escalado.Dpi
            // before the chart manager is created.
            EscalarItemsToolbar(96, Escalado.Dpi);

            _grafica = new GestorGrafica(formsPlot1);
            formsPlot1.MouseDown += FormsPlot1_MouseDown;

            GenerarBotonesCero();

            // 17.3: línea separadora discreta entre el menú y el toolbar.
            toolStrip1.Paint += (_, ev) =>
            {
                using Pen lapiz = new(Color.FromArgb(200, 200, 200), 1f);
                ev.Graphics.DrawLine(lapiz, 0, 0, toolStrip1.Width, 0);
            };
            var separador = new Panel { Height = 1, Dock = DockStyle.Top, BackColor = Color.FromArgb(200, 200, 200) };
            Controls.Add(separador);
            separador.BringToFront();

            LBL_NAME.Text = "—";
            LBL_SIGNO.Text = "";
            LBL_ANG.Text = Textos.AnguloVacio;
            // The series length is shown with at least two digits; for example, 5 becomes "05s".
            LBL_TIME.Text = $"{SEGUNDOS_SERIE:00}s";

            // W and WD take up to 3 integer digits and 2 decimals, so 123.45 fills the
            // six-character MaxLength exactly.
            foreach (var tb in new[] { TXTB_W, TXTB_WD })
            {
                tb.Multiline = false;
                tb.Font = Escalado.Fuente(tb, _fuenteDatosMedicion);
                tb.MinimumSize = new Size(0, tb.PreferredHeight);
                tb.PlaceholderText = "000.00";
                tb.TextAlign = HorizontalAlignment.Center;
                tb.MaxLength = 6; // 3 enteros, punto decimal y dos decimales.
                EntradaNumerica.LimitarDigitos(tb, 3, 2);
            }
            // LOA and LCF take 2 integer digits and 2 decimals; for example, 12.34 uses all five
            // characters.
            foreach (var tb in new TextBoxConPlaceholder[] { _txtLoa, _txtLcf })
            {
                tb.Font = Escalado.Fuente(tb, _fuenteDatosMedicion);
                tb.PlaceholderText = "00.00";
                tb.TextAlign = HorizontalAlignment.Center;
                tb.MaxLength = 5; // 2 enteros, punto decimal y dos decimales.
                EntradaNumerica.LimitarDigitos(tb, 2, 2);
            }

            // The W/WD grid is rebuilt after fonts and sizes are set, because the height it
            // computes comes from the controls' preferred sizes.
            AjustarLayoutCamposWWd();

            // The eight PD boxes and the range box are read-only outputs. With no docking and no
            // anchoring, each keeps its preferred size and sits centred in its table cell.
            foreach (var pd in new[] { TXTB_PD1B, TXTB_PD2B, TXTB_PD3B, TXTB_PD4B, TXTB_PD1E, TXTB_PD2E, TXTB_PD3E, TXTB_PD4E, TXTB_RNG_PD })
            {
                ConfigurarTextBoxSoloLectura(pd);
                pd.Font = Escalado.Fuente(pd, _fuenteConsolas9);
                pd.Margin = new Padding(1);
                pd.TextAlign = HorizontalAlignment.Center;
                pd.Multiline = false;
                pd.Dock = DockStyle.None;
                pd.Anchor = AnchorStyles.None;
            }
            EstilizarTablaResultados();
            ActualizarRangoPD();

            AplicarEstadoUI(EstadoUI.SinProyecto);
            ActualizarTituloVentana();
            TraducirControlesDesigner();
            ConfigurarPanelLateral();

            // The start-up project opens only after every control, menu and layout rule is in
            // place.
            if (_rutaInicial != null)
                AbrirProyectoDesdeRuta(_rutaInicial);
        }
        catch (Exception ex)
        {
            Console.Error.WriteLine(ex);
            MessageBox.Show(ex.ToString(), "Error en Form1_Load");
        }
    }

    /// <summary>
    /// Rebuilds tableLayoutPanel3 as a 2×2 grid: W and WD go in the left column, LOA and LCF in the
    /// right. Layout is suspended while the grid is rebuilt and resumed in finally, so it resumes
    /// even if building the grid throws.
    /// </summary>
    private void AjustarLayoutCamposWWd()
    {
        tableLayoutPanel3.SuspendLayout();
        try
        {
            tableLayoutPanel3.Controls.Clear();
            tableLayoutPanel3.ColumnStyles.Clear();
            tableLayoutPanel3.RowStyles.Clear();

            tableLayoutPanel3.ColumnCount = 2;
            tableLayoutPanel3.RowCount = 2;

            tableLayoutPanel3.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            tableLayoutPanel3.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            tableLayoutPanel3.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            tableLayoutPanel3.RowStyles.Add(new RowStyle(SizeType.AutoSize));

            tableLayoutPanel3.Controls.Add(EmbellecerCampoNumerico(TXTB_W, LBL_W, "W", LBL_KG), 0, 0);
            tableLayoutPanel3.Controls.Add(EmbellecerCampoNumerico(TXTB_WD, LBL_WD, "WD", LBL_M), 0, 1);
            // LOA and LCF have no designer label or unit label, so each gets a new empty label and
            // a new metres label.
            tableLayoutPanel3.Controls.Add(EmbellecerCampoNumerico(_txtLoa, new Label(), "LOA", new Label { Text = Textos.UnidadMetros }), 1, 0);
            tableLayoutPanel3.Controls.Add(EmbellecerCampoNumerico(_txtLcf, new Label(), "LCF", new Label { Text = Textos.UnidadMetros }), 1, 1);
        }
        finally
        {
            tableLayoutPanel3.ResumeLayout(performLayout: true);
        }

        // Row 0 of tableLayoutPanel2 is given the minimum height the rebuilt fields need.
        tableLayoutPanel2.RowStyles[0].Height = CalcularAlturaMinimaCamposWWd();
    }

    private int CalcularAlturaMinimaCamposWWd()
    {
        // The height is the grid's preferred height at its current width plus the caption font
        // height, padding and margin of groupBox1.
        int alturaBasePx = tableLayoutPanel3.GetPreferredSize(new Size(tableLayoutPanel3.Width, 0)).Height
            + groupBox1.Font.Height + groupBox1.Padding.Vertical + groupBox1.Margin.Vertical;

        // La altura de referencia se guarda sin escalar y se multiplica por el factor actual.
        double factorDpi = Escalado.Factor(this);
        // The reference is measured again only when there is no Vista, no stored value yet, or the
        // factor is 1. Otherwise the stored value is reused: 120 px measured at factor 1 is
        // returned as 180 px at factor 1.5, with no new measurement.
        if (Vista == null || !_altoCamposReferencia.HasValue
            || Math.Abs(factorDpi - 1.0) < 0.0001)
            _altoCamposReferencia = alturaBasePx / factorDpi;

        return (int)Math.Round(_altoCamposReferencia.Value * factorDpi);
    }

    /// <summary>
    /// The user cannot drag the splitter, and both minimum sizes are zero. Row 0 of
    /// tableLayoutPanel1 gets an absolute height that AjustarPanelLateral sets, and row 1 takes the
    /// rest.
    /// </summary>
    private void ConfigurarPanelLateral()
    {
        main_split.IsSplitterFixed = true;
        main_split.Panel1MinSize = main_split.Panel2MinSize = 0;

        foreach (Control c in new Control[] { groupBox1, groupBox2, GROUPBOX_SERIES, tableLayoutPanel2 })
            c.Margin = new Padding(Escalado.Px(this, 3));
        groupBox1.Padding = new Padding(Escalado.Px(this, 3));

        tableLayoutPanel1.Dock = DockStyle.Fill;
        tableLayoutPanel1.MinimumSize = Size.Empty;
        tableLayoutPanel1.RowStyles[0].SizeType = SizeType.Absolute;
        tableLayoutPanel1.RowStyles[1].SizeType = SizeType.Percent;
        tableLayoutPanel1.RowStyles[1].Height = 100F;

        // The height rules are computed again on every layout pass of the side panel, and once
        // now.
        tableLayoutPanel1.Layout += (_, _) => AjustarPanelLateral();
        AjustarPanelLateral();
    }

    private void AjustarPanelLateral()
    {
        // Setting RowStyles heights triggers another layout, and therefore another call. The flag
        // blocks that repeat call, and the method also returns while the design is being prepared,
        // while the view is applying changes, or once the panel is disposed.
        if (_ajustandoPanelLateral || PreparandoDiseno || Vista?.Aplicando == true ||
            tableLayoutPanel1.IsDisposed) return;

        _ajustandoPanelLateral = true;
        try
        {
            int alturaMinimaCampos = CalcularAlturaMinimaCamposWWd();

            int alturaIzquierda = 0;
            int anchoEtiquetas = Escalado.Unidades(this, 44);
            // Rows whose style height is 0 count as hidden and are skipped. Each visible row is as
            // tall as its tallest cell, plus margin and 3 scaled units. Column 0 becomes as wide
            // as its widest label, but never narrower than 44 scaled units.
            for (int fila = 0; fila < tableLayoutPanel4.RowCount; fila++)
            {
                var celdas = tableLayoutPanel4.Controls.Cast<Control>()
                    .Where(c => tableLayoutPanel4.GetRow(c) == fila && tableLayoutPanel4.RowStyles[fila].Height > 0)
                    .ToArray();
                if (celdas.Length == 0) continue;
                int altura = celdas.Max(c => ((c as TextBox)?.PreferredHeight ?? c.Font.Height)
                    + c.Margin.Vertical + Escalado.Unidades(this, 3));
                alturaIzquierda += altura;
                if (fila == 0) tableLayoutPanel4.RowStyles[0].Height = altura;
                anchoEtiquetas = Math.Max(anchoEtiquetas,
                    celdas.Where(c => tableLayoutPanel4.GetColumn(c) == 0)
                        .Select(c => TextRenderer.MeasureText(c.Text, c.Font).Width + c.Margin.Horizontal)
                        .DefaultIfEmpty()
                        .Max());
            }
            tableLayoutPanel4.ColumnStyles[0].Width = anchoEtiquetas;
            tableLayoutPanel4.MinimumSize = new Size(0, alturaIzquierda);

            int alturaResultados = alturaIzquierda + groupBox2.Font.Height
                + groupBox2.Padding.Vertical + groupBox2.Margin.Vertical;

            int alturaWWdMinima = alturaMinimaCampos + alturaResultados
                + tableLayoutPanel2.Margin.Vertical;

            // The series height is the number of distinct visible rows times the tallest button.
            // The group's caption, padding and margin and the height of panel3 are added to that.
            RadioButton[] botonesSerieVisibles = PANEL_SERIES.Controls.OfType<RadioButton>()
                .Where(b => PANEL_SERIES.RowStyles[PANEL_SERIES.GetRow(b)].Height > 0).ToArray();
            int alturaSeries = botonesSerieVisibles.Select(PANEL_SERIES.GetRow).Distinct().Count()
                    * botonesSerieVisibles.Select(b => b.GetPreferredSize(Size.Empty).Height + b.Margin.Vertical).DefaultIfEmpty().Max()
                + GROUPBOX_SERIES.Font.Height + GROUPBOX_SERIES.Padding.Vertical + GROUPBOX_SERIES.Margin.Vertical
                + panel3.Height;

            int alturaPanelLateral = Math.Max(0, tableLayoutPanel1.ClientSize.Height);
            int maximoIzquierda = Math.Max(0, alturaPanelLateral - alturaSeries);
            // The lower bound is capped at the upper bound so that Math.Clamp never receives min >
            // max, which would throw. For example, with a panel of 800 and series of 300, the
            // maximum is 500; a proportional 400 is raised to a minimum of 450.
            int alturaIzquierdaObjetivo = Math.Clamp(
                (int)Math.Round(alturaPanelLateral * PROPORCION_DATOS_LATERALES),
                Math.Min(alturaWWdMinima, maximoIzquierda), maximoIzquierda);
            // Heights are written only when they change by more than half a pixel, so that an
            // unchanged value does not set off another layout pass.
            if (Math.Abs(tableLayoutPanel1.RowStyles[0].Height - alturaIzquierdaObjetivo) > 0.5)
                tableLayoutPanel1.RowStyles[0].Height = alturaIzquierdaObjetivo;

            int alturaIzquierdaDisponible = Math.Max(0, alturaIzquierdaObjetivo - tableLayoutPanel2.Margin.Vertical);
            int maximoWWd = alturaIzquierdaDisponible - alturaResultados;
            // The field height follows PROPORCION_CAMPOS_WWD but never drops below what the fields
            // need. When the results leave less room than that minimum, the upper bound is raised
            // to the minimum and the results are squeezed instead.
            int alturaWWdObjetivo = Math.Clamp(
                (int)Math.Round(alturaIzquierdaDisponible * PROPORCION_CAMPOS_WWD),
                alturaMinimaCampos, Math.Max(alturaMinimaCampos, maximoWWd));
            if (Math.Abs(tableLayoutPanel2.RowStyles[0].Height - alturaWWdObjetivo) > 0.5)
                tableLayoutPanel2.RowStyles[0].Height = alturaWWdObjetivo;
        }
        finally
        {
            _ajustandoPanelLateral = false;
        }
    }

    // 19.3: Handler para ajustar escala DPI-aware
    protected override void AlCambiarEscala()
    {
        AplicarProporcionAlSplitter();
        // The plot scale is 144 times the DPI factor; for example, factor 1.25 gives 180.
        AjustarEscalaGrafica((int)Math.Round(Escalado.Factor(this) * 144));

        AjustarPanelLateral();
        formsPlot1.Refresh();
    }

    private void RestablecerProporcionSplitter(object? sender, EventArgs e) =>
        AplicarProporcionAlSplitter();

    /// <summary>
    /// Sets the splitter to PROPORCION_SPLIT_INICIAL of the width, clamped between the panel
    /// minimums. For example, a width of 1000 at 0.3 gives 300. The method returns early if the
    /// width is zero or the allowed range is empty.
    /// </summary>
    private void AplicarProporcionAlSplitter()
    {
        if (main_split.Width <= 0) return;

        int objetivo = (int)Math.Round(main_split.ClientSize.Width * PROPORCION_SPLIT_INICIAL);
        int minimo = main_split.Panel1MinSize;
        int maximo = main_split.Width - main_split.Panel2MinSize;
        if (maximo < minimo) return;

        objetivo = Math.Clamp(objetivo, minimo, maximo);
        // While the flag is set, the resize and splitter-moved handlers ignore the events that
        // this assignment raises.
        _ajustandoSplitterPorCodigo = true;
        try
        {
            main_split.SplitterDistance = objetivo;
        }
        catch (InvalidOperationException)
        {
            // WinForms puede rechazar distancias intermedias durante el layout de partición.
        }
        finally
        {
            _ajustandoSplitterPorCodigo = false;
        }
    }

    private void SplitContainer1_Resize(object? sender, EventArgs e)
    {
        // Nothing is adjusted before the form has been shown. After that, every resize puts the
        // splitter back at its proportion.
        if (!_formularioYaMostrado || _ajustandoSplitterPorCodigo) return;
        AplicarProporcionAlSplitter();
    }
    private void SplitContainer1_SplitterMoved(object? sender, SplitterEventArgs e)
    {
        // Any splitter move not made by this code is snapped back to the proportional position.
        if (_ajustandoSplitterPorCodigo || !_formularioYaMostrado || main_split.Width <= 0) return;
        AplicarProporcionAlSplitter();
    }

    private void ConfigurarTextBoxSoloLectura(TextBox tb)
    {
        tb.ReadOnly = true;
        tb.TabStop = false;
        tb.Cursor = Cursors.Arrow;
        // Ctrl+C sobre caja sin selección = copiar contenido completo.
        // El evento KeyDown se dispara en el control enfocado, por eso
        // hace falta interceptarlo en cada TextBox: solo una caja vacía cede el foco.
        tb.GotFocus += (s, e) =>
        {
            // Only an empty box passes focus on to its parent; a box that holds text keeps focus
            // so that its text can be copied.
            if (tb.TextLength == 0)
                tb.Parent?.Focus();
        };

        tb.KeyDown += (s, e) =>
        {
            // Ctrl+C copies the selection if there is one, otherwise the whole text. An empty box
            // copies nothing, but the key is still marked handled.
            if (e.Control && e.KeyCode == Keys.C)
            {
                try
                {
                    if (tb.SelectionLength > 0)
                        Clipboard.SetText(tb.SelectedText);
                    else if (tb.Text.Length > 0)
                        Clipboard.SetText(tb.Text);
                }
                catch (System.Runtime.InteropServices.ExternalException) { }
                e.Handled = true;
            }
        };
    }

    private void RefrescarWWdDesdeProyecto()
    {
        if (_sesion.Proyecto == null) return;

        // _refrescandoWWd is true only while the boxes are being refilled, and finally clears it
        // even if refilling throws.
        _refrescandoWWd = true;
        try
        {
            // W becomes the project's mean W and WD becomes the mean from CalculadoraResultados.
            // Both are stored in the project before the boxes show them.
            double? wd = CalculadoraResultados.Wd(_sesion.Proyecto).media;
            _sesion.Proyecto.W = _sesion.Proyecto.MediaW();
            _sesion.Proyecto.WD = wd;

            TXTB_W.Text = EntradaNumerica.Formatear(_sesion.Proyecto.W, "0.00");
            TXTB_WD.Text = EntradaNumerica.Formatear(wd, "0.00");
            _txtLoa.Text = EntradaNumerica.Formatear(_sesion.Proyecto.Medidas.Get("LOA"), "0.00");
            _txtLcf.Text = EntradaNumerica.Formatear(_sesion.Proyecto.Medidas.Get("LCF"), "0.00");
            ActualizarRangoPD();
            RefrescarEstadoFueraDeRango();
        }
        finally
        {
            _refrescandoWWd = false;
        }
    }

    private void EscalarItemsToolbar(int dpiOrigen, int dpiDestino)
    {
        // factor is the ratio of target DPI to design DPI; for example, 144 / 96 gives 1.5.
        float factor = (float)dpiDestino / dpiOrigen;
        Size Esc(Size s) => new((int)(s.Width * factor), (int)(s.Height * factor));
        Padding EscP(Padding p) => new((int)(p.Left * factor), (int)(p.Top * factor),
                                       (int)(p.Right * factor), (int)(p.Bottom * factor));

        // Scaling is skipped when the factor is within 1% of 1.
        if (Math.Abs(factor - 1f) < 0.01f) return;

        // Images use a 20-pixel base with integer division, so 144 DPI gives 30×30.
        toolStrip1.ImageScalingSize = new Size(20 * dpiDestino / 96, 20 * dpiDestino / 96);
        foreach (ToolStripItem item in toolStrip1.Items)
        {
            // Separators are left as they are. Items that size themselves keep their size and only
            // get scaled margins; the scaled values are cut down to whole pixels.
            if (item is ToolStripSeparator) continue;
            if (!item.AutoSize) item.Size = Esc(item.Size);
            item.Margin = EscP(item.Margin);
        }
    }
}
