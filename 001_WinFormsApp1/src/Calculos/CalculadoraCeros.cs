using WinFormsApp1.Modelos;

namespace WinFormsApp1.Calculos;

public static class CalculadoraCeros
{
    public static double? Media(Proyecto? proyecto, string prefijo, bool valoresAbsolutos = false)
    {
        if (proyecto == null) return null;
        double suma = 0;
        int n = 0;
        // Only suffixes 1 to 4 are looked up. Missing or unmeasured series are skipped and the
        // average uses the rest. For example, means 1.0 and 1.2 give 1.1.
        for (int i = 1; i <= 4; i++)
        {
            var s = proyecto.Series.GetValueOrDefault(prefijo + i);
            if (s?.Media != null)
            {
                double m = s.Media.Value;
                suma += valoresAbsolutos ? Math.Abs(m) : m;
                n++;
            }
        }
        return n > 0 ? suma / n : null;
    }

    /// <summary>Referencia visible de una serie. Con tangones: media del datum,
    /// en valor absoluto. Si no: media absoluta de los ceros de su misma banda
    /// (babor o estribor). Null si no hay datos o la serie no es de banda.</summary>
    public static double? ReferenciaVisible(Proyecto? proyecto, Serie serie, bool tangones)
    {
        double? r;
        if (tangones)
        {
            r = proyecto?.Series.GetValueOrDefault("DATUM")?.Media;
            // The datum sign is dropped, so the reference is always non-negative.
            return r is { } v ? Math.Abs(v) : null;
        }
        // "BABOR_" also matches the zero series themselves, so they get their own band's average.
        if (serie.Id.StartsWith("BABOR_")) return Media(proyecto, "BABOR_0_", valoresAbsolutos: true);
        if (serie.Id.StartsWith("ESTRIBOR_")) return Media(proyecto, "ESTRIBOR_0_", valoresAbsolutos: true);
        return null;
    }
}
