/*
 * Draws PDF documents with SkiaSharp on A4 landscape pages measured in points. Generar produces a
 * chart page, a results page and a hull measurements page, while GenerarVelas produces one page
 * per sail type that has data, or a single notice page when none does. Each page starts with
 * Cabecera, which draws the title, a subheading built by Textos from the project and the current
 * time, and a separator line. Text goes through Texto with an Estilo that pairs a font and a
 * paint; Estilos are created per page and disposed with using, while the four typefaces are static
 * and shared. Missing numbers print as a dash through Fmt.
 */
using System.Reflection;
using SkiaSharp;
using WinFormsApp1.Calculos;
using WinFormsApp1.Modelos;

namespace WinFormsApp1.Servicios;

/// <summary>
/// Genera documentos PDF: un documento principal de 3 páginas (Gráfica,
/// Resultados, Medidas) y un documento de velas aparte con una página por tipo.
/// Todo el contenido se dibuja con SkiaSharp.
/// </summary>
public static class ExportadorPDF
{
    /// <summary>
    /// Every x/y below is an absolute coordinate on this page, with y growing downward and text
    /// placed by its baseline.
    /// </summary>
    const float PAGE_W = 842;   // A4 horizontal (puntos)
    const float PAGE_H = 595;
    const float MARGEN = 50;

    // Colores
    static readonly SKColor NEGRO = SKColors.Black;
    static readonly SKColor GRIS = new(120, 120, 120);
    static readonly SKColor GRIS_CLARO = new(210, 210, 210);
    static readonly SKColor AZUL = new(30, 60, 120);
    static readonly SKColor ROJIZO = new(220, 90, 90);

    // Tipografías almacenadas como campos estáticos — se cargan una sola vez
    // en lugar de crear y destruir una instancia de SKTypeface por cada texto
    // dibujado (que puede ser cientos de llamadas por documento).
    static readonly SKTypeface _tfSegoeNormal =
        SKTypeface.FromFamilyName("Segoe UI", SKFontStyle.Normal);
    static readonly SKTypeface _tfSegoeBold =
        SKTypeface.FromFamilyName("Segoe UI", SKFontStyle.Bold);
    static readonly SKTypeface _tfConsolasNormal =
        SKTypeface.FromFamilyName("Consolas", SKFontStyle.Normal);
    static readonly SKTypeface _tfConsolasBold =
        SKTypeface.FromFamilyName("Consolas", SKFontStyle.Bold);

    // ---------- Documento principal ----------
    public static void Generar(string ruta, Proyecto p, byte[] pngGrafica)
    {
        // Declared before the document so that, with using var, the document is disposed first and
        // the file stream after it.
        using var stream = new SKFileWStream(ruta);
        using var doc = SKDocument.CreatePdf(stream);

        PaginaGrafica(doc, p, pngGrafica);
        PaginaResultados(doc, p);
        PaginaMedidas(doc, p);

        // Close completes the PDF; each page has to be ended before the next BeginPage and before
        // this call.
        doc.Close();
    }

    // ---------- Fuentes y helpers ----------
    static Estilo FTitulo() => new(_tfSegoeBold, 22, NEGRO);
    static Estilo FSub() => new(_tfSegoeNormal, 12, GRIS);
    static Estilo FLabel() => new(_tfSegoeBold, 13, NEGRO);
    static Estilo FDato() => new(_tfConsolasNormal, 13, NEGRO);
    static Estilo FDatoRojo() => new(_tfConsolasNormal, 13, ROJIZO);

    static void Texto(SKCanvas c, string texto, float x, float y, Estilo e)
        => c.DrawText(texto, x, y, SKTextAlign.Left, e.Fuente, e.Pintura);

