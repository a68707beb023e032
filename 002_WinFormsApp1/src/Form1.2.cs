/*
 * Lays out and paints the results grid and the series selector buttons of the main form, and keeps
 * both in step with the project's series and the chosen measuring method. ActualizarTextBoxMedia
 * writes each series mean into its cell and records out-of-range cells in _celdasFueraDeRango,
 * which tableLayoutPanel4_CellPaint reads to draw a highlight. The method menu and the
 * radio-button handler share the _cambiandoSeleccion flag, so that selection changes made by code
 * skip the handler's logic. The zero-series buttons are created at run time, kept in _botonesCero,
 * and shown only for the Botavara method. The window style is also altered, and the maximized
 * bounds are computed from the screen's working area at the current DPI.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using WinFormsApp1.Calculos;
using WinFormsApp1.Servicios;
using WinFormsApp1.UI;

namespace WinFormsApp1
{
    public partial class Form1 : UI.FormularioBase
    {
        /// <summary>
        /// Builds the grid as a header row, then rows 1 to 4 for the series means, then summary
        /// rows from 5 down. Column 0 has a fixed scaled width and the other two split what is
        /// left. Every non-header row gets the same percent weight, so they share the free height
        /// equally.
        /// </summary>
        private void EstilizarTablaResultados()
        {
            tableLayoutPanel4.SuspendLayout();
            try
            {
                groupBox2.Padding = new Padding(Escalado.Unidades(this, 8), Escalado.Unidades(this, 4), Escalado.Unidades(this, 8), Escalado.Unidades(this, 4));
                tableLayoutPanel4.BackColor = Color.White;
                tableLayoutPanel4.Margin = Padding.Empty;
                tableLayoutPanel4.CellBorderStyle = TableLayoutPanelCellBorderStyle.None;
                tableLayoutPanel4.ColumnStyles[0] = new ColumnStyle(SizeType.Absolute, Escalado.Unidades(this, 44));
                tableLayoutPanel4.ColumnStyles[1] = new ColumnStyle(SizeType.Percent, 50F);
                tableLayoutPanel4.ColumnStyles[2] = new ColumnStyle(SizeType.Percent, 50F);
                tableLayoutPanel4.RowStyles[0] = new RowStyle(SizeType.Absolute, Escalado.Unidades(this, 22));
                for (int i = 1; i < tableLayoutPanel4.RowCount; i++)
                    tableLayoutPanel4.RowStyles[i] = new RowStyle(SizeType.Percent, 1F);
                // Reuses the range caption without any trailing colons.
                label7.Text = Textos.LblRango.TrimEnd(':');

                foreach (Control c in tableLayoutPanel4.Controls)
                {
                    int fila = tableLayoutPanel4.GetRow(c);
                    // Must match the colour rule in tableLayoutPanel4_CellPaint, or the gaps
                    // between controls would show a different shade.
                    Color fondo = fila == 0 ? COLOR_CABECERA_RESULTADOS : (fila >= 5 ? COLOR_RESUMEN_RESULTADOS : Color.White);
                    c.BackColor = fondo;

                    if (c is Label l)
                    {
                        l.AutoSize = false; l.Dock = DockStyle.Fill; l.Margin = Padding.Empty;
                        l.Font = Escalado.Fuente(l, _fuenteLabelCampo); l.ForeColor = Color.FromArgb(75, 85, 98);
                        l.TextAlign = ContentAlignment.MiddleCenter;
                    }
                    else if (c is TextBox t)
                    {
                        t.Font = Escalado.Fuente(t, fila >= 5 ? _fuenteConsolas9 : _fuenteConsolas10); t.Margin = new Padding(Escalado.Unidades(this, 6), 0, Escalado.Unidades(this, 6), 0);
                        t.Anchor = AnchorStyles.Left | AnchorStyles.Right;
                        t.Height = t.PreferredHeight;
                        t.ForeColor = Color.FromArgb(40, 47, 56);
                        // An empty box shows the same dash that FormatoGrados uses for a missing
                        // value.
                        if (t.TextLength == 0) t.Text = "—";
                    }
                }
            }
            finally
            {
                tableLayoutPanel4.ResumeLayout(true);
            }
            // The data-row font depends on the grid's height, so it is recomputed on every resize
            // and once now.
            tableLayoutPanel4.SizeChanged += (_, _) => AjustarFuenteTablaResultados();
            AjustarFuenteTablaResultados();
        }

        /// <summary>
        /// Counts the data rows that still have a height and divides the leftover client height
        /// among them. For example, a client height of 110 with a 22-pixel header and 4 rows gives
        /// 22 pixels per row. The smaller Consolas font is used only when Vista is null and a row
        /// is shorter than 20 scaled units. Only rows 1 to 4 change, because the summary rows keep
        /// the small font set in EstilizarTablaResultados.
        /// </summary>
        private void AjustarFuenteTablaResultados()
        {
            int filasDatos = tableLayoutPanel4.RowStyles.Cast<RowStyle>().Skip(1).Count(f => f.Height > 0);
            float altoFilaDatos = (tableLayoutPanel4.ClientSize.Height - tableLayoutPanel4.RowStyles[0].Height) / Math.Max(1, filasDatos);
            Font fuente = Vista == null && altoFilaDatos < Escalado.Unidades(this, 20) ? _fuenteConsolas9 : _fuenteConsolas10;
            foreach (TextBox t in tableLayoutPanel4.Controls.OfType<TextBox>())
            {
                int fila = tableLayoutPanel4.GetRow(t);
                if (fila >= 1 && fila <= 4 && t.Font != fuente) t.Font = Escalado.Fuente(t, fuente);
            }
        }


        /// <summary>
        /// Formats the value with two decimals and a degree sign. For example, 3.2 gives "3.20°",
        /// and null gives "—".
        /// </summary>
        private static string FormatoGrados(double? grados) => grados is null ? "—" : $"{EntradaNumerica.Formatear(grados, "0.00", "")}°";

        /// <summary>
        /// Shows the absolute value of the mean, so a mean of -3.2 reads "3.20°". Zero series and
        /// ids that have no textbox are ignored.
        /// </summary>
        private void ActualizarTextBoxMedia(Modelos.Serie s)
        {
            if (EsSerieCero(s.Id)) return;

            double? mostrada = s.Media is double m ? Math.Abs(m) : null;
            bool hayMedia = mostrada is not null;
            string txt = FormatoGrados(mostrada);
            TextBox? tb = (s.Id switch
            {
                "BABOR_1" => TXTB_PD1B, "BABOR_2" => TXTB_PD2B, "BABOR_3" => TXTB_PD3B, "BABOR_4" => TXTB_PD4B,
                "ESTRIBOR_1" => TXTB_PD1E, "ESTRIBOR_2" => TXTB_PD2E, "ESTRIBOR_3" => TXTB_PD3E, "ESTRIBOR_4" => TXTB_PD4E,
                _ => null
            });
            if (tb is not null)
            {
                tb.Text = txt;
                tb.ForeColor = hayMedia ? Color.Black : Color.Gray;


                TableLayoutPanelCellPosition pos = tableLayoutPanel4.GetPositionFromControl(tb);
                bool fuera = false;
                // The out-of-range test runs only when RangoGrados equals 5. It measures the gap
                // from the series' zero reference, taking 0 when there is none. For example, 3.20
                // against a reference of 1.00 gives 2.20, which is then compared with the range
                // bounds.
                if (hayMedia && RangoGrados == 5)
                {
                    double desvio = mostrada!.Value - MediaCeroParaSerie(s).GetValueOrDefault();
                    var (rMin, rMax) = RangoValidoGrados;
                    fuera = desvio < rMin || desvio > rMax;
                }
                // The set is keyed by grid cell, not by series id, because the paint handler only
                // knows cell coordinates.
                if (fuera)
                    _celdasFueraDeRango.Add((pos.Column, pos.Row));
                else
                    _celdasFueraDeRango.Remove((pos.Column, pos.Row));

                tb.BackColor = fuera ? COLOR_FUERA_RANGO : SystemColors.ButtonHighlight;
                // Asks the grid to repaint, so that CellPaint draws the new highlight state.
                tableLayoutPanel4.Invalidate();
            }
        }


        /// <summary>
        /// The reference also depends on whether the Tangones method is checked, which is why the
        /// method menu refreshes every cell after switching.
        /// </summary>
        private double? MediaCeroParaSerie(Modelos.Serie serie) => CalculadoraCeros.ReferenciaVisible(_sesion.Proyecto, serie, tangonesToolStripMenuItem.Checked);


        private void tableLayoutPanel4_CellPaint(object sender, TableLayoutCellPaintEventArgs e)
        {
            // Fills the whole cell first, so the row colours show around controls with margins.
            Color fondo = e.Row == 0 ? COLOR_CABECERA_RESULTADOS : (e.Row >= 5 ? COLOR_RESUMEN_RESULTADOS : Color.White);
            using SolidBrush brocha = new(fondo);
            e.Graphics!.FillRectangle(brocha, e.CellBounds);
            if (_celdasFueraDeRango.Contains((e.Column, e.Row)))
            {
                Rectangle r = e.CellBounds;
                // The highlight is inset by 3 scaled units. A cell that is smaller than twice the
                // margin would invert the rectangle, so the size check skips it.
                int margen = Escalado.Unidades(this, 3);
                r.Inflate(-margen, -margen);
                if (r.Width > 0 && r.Height > 0)
                {
                    using SolidBrush alerta = new(COLOR_FUERA_RANGO);
                    e.Graphics.FillRectangle(alerta, r);
                }
            }
            using Pen lineaBase = new(e.Row == 1 || e.Row == 5 ? Color.FromArgb(214, 220, 227) : Color.FromArgb(235, 238, 242), 1F);
            // A thin top rule is drawn only where the data rows begin (row 1) and where the
            // summary begins (row 5).
            if (e.Row == 1 || e.Row == 5) e.Graphics!.DrawLine(lineaBase, e.CellBounds.Left, e.CellBounds.Top, e.CellBounds.Right, e.CellBounds.Top);
        }

        /// <summary>
        /// Shows the valid range with one decimal, such as "-1.5 - 1.5", only under the same
        /// RangoGrados condition that enables the out-of-range check.
        /// </summary>
        private void ActualizarRangoPD()
        {
            var (rMin, rMax) = RangoValidoGrados;
            TXTB_RNG_PD.Text = RangoGrados == 5 ? $"{EntradaNumerica.Formatear(rMin, "0.0", "")} - {EntradaNumerica.Formatear(rMax, "0.0", "")}" : "—";

        }


        /// <summary>
        /// Re-runs the mean display for every non-zero series, so highlights follow a change of
        /// range or reference. Does nothing without a project.
        /// </summary>
        private void RefrescarEstadoFueraDeRango()
        {
            if (_sesion.Proyecto is null) return;
            foreach (Modelos.Serie s in _sesion.Proyecto.Series.Values)
                if (!EsSerieCero(s.Id)) ActualizarTextBoxMedia(s);
        }


        /// <summary>
        /// Looks only at the container's direct children, unlike ApagarOtros, which recurses.
        /// </summary>
        private void AsignarEventoExclusion(Control contenedor)
        {
            foreach (Control c in contenedor.Controls)
            {
                if (c is RadioButton rb)
                {
                    rb.CheckedChanged += GrupoSelector_CheckedChanged;
                    rb.FlatStyle = FlatStyle.Flat;
                    rb.FlatAppearance.BorderSize = 1;
                    rb.FlatAppearance.BorderColor = Color.DimGray;
                    rb.FlatAppearance.CheckedBackColor = ControlPaint.Dark(rb.BackColor);
                }
            }
        }

        private void MenuMetodo_Click(object sender, EventArgs e)
        {
            if (sender is not ToolStripMenuItem elegido) return;
            // The method cannot change while a measurement is running or paused, because that
            // would alter which series and references are in use.
            if (_estadoUI is EstadoUI.Midiendo or EstadoUI.Pausada)
            {
                MessageBox.Show(Textos.MedicionEnCurso, Textos.TitMedicionActiva, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            Control[] bloqueados = [main_split, tableLayoutPanel1, PANEL_SERIES];
            // Layout is suspended on the three containers to avoid repeated relayouts while rows
            // and buttons change, then resumed in reverse order.
            foreach (Control c in bloqueados) c.SuspendLayout();
            try
            {
                bool botavara = elegido == botavaraStripMenuItem1;
                botavaraStripMenuItem1.Checked = botavara;
                tangonesToolStripMenuItem.Checked = !botavara;
                // Runs after the menu checks are set, because MediaCeroParaSerie reads the
                // Tangones check.
                RefrescarEstadoFueraDeRango();
                MostrarBotonesCero(botavara);
                string metodo = botavara ? "Botavara" : "Tangones";
                // Saves only on a real change, so clicking the method already checked does not
                // mark the project as modified.
                if (_sesion.Proyecto is not null && _sesion.Proyecto.Metodo != metodo)
                {
                    _sesion.Proyecto.Metodo = metodo;
                    MarcarCambioYProgramarGuardado();
                }
                // The flag makes each handler call that DesmarcarTodo triggers stop after
                // restyling, instead of running the selection logic.
                _cambiandoSeleccion = true;
                DesmarcarTodo(PANEL_SERIES);
                _cambiandoSeleccion = false;
                if (_sesion.Proyecto is not null) _sesion.Proyecto.SerieActivaId = null;
                OcultarSeriesDelMetodoContrario(botavara);
                ActualizarRangoPD();
                if (_sesion.Proyecto is not null)
                    foreach (Modelos.Serie s in _sesion.Proyecto.Series.Values)
                        if (s.Muestras.Count > 0) ActualizarTextBoxMedia(s);
            }
            finally { for (int i = bloqueados.Length - 1; i >= 0; i--) bloqueados[i].ResumeLayout(true); }
            RefrescarGrafica();
        }

        /// <summary>
        /// Restyles first, so every button's look follows its checked state even when the rest is
        /// skipped. Setting Checked to false inside this handler raises it again, and the flag set
        /// around those writes makes that nested call return early.
        /// </summary>
        private void GrupoSelector_CheckedChanged(object? sender, EventArgs e)
        {
            if (sender is not RadioButton rb) return;
            rb.FlatAppearance.BorderSize = 1;
            if (rb.Checked)
            {
                rb.Font = Escalado.Fuente(rb, _fuenteRBNegrita);
                rb.ForeColor = Color.White;
            }
            else
            {
                rb.Font = Escalado.Fuente(rb, _fuenteRBNormal);
                rb.FlatAppearance.BorderColor = Color.DimGray;
                rb.ForeColor = Color.Black;
            }
            // While measuring, any check is undone without a message. This comes before the flag
            // test, so even changes made by code are undone.
            if (rb.Checked && _estadoUI == EstadoUI.Midiendo)
            {
                _cambiandoSeleccion = true;
                rb.Checked = false;
                _cambiandoSeleccion = false;
                return;
            }
            if (_cambiandoSeleccion) return;

            if (rb.Checked && _estadoUI == EstadoUI.Pausada)
            {
                MessageBox.Show(Textos.SeriePausadaMsg, Textos.TitSeriePausada, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                _cambiandoSeleccion = true;
                rb.Checked = false;
                _cambiandoSeleccion = false;
                return;
            }

            if (rb.Checked)
            {
                _cambiandoSeleccion = true;
                // Clears every other series button, including those inside nested containers, so
                // exactly one series stays selected.
                ApagarOtros(PANEL_SERIES, rb);
                _cambiandoSeleccion = false;
                if (_sesion.Proyecto is null) return;
                // The series id is taken from the button's Tag, or from its Name.
                _sesion.Proyecto.SerieActivaId = NombreSerieDesdeRadio(rb);
                RefrescarGrafica();
                AplicarEstadoUI(_estadoUI);
            }
        }


        private Modelos.Serie? SerieActiva() => _medicion.SerieActiva;
        /// <summary>
        /// Zero buttons store their id in Tag. Any button whose Tag is not a string falls back to
        /// its Name.
        /// </summary>
        private static string NombreSerieDesdeRadio(RadioButton rb) => rb.Tag as string ?? rb.Name;
        /// <summary>
        /// The eight fixed series map to designer buttons. Any other id is looked up among the
        /// generated zero buttons, and null is returned when none matches.
        /// </summary>
        private RadioButton? BotonDeSerie(string id) => id switch
        {
            "BABOR_1" => BABOR_1, "BABOR_2" => BABOR_2, "BABOR_3" => BABOR_3, "BABOR_4" => BABOR_4,
            "ESTRIBOR_1" => ESTRIBOR_1, "ESTRIBOR_2" => ESTRIBOR_2, "ESTRIBOR_3" => ESTRIBOR_3,
            "ESTRIBOR_4" => ESTRIBOR_4,
            _ => _botonesCero.GetValueOrDefault(id)
        };


        /// <summary>
        /// For example, "BABOR_0_2" is a zero series and "BABOR_2" is not.
        /// </summary>
        private static bool EsSerieCero(string id) => id.StartsWith("BABOR_0_") || id.StartsWith("ESTRIBOR_0_");

        private void ActualizarMarcaBoton(Modelos.Serie s)
        {
            RadioButton? rb = BotonDeSerie(s.Id);
            if (rb is null) return;


            rb.FlatAppearance.BorderColor = Color.DimGray;
            rb.FlatAppearance.BorderSize = 1;

            if (s.Muestras.Count > 0)
            {
                // The marker is added only once, so repeated updates do not stack bullets.
                if (!rb.Text.StartsWith("● ")) rb.Text = "● " + rb.Text;
            }
            else
            {
                rb.Text = rb.Text.Replace("● ", "");
            }
        }

        private static void ApagarOtros(Control contenedor, RadioButton exc)
        {
            foreach (Control c in contenedor.Controls)
            {
                if (c is RadioButton rb && rb != exc) rb.Checked = false;
                if (c.HasChildren) ApagarOtros(c, exc);
            }
        }

        private static void DesmarcarTodo(Control contenedor)
        {
            foreach (Control c in contenedor.Controls)
            {
                if (c is RadioButton rb) rb.Checked = false;
                if (c.HasChildren) DesmarcarTodo(c);
            }
        }


        /// <summary>
        /// Rebuilds PANEL_SERIES as 2 columns by 8 rows: port on the left, starboard on the right,
        /// zero buttons in rows 0 to 3 and series buttons in rows 4 to 7. Clearing the controls
        /// also removes the designer buttons, so they are added back into their new cells.
        /// </summary>
        private void GenerarBotonesCero()
        {
            Color babor0 = Color.FromArgb(0xF4, 0x43, 0x36), babor = Color.FromArgb(0xFF, 0x8A, 0x80);
            Color estrib0 = Color.FromArgb(0x00, 0xC8, 0x53), estrib = Color.FromArgb(0x69, 0xF0, 0xAE);
            RadioButton[] seriesBabor = { BABOR_1, BABOR_2, BABOR_3, BABOR_4 };
            RadioButton[] seriesEstrib = { ESTRIBOR_1, ESTRIBOR_2, ESTRIBOR_3, ESTRIBOR_4 };

            PANEL_SERIES.SuspendLayout();
            PANEL_SERIES.Controls.Clear();
            PANEL_SERIES.ColumnStyles.Clear();
            PANEL_SERIES.RowStyles.Clear();
            PANEL_SERIES.ColumnCount = 2;
            PANEL_SERIES.RowCount = 8;
            PANEL_SERIES.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            PANEL_SERIES.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            for (int i = 0; i < 8; i++) PANEL_SERIES.RowStyles.Add(new RowStyle(SizeType.Percent, 1F));

            // The dictionary is emptied first, so that a rebuild does not keep buttons from an
            // earlier layout.
            _botonesCero.Clear();
            for (int i = 1; i <= 4; i++)
            {
                RadioButton rbCeroBabor = CrearBotonCero($"BABOR_0_{i}", babor, Textos.BotonCero(i));
                RadioButton rbCeroEstrib = CrearBotonCero($"ESTRIBOR_0_{i}", estrib, Textos.BotonCero(i));
                _botonesCero[$"BABOR_0_{i}"] = rbCeroBabor;
                _botonesCero[$"ESTRIBOR_0_{i}"] = rbCeroEstrib;
                PANEL_SERIES.Controls.Add(rbCeroBabor, 0, i - 1);
                PANEL_SERIES.Controls.Add(rbCeroEstrib, 1, i - 1);
            }

            for (int j = 0; j < 4; j++)
            {
                EstilizarBotonSerie(seriesBabor[j], babor0);
                EstilizarBotonSerie(seriesEstrib[j], estrib0);
                PANEL_SERIES.Controls.Add(seriesBabor[j], 0, 4 + j);
                PANEL_SERIES.Controls.Add(seriesEstrib[j], 1, 4 + j);
            }

            PANEL_SERIES.ResumeLayout();
            // Removing the handler before adding it keeps repeated rebuilds from painting the
            // divider several times.
            PANEL_SERIES.Paint -= PanelSeries_Paint;
            PANEL_SERIES.Paint += PanelSeries_Paint;

            MostrarBotonesCero(botavaraStripMenuItem1.Checked);
        }


        /// <summary>
        /// The id goes both into Name, with an RB_ prefix, and into Tag, which
        /// NombreSerieDesdeRadio and BotonDeSerie rely on. The checked background is a darker
        /// version of the button colour.
        /// </summary>
        private RadioButton CrearBotonCero(string ceroId, Color color, string texto)
        {
            BotonSerie rb = new()
            {
                Name = $"RB_{ceroId}",
                Text = texto.ToUpperInvariant(),
                Tag = ceroId,
                Appearance = Appearance.Button,
                Dock = DockStyle.Fill,
                Margin = new Padding(1),
                BackColor = color,
                TextAlign = ContentAlignment.MiddleCenter,
                UseVisualStyleBackColor = false,
                FlatStyle = FlatStyle.Flat,
                Font = _fuenteRBNormal,
                FlatAppearance = { BorderSize = 1, BorderColor = Color.DimGray, CheckedBackColor = ControlPaint.Dark(color) },
            };
            rb.CheckedChanged += GrupoSelector_CheckedChanged;
            return rb;
        }


        private static void EstilizarBotonSerie(RadioButton rb, Color color)
        {
            rb.Appearance = Appearance.Button;
            rb.Dock = DockStyle.Fill;
            rb.Margin = new Padding(1);
            rb.TextAlign = ContentAlignment.MiddleCenter;
            rb.BackColor = color;
            rb.UseVisualStyleBackColor = false;
            rb.FlatStyle = FlatStyle.Flat;
            rb.FlatAppearance.BorderSize = 1;
            rb.FlatAppearance.BorderColor = Color.DimGray;
            rb.FlatAppearance.CheckedBackColor = ControlPaint.Dark(color);
        }


        /// <summary>
        /// Returns early if the panel has not been built yet. Hiding sets the four zero rows to
        /// height 0, and the percent rows share the space again. With all rows at 1F, the visible
        /// case gives each row an eighth of the height, and the hidden case gives each series row a
        /// quarter.
        /// </summary>
        private void MostrarBotonesCero(bool visible)
        {
            if (PANEL_SERIES.RowStyles.Count < 8) return;
            PANEL_SERIES.SuspendLayout();
            foreach (RadioButton rb in _botonesCero.Values) rb.Visible = visible;
            for (int i = 0; i < 4; i++)
                PANEL_SERIES.RowStyles[i].Height = visible ? 1F : 0F;
            for (int i = 4; i < 8; i++)
                PANEL_SERIES.RowStyles[i].Height = 1F;
            PANEL_SERIES.ResumeLayout();
            PANEL_SERIES.Invalidate();
        }


        private void PanelSeries_Paint(object? sender, PaintEventArgs e)
        {
            // Draws a vertical divider between the port column and the starboard column.
            int mitad = PANEL_SERIES.Width / 2;
            using Pen pen = new(Color.FromArgb(180, 180, 180), 1);
            e.Graphics.DrawLine(pen, mitad, 0, mitad, PANEL_SERIES.Height);
        }


        /// <summary>
        /// Applies the selected look without changing Checked, so no CheckedChanged logic runs.
        /// </summary>
        private void ForzarEstiloSeleccionado(string idSerie)
        {
            RadioButton? rb = BotonDeSerie(idSerie);
            if (rb == null) return;
            rb.Font = Escalado.Fuente(rb, _fuenteRBNegrita);
            rb.ForeColor = Color.White;
            rb.Invalidate();
        }


        /// <summary>
        /// Disables every series button except the one whose id matches, and greys out the rest.
        /// </summary>
        private void AtenuarBotonesExcepto(string idActivo)
        {
            foreach (RadioButton rb in TodosLosBotonesSerie())
            {
                if (NombreSerieDesdeRadio(rb) == idActivo)
                {
                    rb.ForeColor = Color.White;
                    rb.Font = Escalado.Fuente(rb, _fuenteRBNegrita);
                    rb.Enabled = true;
                }
                else
                {
                    rb.ForeColor = Color.FromArgb(150, 150, 150);
                    rb.Font = Escalado.Fuente(rb, _fuenteRBNormal);
                    rb.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Enables every button again and restores its look from its current checked state.
        /// </summary>
        private void RestaurarBotonesSerie()
        {
            foreach (RadioButton rb in TodosLosBotonesSerie())
            {
                rb.Enabled = true;
                rb.ForeColor = rb.Checked ? Color.White : Color.Black;
                rb.Font = Escalado.Fuente(rb, rb.Checked ? _fuenteRBNegrita : _fuenteRBNormal);
            }
        }


        /// <summary>
        /// Yields the eight fixed buttons and then whatever zero buttons exist when the enumeration
        /// runs.
        /// </summary>
        private IEnumerable<RadioButton> TodosLosBotonesSerie()
        {
            yield return BABOR_1; yield return BABOR_2; yield return BABOR_3; yield return BABOR_4;
            yield return ESTRIBOR_1; yield return ESTRIBOR_2; yield return ESTRIBOR_3; yield return ESTRIBOR_4;
            foreach (RadioButton rb in _botonesCero.Values) yield return rb;
        }
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams parametros = base.CreateParams;
                // Clears one group of window style bits and sets another.
                // ActualizarMarcoMaximizado reads these adjusted styles back through this
                // property.
                parametros.Style = (parametros.Style & ~0x00C00000) | 0x00040000;
                return parametros;
            }
        }

        /// <summary>
        /// Binds the user32 function AdjustWindowRectExForDpi under a local name, with last-error
        /// capture enabled so a failure can be reported.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "AdjustWindowRectExForDpi", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool AjustarRectanguloVentana(ref RectanguloVentana rectangulo, int estilo,
            [MarshalAs(UnmanagedType.Bool)] bool menu, int estiloExtendido, uint dpi);

        /// <summary>
        /// Takes the working-area size as a client rectangle and grows it to the window frame that
        /// the current styles need at the current DPI. Any failure is thrown as a Win32Exception
        /// with the last error code. MaximizedBounds is given relative to the screen's origin: the
        /// working-area offset plus the frame's left and top, and the adjusted width and height.
        /// With no handle passed, the form's own handle picks the screen.
        /// </summary>
        private void ActualizarMarcoMaximizado(nint ventana = default)
        {
            Screen pantalla = Screen.FromHandle(ventana == IntPtr.Zero ? Handle : ventana);
            Rectangle area = pantalla.WorkingArea;
            RectanguloVentana reservado = new() { Derecha = area.Width, Abajo = area.Height };
            CreateParams p = CreateParams;
            if (!AjustarRectanguloVentana(ref reservado, p.Style, false, p.ExStyle, (uint)Escalado.Dpi))
                throw new Win32Exception(Marshal.GetLastWin32Error());
            MaximizedBounds = new Rectangle(area.Left - pantalla.Bounds.Left + reservado.Izquierda,
                area.Top - pantalla.Bounds.Top + reservado.Arriba, reservado.Derecha - reservado.Izquierda, reservado.Abajo - reservado.Arriba);
        }
    }
}
