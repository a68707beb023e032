/*
 * Runs the real windows with the simulator on the test thread. ConVentana shows Form1 and always
 * disposes it, Esperar pumps the message loop until a condition holds, and Dialogos closes or
 * answers modal boxes and records them. Tests save a project first, drive controls found by name,
 * then reload the file with GestorProyecto to see what autosave wrote. Parallel runs are off
 * because tests share Application.OpenForms, XDG_CONFIG_HOME and the current language.
 */
using WinFormsApp1.Modelos;
using WinFormsApp1.Servicios;
using WinFormsApp1.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WinFormsApp1.Tests;

public class VentanasTests
{
    /// <summary>
    /// Searches all nested controls by name; Single fails when the name matches no control or
    /// several.
    /// </summary>
    private static T Buscar<T>(Control raiz, string nombre) where T : Control =>
        (T)raiz.Controls.Find(nombre, true).Single();

    [Fact]
    public void VentanaPrincipal_AbreElProyectoQueRecibeConElSimulador()
    {
        var ruta = Path.Combine(Carpeta.Nueva(), "ana.heel");
        var sesion = new SesionProyecto();
        sesion.Crear("Botavara", "Ana", "X35", "ESP_7", ruta);
        sesion.Proyecto!.FijarW(12.5);
        sesion.Proyecto.Medidas.Set("LOA", 10.5);
        var serie = sesion.Proyecto.Series[SerieId.Babor1];
        // The mean of -3.5 and -2.5 is -3.0, shown as the absolute 3.00° in the port PD1 box.
        serie.Muestras.AddRange([new MuestraBT(0.05, -3.5), new MuestraBT(0.10, -2.5)]);
        serie.CalcularMedia();
        serie.Estado = EstadoSerie.Completa;
        sesion.Guardar();

        using var dialogos = new Dialogos();
        ConVentana(ruta, ventana =>
        {
            // No modal box appeared while the file was opened.
            Assert.Empty(dialogos.Vistos);
            Assert.Contains(ruta, ventana.Text);
            Assert.Equal("12.50", Buscar<TextBox>(ventana, "TXTB_W").Text);
            Assert.Equal("3.00°", Buscar<TextBox>(ventana, "TXTB_PD1B").Text);
            Assert.Equal("—", Buscar<TextBox>(ventana, "TXTB_PD1E").Text);
            var pd = Buscar<TextBox>(ventana, "TXTB_PD1B");
            pd.Focus();
            Assert.True(pd.Focused);   // a result box keeps the focus, so its Ctrl+C copies it
            // The ● mark sits on the completed port series and not on the empty starboard one.
            Assert.StartsWith("● ", Buscar<RadioButton>(ventana, "BABOR_1").Text);
            Assert.DoesNotContain("●", Buscar<RadioButton>(ventana, "ESTRIBOR_1").Text);
            // The proportional view keeps the designed layout at any size: the results table has room.
            ventana.ClientSize = new Size(1260, 779);
            // DoEvents lets the resize layout run before the group height is read.
            Application.DoEvents();
            Assert.True(Buscar<GroupBox>(ventana, "groupBox2").Height > 0);
        });
    }

    private static bool Esperar(Func<bool> condicion, int ms = 10000)
    {
        var reloj = System.Diagnostics.Stopwatch.StartNew();
        // DoEvents runs timer ticks and queued UI work on this thread between checks; the
        // condition is tested once more after the timeout so a late success still counts.
        while (!condicion() && reloj.ElapsedMilliseconds < ms)
        {
            Application.DoEvents();
            Thread.Sleep(10);
        }
        return condicion();
    }

    /// Abre la ventana principal con el simulador y la cierra al final aunque la prueba falle.
    private static void ConVentana(string? ruta, Action<Form1> prueba)
    {
        var ventana = new Form1(ruta, simulador: true);
        try
        {
            ventana.Show();
            // One pump lets load-time work finish before the test reads controls.
            Application.DoEvents();
            prueba(ventana);
        }
        finally
        {
            // Close disposes a shown form, so it runs only while the window is alive; Dispose
            // follows in every case.
            if (!ventana.IsDisposed) ventana.Close();
            ventana.Dispose();
        }
    }

