/*
 * Computes the results for positions n = 1 to 4 from a project's recorded series and measurements.
 * Calcular turns each series' Media and Rango into PD values through FACTOR_PD, in one of two ways
 * chosen by the method. It then calls CalcularRm, which combines those PD values with ObtenerW and
 * the port and starboard Wd. The RmMedio methods average the Rm values of the resulting list, and
 * FFM and FAM average pairs of measurements.
 */
using WinFormsApp1.Modelos;

namespace WinFormsApp1.Calculos;

/// <summary>
/// FFM = (FFMB+FFME)/2, FAM = (FAMB+FAME)/2, Rm medio = media(Rm).
/// </summary>
public static class CalculadoraResultados
{
    public const double FACTOR_PD = 78.75;

    /// <summary>
    /// A null loa compares as not greater than 24, so it gets (2, 4); for example, loa 30 gives (1,
    /// 4).
    /// </summary>
    public static (double desde, double hasta) RangoGradosValido(double? loa) =>
        (loa > 24 ? 1 : 2, 4);

    public static (double desde, double hasta) RangoValido(string metodo, double? loa = null)
    {
        var (desde, hasta) = RangoGradosValido(loa);
        // The factor is doubled only for the exact string "Tangones". For example, loa 30 with
        // Tangones gives (157.5, 630), and a null loa with any other method gives (157.5, 315).
        var factor = FACTOR_PD * (metodo == "Tangones" ? 2 : 1);
        return (desde * factor, hasta * factor);
    }

    /// <summary>
    /// Wd por babor y estribor; si falta alguno se usa WD. La media es la de ambos lados
    /// cuando existen y, si no, WD.
    /// </summary>
    public static (double? babor, double? estribor, double? media) Wd(Proyecto p)
    {
        var wdBabor = p.WdBabor ?? p.WD;
        var wdEstribor = p.WdEstribor ?? p.WD;
        // The mean is taken only when both sides resolve. For example, WdBabor 2, no WdEstribor
        // and WD 3 give starboard 3 and mean 2.5. If one side is missing and WD is also null, the
        // mean is WD, so it is null.
        var media = wdBabor != null && wdEstribor != null ? (wdBabor.Value + wdEstribor.Value) / 2 : p.WD;
        return (wdBabor, wdEstribor, media);
    }

    public static void CalcularRm(Proyecto p, ResultadoPD r)
    {
        // Previous values are cleared first, so an early return leaves nulls instead of stale Rm
        // values.
        r.Rm = r.RmBabor = r.RmEstribor = null;
        var w = p.ObtenerW(r.N);
        // The "not > 0" pattern rejects null, zero and negative W.
        if (w is not > 0) return;
        var wd = Wd(p);
        r.Rm = Rm(w.Value, wd.media, r.PdCombinado);
        r.RmBabor = Rm(w.Value, wd.babor, r.PdBabor);
        r.RmEstribor = Rm(w.Value, wd.estribor, r.PdEstribor);
    }

    private static double? Rm(double w, double? wd, double? pd)
    {
        if (pd is not > 0 || wd is not > 0) return null;
        // Rm = w·wd·78.75/pd. For example, w 100, wd 2 and pd 157.5 give 100.
        return w * wd!.Value * FACTOR_PD / pd.Value;
    }

