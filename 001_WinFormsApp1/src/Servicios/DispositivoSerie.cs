/*
 * Describes one serial device. A device counts as IxveRen when its name, ignoring case, contains
 * that text.
 */
namespace WinFormsApp1.Servicios;

internal sealed record DispositivoSerie(ulong Direccion, string Nombre, bool Enlazado, ulong Puerto = 0UL)
{
    internal bool EsIxveRen => EsNombreIxveRen(Nombre);

    internal static bool EsNombreIxveRen(string? nombre) =>
        !string.IsNullOrWhiteSpace(nombre) &&
        nombre.Contains("IxveRen", StringComparison.OrdinalIgnoreCase);
}
