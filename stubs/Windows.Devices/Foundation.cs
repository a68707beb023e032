// Stand-in for the Windows Runtime pieces (Windows.Foundation) that the Bluetooth and
// device-enumeration stand-ins return. The Windows Runtime is not available here; this file holds
// only the shapes the program calls.
namespace Windows.Foundation;

public delegate void TypedEventHandler<TSender, TResult>(TSender sender, TResult args);

/// <summary>An asynchronous Windows Runtime call; the program awaits it through AsTask.</summary>
public interface IAsyncOperation<TResult>
{
    Task<TResult> AsTask();
}

/// <summary>An operation whose result is already known.</summary>
internal sealed class OperacionTerminada<TResult>(TResult resultado) : IAsyncOperation<TResult>
{
    public Task<TResult> AsTask() => Task.FromResult(resultado);
}
