/*
 * Takes a copy of a project's angle series and metadata so that the analysis can run on data the
 * interface no longer touches. Capturar builds the copy, and Equivale compares two copies field by
 * field and sample by sample. Calcular rebuilds a Serie for each copy and passes it to
 * CalculadoraAnalisisAngulo.Calcular with the captured filter flag. It checks for cancellation
 * between series and returns results in the same order as the copies.
 */
using System.Threading;
using WinFormsApp1.Modelos;

namespace WinFormsApp1.Calculos;

/// <summary>
/// Copia autocontenida de las entradas que utiliza la extensión temporal.
/// Recoger las muestras y los metadatos en un solo recorrido evita que la interfaz
/// modifique las series durante los cálculos y elimina las búsquedas repetidas por
/// diccionario.
/// </summary>
internal sealed class InstantaneaAnalisisAngulo
{
    private readonly CopiaSerie[] _series;

    private InstantaneaAnalisisAngulo(Proyecto proyecto, CopiaSerie[] series)
    {
        Barco = proyecto.NombreBarco;
        Metodo = proyecto.Metodo;
        Filtrado = proyecto.FiltroActivo;
        _series = series;
    }

    internal string Barco { get; }
    internal string Metodo { get; }
    internal bool Filtrado { get; }

    internal static InstantaneaAnalisisAngulo Capturar(Proyecto proyecto)
    {
        var series = new List<CopiaSerie>();

        void Agregar(string id, bool? estribor, int numero, bool sinPeso)
        {
            // A series that is absent still gets an entry with an empty sample array, so the
            // sixteen fixed entries are always present.
            var muestras = proyecto.Series.GetValueOrDefault(id)?.Muestras;
            series.Add(new CopiaSerie(id, estribor, numero, sinPeso,
                muestras?.Select(m => (m.Tiempo, m.Angulo)).ToArray()
                ?? Array.Empty<(double, double)>()));
        }

        // The order is fixed: starboard 1–4, starboard zero 1–4, port 1–4, then port zero 1–4.
        // Equivale relies on this order when it pairs entries by position.
        foreach (var estribor in new[] { true, false })
        {
            for (int y = 0; y < 2; y++)
            {
                for (int i = 1; i <= 4; i++)
                {
                    bool sinPeso = y == 1;
                    Agregar(sinPeso
                            ? (estribor ? SerieId.EstriborCero(i) : SerieId.BaborCero(i))
                            : (estribor ? SerieId.Estribor(i) : SerieId.Babor(i)),
                        estribor, i, sinPeso);
                }
            }
        }

        // DATUM is added last, only for Tangones or when it already has samples, so the array
        // holds either 16 or 17 entries.
        if (proyecto.Metodo == "Tangones" ||
            proyecto.Series.GetValueOrDefault("DATUM")?.Muestras.Count > 0)
        {
            Agregar("DATUM", null, 0, false);
        }

        return new InstantaneaAnalisisAngulo(proyecto, series.ToArray());
    }

    internal bool Equivale(InstantaneaAnalisisAngulo otra)
    {
        if (Barco != otra.Barco || Metodo != otra.Metodo ||
            Filtrado != otra.Filtrado || _series.Length != otra._series.Length)
        {
            return false;
        }

        // The entries are paired by position once the lengths match. Each pair needs the same Id
        // and sample tuples that are equal element by element.
        return _series.Zip(otra._series).All(p =>
            p.First.Id == p.Second.Id && p.First.Muestras.AsSpan().SequenceEqual(p.Second.Muestras));
    }

    internal ResultadoSerieAnalisis[] Calcular(CancellationToken cancelacion = default)
    {
        var resultados = new ResultadoSerieAnalisis[_series.Length];
        for (int d = 0; d < _series.Length; d++)
        {
            // Cancellation is checked only before each series, so a series that has started runs
            // to the end.
            cancelacion.ThrowIfCancellationRequested();
            var s = _series[d];
            // A new Serie is built from the copied tuples, so the analysis never receives the
            // project's own sample objects.
            var serie = new Serie
            {
                Id = s.Id,
                Muestras = s.Muestras.Select(m => new MuestraBT(m.Tiempo, m.Angulo)).ToList()
            };
            resultados[d] = new ResultadoSerieAnalisis(s.Id, s.Estribor, s.Numero, s.SinPeso,
                CalculadoraAnalisisAngulo.Calcular(serie, Filtrado));
        }
        return resultados;
    }

    /// <summary>
    /// Record equality would compare the Muestras array by reference, which is why Equivale
    /// compares the samples explicitly.
    /// </summary>
    private sealed record CopiaSerie(
        string Id,
        bool? Estribor,
        int Numero,
        bool SinPeso,
        (double Tiempo, double Angulo)[] Muestras);
}
