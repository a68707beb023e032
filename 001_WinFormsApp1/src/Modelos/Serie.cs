/*
 * Holds the raw BT samples of one heel series and derives its mean and its
 * autocorrelation-corrected standard error of the mean. CalcularMedia gets the angles from
 * Angulos, raw or spike-filtered, then passes them to Estadisticas and stores the result in Media
 * and Rango. The filtered array is cached in private fields that Angulos refreshes and Limpiar
 * discards. SerieId supplies the canonical series keys, both as constants and as builders.
 */
using System.Linq;
using WinFormsApp1.Calculos;

namespace WinFormsApp1.Modelos
{
    public class Serie
    {
        public string Id { get; set; } = "";
        public string Lado { get; set; } = "";
        public int Indice { get; set; }
        public List<MuestraBT> Muestras { get; set; } = [];

        public double? Media { get; set; }
        public double? Rango { get; set; }
        public EstadoSerie Estado { get; set; }

        public double[] Angulos(bool filtrado)
        {
            if (!filtrado) return Muestras.Select(m => m.Angulo).ToArray();

            // Descarte previo de chispazos instrumentales (spikes). El filtrado se
            // recalcula únicamente si cambió la serie o llegó una muestra nueva.
            var ultima = Muestras.Count > 0 ? Muestras[^1] : null;
            // The cache is reused only while both the sample count and the identity of the last
            // sample are unchanged. Appending a sample changes both, so FiltroAngulos.Filtrar runs
            // again on the next call.
            if (_filtrados is null || _filtradosN != Muestras.Count
                || !ReferenceEquals(_filtradosUltima, ultima))
            {
                _filtrados = FiltroAngulos.Filtrar(Muestras);
                _filtradosN = Muestras.Count;
                _filtradosUltima = ultima;
            }
            return _filtrados;
        }

        private double[]? _filtrados;
        private int _filtradosN;
        private MuestraBT? _filtradosUltima;

        /// <summary>
        /// Media de las muestras y, en <see cref="Rango"/>, el error estándar de la
        /// media corregido por autocorrelación (Geyer) sobre la serie residual
        /// t[i] = D[i] − media.
        /// </summary>
        public void CalcularMedia(bool filtrado = false)
        {
            var angulos = Angulos(filtrado);
            (Media, Rango) = Estadisticas(angulos);
        }

        internal static (double? Media, double? Rango) Estadisticas(double[] angulos)
        {
            int n = angulos.Length;
            // An empty series yields no mean and no error, so both Media and Rango become null.
            if (n == 0) return (null, null);

            double suma = 0;
            foreach (var a in angulos) suma += a;
            double media = suma / n;

            // Below 4 samples no spread is estimated: angles 1, 2, 3 give (2, 0).
            if (n < 4) return (media, 0);

            double sumaCuadrados = 0;
            foreach (var a in angulos)
            {
                double d = a - media;
                sumaCuadrados += d * d;
            }
            double varianza = sumaCuadrados / (n - 1);
            // A constant series has zero variance, and returning early here avoids dividing by it
            // in rho_l below.
            if (varianza == 0) return (media, 0);

            double desviacion = Math.Sqrt(varianza);

            // Genera los residuales (ángulo − media) para el test de Geyer
            var residuales = new double[n];
            for (int i = 0; i < n; i++) residuales[i] = angulos[i] - media;

            // Test de Geyer (1992): varianza de la media con n_ef efectivo
            double acf1Sum = 1.0;
            // Only lags 1 to n/4 − 1 are summed. For n = 4 to 7 the loop never runs, so acf1Sum
            // stays 1 and nEf equals n.
            int maxLag = n / 4;
            for (int l = 1; l < maxLag; l++)
            {
                double suma_l = 0;
                int countLag = n - l;
                for (int i = 0; i < countLag; i++) suma_l += residuales[i] * residuales[i + l];
                suma_l /= countLag;
                // The lag-l autocorrelation is the mean of the n − l residual products divided by
                // the n − 1 variance. Summation stops at the first non-positive value.
                double rho_l = suma_l / varianza;
                if (rho_l <= 0) break;
                acf1Sum += 2.0 * rho_l;
            }

            // The effective count is n / (1 + 2Σρ), clamped to between 1 and n. For example, with
            // n = 100 and Σρ = 1, nEf = 33.3 and the error is σ / 5.77.
            double nEf = n / acf1Sum;
            if (nEf < 1) nEf = 1;
            if (nEf > n) nEf = n;

            double error = desviacion / Math.Sqrt(nEf);
            return (media, error);
        }

        public void Limpiar()
        {
            Muestras.Clear();
            Media = null;
            Rango = null;
            Estado = EstadoSerie.Vacia;
            // Dropping the cached array forces the next filtered call to filter again, even if the
            // new samples reach the old count.
            _filtrados = null;
        }
    }

    public static class SerieId
    {
        public const string Babor1 = "BABOR_1";
        public const string Babor2 = "BABOR_2";
        public const string Babor3 = "BABOR_3";
        public const string Babor4 = "BABOR_4";

        public const string Estribor1 = "ESTRIBOR_1";
        public const string Estribor2 = "ESTRIBOR_2";
        public const string Estribor3 = "ESTRIBOR_3";
        public const string Estribor4 = "ESTRIBOR_4";

        public const string BaborCero1 = "BABOR_0_1";
        public const string BaborCero2 = "BABOR_0_2";
        public const string BaborCero3 = "BABOR_0_3";
        public const string BaborCero4 = "BABOR_0_4";

        public const string EstriborCero1 = "ESTRIBOR_0_1";
        public const string EstriborCero2 = "ESTRIBOR_0_2";
        public const string EstriborCero3 = "ESTRIBOR_0_3";
        public const string EstriborCero4 = "ESTRIBOR_0_4";

        public const string Datum = "DATUM";

        public static string Babor(int n) => $"BABOR_{n}";
        public static string Estribor(int n) => $"ESTRIBOR_{n}";
        public static string BaborCero(int n) => $"BABOR_0_{n}";
        public static string EstriborCero(int n) => $"ESTRIBOR_0_{n}";
    }
}
