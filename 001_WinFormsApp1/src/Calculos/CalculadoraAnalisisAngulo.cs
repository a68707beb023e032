/*
 * Summarises a series' angles (count, mean, min, max, standard error and error as a percentage of
 * the mean) and rates the result Bueno, Regular, Malo or SinValorar. Zero-reference series (the
 * DATUM id, ids starting BABOR_0_ or ESTRIBOR_0_, or a mean under 1 in magnitude) are rated on the
 * absolute error against 0.05/0.10; all others on the percentage against 1/3.
 */
using WinFormsApp1.Modelos;

namespace WinFormsApp1.Calculos;

public static class CalculadoraAnalisisAngulo
{
    // Datum y ceros absolutos: umbral fijo en valor absoluto.
    public const double PorcentajeBueno    = 1;  // para series fuera del cero
    public const double PorcentajeRegular  = 3;
    public const double ErrorCeroBueno     = 0.05;
    public const double ErrorCeroRegular   = 0.10;
    public const double MediaProximaACero  = 1;
    public const int    MinimoMuestras     = 4;

    public static AnalisisAngulo Calcular(Serie serie, bool filtrado)
    {
        var angulos = serie.Angulos(filtrado);
        if (angulos.Length == 0)
            return new AnalisisAngulo(0, null, null, null, null, null, CalidadAngulo.SinValorar);

        var (media, desviacion) = Serie.Estadisticas(angulos);
        // With fewer than four samples the error is dropped, so the percentage is also null and
        // the rating falls to SinValorar.
        if (angulos.Length < MinimoMuestras) desviacion = null;

        // Example: error 0.2 with mean -10 gives 2%, which rates Regular. The 1e-12 guard avoids
        // dividing by a mean that is effectively zero.
        double? porcentaje = (desviacion is not null && Math.Abs(media!.Value) > 1e-12)
            ? 100 * desviacion.Value / Math.Abs(media.Value)
            : null;

        // Example: a mean of 0.5 takes the zero path, so an error of 0.07 rates Regular regardless
        // of its percentage.
        bool fueraDelCero = serie.Id == "DATUM"
            || serie.Id.StartsWith("BABOR_0_", StringComparison.Ordinal)
            || serie.Id.StartsWith("ESTRIBOR_0_", StringComparison.Ordinal)
            || Math.Abs(media!.Value) < MediaProximaACero;
        double? valorEvaluado = fueraDelCero ? desviacion : porcentaje;
        double objetivo = fueraDelCero ? ErrorCeroBueno : PorcentajeBueno;
        double aceptable = fueraDelCero ? ErrorCeroRegular : PorcentajeRegular;
        // Both limits are inclusive, so a value equal to objetivo rates Bueno.
        var calidad = valorEvaluado is null ? CalidadAngulo.SinValorar
            : valorEvaluado <= objetivo ? CalidadAngulo.Bueno
            : valorEvaluado <= aceptable ? CalidadAngulo.Regular
            : CalidadAngulo.Malo;
        return new AnalisisAngulo(
            Muestras: angulos.Length,
            Media: media,
            Minimo: angulos.Min(),
            Maximo: angulos.Max(),
            Error: desviacion,
            PorcentajeError: porcentaje,
            Calidad: calidad);
    }
}
