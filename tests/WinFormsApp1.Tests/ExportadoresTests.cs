/*
 * Checks the three exporters against one fully measured project. The DXT export is read back as
 * XML and its FIELD values compared. The PDFs are checked only for header, trailer and page count.
 * The results export is split into lines and searched for whole rows. Medido builds the shared
 * project and the window tests reuse it, so changing its values moves the expected numbers in both
 * files.
 */
using System.Text.RegularExpressions;
using System.Xml.Linq;
using SkiaSharp;
using WinFormsApp1.Modelos;
using WinFormsApp1.Servicios;
using Xunit;

namespace WinFormsApp1.Tests;

public class ExportadoresTests
{
    /// <summary>
    /// Only BABOR_1 and ESTRIBOR_1 get a mean, so only row 1 has PD values; no zero series are set,
    /// so each mean is used as it stands.
    /// </summary>
    internal static Proyecto Medido(string metodo = "Botavara")
    {
        var p = Proyecto.Nuevo(metodo, "Ana", "ESP_7");
        p.Modelo = "X35";
        p.DensidadAgua = 1.025;
        p.W = 10;
        p.FijarW(1, 14);
        p.WD = 5;
        p.Series["BABOR_1"].Media = -3;
        p.Series["BABOR_1"].Rango = 0.2;
        p.Series["ESTRIBOR_1"].Media = 3;
        p.Series["ESTRIBOR_1"].Rango = 0.6;
        p.Medidas.Set("FFMB", 1.0);
        p.Medidas.Set("FFME", 1.2);
        p.Medidas.Set("LCF", 4.5);
        p.Velas["MAIN"] = VelasTests.Mayor();
        // A1 has SLU 14.2 and SLE 13.6, whose mean 13.9 is the ASL checked in the DXT; J1 is added
        // with no values to cover an empty sail.
        p.Velas["A1"] = VelasTests.Vela("A1", TipoVela.Asymmetric, ("SLU", 14.2), ("SLE", 13.6), ("SFL", 6), ("SHW", 6));
        p.Velas["J1"] = new MedidasVela { Id = "J1", Tipo = TipoVela.Headsail };
        return p;
    }

    [Fact]
    public void Dxt_EscribeLosCamposOrcDelProyecto()
    {
        var ruta = Path.Combine(Carpeta.Nueva(), "a.dxt");
        ExportadorDXT.Generar(Medido(), ruta);
        var input = XDocument.Load(ruta).Root!.Element("INPUT")!;
        Assert.Equal("2026", (string?)input.Attribute("version"));
        var campos = input.Elements("FIELD").ToDictionary(f => (string)f.Attribute("fieldname")!, f => (string?)f.Attribute("value"));
        Assert.Equal("Ana", campos["YachtName"]);
        // The underscore in the sail number ESP_7 comes out as a hyphen.
        Assert.Equal("ESP-7", campos["SailNo"]);
        Assert.Equal("X35", campos["Class"]);
        Assert.Equal("14", campos["W1"]);
        Assert.Equal("10", campos["W4"]);
        // PD1 236.25 is 3° × 78.75 on each side and also their mean; PD2 has no value because
        // BABOR_2 and ESTRIBOR_2 were never measured.
        Assert.Equal("236.25", campos["PD1"]);
        Assert.Null(campos["PD2"]);
        Assert.Equal("5", campos["WD"]);
        Assert.Equal("1.025", campos["SG"]);
        // FFM 1.100 is the mean of FFMB 1.0 and FFME 1.2; with no FAM measure the field has no
        // value attribute, so the lookup gives null.
        Assert.Equal("1.100", campos["FFM"]);
        Assert.Null(campos["FAM"]);
        Assert.Equal("4.500", campos["LCF"]);
        // PLM is 9000 for Botavara, while the Tangones test below expects 4500; P and E come from
        // the mainsail values in Mayor.
        Assert.Equal("9000", campos["PLM"]);
        Assert.Equal("10", campos["P"]);
        Assert.Equal("4", campos["E"]);

        var sails = input.Element("SAILS")!.Elements("SAIL").ToList();
        // Sail blocks come in this fixed order even for a type with no sail, as sym_spin shows;
        // the jib block has no RECORD because J1 holds no values.
        Assert.Equal(["main", "jib", "sym_spin", "asym_spin"], sails.Select(s => (string)s.Attribute("SailCode")!));
        Assert.Empty(sails[1].Elements("RECORD"));   // J1 sin datos
        Assert.Empty(sails[2].Elements("RECORD"));
        // Reads one field of a sail's first RECORD; Single fails if the name is missing or
        // repeated.
        string? Valor(XElement sail, string nombre) => sail.Element("RECORD")!.Elements("FIELD")
            .Where(f => (string?)f.Attribute("fieldname") == nombre).Select(f => (string?)f.Attribute("value")).Single();
        Assert.Equal("0.2", Valor(sails[0], "HB"));
        // HB is the mainsail's MHB, and SailArea is the same 22.9375 that CalculadoraVelas.Area
        // gives for Mayor.
        Assert.Equal("22.9375", Valor(sails[0], "SailArea"));
        Assert.Equal("13.9", Valor(sails[3], "ASL"));
        Assert.Equal("A1", Valor(sails[3], "SailId"));
    }