    private static string ProyectoGuardado(string metodo = "Botavara")
    {
        var ruta = Path.Combine(Carpeta.Nueva(), "m.heel");
        var sesion = new SesionProyecto();
        sesion.Crear(metodo, "Ana", "", "ESP_7", ruta);
        sesion.Guardar();
        return ruta;
    }

    [Fact]
    public void Medicion_SeriePausadaYReanudadaHastaElFinalGuardaSuMedia()
    {
        var ruta = ProyectoGuardado();
        using var dialogos = new Dialogos();
        ConVentana(ruta, ventana =>
        {
            // The data source is private to Form1, so reflection reads it to cut the series to one
            // second, 20 samples.
            var fuente = (IFuenteDatos)typeof(Form1).GetField("_fuenteDatos",
                System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!.GetValue(ventana)!;
            fuente.DuracionSerie = 1;
            var barra = Buscar<ToolStrip>(ventana, "toolStrip1");
            var celda = Buscar<TextBox>(ventana, "TXTB_PD1E");

            Buscar<RadioButton>(ventana, "ESTRIBOR_1").PerformClick();
            barra.Items["BTN_PLAY"]!.PerformClick();
            // Recording is under way once 0.3 s have been recorded.
            Assert.True(Esperar(() => fuente.TiempoGrabacion >= 0.3));
            Assert.False(ventana.MainMenuStrip!.Items[0].Enabled);   // File, locked while measuring
            barra.Items["BTN_PAUSE"]!.PerformClick();
            double enPausa = fuente.TiempoGrabacion;
            // Waits 300 ms with the loop running; the recorded time must not move while paused,
            // and the result box stays empty.
            Esperar(() => false, 300);
            Assert.Equal(enPausa, fuente.TiempoGrabacion);
            Assert.Equal("—", celda.Text);

            barra.Items["BTN_PLAY"]!.PerformClick();
            Assert.True(Esperar(() => celda.Text != "—"));
            // The reloaded file shows the mean only after autosave has written the completed
            // series.
            Assert.True(Esperar(() => GestorProyecto.Cargar(ruta)!.Series["ESTRIBOR_1"].Media is not null));
            var serie = GestorProyecto.Cargar(ruta)!.Series["ESTRIBOR_1"];
            Assert.Equal(20, serie.Muestras.Count);
            Assert.Equal(EstadoSerie.Completa, serie.Estado);
            // The box shows the absolute mean with two decimals and a degree sign.
            Assert.Equal($"{Math.Abs(serie.Media!.Value).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture)}°", celda.Text);
            Assert.StartsWith("● ", Buscar<RadioButton>(ventana, "ESTRIBOR_1").Text);
            Assert.True(ventana.MainMenuStrip.Items[0].Enabled);
            Assert.Empty(dialogos.Vistos);
        });
    }

    [Fact]
    public void Metodo_ElCambioLlegaAlArchivoPorElAutoguardado()
    {
        var ruta = ProyectoGuardado();
        ConVentana(ruta, ventana =>
        {
            // Items[1] is the measurement menu; the Tangones entry sits one submenu level down and
            // is found by its text.
            var medicion = (ToolStripMenuItem)ventana.MainMenuStrip!.Items[1];
            var tangones = medicion.DropDownItems.OfType<ToolStripMenuItem>()
                .SelectMany(m => m.DropDownItems.OfType<ToolStripMenuItem>()).Single(m => m.Text == Textos.MenuTangones);
            tangones.PerformClick();
            // Switching to Tangones hides the port zero radio button at once, while the file is
            // polled until autosave writes the method.
            Assert.False(Buscar<RadioButton>(ventana, "RB_BABOR_0_1").Visible);
            Assert.True(Esperar(() => GestorProyecto.Cargar(ruta)!.Metodo == "Tangones", 5000));
        });
    }

    /// <summary>
    /// Walks every nested control depth-first and returns those of type T.
    /// </summary>
    private static IEnumerable<T> Todos<T>(Control raiz) where T : Control =>
        raiz.Controls.Cast<Control>().SelectMany(c => (c is T t ? new[] { t } : []).Concat(Todos<T>(c)));

    [Fact]
    public void NuevoProyectoYCierre_GuardanAntesLoPendiente()
    {
        var ruta = ProyectoGuardado();
        var nueva = Path.Combine(Carpeta.Nueva(), "bea.heel");
        ConVentana(ruta, ventana =>
        {
            var w = Buscar<TextBox>(ventana, "TXTB_W");
            w.Focus();
            w.Text = "14.5";
            Buscar<TextBox>(ventana, "TXTB_WD").Focus();   // W confirmed: its autosave is pending
            // The new-project dialog gets the name Bea, the next modal gets the new .heel path in
            // its combo box, and each is accepted through its AcceptButton.
            using var dialogos = new Dialogos(f =>
            {
                if (f is DialogoNuevoProyecto) Todos<TextBox>(f).First().Text = "Bea";
                else Todos<ComboBox>(f).First(c => c.Text.EndsWith(".heel")).Text = nueva;
                ((Button)f.AcceptButton).PerformClick();
            });
            ((ToolStripMenuItem)ventana.MainMenuStrip!.Items[0]).DropDownItems["nuevoToolStripMenuItem"]!.PerformClick();
            // Both modal boxes were answered; the pending W edit reached the old file before the
            // switch, and the new file starts without W.
            Assert.Equal(2, dialogos.Vistos.Count);
            Assert.Contains(nueva, ventana.Text);
            Assert.Equal(14.5, GestorProyecto.Cargar(ruta)!.W);
            Assert.Null(GestorProyecto.Cargar(nueva)!.W);

            w.Focus();
            w.Text = "9";
            Buscar<TextBox>(ventana, "TXTB_WD").Focus();
            ventana.Close();   // closing with the autosave still due
            // Closing wrote the pending W into the new file.
            Assert.Equal(9, GestorProyecto.Cargar(nueva)!.W);
        });
    }

    [Fact]
    public void BarraTitulo_SigueAlTituloDeLaVentanaYCierraElPrograma()
    {
        var ruta = ProyectoGuardado();
        ConVentana(null, ventana =>
        {
            var titulo = Buscar<Panel>(ventana, "barraTitulo").Controls.OfType<Label>().Single();
            // With no project the title bar shows only the program name; after opening it follows
            // ventana.Text.
            Assert.Equal("HeelMetrics", titulo.Text);
            ventana.AbrirProyectoDesdeRuta(ruta);
            Assert.Equal(ventana.Text, titulo.Text);
            Assert.Contains(ruta, titulo.Text);
            Buscar<Button>(ventana, "btnCerrar").PerformClick();
            Assert.True(ventana.IsDisposed);
        });
    }

    [Fact]
    public void DatosDelBarco_NombreObligatorioYVelaConPaisYNumero()
    {
        var p = Proyecto.Nuevo("Botavara", "Ana", "ESP_7");
        using var ventana = new FormDatosBarco(p);
        ventana.Show();
        var guardar = Buscar<Button>(ventana, "btnGuardar");
        var error = Buscar<Label>(ventana, "lblError");
        // ESP_7 is split into country ESP and number 7.
        Assert.Equal("ESP", Buscar<TextBox>(ventana, "txtPais").Text);
        Assert.Equal("7", Buscar<TextBox>(ventana, "txtNumero").Text);

        Buscar<TextBox>(ventana, "txtNombre").Text = "  ";
        guardar.PerformClick();
        Assert.Equal(Textos.NombreObligatorio, error.Text);

        Buscar<TextBox>(ventana, "txtNombre").Text = " Bruma ";
        Buscar<TextBox>(ventana, "txtNumero").Text = "";
        guardar.PerformClick();
        // A country without a number is refused, and the project keeps its old name.
        Assert.Equal(Textos.AmbosCamposVela, error.Text);
        Assert.Equal("Ana", p.NombreBarco);

        Buscar<TextBox>(ventana, "txtModelo").Text = "X35";
        Buscar<TextBox>(ventana, "txtPais").Text = "";
        guardar.PerformClick();
        Assert.Equal(DialogResult.OK, ventana.DialogResult);
        // With both parts empty the form is accepted; the name is trimmed and the sail number
        // stored empty.
        Assert.Equal(("Bruma", "X35", ""), (p.NombreBarco, p.Modelo, p.NumeroVela));
    }

    [Fact]
    public void MenuIdioma_GuardaElIdiomaElegidoYMueveLaMarca()
    {
        var config = Carpeta.Nueva();
        // XDG_CONFIG_HOME is redirected to a temporary folder so the language file is written
        // there, and it is restored in finally.
        var anterior = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
        var idioma = Textos.Actual;
        try
        {
            ConVentana(null, ventana =>
            {
                var menu = ventana.MainMenuStrip!.Items.OfType<ToolStripMenuItem>().Single(m => m.Text == Textos.MenuIdioma);
                var espanol = menu.DropDownItems.OfType<ToolStripMenuItem>().Single(m => m.Text == "Español");
                var ingles = menu.DropDownItems.OfType<ToolStripMenuItem>().Single(m => m.Text == "English");
                // Clicking the language not in use shows one modal box, which Dialogos closes.
                using (var dialogos = new Dialogos())
                {
                    (Textos.Actual == Idioma.English ? espanol : ingles).PerformClick();
                    Assert.Single(dialogos.Vistos);
                }
                var elegido = idioma == Idioma.English ? Idioma.Español : Idioma.English;
                Assert.Equal(elegido, Textos.Actual);
                // The chosen language is stored by name in HeelMetrics/idioma.cfg under the
                // redirected folder, and the check mark moves to it.
                Assert.Equal(elegido.ToString(), File.ReadAllText(Path.Combine(config, "HeelMetrics", "idioma.cfg")));
                Assert.Equal(elegido == Idioma.Español, espanol.Checked);
                Assert.Equal(elegido == Idioma.English, ingles.Checked);
            });
        }
        finally
        {
            // Restores the language while the variable still points at the temporary folder.
            Textos.Guardar(idioma);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", anterior);
        }
    }

    [Fact]
    public void Resultados_ExportaCsvYDatDesdeLaVentana()
    {
        var dir = Carpeta.Nueva();
        using var ventana = new FormResultados(ExportadoresTests.Medido());
        ventana.Show();
        using (var dialogos = new Dialogos())
        {
            ventana.EscribirExportacion(Path.Combine(dir, "r.csv"), "csv");
            ventana.EscribirExportacion(Path.Combine(dir, "r.dat"), "txt");
            ventana.EscribirExportacion(dir, "csv");   // a folder cannot be written as a file
            // One box per export; the second is the export notice and the third an error.
            Assert.Equal(3, dialogos.Vistos.Count);
            Assert.StartsWith(Textos.TitExportar + ":", dialogos.Vistos[1]);
            Assert.StartsWith(Textos.TitError + ":", dialogos.Vistos[2]);
        }
        var csv = File.ReadAllLines(Path.Combine(dir, "r.csv"));
        Assert.Equal($"{Textos.ColBarco};Ana", csv[0]);
        Assert.Contains("W1;14.00", csv);
        Assert.Contains("PD1;236.25;15.75;236.25;47.25;236.25;31.50", csv);
        Assert.Contains("RM;23.33", csv);
        // LCF keeps three decimals in the export.
        Assert.Contains("LCF;4.500", csv);
        var dat = File.ReadAllLines(Path.Combine(dir, "r.dat"));
        // The .dat file uses tabs with the same columns as the CSV row.
        Assert.Contains("PD1\t236.25\t15.75\t236.25\t47.25\t236.25\t31.50", dat);
        Assert.Contains("FFM\t1.100", dat);
    }

    [Fact]
    public void Medidas_AceptarConservaLaDensidadConSusTresDecimales()
    {
        var p = Proyecto.Nuevo("Botavara", "Ana", "1");
        p.DensidadAgua = 1.025;
        p.Medidas.Set("LOA", 10.5);
        using var ventana = new FormMedidas(p);
        ventana.Show();
        Application.DoEvents();
        ((Button)ventana.AcceptButton).PerformClick();
        // Accepting without edits keeps the three-decimal density and LOA unchanged.
        Assert.Equal(1.025, p.DensidadAgua);
        Assert.Equal(10.5, p.Medidas.Get("LOA"));
    }
}
