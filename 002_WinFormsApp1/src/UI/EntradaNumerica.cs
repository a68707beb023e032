using System;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using WinFormsApp1.Servicios;

namespace WinFormsApp1.UI;

/// <summary>
/// Validación de entrada numérica decimal: separador con punto o coma (interpretado con la
/// región decimal actual), número limitado de enteros y decimales. Los valores numéricos
/// conservan la precisión de <see cref="double"/>.
/// </summary>
internal static class EntradaNumerica
{
    public static double? Parsear(string texto) => FormatoNumerico.Parsear(texto);

    public static string Formatear(double? valor, string formato = "0.00", string vacio = "") =>
        FormatoNumerico.Formatear(valor, formato, vacio);

    public static bool FormatoValido(string texto, int maxEnteros, int maxDecimales)
    {
        // Blank text counts as valid, so a field can be cleared.
        if (string.IsNullOrWhiteSpace(texto))
            return true;

        // Permite sólo valores completos. El punto y la coma son equivalentes porque
        // se interpretan según la cultura actual del sistema.
        return Regex.IsMatch(
                   texto.Trim(),
                   $@"^[0-9]{{0,{maxEnteros}}}(?:[.,][0-9]{{0,{maxDecimales}}})?$")
               && Parsear(texto) is not null;
    }

    public static void FiltrarTecla(KeyPressEventArgs e, string texto,
        int selStart, int selLen, int maxEnteros, int maxDecimales)
    {
        // Control characters such as Backspace always pass.
        if (char.IsControl(e.KeyChar)) return;
        // A typed comma becomes a period. The existing text may still hold a comma, formatted or
        // pasted, so both are looked for.
        if (e.KeyChar == ',') e.KeyChar = '.';
        if (!char.IsDigit(e.KeyChar) && e.KeyChar != '.') { e.Handled = true; return; }
        int sep = texto.IndexOfAny(['.', ',']);
        // A second separator is rejected, even when a selection covers the first one.
        if (e.KeyChar == '.') { e.Handled = sep >= 0; return; }
        if (selLen > 0) return; // sustituir una selección no puede desbordar los límites
        if (sep < 0) { e.Handled = texto.Length >= maxEnteros; return; }
        // When the caret is left of the separator, the integer part is sep characters long.
        if (selStart <= sep) { e.Handled = sep >= maxEnteros; return; }
        // For "12.34", sep is 2 and there are 5-2-1 = 2 decimals, so with maxDecimales 2 the key
        // is blocked.
        e.Handled = texto.Length - sep - 1 >= maxDecimales;
    }

    public static void LimitarDigitos(TextBox tb, int maxEnteros, int maxDecimales)
    {
        tb.KeyPress += (_, e) => FiltrarTecla(e, tb.Text, tb.SelectionStart,
            tb.SelectionLength, maxEnteros, maxDecimales);
    }
}