    static void Cabecera(SKCanvas c, string titulo, Proyecto p)
    {
        using var fT = FTitulo();
        using var fS = FSub();
        Texto(c, titulo, MARGEN, 60, fT);
        // The subheading includes DateTime.Now, so two exports of the same project differ in this
        // line.
        Texto(c, Textos.PdfSubcabecera(p.NombreBarco.ToUpperInvariant(),
            p.NumeroVela, DateTime.Now, p.FiltroActivo), MARGEN, 80, fS);
        using var linea = new SKPaint { Color = GRIS_CLARO, StrokeWidth = 1 };
        c.DrawLine(MARGEN, 92, PAGE_W - MARGEN, 92, linea);
    }

    // ---------- Página 1: gráfica ----------
    static void PaginaGrafica(SKDocument doc, Proyecto p, byte[]? png)
    {
        using var c = doc.BeginPage(PAGE_W, PAGE_H);
        c.Clear(SKColors.White);
        Cabecera(c, Textos.PdfTitGrafica, p);

        // With a null or empty png the page shows only the header.
        if (png is { Length: > 0 })
        {
            using var img = SKImage.FromEncodedData(png);
            float maxW = PAGE_W - 2 * MARGEN, maxH = PAGE_H - 110 - MARGEN;
            // The image is scaled uniformly to fit below y=110 inside the margins, enlarging or
            // shrinking: maxW is 742 and maxH 435, so a 1484x600 image gets ratio min(0.5, 0.725)
            // = 0.5 and is drawn 742x300 at x=50.
            float ratio = Math.Min(maxW / img.Width, maxH / img.Height);
            float w = img.Width * ratio, h = img.Height * ratio;
            float x = (PAGE_W - w) / 2, y = 110;
            c.DrawImage(img, new SKRect(x, y, x + w, y + h));
        }
        doc.EndPage();
    }

