namespace WinFormsApp1.Modelos
{
    /// Análisis estadístico completo de una serie de pdc. "Error" es la incertidumbre
    /// estándar de la media (σ/√Neff).
    public sealed record AnalisisAngulo(
        int Muestras,
        double? Media,
        double? Minimo,
        double? Maximo,
        double? Error,
        double? PorcentajeError,
        CalidadAngulo Calidad);
}