    [Fact]
    public void Dxt_TangonesUsaOtroPlm()
    {
        var ruta = Path.Combine(Carpeta.Nueva(), "t.dxt");
        ExportadorDXT.Generar(Medido("Tangones"), ruta);
        Assert.Contains(XDocument.Load(ruta).Descendants("FIELD"),
            f => (string?)f.Attribute("fieldname") == "PLM" && (string?)f.Attribute("value") == "4500");
    }

    private static int Paginas(string ruta)
    {
        // ISO-8859-1 maps every byte to one char, so binary PDF streams read as text without
        // decoding errors.
        var texto = File.ReadAllText(ruta, System.Text.Encoding.GetEncoding("ISO-8859-1"));
        Assert.StartsWith("%PDF-", texto);
        Assert.Contains("%%EOF", texto);
        // The \b keeps /Type /Pages, the page tree node, out of the count.
        return Regex.Matches(texto, @"/Type\s*/Page\b").Count;
    }

    [Fact]
    public void Pdf_DocumentoPrincipalDeTresPaginas_YDeVelasUnaPorTipo()
    {
        var dir = Carpeta.Nueva();
        var p = Medido();
        using var grafica = new SKBitmap(40, 20);
        var png = grafica.Encode(SKEncodedImageFormat.Png, 100).ToArray();
        // The main report has three pages both with a graph image and, for Tangones, with an empty
        // image array.
        ExportadorPDF.Generar(Path.Combine(dir, "a.pdf"), p, png);
        Assert.Equal(3, Paginas(Path.Combine(dir, "a.pdf")));
        ExportadorPDF.Generar(Path.Combine(dir, "t.pdf"), Medido("Tangones"), []);
        Assert.Equal(3, Paginas(Path.Combine(dir, "t.pdf")));

        // Two pages here, where MAIN and A1 hold values and J1 holds none; with no sails at all
        // the document still has one page.
        ExportadorPDF.GenerarVelas(Path.Combine(dir, "v.pdf"), p);
        Assert.Equal(2, Paginas(Path.Combine(dir, "v.pdf")));
        p.Velas.Clear();
        ExportadorPDF.GenerarVelas(Path.Combine(dir, "sin.pdf"), p);
        Assert.Equal(1, Paginas(Path.Combine(dir, "sin.pdf")));
    }

    [Fact]
    public void Resultados_CsvConPuntoYComa_YTextoConTabuladores()
    {
        var p = Medido();
        var r = WinFormsApp1.Calculos.CalculadoraResultados.Calcular(p);
        // Rows are split on Environment.NewLine, so the CSV must join them with it for whole-row
        // matches to work.
        var csv = ExportadorResultados.Generar(p, r, "csv").Split([Environment.NewLine], StringSplitOptions.None);
        Assert.Equal($"{Textos.ColBarco};Ana", csv[0]);
        Assert.Contains("W1;14.00", csv);
        // W is the mean weight (14 + 10 + 10 + 10) / 4 = 11; W1 is the first halyard's 14.
        Assert.Contains("W;11.00", csv);
        Assert.Contains("WD;5.00", csv);
        // Columns are port PD and range, starboard PD and range, then combined: ranges 0.2 and 0.6
        // times 78.75 give 15.75 and 47.25, and their mean 31.50.
        Assert.Contains("PD1;236.25;15.75;236.25;47.25;236.25;31.50", csv);
        Assert.Contains("PD2;—;—;—;—;—;—", csv);
        // RM 23.33 matches W1 14 × WD 5 / 3°.
        Assert.Contains("RM;23.33", csv);
        Assert.Contains("FFM;1.100", csv);
        Assert.Contains("FAM;—", csv);

        var tangones = Medido("Tangones");
        var txt = ExportadorResultados.Generar(tangones, WinFormsApp1.Calculos.CalculadoraResultados.Calcular(tangones), "txt");
        // The Tangones text has one PD and one range per row: 6° × 78.75 = 472.50 and (0.2 + 0.6)
        // × 78.75 = 63.00, separated by tabs.
        Assert.Contains($"PD\t{Textos.ColValor}\t{Textos.ColRango}", txt);
        Assert.Contains("PD1\t472.50\t63.00", txt);
        Assert.DoesNotContain(";", txt);
    }
}
