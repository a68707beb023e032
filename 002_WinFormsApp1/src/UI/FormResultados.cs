/*
 * Shows a fixed-size dialog with the computed PD results of a project. The layout is either a boom
 * layout with port, starboard and mean columns, or a single-column layout when the method is
 * "Tangones". The constructor computes the results and the valid PD range once, then builds the
 * controls. Weight and Wd boxes write straight into the shared Proyecto and call RecalcularRm.
 * RecalcularRm recomputes every result in place, refreshes the read-only boxes kept in fields and
 * raises ValoresActualizados. The Exportar menu commits the pending edit before it writes the
 * results through ExportadorResultados.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using WinFormsApp1.Calculos;
using WinFormsApp1.Modelos;
using WinFormsApp1.Servicios;

namespace WinFormsApp1.UI;

public class FormResultados : FormularioBase
{
    /// <summary>
    /// These fonts belong to the form and are shared by the labels and boxes built below. They are
    /// freed in Dispose only after the controls that use them.
    /// </summary>
    private readonly Font FUENTE_BASE = new("Segoe UI", 10);
    private readonly Font FUENTE_MONO = new("Consolas", 10);
    private readonly Font FUENTE_MONO_BOLD = new("Consolas", 12, FontStyle.Bold);
    private readonly Font FUENTE_LBL = new("Segoe UI", 10, FontStyle.Bold);
    private readonly Font FUENTE_LBL_GRANDE = new("Segoe UI", 12, FontStyle.Bold);
    private readonly Font FUENTE_UNIDAD = new("Segoe UI", 9, FontStyle.Italic);

    /// <summary>
    /// Edits made in this dialog change this project object directly; it is not copied.
    /// </summary>
    private readonly Proyecto _proyecto;
    /// <summary>
    /// Computed once in the constructor; RecalcularRm updates these same items in place rather than
    /// rebuilding the list.
    /// </summary>
    private readonly List<ResultadoPD> _resultados;
    private readonly bool _esBotavara;
    /// <summary>
    /// Limits from RangoValido; they are only used for range text and highlighting when
    /// EscalaGrados is 5.
    /// </summary>
    private readonly double _pdMin, _pdMax;

    /// <summary>
    /// Stay null until a builder assigns them. The Tangones layout never creates _txtRmB, _txtRmE
    /// or _txtWdM, which is why RecalcularRm checks each one for null.
    /// </summary>
    private TextBox _txtRm, _txtRmB, _txtRmE, _txtWdM, _txtWM;

    /// <summary>
    /// Pixel heights of the absolute spacer rows that SepararBloques inserts before the Rm block
    /// and before the measures block.
    /// </summary>
    private const int SeparacionAntesRm = 32;
    private const int SeparacionAntesMedidas = 48;
    private const int AnchoPd = 210;
    private const int AnchoPdTangones = 250;   // columna unica mas ancha

    /// <summary>
    /// Client size set before Escalado.AplicarDpi runs in the constructor.
    /// </summary>
    private static readonly Size TamanoReferencia = new(960, 800);

    /// <summary>
    /// Raised at the end of every RecalcularRm, after the project and the boxes already hold the
    /// new values.
    /// </summary>
    public event EventHandler ValoresActualizados;

    public FormResultados(Proyecto proyecto)
    {
        _proyecto = proyecto;
        // Any method other than exactly "Tangones" (case-sensitive, null included) selects the
        // boom layout.
        _esBotavara = proyecto.Metodo != "Tangones";
        _resultados = CalculadoraResultados.Calcular(proyecto);
        // The valid PD range depends on the method and the LOA measure of the project.
        var (pdMin, pdMax) = CalculadoraResultados.RangoValido(proyecto.Metodo, proyecto.Medidas.Get("LOA"));
        _pdMin = pdMin;
        _pdMax = pdMax;
        ConstruirUI();
        Escalado.AplicarDpi(this);
    }

    /// <summary>
    /// base.Dispose runs first so the controls are gone before the fonts they reference are freed.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        if (disposing)
        {
            FUENTE_BASE.Dispose();
            FUENTE_MONO.Dispose();
            FUENTE_MONO_BOLD.Dispose();
            FUENTE_LBL.Dispose();
            FUENTE_LBL_GRANDE.Dispose();
            FUENTE_UNIDAD.Dispose();
        }
    }

    /// <summary>
    /// Gets the Wd triple from the current project, recalculates Rm for each result, then stores
    /// the mean Wd in WD and the mean of the weights in W. After that it refreshes whichever boxes
    /// exist and notifies listeners.
    /// </summary>
    private void RecalcularRm()
    {
        var (_, _, Wd) = CalculadoraResultados.Wd(_proyecto);
        foreach (var r in _resultados)
            CalculadoraResultados.CalcularRm(_proyecto, r);
        _proyecto.WD = Wd;
        _proyecto.W = _proyecto.MediaW();
        if (_txtRm != null) _txtRm.Text = Fmt(CalculadoraResultados.RmMedio(_resultados));
        if (_txtRmB != null) _txtRmB.Text = Fmt(CalculadoraResultados.RmMedioBabor(_resultados));
        if (_txtRmE != null) _txtRmE.Text = Fmt(CalculadoraResultados.RmMedioEstribor(_resultados));
        if (_txtWdM != null) _txtWdM.Text = Fmt(Wd);
        if (_txtWM != null) _txtWM.Text = Fmt(_proyecto.W);
        ValoresActualizados?.Invoke(this, EventArgs.Empty);
    }

    // ==== Exportación ====

    /// <param name="formato">"csv" (punto y coma) o "txt" (tabuladores, para .dat).</param>
    private void Exportar(string formato, string filtro)
    {
        // The box being edited is committed first, so a typed weight is in the exported results.
        ConfirmarEdicionActual();
        // The suggested file name is the boat name, an underscore and the results suffix; the
        // dialog is disposed when the method returns.
        using var dlg = new SaveFileDialog { Filter = filtro, FileName = _proyecto.NombreBarco + "_" + Textos.SufijoResultados };
        // Cancelling the dialog writes nothing and shows no message.
        if (dlg.ShowDialog() != DialogResult.OK) return;
        EscribirExportacion(dlg.FileName, formato);
    }

    /// <summary>
    /// Internal so a path and format can be given directly without the save dialog. Any exception
    /// from generating or writing is caught and shown as an error box, and it is not rethrown.
    /// </summary>
    internal void EscribirExportacion(string ruta, string formato)
    {
        try
        {
            File.WriteAllText(ruta, ExportadorResultados.Generar(_proyecto, _resultados, formato));
            MessageBox.Show(Textos.ExportadoOk, Textos.TitExportar, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
        catch (Exception ex) { MessageBox.Show(Textos.ErrorExportar(ex.Message), Textos.TitError, MessageBoxButtons.OK, MessageBoxIcon.Error); }
    }

    // ==== UI ====

    private void ConstruirUI()
    {
        // The title joins the boat name in upper case, the method's menu text and the active
        // filter.
        Text = Textos.ResultadosTitulo(_proyecto.NombreBarco.ToUpperInvariant(),
            _esBotavara ? Textos.MenuBotavara : Textos.MenuTangones, _proyecto.FiltroActivo);
        // Dialogo: sin resize, sin maximizar; centrado.
        FormBorderStyle = FormBorderStyle.FixedDialog;
        StartPosition = FormStartPosition.CenterParent;
        MaximizeBox = false;
        MinimizeBox = false;
        ClientSize = TamanoReferencia;
        Padding = new Padding(8);
        Font = FUENTE_BASE;
        Icon = Properties.Resources.icon;

        // El contenido se ancla arriba y el panel "ok" queda visible en la parte inferior,
        // asi aunque la ventana no se pueda redimensionar el boton no se corta.
        var host = new Panel { Name = "contenidoResultados", Dock = DockStyle.Fill };
        // One column with two AutoSize rows: the header in row 0 and the method-specific body in
        // row 1.
        var raiz = new TableLayoutPanel { Dock = DockStyle.Top, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, ColumnCount = 1, RowCount = 2, Padding = new Padding(10, 10, 10, 8) };
        raiz.SuspendLayout();
        raiz.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
        for (int i = 0; i < 2; i++) raiz.RowStyles.Add(new RowStyle(SizeType.AutoSize));
        raiz.Controls.Add(ConstruirCabecera(), 0, 0);
        raiz.Controls.Add(_esBotavara ? ConstruirBotavara() : (Control)ConstruirTangones(), 0, 1);
        host.Controls.Add(raiz);
        var botonera = ConstruirBotonera();
        botonera.Padding = new Padding(0, 10, 0, 0);
        // Row 0 takes all the spare height for the content host, and row 1 is sized to the button
        // strip, so the OK button stays at the bottom.
        var pie = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 1, RowCount = 2 };
        pie.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
        pie.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
        pie.RowStyles.Add(new RowStyle(SizeType.AutoSize));
        pie.Controls.Add(host, 0, 0);
        pie.Controls.Add(botonera, 0, 1);
        Controls.Add(pie);
        // Barra de menú con Exportar (.csv y .dat), como en la ventana de velas.
        var menu = new MenuStrip();
        var exportar = new ToolStripMenuItem(Textos.MenuExportar);
        var exportarCsv = new ToolStripMenuItem(Textos.MenuExportarCsv);
        var exportarDat = new ToolStripMenuItem(Textos.MenuExportarDat);
        exportarCsv.Click += (_, _) => Exportar("csv", Textos.FiltroCsv);
        exportarDat.Click += (_, _) => Exportar("txt", Textos.FiltroDat);
        exportar.DropDownItems.Add(exportarCsv);
        exportar.DropDownItems.Add(exportarDat);
        menu.Items.Add(exportar);
        MainMenuStrip = menu;
        Controls.Add(menu);
        // The menu docks to the top first and the body fills what remains.
        pie.BringToFront();
        // Matches the SuspendLayout above; false means no layout pass is forced at this point.
        raiz.ResumeLayout(false);
        CerrarConEscape = true;
        // Sin control enfocado al abrirse: no sale el "recuadro azul" alrededor de ningún campo.
        Shown += (s, e) => ActiveControl = null;
    }

    /// <summary>
    /// NumeroVela is split only when it contains '_'. For "ABC_12_X" this gives num "ABC" and con
    /// "12", and the third piece is dropped. Without an underscore both boxes stay blank.
    /// </summary>
    private Control ConstruirCabecera()
    {
        var tabla = FilaTabla(5);
        tabla.Margin = new Padding(0, 0, 0, 14);
        string num = "", con = "";
        if (!string.IsNullOrEmpty(_proyecto.NumeroVela) && _proyecto.NumeroVela.Contains('_'))
        {
            var p = _proyecto.NumeroVela.Split('_');
            num = p[0];
            con = p.Length > 1 ? p[1] : "";
        }
        // Cabecera en solo lectura, igual que la ventana de medidas
        var tbNombreRO = TbRO(_proyecto.NombreBarco.ToUpperInvariant(), 220);
        tbNombreRO.Margin = new Padding(0, 2, 12, 2);

        var tbNumRO = TbRO(num, 70, FUENTE_MONO, HorizontalAlignment.Center);
        tbNumRO.Margin = new Padding(0, 2, 6, 2);

        var tbConRO = TbRO(con, 110, FUENTE_MONO, HorizontalAlignment.Center);
        tbConRO.Margin = new Padding(0, 2, 12, 2);

        var tbModeloRO = TbRO(_proyecto.Modelo ?? "", 200);

        tabla.Controls.Add(Lbl(Textos.LblNombre), 0, 0);
        tabla.Controls.Add(tbNombreRO, 1, 0);
        tabla.Controls.Add(tbNumRO, 2, 0);
        tabla.Controls.Add(tbConRO, 3, 0);
        tabla.Controls.Add(tbModeloRO, 4, 0);
        // The widths are assigned after AjustarTabla, so these values replace any width it set for
        // columns 1 to 4.
        DisenoVertical.AjustarTabla(tabla, 1, 2, 3, 4);

        // Mantiene la distribucion de anchos que tenia la cabecera
        tabla.ColumnStyles[1].Width = 220;
        tabla.ColumnStyles[2].Width = 70;
        tabla.ColumnStyles[3].Width = 110;
        tabla.ColumnStyles[4].Width = 200;
        // Matches the SuspendLayout made in FilaTabla.
        tabla.ResumeLayout(false);
        return tabla;
    }

    /// <summary>
    /// Row 0 holds the headers and row i+1 holds result i. Boom uses 6 columns: label, port,
    /// starboard, mean, W label, W box. Tangones uses 5: label, PD, W label, W box, and a fifth
    /// used by the units in AgregarMedidas. Layout stays suspended; the calling builder resumes it.
    /// </summary>
    private TableLayoutPanel ConstruirTablaPd()
    {
        var tabla = new TableLayoutPanel { Name = "tablaResultados", ColumnCount = _esBotavara ? 6 : 5, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, Margin = new Padding(0, 0, 0, 14) };
        for (int i = 0; i < tabla.ColumnCount; i++)
            tabla.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
        tabla.SuspendLayout();
        tabla.Controls.Add(new Label { Text = "", AutoSize = true }, 0, 0);
        if (_esBotavara)
        {
            tabla.Controls.Add(Hdr(Textos.HdrBabor), 1, 0);
            tabla.Controls.Add(Hdr(Textos.HdrEstribor), 2, 0);
            tabla.Controls.Add(Hdr(Textos.HdrMedia), 3, 0);
        }
        else
        {
            tabla.Controls.Add(Hdr(Textos.HdrPd), 1, 0);
        }
        // The header over the weight boxes reuses the weight label text without its trailing
        // colons.
        tabla.Controls.Add(Hdr(Textos.LblWKg.TrimEnd(':')), _esBotavara ? 5 : 3, 0);

        for (int i = 0; i < _resultados.Count; i++)
        {
            var r = _resultados[i];
            int fila = i + 1;
            tabla.Controls.Add(Lbl("PD" + r.N), 0, fila);
            if (_esBotavara)
            {
                tabla.Controls.Add(TbPd(r.PdBabor, r.RangoBabor, AnchoPd), 1, fila);
                tabla.Controls.Add(TbPd(r.PdEstribor, r.RangoEstribor, AnchoPd), 2, fila);
                tabla.Controls.Add(TbPd(r.PdCombinado, r.RangoCombinado, AnchoPd), 3, fila);
            }
            else
            {
                tabla.Controls.Add(TbPd(r.PdCombinado, r.RangoCombinado, AnchoPdTangones), 1, fila);
            }
            // The weight label goes in column 4 (boom) or 2 (Tangones), and its box goes in the
            // next column.
            AgregarPesoPD(tabla, _esBotavara ? 4 : 2, fila, r.N);
        }
        return tabla;
    }

    /// <summary>
    /// With 3 results the rows are: range at row 4, spacer at 5, Rm at 6, Wd at 7, mean W at 8,
    /// spacer at 9, and measures at 10 and 11.
    /// </summary>
    private TableLayoutPanel ConstruirBotavara()
    {
        var raiz = ConstruirTablaPd();
        int fila = _resultados.Count + 1;
        raiz.Controls.Add(Lbl(Textos.LblRango), 0, fila);
        // Width 0 makes TbRO skip setting a width; the box then stretches across the three spanned
        // PD columns through its left and right anchors.
        var rango = TbRO(RangoTexto(), 0, FUENTE_MONO, HorizontalAlignment.Center);
        rango.Anchor = AnchorStyles.Left | AnchorStyles.Right;
        rango.Width = 0;
        raiz.Controls.Add(rango, 1, fila);
        raiz.SetColumnSpan(rango, 3);
        // The spacer takes row fila+1, and fila moves to the row after it.
        fila = SepararBloques(raiz, fila + 1, SeparacionAntesRm);

        var lblRm = Lbl(Textos.LblRm, FUENTE_LBL_GRANDE);
        lblRm.Margin = new Padding(0, 12, 8, 3);
        raiz.Controls.Add(lblRm, 0, fila);
        _txtRmB = TbRO(Fmt(CalculadoraResultados.RmMedioBabor(_resultados)), AnchoPd, FUENTE_MONO, HorizontalAlignment.Center);
        _txtRmB.Margin = new Padding(0, 14, 10, 5);
        raiz.Controls.Add(_txtRmB, 1, fila);
        _txtRmE = TbRO(Fmt(CalculadoraResultados.RmMedioEstribor(_resultados)), AnchoPd, FUENTE_MONO, HorizontalAlignment.Center);
        _txtRmE.Margin = new Padding(0, 14, 10, 5);
        raiz.Controls.Add(_txtRmE, 2, fila);
        _txtRm = TbRO(Fmt(CalculadoraResultados.RmMedio(_resultados)), AnchoPd, FUENTE_MONO_BOLD, HorizontalAlignment.Center);
        _txtRm.ForeColor = Color.FromArgb(30, 60, 120);
        _txtRm.Margin = new Padding(0, 14, 10, 5);
        raiz.Controls.Add(_txtRm, 3, fila);
        fila++;

        var lblWd = Lbl(Textos.LblWdM);
        lblWd.Margin = new Padding(0, 10, 8, 3);
        raiz.Controls.Add(lblWd, 0, fila);

        // Port and starboard Wd are editable. Each edit stores its side and recomputes, and the
        // mean box is refreshed through _txtWdM.
        var (wdb, wde, wdm) = CalculadoraResultados.Wd(_proyecto);
        var txtWdBabor = TbNum(wdb, AnchoPd, v => { _proyecto.WdBabor = v; RecalcularRm(); });
        txtWdBabor.Margin = new Padding(0, 12, 10, 5);
        raiz.Controls.Add(txtWdBabor, 1, fila);
        var txtWdEstribor = TbNum(wde, AnchoPd, v => { _proyecto.WdEstribor = v; RecalcularRm(); });
        txtWdEstribor.Margin = new Padding(0, 12, 10, 5);
        raiz.Controls.Add(txtWdEstribor, 2, fila);
        _txtWdM = TbRO(Fmt(wdm), AnchoPd, FUENTE_MONO, HorizontalAlignment.Center);
        _txtWdM.Margin = new Padding(0, 12, 10, 5);
        raiz.Controls.Add(_txtWdM, 3, fila);
        fila++;

        var lblW = Lbl(Textos.LblWKg);
        lblW.Margin = new Padding(0, 10, 8, 3);
        raiz.Controls.Add(lblW, 0, fila);
        _txtWM = TbRO(Fmt(_proyecto.MediaW()), AnchoPd, FUENTE_MONO, HorizontalAlignment.Center);
        _txtWM.Margin = new Padding(0, 12, 10, 5);
        raiz.Controls.Add(_txtWM, 3, fila);

        AgregarMedidas(raiz, SepararBloques(raiz, fila + 1, SeparacionAntesMedidas));
        DisenoVertical.AjustarTabla(raiz, 1, 2, 3, 5);
        // Column 5 holds the weight boxes and is fixed at 65 after AjustarTabla has run.
        raiz.ColumnStyles[5].Width = 65;
        raiz.ResumeLayout(false);
        return raiz;
    }

    /// <summary>
    /// Same PD table with one PD column. Here the Rm row is followed by mean W and then the
    /// editable WD. With 3 results: range at 4, spacer at 5, Rm at 6, W at 7, Wd at 8, spacer at 9,
    /// measures at 10 and 11.
    /// </summary>
    private TableLayoutPanel ConstruirTangones()
    {
        var raiz = ConstruirTablaPd();
        int fila = _resultados.Count + 1;
        raiz.Controls.Add(Lbl(Textos.LblRango), 0, fila);
        raiz.Controls.Add(TbRO(RangoTexto(), 250, FUENTE_MONO, HorizontalAlignment.Center), 1, fila);
        fila = SepararBloques(raiz, fila + 1, SeparacionAntesRm);

        var lblRm = Lbl(Textos.LblRm, FUENTE_LBL_GRANDE);
        lblRm.Margin = new Padding(0, 12, 8, 3);
        raiz.Controls.Add(lblRm, 0, fila);
        _txtRm = TbRO(Fmt(CalculadoraResultados.RmMedio(_resultados)), 250, FUENTE_MONO_BOLD, HorizontalAlignment.Center);
        _txtRm.ForeColor = Color.FromArgb(30, 60, 120);
        _txtRm.Margin = new Padding(0, 14, 10, 5);
        raiz.Controls.Add(_txtRm, 1, fila);
        fila++;

        var lblW = Lbl(Textos.LblWKg);
        lblW.Margin = new Padding(0, 12, 8, 3);
        raiz.Controls.Add(lblW, 0, fila);
        _txtWM = TbRO(Fmt(_proyecto.MediaW()), 250, FUENTE_MONO, HorizontalAlignment.Center);
        _txtWM.Margin = new Padding(0, 14, 10, 5);
        raiz.Controls.Add(_txtWM, 1, fila);
        fila++;

        raiz.Controls.Add(Lbl(Textos.LblWdM), 0, fila);
        // Editing sets WD directly, and RecalcularRm then stores in WD the mean value returned by
        // Wd.
        var txtWd = TbNum(_proyecto.WD, 250, v => { _proyecto.WD = v; RecalcularRm(); });
        raiz.Controls.Add(txtWd, 1, fila);

        AgregarMedidas(raiz, SepararBloques(raiz, fila + 1, SeparacionAntesMedidas));
        DisenoVertical.AjustarTabla(raiz, 1, 3);
        raiz.ResumeLayout(false);
        return raiz;
    }

    /// <summary>
    /// RowStyles can hold fewer entries than the rows in use, so AutoSize styles are appended until
    /// index fila exists. For example, with 4 styles and fila 5, styles 4 and 5 are added, style 5
    /// becomes absolute, and 6 is returned.
    /// </summary>
    private static int SepararBloques(TableLayoutPanel tabla, int fila, int alto)
    {
        // La fila de separación debe ser de tamaño absoluto: filas AutoSize aptas
        // guardan una altura "preferida" fija y no se reducen al escalar en DPI.
        while (tabla.RowStyles.Count <= fila)
            tabla.RowStyles.Add(new RowStyle(SizeType.AutoSize));
        tabla.RowStyles[fila] = new RowStyle(SizeType.Absolute, alto);
        return fila + 1;
    }

    /// <summary>
    /// Adds two rows starting at fila: FFM and LCF on the first, FAM and SG on the second. Null
    /// values show as "—" with three decimals.
    /// </summary>
    private void AgregarMedidas(TableLayoutPanel tabla, int fila)
    {
        TextBox CampoMedida(string nombre, double? valor)
        {
            var tb = TbRO(Fmt3(valor), 210, FUENTE_MONO, HorizontalAlignment.Center);
            tb.Name = nombre;
            return tb;
        }

        var txtFFM = CampoMedida("txtFFM", CalculadoraResultados.FFM(_proyecto));
        var txtFAM = CampoMedida("txtFAM", CalculadoraResultados.FAM(_proyecto));
        var txtSG = CampoMedida("txtSG", _proyecto.DensidadAgua);
        var txtLCF = CampoMedida("txtLCF", _proyecto.Medidas.Get("LCF"));

        tabla.Controls.Add(Lbl(Textos.LblFFM), 0, fila);
        tabla.Controls.Add(txtFFM, 1, fila);
        tabla.Controls.Add(Lbl(Textos.LblFAM), 0, fila + 1);
        tabla.Controls.Add(txtFAM, 1, fila + 1);
        // Column 2 shows the metre unit of the FFM or FAM value on its left, then the label of the
        // value in column 3.
        tabla.Controls.Add(UnidadYEtiqueta(Textos.UnidadMetros, "LCF:"), 2, fila);
        tabla.Controls.Add(UnidadYEtiqueta(Textos.UnidadMetros, Textos.LblSg + ":"), 2, fila + 1);
        tabla.Controls.Add(txtLCF, 3, fila);
        tabla.Controls.Add(txtSG, 3, fila + 1);
        tabla.Controls.Add(Unidad(Textos.UnidadMetros), 4, fila);
        tabla.Controls.Add(Unidad(Textos.UnidadDensidad), 4, fila + 1);
    }

    /// <summary>
    /// The unit column takes 100% of the width, which pushes the AutoSize label to the right, next
    /// to the value that follows.
    /// </summary>
    private Control UnidadYEtiqueta(string unidad, string etiqueta)
    {
        var tl = FilaTabla(2);
        tl.Anchor = AnchorStyles.Left | AnchorStyles.Right;
        tl.Margin = System.Windows.Forms.Padding.Empty;
        tl.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
        tl.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
        tl.Controls.Add(Unidad(unidad), 0, 0);
        tl.Controls.Add(Lbl(etiqueta), 1, 0);
        tl.ResumeLayout(false);
        return tl;
    }

    /// <summary>
    /// The OK button carries DialogResult.OK and is the AcceptButton, so Enter also closes the
    /// dialog with OK. Right-to-left flow keeps it at the right edge.
    /// </summary>
    private Control ConstruirBotonera()
    {
        var fp = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, Anchor = AnchorStyles.Right, Margin = new Padding(0, 4, 0, 0) };
        var ok = new Button { Text = Textos.BtnAceptar, AutoSize = true, Padding = new Padding(18, 7, 18, 7), DialogResult = DialogResult.OK };
        AcceptButton = ok;
        fp.Controls.Add(ok);
        return fp;
    }

    /// <summary>
    /// Returns the table with layout suspended; every caller must call ResumeLayout after adding
    /// its controls.
    /// </summary>
    private static TableLayoutPanel FilaTabla(int columnas)
    {
        var tl = new TableLayoutPanel { ColumnCount = columnas, RowCount = 1, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink };
        tl.SuspendLayout();
        return tl;
    }

    private Label Unidad(string texto) => new Label
    {
        Text = texto,
        AutoSize = true,
        Font = FUENTE_UNIDAD,
        ForeColor = Color.FromArgb(120, 120, 120),
        Margin = new Padding(6, 6, 0, 3),
        Anchor = AnchorStyles.Left
    };

    /// <summary>
    /// Without a font argument the bold label font is used.
    /// </summary>
    private Label Lbl(string texto, Font fuente = null) => new Label
    {
        Text = texto,
        AutoSize = true,
        Font = fuente ?? FUENTE_LBL,
        Margin = new Padding(0, 3, 8, 3),
        Anchor = AnchorStyles.Left,
        TextAlign = ContentAlignment.MiddleLeft
    };

    private Label Hdr(string texto) => new Label
    {
        Text = texto,
        AutoSize = true,
        Font = FUENTE_LBL,
        Margin = new Padding(4, 3, 4, 6),
        TextAlign = ContentAlignment.MiddleCenter,
        Anchor = AnchorStyles.None
    };

    // Campo de solo lectura, sin tabulacion ni foco
    private TextBox TbRO(string texto, int ancho, Font fuente = null,
        HorizontalAlignment align = HorizontalAlignment.Left)
    {
        var tb = new TextBox
        {
            Text = texto,
            ReadOnly = true,
            BorderStyle = BorderStyle.FixedSingle,
            BackColor = Color.White,
            TextAlign = align,
            Margin = new Padding(0, 5, 10, 5),
            Anchor = AnchorStyles.Left | AnchorStyles.Right
        };
        if (fuente != null) tb.Font = fuente;
        if (ancho > 0) tb.Width = ancho;
        DisenoVertical.AjustarLectura(tb, fuente != null);
        ConfigurarSoloLectura(tb);
        return tb;
    }

    // PD con su rango ±, en solo lectura.
    private TextBox TbPd(double? pd, double? rango, int ancho = 210)
    {
        // Gives text such as "12.34  ± 0.56". A null PD shows "—", and a null range is shown as
        // 0.00.
        string texto = pd.HasValue ? (Fmt(pd) + "  ± " + Fmt(rango ?? 0)) : "—";
        var tb = new TextBox
        {
            Text = texto, Width = ancho,
            ReadOnly = true,
            BorderStyle = BorderStyle.FixedSingle,
            Font = FUENTE_MONO,
            TextAlign = HorizontalAlignment.Center,
            BackColor = Color.White,
            Margin = new Padding(0, 5, 10, 5),
            Anchor = AnchorStyles.Left | AnchorStyles.Right
        };
        // Uses the same condition as RangoTexto. The limits count as inside: with a range of 1 to
        // 2, a PD of 2.5 turns the box pink and a PD of 2 stays white.
        if (pd.HasValue && _proyecto.EscalaGrados == 5)
        {
            bool fuera = pd.Value < _pdMin || pd.Value > _pdMax;
            tb.BackColor = fuera ? COLOR_FUERA : Color.White;
        }
        ConfigurarSoloLectura(tb);
        DisenoVertical.AjustarLectura(tb, unaLineaSiCabe: true);
        return tb;
    }

    /// <summary>
    /// Pink background for a PD outside the valid range.
    /// </summary>
    private static readonly Color COLOR_FUERA = Color.FromArgb(255, 210, 210);

    /// <summary>
    /// The box is left out of the tab order. When it gains focus with nothing selected, the form's
    /// focus is cleared, so no caret or focus frame stays on it.
    /// </summary>
    private void ConfigurarSoloLectura(TextBox tb)
    {
        tb.TabStop = false;
        tb.Cursor = Cursors.Arrow;
        tb.GotFocus += (s, e) =>
        {
            // sin seleccion, se quita el foco al entrar
            if (tb.SelectionLength == 0)
                ActiveControl = null;
        };
    }

    /// <summary>
    /// Shows the range such as "1.00 - 2.00" only for scale 5; otherwise it shows "—".
    /// </summary>
    private string RangoTexto() =>
        _proyecto.EscalaGrados == 5
            ? Fmt(_pdMin) + " - " + Fmt(_pdMax)
            : "—";

    /// <summary>
    /// Adds the W{n} label and its editable box. An edit stores the weight for PD n in the project
    /// and triggers RecalcularRm.
    /// </summary>
    private void AgregarPesoPD(TableLayoutPanel tabla, int columna, int fila, int n)
    {
        var lbl = Lbl($"W{n}");
        lbl.Margin = new Padding(12, 3, 8, 3);
        tabla.Controls.Add(lbl, columna, fila);
        // Weight boxes use the digit limit; MaxLength 6 fits a value such as "123.45".
        var tb = TbNum(_proyecto.ObtenerW(n), 120, v => { _proyecto.FijarW(n, v); RecalcularRm(); }, "0.00", true);
        tb.Name = $"txtW{n}";
        tb.AccessibleName = $"W{n} (Kg)";
        tabla.Controls.Add(tb, columna + 1, fila);
    }

    /// <summary>
    /// Builds an editable numeric box. When the field is confirmed, the text is parsed, passed to
    /// setter, and written back in the given format, so "3.5" becomes "3.50".
    /// </summary>
    private TextBox TbNum(double? valor, int ancho, Action<double?> setter, string formato = "0.00", bool limitarPeso = false)
    {
        var tb = new TextBox
        {
            Text = EntradaNumerica.Formatear(valor, formato),
            Width = ancho,
            BorderStyle = BorderStyle.FixedSingle,
            BackColor = Color.White,
            Font = FUENTE_MONO,
            TextAlign = HorizontalAlignment.Center,
            Margin = new Padding(0, 5, 10, 5),
            Anchor = AnchorStyles.Left | AnchorStyles.Right
        };
        if (limitarPeso)
        {
            tb.MaxLength = 6;
            EntradaNumerica.LimitarDigitos(tb, 3, 2);
        }
        else
        {
            tb.KeyPress += (s, e) =>
            {
                // Control keys pass, a comma becomes a dot, a second dot is rejected, and any
                // other non-digit is dropped. A minus sign therefore cannot be typed.
                if (char.IsControl(e.KeyChar)) return;            // Backspace, etc.
                if (e.KeyChar == ',') e.KeyChar = '.';             // admite coma como separador
                if (e.KeyChar == '.' && tb.Text.Contains('.')) { e.Handled = true; return; }
                if (!char.IsDigit(e.KeyChar) && e.KeyChar != '.') e.Handled = true;
            };
        }
        AlConfirmarCampo(tb, () =>
        {
            double? v = EntradaNumerica.Parsear(tb.Text);
            setter(v);
            tb.Text = EntradaNumerica.Formatear(v, formato);
        });
        return tb;
    }

    /// <summary>
    /// Null values show as "—". Fmt uses two decimals and Fmt3 uses three.
    /// </summary>
    private static string Fmt(double? v) => EntradaNumerica.Formatear(v, "0.00", "—");
    private static string Fmt3(double? v) => EntradaNumerica.Formatear(v, "0.000", "—");
}
