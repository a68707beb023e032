using WinFormsApp1.Servicios;

namespace WinFormsApp1.Tests;

/// Entorno de conexión cuyo temporizador avanza solo cuando la prueba lo pide.
internal sealed class EntornoManual : IEntornoConexion
{
    public List<TemporizadorManual> Temporizadores { get; } = [];

    public void Publicar(Action accion) => accion();

    public ITemporizadorConexion CrearTemporizador(int intervaloMs, Action accion)
    {
        var t = new TemporizadorManual(accion);
        Temporizadores.Add(t);
        return t;
    }
}

internal sealed class TemporizadorManual(Action accion) : ITemporizadorConexion
{
    public bool Enabled { get; private set; }
    public void Start() => Enabled = true;
    public void Stop() => Enabled = false;
    public void Dispose() => Enabled = false;

    public void Avanzar(int ticks)
    {
        for (int i = 0; i < ticks && Enabled; i++) accion();
    }
}

internal static class Carpeta
{
    public static string Nueva()
    {
        var ruta = Path.Combine(Path.GetTempPath(), "heel-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(ruta);
        return ruta;
    }
}
