using WinFormsApp1.Servicios;

namespace WinFormsApp1.UI;

/// <summary>
/// Runs work on the owner control's UI thread and makes timers that tick on that thread.
/// </summary>
public sealed class EntornoWinForms : IEntornoConexion
{
    private readonly Control _propietario;

    public EntornoWinForms(Control propietario)
    {
        _propietario = propietario;
    }

    public void Publicar(Action accion)
    {
        try
        {
            // Off the UI thread the action is queued with BeginInvoke; on the UI thread it runs at
            // once. Without a handle the thread cannot be told, so the action is dropped. Errors
            // from a disposed owner are swallowed, so late callbacks do nothing.
            if (_propietario.IsHandleCreated && _propietario.InvokeRequired)
                _propietario.BeginInvoke(accion);
            else if (_propietario.IsHandleCreated)
                accion();
        }
        catch (ObjectDisposedException)
        {
        }
        catch (InvalidOperationException)
        {
        }
    }

    public ITemporizadorConexion CrearTemporizador(int intervaloMs, Action accion)
    {
        return new TemporizadorWinForms(intervaloMs, accion);
    }

    private sealed class TemporizadorWinForms : ITemporizadorConexion
    {
        private readonly System.Windows.Forms.Timer _timer;

        public TemporizadorWinForms(int intervaloMs, Action accion)
        {
            // A WinForms timer raises Tick on the UI thread, so the action may touch controls.
            _timer = new System.Windows.Forms.Timer { Interval = intervaloMs };
            _timer.Tick += (_, _) => accion();
        }

        public bool Enabled => _timer.Enabled;

        public void Start() => _timer.Start();

        public void Stop() => _timer.Stop();

        public void Dispose() => _timer.Dispose();
    }
}
