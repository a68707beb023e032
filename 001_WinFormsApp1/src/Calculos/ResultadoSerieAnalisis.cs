/*
 * Positional record carrying one series' Id, Numero, flags and AnalisisAngulo values.
 */
using WinFormsApp1.Modelos;

namespace WinFormsApp1.Calculos;

internal sealed record ResultadoSerieAnalisis(string Id, bool? Estribor, int Numero, bool SinPeso, AnalisisAngulo Valores);