    // ---------- Página 2: resultados ----------
    static void PaginaResultados(SKDocument doc, Proyecto p)
    {
        using var c = doc.BeginPage(PAGE_W, PAGE_H);
        c.Clear(SKColors.White);
        Cabecera(c, Textos.PdfTitResultados, p);

        // En Tangones solo hay valor combinado — cuadrícula de tres columnas base
        // y media no se construye.
        bool bm = p.Metodo != "Tangones";
        var res = CalculadoraResultados.Calcular(p);
        // The valid range comes from the method and LOA; it only affects output when validar is
        // true.
        var (rmin, rmax) = CalculadoraResultados.RangoValido(p.Metodo, p.Medidas.Get("LOA"));
        // Range checking runs only at scale 5; other scales print the scale factor in the footer
        // instead of the range.
        bool validar = p.EscalaGrados == 5;
        using var fLabel = FLabel(); using var fDato = FDato(); using var fRojo = FDatoRojo();
        using var lineaP = new SKPaint { Color = GRIS_CLARO, StrokeWidth = 1, IsAntialias = true };

        // y starts at the column headers and grows 28 after them and 26 per row, so four results
        // land at 158, 184, 210 and 236 and leave y at 262.
        float y = 130;
        if (bm)
        {
            float x1 = MARGEN, x2 = 140, x3 = 340, xw = 540;
            Texto(c, Textos.HdrBabor, x2, y, fLabel);
            Texto(c, Textos.HdrEstribor, x3, y, fLabel);
            Texto(c, Textos.HdrMedia, xw, y, fLabel);
            // Trailing colons are stripped so the W label reads as a column heading.
            Texto(c, Textos.LblWKg.TrimEnd(':'), xw + 160, y, fLabel);
            y += 28;
            foreach (var r in res)
            {
                Texto(c, $"PD{r.N}", x1, y, fLabel);
                DibujarPD(c, r.PdBabor, r.RangoBabor, x2, y, rmin, rmax, validar, fDato, fRojo);
                DibujarPD(c, r.PdEstribor, r.RangoEstribor, x3, y, rmin, rmax, validar, fDato, fRojo);
                DibujarPD(c, r.PdCombinado, r.RangoCombinado, xw, y, rmin, rmax, validar, fDato, fRojo);
                Texto(c, $"W{r.N}: {Fmt(p.ObtenerW(r.N), "0.00")}", xw + 160, y, fDato);
                y += 26;
            }
        }
        else
        {
            // Sin división babor/estribor: percusión combinada y W en dos columnas.
            float x1 = MARGEN, xPd = 170, xW = 500;
            Texto(c, Textos.PdfPdTangones, xPd, y, fLabel);
            Texto(c, Textos.LblWKg.TrimEnd(':'), xW, y, fLabel);
            y += 28;
            foreach (var r in res)
            {
                Texto(c, $"PD{r.N}", x1, y, fLabel);
                DibujarPD(c, r.PdCombinado, r.RangoCombinado, xPd, y, rmin, rmax, validar, fDato, fRojo);
                Texto(c, $"W{r.N}: {Fmt(p.ObtenerW(r.N), "0.00")}", xW, y, fDato);
                y += 26;
            }
        }
        // Everything below is placed relative to where the table ended, so more PD rows push these
        // lines further down the page.
        y += 10;
        if (validar)
            Texto(c, Textos.PdfRangoValido(Fmt(rmin, "0.00"), Fmt(rmax, "0.00")), MARGEN, y, fDato);
        else
            Texto(c, $"{Textos.MenuEscala}: x{p.EscalaGrados}", MARGEN, y, fDato);
        y += 35;

        c.DrawLine(MARGEN, y, PAGE_W - MARGEN, y, lineaP); y += 30;
        Texto(c, Textos.LblWKg, MARGEN, y, fLabel);
        Texto(c, Fmt(p.MediaW(), "0.00"), 120, y, fDato);
        Texto(c, Textos.LblWdM, 250, y, fLabel);
        Texto(c, Fmt(p.WD, "0.00"), 320, y, fDato);
        y += 26;
        Texto(c, Textos.LblRm, MARGEN, y, fLabel);
        using var fRm = new Estilo(_tfConsolasBold, 15, AZUL);
        // The mean RM is computed from the same res list shown in the table.
        Texto(c, Fmt(CalculadoraResultados.RmMedio(res), "0.00") + "  Kg·m", 120, y, fRm);
        y += 40;

        c.DrawLine(MARGEN, y, PAGE_W - MARGEN, y, lineaP); y += 56;
        Texto(c, Textos.LblFFM, MARGEN, y, fLabel);
        Texto(c, Fmt(CalculadoraResultados.FFM(p), "0.000") + " m", 120, y, fDato);
        Texto(c, Textos.LblFAM, 250, y, fLabel);
        Texto(c, Fmt(CalculadoraResultados.FAM(p), "0.000") + " m", 320, y, fDato);
        Texto(c, Textos.LblSg + ":", 450, y, fLabel);
        Texto(c, Fmt(p.DensidadAgua, "0.000") + " " + Textos.UnidadDensidad, 500, y, fDato);
        Texto(c, "LCF:", 650, y, fLabel);
        Texto(c, Fmt(p.Medidas.Get("LCF"), "0.000") + " m", 700, y, fDato);

        doc.EndPage();
    }

    // Una percusión: "12.50  ± 0.90".
    // Si la escala es 5 y el resultado queda fuera, rojo — nunca impide mostrar el dato.
    static void DibujarPD(SKCanvas c, double? pd, double? rango, float x, float y,
                          double min, double max, bool validar,
                          Estilo fNormal, Estilo fRojo)
    {
        // A missing PD prints only a dash, with no range.
        if (pd is null) { Texto(c, "—", x, y, fNormal); return; }
        // Bounds are inclusive: with a range of 1.00 to 3.00, 3.00 is drawn normally and 3.01 in
        // red.
        bool fuera = validar && (pd.Value < min || pd.Value > max);
        // A missing range prints as 0.00, so PD 12.5 without a range reads "12.50  ± 0.00".
        string txt = $"{Fmt(pd, "0.00")}  ± {Fmt(rango ?? 0, "0.00")}";
        Texto(c, txt, x, y, fuera ? fRojo : fNormal);
    }

