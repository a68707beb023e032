using WinFormsApp1.Modelos;

namespace WinFormsApp1.Calculos;

/// <summary>
/// Ángulo de balanceo filtrado. Las muestras se ordenan por instante si hace falta, se
/// sustituyen las lecturas atípicas respecto a su vecindario (mediana/MAD) y se calcula una
/// media móvil con una semiventana de 0.5 segundos: cada instante usa la ventana [t-0.5, t+0.5].
/// </summary>
public static class FiltroAngulos
{
    public const double SEMIVENTANA_S = 0.5;

    // Una muestra se sustituye por la mediana de su vecindario cuando se aparta de ella
    // en más de 3 MAD escaladas.
    private const double UMBRAL_ATIPICO = 3.0;
    /// <summary>
    /// The standard factor that turns a MAD into a normal-distribution standard deviation.
    /// </summary>
    private const double ESCALA_MAD = 1.4826;
    /// <summary>
    /// Floors the scale so a flat window (MAD 0) does not flag tiny deviations. With the floor, the
    /// threshold is 0.03.
    /// </summary>
    private const double SIGMA_MIN = 0.01;

    public static double[] Filtrar(IReadOnlyList<MuestraBT> muestras)
    {
        // Copia de tiempos y ángulos.
        var n = muestras.Count;
        var tiempos = new double[n];
        var angulos = new double[n];
        for (int j = 0; j < n; j++) { tiempos[j] = muestras[j].Tiempo; angulos[j] = muestras[j].Angulo; }

        // Si llegaran desordenadas se ordenan por instante.
        int[]? orden = null;
        // Sorting happens once, at the first descending pair. Setting orden ends the loop.
        for (int j = 1; j < n && orden == null; j++)
        {
            if (tiempos[j] < tiempos[j - 1])
            {
                orden = new int[n];
                for (int r = 0; r < n; r++) orden[r] = r;
                // The clone of the times is the sort key, and orden carries the original indices
                // along.
                Array.Sort((double[])tiempos.Clone(), orden);
                tiempos = Reordenar(tiempos, orden);
                angulos = Reordenar(angulos, orden);
            }
        }

        // Spikes are removed before averaging so they do not spread into neighbouring averages.
        var filtrados = MediaMovil(tiempos, QuitarAtipicos(tiempos, angulos));

        if (orden != null)
        {
            var res = new double[n];
            // Puts the results back in the caller's original sample order.
            for (int j = 0; j < n; j++) res[orden[j]] = filtrados[j];
            filtrados = res;
        }
        return filtrados;
    }

    /// <summary>
    /// Compara cada muestra con la mediana de su entorno temporal (semiventana de 0.5 s) y la
    /// sustituye por esa mediana cuando se aparta de ella más del umbral. La escala se estima con
    /// la MAD del entorno, con un mínimo de SIGMA_MIN.
    /// </summary>
    private static double[] QuitarAtipicos(double[] t, double[] x)
    {
        var n = x.Length;
        var salida = (double[])x.Clone();
        var ventana = new List<double>();
        int inicio = 0, fin = 0;
        for (int i = 0; i < n; i++)
        {
            while (inicio < i && t[inicio] < t[i] - SEMIVENTANA_S) inicio++;
            while (fin < n && t[fin] <= t[i] + SEMIVENTANA_S) fin++;
            ventana.Clear();
            for (int j = inicio; j < fin; j++) ventana.Add(x[j]);
            var mediana = Mediana(ventana);
            // The window list is reused for absolute deviations, since Mediana sorts it in place.
            for (int j = 0; j < ventana.Count; j++) ventana[j] = Math.Abs(ventana[j] - mediana);
            var sigma = Math.Max(ESCALA_MAD * Mediana(ventana), SIGMA_MIN);
            if (Math.Abs(x[i] - mediana) > UMBRAL_ATIPICO * sigma)
                salida[i] = mediana;   // pico: se sustituye por la mediana del entorno
        }
        return salida;
    }

    /// <summary>
    /// Media de las muestras comprendidas en [t-0.5, t+0.5] para cada t, sobre muestras
    /// ordenadas por instante.
    /// </summary>
    private static double[] MediaMovil(double[] t, double[] x)
    {
        var n = x.Length;
        var salida = new double[n];
        int izq = 0, der = 0;
        double suma = 0;
        for (int k = 0; k < n; k++)
        {
            while (der < n && t[der] <= t[k] + SEMIVENTANA_S) suma += x[der++];
            while (t[izq] < t[k] - SEMIVENTANA_S) suma -= x[izq++];
            // For samples at 0, 0.25, 0.5, 0.75 and 1.0 s, instant 0.5 averages all five and
            // instant 0 averages three.
            salida[k] = suma / (der - izq);
        }
        return salida;
    }

    private static double Mediana(List<double> v)
    {
        // Sorts the caller's list in place.
        v.Sort();
        var n = v.Count / 2;
        return v.Count % 2 == 1 ? v[n] : (v[n - 1] + v[n]) / 2;
    }

    private static double[] Reordenar(double[] v, int[] orden)
    {
        var r = new double[v.Length];
        for (int j = 0; j < v.Length; j++) r[j] = v[orden[j]];
        return r;
    }
}
