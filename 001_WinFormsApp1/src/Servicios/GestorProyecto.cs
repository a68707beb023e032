using System.Text.Json;
using WinFormsApp1.Modelos;

namespace WinFormsApp1.Servicios;

public static class GestorProyecto
{
    private static readonly JsonSerializerOptions _opts = new() { WriteIndented = true };

    public static void Guardar(Proyecto p, string ruta)
    {
        string json = JsonSerializer.Serialize(p, _opts);
        EscribirAtomico(ruta, json);
    }

   /// <summary>
    /// Versión asíncrona de Guardar para no bloquear el hilo de UI durante
    /// el autoguardado. La serialización (CPU) es síncrona; la escritura
    /// a disco sale del hilo principal con File.WriteAllBytesAsync.
    /// </summary>
    public static async Task GuardarAsync(Proyecto p, string ruta)
    {
        byte[] bytes = JsonSerializer.SerializeToUtf8Bytes(p, _opts); // serialización en UTF-8
        // Both save paths use the same ".tmp" name, so two saves to one route must not overlap.
        string tmp = ruta + ".tmp";
        try
        {
            // Because of ConfigureAwait(false), Intercambiar may run on a thread-pool thread
            // rather than the UI thread.
            await File.WriteAllBytesAsync(tmp, bytes).ConfigureAwait(false);
            Intercambiar(tmp, ruta);
        }
        catch
        {
            Borrar(tmp);
            throw;
        }
    }

    /// <summary>
    /// Escribe a un .tmp y luego renombra, así un corte de luz o un crash a
    /// media escritura no deja el proyecto corrompido.
    ///
    /// Intercambiar usa Replace (reemplazo atómico de una sola operación del
    /// sistema de archivos) cuando el destino ya existe, para que nunca
    /// exista un periodo en que ningún archivo esté visible; Move solo
    /// primero, cuando todavía no hay nada que reemplazar.
    /// </summary>
    private static void EscribirAtomico(string ruta, string json)
    {
        string tmp = ruta + ".tmp";
        try
        {
            File.WriteAllText(tmp, json);
            Intercambiar(tmp, ruta);
        }
        catch
        {
            Borrar(tmp); // si la escritura o el intercambio fallan, no dejar basura .tmp
            throw;
        }
    }

    private static void Intercambiar(string tmp, string ruta)
    {
        // No backup file is kept. The previous project is replaced in a single step.
        if (File.Exists(ruta)) File.Replace(tmp, ruta, null);
        else                   File.Move(tmp, ruta);
    }

    private static void Borrar(string ruta)
    {
        // Errors are swallowed so cleanup never hides the original exception that the caller
        // rethrows.
        try { if (File.Exists(ruta)) File.Delete(ruta); } catch { /* mejor esfuerzo */ }
    }

    public static Proyecto? Cargar(string ruta)
    {
        // A missing file returns null. Malformed JSON throws instead.
        if (!File.Exists(ruta)) return null;

        string json = File.ReadAllText(ruta);
        var proyecto = JsonSerializer.Deserialize<Proyecto>(json, _opts);
        if (proyecto != null)
            CatalogoSeries.Completar(proyecto.Series);
        return proyecto;
    }
}