    // ---------- Página 3: medidas del barco ----------
    static void PaginaMedidas(SKDocument doc, Proyecto p)
    {
        using var c = doc.BeginPage(PAGE_W, PAGE_H);
        c.Clear(SKColors.White);
        Cabecera(c, Textos.PdfTitMedidas, p);

        // Zona reservada para la imagen del barco
        float W = 560, H = 280;
        float x0 = (PAGE_W - W) / 2f;
        // Centres the box between y=120 and 50 points above the bottom: 120 + (545 - 120 - 280) /
        // 2 = 192.5.
        float y0 = 120 + ((PAGE_H - 50) - 120 - H) / 2f;

        // Imagen embebida
        try
        {
            // Any exception before drawing, such as a resource with this exact name not being
            // found, is caught below and the page keeps the reserved box geometry.
            using var stream = typeof(ExportadorPDF)
                .Assembly.GetManifestResourceStream("IxveRen.barco.png")!;
            using var img = SKImage.FromEncodedData(stream);
            float ratio = Math.Min(W / img.Width, H / img.Height);
            float w = img.Width * ratio, h = img.Height * ratio;
            x0 = (PAGE_W - w) / 2f;
            y0 = 120 + ((PAGE_H - 50) - 120 - h) / 2f;
            c.DrawImage(img, new SKRect(x0, y0, x0 + w, y0 + h));
            W = w;
            H = h;
        }
        catch { /* si no está la imagen, seguimos sin ella */ }

        using var fLabel = FLabel();
        using var fDato = FDato();

        // Cajas de datos alrededor de la imagen
        float izq = x0 - 10;
        float der = x0 + W - 60;
        float yArr = y0 - 5;
        float yAb = y0 + H + 15;

        // Anything other than a double becomes null and prints as a dash.
        DibujarCampo(c, "FAMB", p.Medidas.Get("FAMB") is double famb ? famb : (double?)null,
            izq, yArr, fLabel, fDato);
        DibujarCampo(c, "FFMB", p.Medidas.Get("FFMB") is double ffmb ? ffmb : (double?)null,
            der, yArr, fLabel, fDato);
        DibujarCampo(c, "FAME", p.Medidas.Get("FAME") is double fame ? fame : (double?)null,
            izq, yAb, fLabel, fDato);
        DibujarCampo(c, "FFME", p.Medidas.Get("FFME") is double ffme ? ffme : (double?)null,
            der, yAb, fLabel, fDato);

        // Barra inferior
        DibujarCampo(c, Textos.LblSg, p.DensidadAgua, MARGEN, 525, fLabel, fDato, Textos.UnidadDensidad);
        DibujarCampo(c, "LCF", p.Medidas.Get("LCF") is double lcf ? lcf : (double?)null,
            391, 525, fLabel, fDato);

        doc.EndPage();
    }

    static void DibujarCampo(SKCanvas c, string nombre, double? valor,
                             float x, float y, Estilo fLabel, Estilo fDato,
                             string unidad = "m")
    {
        Texto(c, nombre, x, y, fLabel);
        // Three decimals plus a space and the unit, e.g. 1.025 with "m" gives "1.025 m"; null
        // gives a bare dash with no unit.
        string val = valor.HasValue ? Fmt(valor.Value, "0.000") + " " + unidad : "—";
        Texto(c, val, x, y + 18, fDato);
    }

    static string Fmt(double? v, string fmt) =>
        v?.ToString(fmt, System.Globalization.CultureInfo.InvariantCulture) ?? "—";

