using System.Linq;

namespace WinFormsApp1.Modelos
{
    /// <summary>
    /// Proyecto completo del ensayo de escora: series indexadas (0 = desde cero),
    /// media GR y pesos PDi.
    /// </summary>
    public class Proyecto
    {
        public string Metodo { get; set; } = "Botavara";
        public string NombreBarco { get; set; } = "";
        public string Modelo { get; set; } = "";
        public string NumeroVela { get; set; } = "";

        /// <summary>Peso GR por punto de driza.</summary>
        public double? W { get; set; }

        public double? WD { get; set; }
        public double? WdBabor { get; set; }
        public double? WdEstribor { get; set; }

        /// <summary>Peso PDi indexado 1..4.</summary>
        public double? ObtenerW(int n) => PesosPorPD.TryGetValue(n, out var wd) ? wd : W;

        /// <summary>Peso PDi por driza; si no está, hereda el comunitario <see cref="W"/>.</summary>
        public Dictionary<int, double?> PesosPorPD { get; set; } = [];

        /// <summary>Media GR de los 4 pesos PDi reales.</summary>
        public double? MediaW() => Enumerable.Range(1, 4).Select(ObtenerW).Average();

        /// <summary>
        /// Fija el mismo peso en todas las driza (resetea los individuales
        /// y deja <see cref="W"/> alineado con la media GR uniforme).
        /// </summary>
        public void FijarW(double? peso)
        {
            // A null peso makes all four entries null, so ObtenerW and MediaW then return null.
            W = peso;
            for (int n = 1; n <= 4; n++) PesosPorPD[n] = peso;
        }

        /// <summary>
        /// Fija el peso de UNA driza. Las drizas sin entrada heredan el comunitario
        /// <see cref="W"/>, que queda recalculado como media GR de las cuatro.
        /// </summary>
        public void FijarW(int n, double? peso)
        {
            if (n < 1 || n > 4) throw new ArgumentOutOfRangeException(nameof(n));
            // The other drizas are pinned to the current W first, so recalculating W below does
            // not change what they inherit. With W = 10 and driza 2 set to 14, the entries are 10,
            // 14, 10, 10 and W becomes 11.
            for (int k = 1; k <= 4; k++) PesosPorPD.TryAdd(k, W);
            PesosPorPD[n] = peso;
            W = MediaW();
        }

        /// <summary>Series indexadas por id canónico (BABOR_1…DATUM).</summary>
        public Dictionary<string, Serie> Series { get; set; } = [];

        private int _escalaGrados = 5;

        /// <summary>
        /// Incremento de las marcas de ángulo del medidor gráfico (grados). Solo
        /// admite valores enteros: 5,10,15,30,45; cualquier otro valor cae en 5.
        /// </summary>
        public int EscalaGrados
        {
            get => _escalaGrados;
            // Any other value is silently replaced by 5 rather than rejected.
            set => _escalaGrados = value is 5 or 10 or 15 or 30 or 45 ? value : 5;
        }

        /// <summary>
        /// Estado del filtrado de las muestras.
        /// </summary>
        public bool FiltroActivo { get; set; }
        // Densidad del agua (kg/m³).
        public double? DensidadAgua { get; set; }

        /// <summary>
        /// Medidas de cada vela del proyecto por id estable ("MAIN", "J0"…"J5",
        /// "STORM"), a diferencia del casco/botavara que vive en <see cref="Medidas"/>.
        /// </summary>
        public Dictionary<string, MedidasVela> Velas { get; set; } = [];

        public string? SerieActivaId { get; set; }

        /// <summary>Medidas del botavara / casco (pestaña Datos).</summary>
        public Medidas Medidas { get; set; } = new Medidas();

        /// <summary>Crea un proyecto nuevo con su catálogo de series completo.</summary>
        public static Proyecto Nuevo(string metodo, string nombreBarco, string numeroVela)
        {
            var proyecto = new Proyecto
            {
                Metodo = metodo,
                NombreBarco = nombreBarco,
                NumeroVela = numeroVela
            };
            // A Proyecto built through its constructor, for example by deserialization, has an
            // empty Series until Completar runs.
            CatalogoSeries.Completar(proyecto.Series);
            return proyecto;
        }
    }
}
