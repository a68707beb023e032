/*
 * Builds in memory a text report of a project's results as rows of cells joined by a separator: a
 * semicolon when formato is exactly "csv" and a tab for any other value. Rows come in blocks
 * separated by blank lines: identification and W values, a PD table whose columns depend on the
 * method, the mean RM, then FFM, FAM, LCF and density. Numbers use the invariant culture with two
 * or three decimals and a dash when missing. The string is returned without being written
 * anywhere.
 */
using System.Text;
using WinFormsApp1.Calculos;
using WinFormsApp1.Modelos;

namespace WinFormsApp1.Servicios;

/// <summary>
/// Genera CSV (separador punto y coma, compatible con Excel en español) y
/// texto con tabulador para los resultados de un proyecto.
/// </summary>
public static class ExportadorResultados
{
    /// <param name="formato">"csv" o "txt"</param>
    public static string Generar(Proyecto proyecto,
                                 List<ResultadoPD> resultados,
                                 string formato)
    {
        // Any other value, including "CSV" in capitals, produces tab-separated text.
        string sep = formato == "csv" ? ";" : "\t";
        var sb = new StringBuilder();

        sb.AppendLine($"{Textos.ColBarco}{sep}{proyecto.NombreBarco}");
        sb.AppendLine($"{Textos.ColVela}{sep}{proyecto.NumeroVela}");
        sb.AppendLine($"{Textos.ColMetodo}{sep}{proyecto.Metodo}");
        sb.AppendLine($"W{sep}{Fmt(proyecto.MediaW())}");
        // All four W slots are listed after the mean, with a dash for each empty one.
        for (int i = 1; i <= 4; i++) sb.AppendLine($"W{i}{sep}{Fmt(proyecto.ObtenerW(i))}");
        sb.AppendLine($"WD{sep}{Fmt(proyecto.WD)}");
        sb.AppendLine();

        // The non-Tangones table has seven columns: the PD label, then port, starboard and mean,
        // each followed by its range.
        if (proyecto.Metodo != "Tangones")
        {
            sb.AppendLine($"PD{sep}{Textos.ColBabor}{sep}{Textos.ColRangoBabor}{sep}" +
                          $"{Textos.ColEstribor}{sep}{Textos.ColRangoEstribor}{sep}" +
                          $"{Textos.ColMedia}{sep}{Textos.ColRangoMedia}");
            foreach (var r in resultados)
                sb.AppendLine($"PD{r.N}{sep}{Fmt(r.PdBabor)}{sep}{Fmt(r.RangoBabor)}{sep}" +
                              $"{Fmt(r.PdEstribor)}{sep}{Fmt(r.RangoEstribor)}{sep}" +
                              $"{Fmt(r.PdCombinado)}{sep}{Fmt(r.RangoCombinado)}");
        }
        else
        {
            sb.AppendLine($"PD{sep}{Textos.ColValor}{sep}{Textos.ColRango}");
            foreach (var r in resultados)
                sb.AppendLine($"PD{r.N}{sep}{Fmt(r.PdCombinado)}{sep}{Fmt(r.RangoCombinado)}");
        }

        sb.AppendLine();
        // RM comes from the resultados argument rather than being recomputed from the project, so
        // it matches the rows printed above.
        sb.AppendLine($"RM{sep}{Fmt(CalculadoraResultados.RmMedio(resultados))}");
        sb.AppendLine();
        sb.AppendLine($"FFM{sep}{Fmt3(CalculadoraResultados.FFM(proyecto))}");
        sb.AppendLine($"FAM{sep}{Fmt3(CalculadoraResultados.FAM(proyecto))}");
        sb.AppendLine($"LCF{sep}{Fmt3(proyecto.Medidas.Get("LCF"))}");
        sb.AppendLine($"SG{sep}{Fmt3(proyecto.DensidadAgua)}");

        return sb.ToString();
    }

    // Formateadores centralizados en FormatoNumerico (usan "—" para nulo).
    private static string Fmt(double? valor) => FormatoNumerico.Formatear(valor, "0.00", vacio: "—");
    private static string Fmt3(double? valor) => FormatoNumerico.Formatear(valor, "0.000", vacio: "—");
}
