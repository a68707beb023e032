using WinFormsApp1.Modelos;

namespace WinFormsApp1.Servicios;

public sealed class SesionProyecto
{
    public Proyecto? Proyecto { get; private set; }
    public string?   Ruta    { get; private set; }

    public void Establecer(Proyecto proyecto, string ruta)
    {
        Proyecto = proyecto;
        Ruta     = ruta;
    }

    public void Crear(string metodo, string nombre, string modelo,
                      string numeroVela, string ruta)
    {
        var p = Proyecto.Nuevo(metodo, nombre, numeroVela);
        p.Modelo = modelo;
        p.DensidadAgua = 1.025;
        Establecer(p, ruta);
    }

    public bool Abrir(string ruta)
    {
        var p = GestorProyecto.Cargar(ruta);
        if (p is null) return false;
        Establecer(p, ruta);
        return true;
    }

    public void Guardar()
    {
        // Without a route this does nothing. A first save needs GuardarComo.
        if (Proyecto is null || Ruta is null) return;
        GestorProyecto.Guardar(Proyecto, Ruta);
    }

    /// <summary>
    /// Guardado asíncrono para el autoguardado: la escritura del proyecto
    /// no bloquea el hilo de UI mientras el medidor sigue conectado.
    /// </summary>
    public Task GuardarAsync()
    {
        if (Proyecto is null || Ruta is null) return Task.CompletedTask;
        return GestorProyecto.GuardarAsync(Proyecto, Ruta);
    }

    public void GuardarComo(string ruta)
    {
        if (Proyecto is null) return;
        GestorProyecto.Guardar(Proyecto, ruta);
        // The route changes only after the write succeeds. If Guardar throws, the old route stays.
        Ruta = ruta;
    }

    /// <summary>
    /// Nombre de archivo por defecto: nombre + modelo + número de vela + año,
    /// separado por "_", con extensión .heel.
    /// </summary>
    public static string NombrePredeterminado(
        string nombre, string modelo, string numeroVela, int ano)
    {
        // Name and model go through Limpiar, but the sail number only loses its underscores, so it
        // cannot add separators. For example, "ana", "x 35", "ESP_7" give ANA_X_35_ESP7 followed
        // by the year.
        var partes = new List<string> { Limpiar(nombre), Limpiar(modelo), numeroVela.Replace("_", "") };
        partes.Add(ano.ToString());

        // Blank parts are skipped so no doubled "_" appears.
        return string.Join("_", partes.Where(p => !string.IsNullOrWhiteSpace(p))) + ".heel";
    }

    /// <summary>
    /// Removes characters that are invalid in file names, turns spaces into "_" and uppercases.
    /// </summary>
    internal static string Limpiar(string texto) =>
        string.Concat(texto.Split(Path.GetInvalidFileNameChars()))
              .Replace(' ', '_')
              .ToUpperInvariant();
}
