// Stand-in for the Windows Runtime device enumeration API (Windows.Devices.Enumeration). It is not
// served here and this machine has no Bluetooth adapter, so every query finds no device and a
// watcher completes its enumeration without reporting one.
using Windows.Foundation;

namespace Windows.Devices.Enumeration;

public enum DeviceInformationKind
{
    AssociationEndpoint
}

public enum DevicePairingResultStatus
{
    Paired,
    AlreadyPaired
}

public enum DeviceWatcherStatus
{
    Created,
    Started,
    EnumerationCompleted,
    Stopped,
    Aborted
}

public sealed class DevicePairingResult
{
    private DevicePairingResult() { }

    public DevicePairingResultStatus Status { get; private set; }
}

public sealed class DeviceInformationPairing
{
    private DeviceInformationPairing() { }

    public bool IsPaired { get; private set; }

    /// <summary>Nothing can be paired without an adapter.</summary>
    public IAsyncOperation<DevicePairingResult> PairAsync() =>
        throw new InvalidOperationException("No Bluetooth adapter");
}

public sealed class DeviceInformation
{
    private DeviceInformation(string id, string name, DeviceInformationPairing pairing)
    {
        Id = id;
        Name = name;
        Pairing = pairing;
    }

    public string Id { get; }
    public string Name { get; }
    public DeviceInformationPairing Pairing { get; }
    public IReadOnlyDictionary<string, object?> Properties { get; } = new Dictionary<string, object?>();

    /// <summary>No device answers any query on this machine.</summary>
    public static IAsyncOperation<IReadOnlyList<DeviceInformation>> FindAllAsync(string aqsFilter) =>
        new OperacionTerminada<IReadOnlyList<DeviceInformation>>([]);

    public static DeviceWatcher CreateWatcher(string aqsFilter, IEnumerable<string> additionalProperties,
                                              DeviceInformationKind kind) => new();
}

/// <summary>
/// Watches for devices. Here it finds none: Start ends the enumeration at once and Stop stops it.
/// </summary>
public sealed class DeviceWatcher
{
    internal DeviceWatcher() { }

    public DeviceWatcherStatus Status { get; private set; }

    public event TypedEventHandler<DeviceWatcher, DeviceInformation>? Added;
    public event TypedEventHandler<DeviceWatcher, object?>? EnumerationCompleted;
    public event TypedEventHandler<DeviceWatcher, object?>? Stopped;

    public void Start()
    {
        if (Status is not (DeviceWatcherStatus.Created or DeviceWatcherStatus.Stopped))
            throw new InvalidOperationException($"The watcher is {Status}");
        Status = DeviceWatcherStatus.Started;
        Status = DeviceWatcherStatus.EnumerationCompleted;
        EnumerationCompleted?.Invoke(this, null);
    }

    public void Stop()
    {
        if (Status is not (DeviceWatcherStatus.Started or DeviceWatcherStatus.EnumerationCompleted))
            throw new InvalidOperationException($"The watcher is {Status}");
        Status = DeviceWatcherStatus.Stopped;
        Stopped?.Invoke(this, null);
    }
}
