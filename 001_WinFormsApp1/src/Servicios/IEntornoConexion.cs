/*
 * Lets connection code queue actions through Publicar and create timers that run a callback at a
 * millisecond interval.
 */
namespace WinFormsApp1.Servicios;

public interface IEntornoConexion
{
    void Publicar(Action accion);

    ITemporizadorConexion CrearTemporizador(int intervaloMs, Action accion);
}
