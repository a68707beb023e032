/*
 * Round-trips a measured project through SesionProyecto save and open, then checks weight,
 * degree-scale, default file name and number formatting rules. ProyectoMedido fills weights, one
 * series with samples and its mean, a measure and a mainsail value. The reopened copy is then
 * compared field by field.
 */
using WinFormsApp1.Modelos;
using WinFormsApp1.Servicios;
using Xunit;

namespace WinFormsApp1.Tests;

public class ProyectoTests
{
    private static SesionProyecto ProyectoMedido(string ruta)
    {
        var sesion = new SesionProyecto();
        sesion.Crear("Botavara", "Ana", "X35", "ESP_7", ruta);
        var p = sesion.Proyecto!;
        // FijarW(10) sets all four halyards; FijarW(2, 14) then changes the second, so W becomes
        // (10 + 14 + 10 + 10) / 4 = 11.
        p.FijarW(10);
        p.FijarW(2, 14);
        p.WD = 5.5;
        var s = p.Series[SerieId.Babor1];
        s.Muestras.AddRange([new MuestraBT(0.05, -3.1), new MuestraBT(0.10, -2.9)]);
        // The mean of -3.1 and -2.9 is -3.0, checked again after reopening.
        s.CalcularMedia();
        s.Estado = EstadoSerie.Completa;
        p.Medidas.Set("FFMB", 1.25);
        new ServicioVelas(p).ObtenerOCrear("MAIN", TipoVela.Mainsail).Set("P", 12.5);
        return sesion;
    }

    [Fact]
    public async Task GuardarYAbrir_ConservaSeriesPesosMedidasYVelas()
    {
        var dir = Carpeta.Nueva();
        var ruta = Path.Combine(dir, "a.heel");
        var sesion = ProyectoMedido(ruta);
        sesion.Guardar();
        // The async save writes over the file made by Guardar; no .tmp sibling may remain
        // afterwards.
        await sesion.GuardarAsync();   // sobre un archivo existente: reemplazo
        Assert.False(File.Exists(ruta + ".tmp"));

        var abierta = new SesionProyecto();
        Assert.True(abierta.Abrir(ruta));
        var p = abierta.Proyecto!;
        Assert.Equal(ruta, abierta.Ruta);
        Assert.Equal("Ana", p.NombreBarco);
        Assert.Equal("X35", p.Modelo);
        // DensidadAgua is never set here, so 1.025 comes from the project as created and survives
        // the save.
        Assert.Equal(1.025, p.DensidadAgua);
        Assert.Equal(14, p.ObtenerW(2));
        Assert.Equal(11, p.W);
        Assert.Equal(5.5, p.WD);
        var s = p.Series[SerieId.Babor1];
        Assert.Equal(2, s.Muestras.Count);
        Assert.Equal(-2.9, s.Muestras[1].Angulo);
        Assert.Equal(-3.0, s.Media!.Value, 12);
        Assert.Equal(EstadoSerie.Completa, s.Estado);
        Assert.Equal(1.25, p.Medidas.Get("FFMB"));
        Assert.Equal(12.5, p.Velas["MAIN"].Get("P"));
        Assert.Equal(TipoVela.Mainsail, p.Velas["MAIN"].Tipo);
    }

    [Fact]
    public void GuardarComo_CambiaLaRutaDeLaSesion()
    {
        var dir = Carpeta.Nueva();
        var sesion = ProyectoMedido(Path.Combine(dir, "a.heel"));
        var otra = Path.Combine(dir, "b.heel");
        sesion.GuardarComo(otra);
        Assert.Equal(otra, sesion.Ruta);
        Assert.Equal("Ana", GestorProyecto.Cargar(otra)!.NombreBarco);
        // a.heel was never saved, and saving as b.heel must not create it.
        Assert.False(File.Exists(Path.Combine(dir, "a.heel")));
    }

    [Fact]
    public void Abrir_ArchivoInexistenteNoAbreNada_YUnProyectoSinSeriesLasCompleta()
    {
        var dir = Carpeta.Nueva();
        var sesion = new SesionProyecto();
        Assert.False(sesion.Abrir(Path.Combine(dir, "no.heel")));
        Assert.Null(sesion.Proyecto);

        var ruta = Path.Combine(dir, "viejo.heel");
        // A file holding only the boat name; opening it fills in all 17 series with their index
        // and side.
        File.WriteAllText(ruta, "{\"NombreBarco\":\"Viejo\"}");
        Assert.True(sesion.Abrir(ruta));
        Assert.Equal(17, sesion.Proyecto!.Series.Count);
        Assert.Equal(0, sesion.Proyecto.Series["BABOR_0_4"].Indice);
        Assert.Equal("Estribor", sesion.Proyecto.Series["ESTRIBOR_3"].Lado);
    }

    [Fact]
    public void Pesos_UnaDrizaRecalculaLaMedia_YLaEscalaSoloAdmiteSusValores()
    {
        var p = Proyecto.Nuevo("Botavara", "A", "1");
        p.W = 10;
        p.FijarW(3, 14);
        Assert.Equal(new double?[] { 10, 10, 14, 10 }, Enumerable.Range(1, 4).Select(p.ObtenerW));
        Assert.Equal(11, p.W);
        // Halyard numbers run 1 to 4, so 5 throws.
        Assert.Throws<ArgumentOutOfRangeException>(() => p.FijarW(5, 1));
        p.EscalaGrados = 30;
        Assert.Equal(30, p.EscalaGrados);
        // 7 is not an accepted scale value and reads back as 5, not as the previous 30.
        p.EscalaGrados = 7;
        Assert.Equal(5, p.EscalaGrados);
    }

    [Fact]
    public void NombrePredeterminado_LimpiaNombreYModeloYOmitePartesVacias()
    {
        // Name and model are upper-cased with spaces turned to underscores, the sail number loses
        // its underscore, and the last argument is appended; a slash is dropped and an empty model
        // leaves no empty part.
        Assert.Equal("ANA_X_35_ESP7_2026.heel", SesionProyecto.NombrePredeterminado("ana", "x 35", "ESP_7", 2026));
        Assert.Equal("ANA_ESP7_2026.heel", SesionProyecto.NombrePredeterminado("a/na", "", "ESP_7", 2026));
    }

    [Fact]
    public void FormatoNumerico_LeeComasYFormateaEnInvariante()
    {
        Assert.Equal(1.5, FormatoNumerico.Parsear("1,5"));
        Assert.Equal(2.25, FormatoNumerico.Parsear(" 2.25 "));
        Assert.Null(FormatoNumerico.Parsear("  "));
        Assert.Null(FormatoNumerico.Parsear("abc"));
        // A text with both separators is rejected rather than read as a thousands group.
        Assert.Null(FormatoNumerico.Parsear("1.234,5"));
        // Formatear defaults to two decimals in invariant culture; null gives the vacio text.
        Assert.Equal("2.50", FormatoNumerico.Formatear(2.5));
        Assert.Equal("3.142", FormatoNumerico.Formatear(Math.PI, "0.000"));
        Assert.Equal("—", FormatoNumerico.Formatear(null, vacio: "—"));
    }
}
