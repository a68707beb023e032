using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace WinFormsApp1.UI;

/// <summary>
/// Despacho de trabajo desde un subproceso productor hacia el control Windows Forms que
/// posee su presentación, sin bloquear al productor.
/// </summary>
internal static class DespachoInterfaz
{
    /// <summary>
    /// Ejecuta la actualización en el subproceso de interfaz del control y completa la tarea
    /// cuando ha terminado. La cancelación y el estado del control se comprueban antes de
    /// enviarla y de nuevo al recibirla en el subproceso de interfaz.
    /// </summary>
    internal static async Task EjecutarAsync(
        Control destino,
        Action actualizar,
        CancellationToken cancelacion)
    {
        // In these cases the task completes normally rather than as canceled, and the update is
        // skipped.
        if (cancelacion.IsCancellationRequested || destino.IsDisposed ||
            destino.Disposing || !destino.IsHandleCreated)
            return;

        // On the UI thread the update runs inline, and its exceptions reach the caller directly.
        if (!destino.InvokeRequired)
        {
            // El trabajo se encaminó ya desde ese mismo subproceso de interfaz; la actualización es síncrona
            // e inmediata.
            actualizar();
            return;
        }

        // Continuations run asynchronously so awaiting code doesn't run inline inside the UI
        // callback. Cancellation completes the task at once, and the posted callback then skips
        // the update.
        var completado = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
        using CancellationTokenRegistration registro =
            cancelacion.Register(() => completado.TrySetCanceled(cancelacion));
        // A callback posted to a control whose handle is then destroyed never runs, so the
        // destruction completes the task as a skipped update. A recreated handle keeps it.
        EventHandler destruido = (_, _) => { if (!destino.RecreatingHandle) completado.TrySetResult(); };
        destino.HandleDestroyed += destruido;
        _ = completado.Task.ContinueWith(_ => destino.HandleDestroyed -= destruido, TaskScheduler.Default);
        try
        {
            destino.BeginInvoke(() =>
            {
                try
                {
                    if (!cancelacion.IsCancellationRequested && !destino.IsDisposed && !destino.Disposing)
                        actualizar();
                    // The result is also set when the update is skipped, so the awaiter never
                    // hangs.
                    completado.TrySetResult();
                }
                catch (Exception exception)
                {
                    completado.TrySetException(exception);
                }
            });
        }
        catch (InvalidOperationException)
            when (destino.IsDisposed || destino.Disposing || !destino.IsHandleCreated)
        {
            // The BeginInvoke failure is swallowed only when the control is actually torn down;
            // otherwise it propagates.
            return;
        }

        await completado.Task.ConfigureAwait(false);
    }
}
