namespace WinFormsApp1.Modelos
{
    /// Sección "MEDIAS GR": por cada punto de driza el PD medio de cada
    /// banda y el combinado. Todos los valores en grados.
    public class ResultadoPD
    {
        public int N { get; set; }
        /// <summary>
        /// Nullable, so a side or point without data stays null instead of reading as 0.
        /// </summary>
        public double? PdBabor { get; set; }
        public double? PdEstribor { get; set; }
        public double? PdCombinado { get; set; }
        public double? RangoBabor { get; set; }
        public double? RangoEstribor { get; set; }
        public double? RangoCombinado { get; set; }
        /// <summary>Media combinada de las dos bandas.</summary>
        public double? Rm { get; set; }
        public double? RmBabor { get; set; }
        public double? RmEstribor { get; set; }
    }
}
