using System.Globalization;

namespace WinFormsApp1.Servicios;

/// <summary>
/// Formateo y lectura de números compartidos por la interfaz y los
/// exportadores, siempre en cultura invariante (punto decimal).
/// </summary>
public static class FormatoNumerico
{
    private static readonly CultureInfo IC = CultureInfo.InvariantCulture;

    /// <summary>
    /// Convierte el texto de un TextBox a double coercionando comas a puntos.
    /// null o whitespace devuelve null (campo vacío). Texto no numérico también
    /// devuelve null en vez de lanzar excepción.
    /// </summary>
    public static double? Parsear(string? texto)
    {
        if (string.IsNullOrWhiteSpace(texto))
            return null;

        // Every comma becomes a point, so "1,5" reads as 1.5. But "1.234,5" becomes "1.234.5",
        // which fails and returns null.
        string normalizado = texto.Replace(',', '.');
        return double.TryParse(normalizado,
                               NumberStyles.Any,
                               IC,
                               out double v)
            ? v
            : null;
    }

    /// <summary>
    /// Formatea un double? a string en cultura invariante (punto decimal)
    /// con el formato indicado. Si el valor es nulo devuelve `vacio`.
    /// </summary>
    public static string Formatear(double? v, string formato = "0.00", string vacio = "")
    {
        if (v is null)
            return vacio;

        // For example, 2.5 with "0.00" gives "2.50".
        return v.Value.ToString(formato, IC);
    }
}
