using WinFormsApp1.Modelos;
using WinFormsApp1.Servicios;
using WinFormsApp1.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WinFormsApp1.Tests;

public class VentanasTests
{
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
        serie.Muestras.AddRange([new MuestraBT(0.05, -3.5), new MuestraBT(0.10, -2.5)]);
        serie.CalcularMedia();
        serie.Estado = EstadoSerie.Completa;
        sesion.Guardar();

        using var dialogos = new Dialogos();
        using var ventana = new Form1(ruta, simulador: true);
        ventana.Show();
        Application.DoEvents();

        Assert.Empty(dialogos.Vistos);
        Assert.Contains(ruta, ventana.Text);
        Assert.Equal("12.50", Buscar<TextBox>(ventana, "TXTB_W").Text);
        Assert.Equal("3.00°", Buscar<TextBox>(ventana, "TXTB_PD1B").Text);
        Assert.Equal("—", Buscar<TextBox>(ventana, "TXTB_PD1E").Text);
        Assert.StartsWith("● ", Buscar<RadioButton>(ventana, "BABOR_1").Text);
        Assert.DoesNotContain("●", Buscar<RadioButton>(ventana, "ESTRIBOR_1").Text);
        // The proportional view keeps the designed layout at any size: the results table has room.
        ventana.ClientSize = new Size(1260, 779);
        Application.DoEvents();
        Assert.True(Buscar<GroupBox>(ventana, "groupBox2").Height > 0);
        ventana.Close();
    }

    [Fact]
    public void DatosDelBarco_NombreObligatorioYVelaConPaisYNumero()
    {
        var p = Proyecto.Nuevo("Botavara", "Ana", "ESP_7");
        using var ventana = new FormDatosBarco(p);
        ventana.Show();
        var guardar = Buscar<Button>(ventana, "btnGuardar");
        var error = Buscar<Label>(ventana, "lblError");
        Assert.Equal("ESP", Buscar<TextBox>(ventana, "txtPais").Text);
        Assert.Equal("7", Buscar<TextBox>(ventana, "txtNumero").Text);

        Buscar<TextBox>(ventana, "txtNombre").Text = "  ";
        guardar.PerformClick();
        Assert.Equal(Textos.NombreObligatorio, error.Text);

        Buscar<TextBox>(ventana, "txtNombre").Text = " Bruma ";
        Buscar<TextBox>(ventana, "txtNumero").Text = "";
        guardar.PerformClick();
        Assert.Equal(Textos.AmbosCamposVela, error.Text);
        Assert.Equal("Ana", p.NombreBarco);

        Buscar<TextBox>(ventana, "txtModelo").Text = "X35";
        Buscar<TextBox>(ventana, "txtPais").Text = "";
        guardar.PerformClick();
        Assert.Equal(DialogResult.OK, ventana.DialogResult);
        Assert.Equal(("Bruma", "X35", ""), (p.NombreBarco, p.Modelo, p.NumeroVela));
    }

    [Fact]
    public void MenuIdioma_GuardaElIdiomaElegidoYMueveLaMarca()
    {
        var config = Carpeta.Nueva();
        var anterior = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
        var idioma = Textos.Actual;
        try
        {
            using var ventana = new Form1(simulador: true);
            ventana.Show();
            var menu = ventana.MainMenuStrip!.Items.OfType<ToolStripMenuItem>().Single(m => m.Text == Textos.MenuIdioma);
            var espanol = menu.DropDownItems.OfType<ToolStripMenuItem>().Single(m => m.Text == "Español");
            var ingles = menu.DropDownItems.OfType<ToolStripMenuItem>().Single(m => m.Text == "English");
            using (var dialogos = new Dialogos())
            {
                (Textos.Actual == Idioma.English ? espanol : ingles).PerformClick();
                Assert.Single(dialogos.Vistos);
            }
            var elegido = idioma == Idioma.English ? Idioma.Español : Idioma.English;
            Assert.Equal(elegido, Textos.Actual);
            Assert.Equal(elegido.ToString(), File.ReadAllText(Path.Combine(config, "HeelMetrics", "idioma.cfg")));
            Assert.Equal(elegido == Idioma.Español, espanol.Checked);
            Assert.Equal(elegido == Idioma.English, ingles.Checked);
            ventana.Close();
        }
        finally
        {
            Textos.Guardar(idioma);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", anterior);
        }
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
        Assert.Equal(1.025, p.DensidadAgua);
        Assert.Equal(10.5, p.Medidas.Get("LOA"));
    }
}