    // =================================================================
    //  DOCUMENTO DE VELAS (apartado "Velas" separado)
    //
    //  Una página por tipo de vela con datos, con todas las velas de ese
    //  tipo y sus medidas + área calculada.
    // =================================================================
    public static void GenerarVelas(string ruta, Proyecto p)
    {
        using var stream = new SKFileWStream(ruta);
        using var doc = SKDocument.CreatePdf(stream);

        bool algo = false;
        // Pages follow TipoVela declaration order; within a page, sails are sorted by Id
        // ordinally, so "A10" comes before "A2" and uppercase before lowercase.
        foreach (TipoVela tipo in Enum.GetValues<TipoVela>())
        {
            var filas = new List<MedidasVela>();
            foreach (var v in p.Velas.Values)
                if (v.Tipo == tipo && v.TieneDatos) filas.Add(v);
            if (filas.Count == 0) continue;
            filas.Sort((a, b) => string.Compare(a.Id, b.Id, StringComparison.Ordinal));
            PaginaVelas(doc, p, tipo, filas);
            algo = true;
        }

        // Guarantees the document has at least one page even when no sail has data.
        if (!algo)
        {
            using var c = doc.BeginPage(PAGE_W, PAGE_H);
            c.Clear(SKColors.White);
            Cabecera(c, Textos.PdfTitVelas, p);
            using var fSub = FSub();
            Texto(c, Textos.PdfSinVelas, MARGEN, 140, fSub);
            doc.EndPage();
        }

        doc.Close();
    }

    static void PaginaVelas(SKDocument doc, Proyecto p, TipoVela tipo, List<MedidasVela> velas)
    {
        using var c = doc.BeginPage(PAGE_W, PAGE_H);
        c.Clear(SKColors.White);
        Cabecera(c, $"{Textos.PdfTitVelas} — {tipo}", p);

        using var fLabel = FLabel();
        using var fDato  = FDato();
        using var fAzul  = new Estilo(_tfConsolasBold, 13, AZUL);
        using var linea  = new SKPaint { Color = GRIS_CLARO, StrokeWidth = 1, IsAntialias = true };

        var campos = CatalogoVelas.CamposDe(tipo);
        float izq = MARGEN, der = PAGE_W - MARGEN;
        float anchoId = 90, anchoArea = 100;
        // Id and area columns are fixed and the rest is shared equally: 742 - 90 - 100 = 552, so
        // five fields get 110.4 points each.
        float anchoCampo = (der - izq - anchoId - anchoArea) / campos.Count;

        float y = 130;
        float x = izq;
        Texto(c, Textos.PdfColVela, x, y, fLabel);
        x += anchoId;
        foreach (var k in campos)
        {
            Texto(c, CatalogoVelas.EtiquetaDe(k), x, y, fLabel);
            x += anchoCampo;
        }
        Texto(c, Textos.PdfColArea, x, y, fLabel);
        y += 8;
        c.DrawLine(izq, y, der, y, linea);
        // Header row at y=130, rule at 138, first sail row at 160, then every 24 points.
        y += 22;

        foreach (var vela in velas)
        {
            x = izq;
            Texto(c, vela.Id, x, y, fLabel);
            x += anchoId;
            foreach (var k in campos)
            {
                // Measurements use three decimals and the area two, drawn in bold blue.
                Texto(c, Fmt(vela.Get(k), "0.000"), x, y, fDato);
                x += anchoCampo;
            }
            var area = CalculadoraVelas.Area(vela);
            Texto(c, Fmt(area, "0.00"), x, y, fAzul);
            y += 24;
        }

        doc.EndPage();
    }

    /// <summary>Estilo de texto: un SKFont + SKPaint compartidos.</summary>
    sealed class Estilo : IDisposable
    {
        public readonly SKFont Fuente;
        public readonly SKPaint Pintura;
        /// <summary>
        /// Both font edging and paint are antialiased; the typeface is only referenced, never
        /// owned.
        /// </summary>
        public Estilo(SKTypeface tf, float tam, SKColor color)
        {
            Fuente = new SKFont(tf, tam) { Edging = SKFontEdging.Antialias };
            Pintura = new SKPaint { Color = color, IsAntialias = true };
        }
        /// <summary>
        /// Frees the font and paint only; the typeface stays alive in its static field for later
        /// pages.
        /// </summary>
        public void Dispose() { Fuente.Dispose(); Pintura.Dispose(); }
    }
}