    public static List<ResultadoPD> Calcular(Proyecto p)
    {
        var resultados = new List<ResultadoPD>();
        // Any method other than "Tangones", including null, follows the inclinometer path.
        var inclinometro = p.Metodo != "Tangones";
        for (var n = 1; n <= 4; n++)
        {
            var r = new ResultadoPD { N = n };

            if (inclinometro)
            {
                // PD = |(media_orig - media_cero) × 78.75|
                var mdB = p.Series.GetValueOrDefault($"BABOR_{n}")?.Media;
                var mdE = p.Series.GetValueOrDefault($"ESTRIBOR_{n}")?.Media;
                var mdBr = p.Series.GetValueOrDefault($"BABOR_{n}")?.Rango;
                var mdEr = p.Series.GetValueOrDefault($"ESTRIBOR_{n}")?.Rango;

                if (mdB != null)
                {
                    // A missing zero series counts as a mean of 0. For example, a mean of 1.2
                    // against a zero mean of 0.2 gives PD 78.75.
                    var mcB = p.Series.GetValueOrDefault($"BABOR_0_{n}")?.Media ?? 0;
                    r.PdBabor = Math.Abs((mdB.Value - mcB) * FACTOR_PD);
                    r.RangoBabor = mdBr != null ? Math.Abs(mdBr.Value * FACTOR_PD) : null;
                }
                if (mdE != null)
                {
                    var mcE = p.Series.GetValueOrDefault($"ESTRIBOR_0_{n}")?.Media ?? 0;
                    r.PdEstribor = Math.Abs((mdE.Value - mcE) * FACTOR_PD);
                    r.RangoEstribor = mdEr != null ? Math.Abs(mdEr.Value * FACTOR_PD) : null;
                }
                // The combined values exist only when both sides have a PD, and the same holds for
                // both ranges.
                if (r.PdBabor != null && r.PdEstribor != null)
                {
                    r.PdCombinado = (r.PdBabor.Value + r.PdEstribor.Value) / 2;
                    if (r.RangoBabor != null && r.RangoEstribor != null)
                        r.RangoCombinado = (r.RangoBabor.Value + r.RangoEstribor.Value) / 2;
                }
            }
            else
            {
                // Tangones: |(media(babor_n) - media(estribor_n)) × 78.75|
                var mdB = p.Series.GetValueOrDefault($"BABOR_{n}")?.Media;
                var mdE = p.Series.GetValueOrDefault($"ESTRIBOR_{n}")?.Media;
                var mdBr = p.Series.GetValueOrDefault($"BABOR_{n}")?.Rango;
                var mdEr = p.Series.GetValueOrDefault($"ESTRIBOR_{n}")?.Rango;
                if (mdB != null && mdE != null)
                {
                    // With Tangones only the combined PD exists. It is the difference of the two
                    // side means, and the two ranges are added rather than averaged.
                    r.PdCombinado = Math.Abs((mdB.Value - mdE.Value) * FACTOR_PD);
                    if (mdBr != null && mdEr != null)
                        r.RangoCombinado = Math.Abs((mdBr.Value + mdEr.Value) * FACTOR_PD);
                }
            }

            // This runs for every position, so a position without PD still gets null Rm values.
            CalcularRm(p, r);
            resultados.Add(r);
        }
        return resultados;
    }

    public static double? RmMedio(List<ResultadoPD> resultados) =>
        Promedio(resultados, r => r.Rm);

    public static double? RmMedioBabor(List<ResultadoPD> resultados) =>
        Promedio(resultados, r => r.RmBabor);

    public static double? RmMedioEstribor(List<ResultadoPD> resultados) =>
        Promedio(resultados, r => r.RmEstribor);

    /// <summary>
    /// Null values are skipped, and an empty or all-null list returns null instead of dividing by
    /// zero.
    /// </summary>
    private static double? Promedio(List<ResultadoPD> resultados, Func<ResultadoPD, double?> sel)
    {
        double suma = 0; var n = 0;
        foreach (var r in resultados)
        {
            var v = sel(r);
            if (v != null) { suma += v.Value; n++; }
        }
        return n > 0 ? suma / n : null;
    }

    /// <summary>FFM = (FFMB + FFME) / 2</summary>
    public static double? FFM(Proyecto p) => MediaFrancobordos(p, "FFMB", "FFME");

    /// <summary>FAM = (FAMB + FAME) / 2</summary>
    public static double? FAM(Proyecto p) => MediaFrancobordos(p, "FAMB", "FAME");

    private static double? MediaFrancobordos(Proyecto p, string nombreA, string nombreB)
    {
        var a = p.Medidas.Get(nombreA);
        var b = p.Medidas.Get(nombreB);
        // If only one measurement exists it is returned on its own, and if both are missing the
        // result is null.
        return a != null && b != null ? (a.Value + b.Value) / 2 : (a ?? b);
    }
}
