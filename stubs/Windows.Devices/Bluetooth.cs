// Stand-in for the Windows Runtime Bluetooth API (Windows.Devices.Bluetooth and
// Windows.Devices.Radios). It is not served here and this machine has no Bluetooth adapter, so it
// reports exactly that: no default adapter and no device for any id or address.
using Windows.Devices.Enumeration;
using Windows.Foundation;

namespace Windows.Devices.Bluetooth
{
    public sealed class BluetoothAdapter
    {
        private BluetoothAdapter() { }

        /// <summary>Null: this machine has no Bluetooth adapter.</summary>
        public static IAsyncOperation<BluetoothAdapter?> GetDefaultAsync() =>
            new OperacionTerminada<BluetoothAdapter?>(null);

        public IAsyncOperation<Radios.Radio?> GetRadioAsync() => new OperacionTerminada<Radios.Radio?>(null);
    }

    public sealed class BluetoothDevice : IDisposable
    {
        private BluetoothDevice(string name, ulong bluetoothAddress, DeviceInformation deviceInformation)
        {
            Name = name;
            BluetoothAddress = bluetoothAddress;
            DeviceInformation = deviceInformation;
        }

        public string Name { get; }
        public ulong BluetoothAddress { get; }
        public DeviceInformation DeviceInformation { get; }

        /// <summary>The query for Bluetooth devices in the given pairing state.</summary>
        public static string GetDeviceSelectorFromPairingState(bool pairingState) =>
            $"System.Devices.Aep.ProtocolId:=\"{{e0cbf06c-cd8b-4647-bb8a-263b43f0f974}}\" AND System.Devices.Aep.IsPaired:={(pairingState ? "System.StructuredQueryType.Boolean#True" : "System.StructuredQueryType.Boolean#False")}";

        /// <summary>Null: without an adapter no device can be opened.</summary>
        public static IAsyncOperation<BluetoothDevice?> FromIdAsync(string deviceId) =>
            new OperacionTerminada<BluetoothDevice?>(null);

        public static IAsyncOperation<BluetoothDevice?> FromBluetoothAddressAsync(ulong bluetoothAddress) =>
            new OperacionTerminada<BluetoothDevice?>(null);

        public void Dispose() { }
    }
}

namespace Windows.Devices.Radios
{
    public enum RadioState
    {
        Off,
        On
    }

    public sealed class Radio
    {
        private Radio() { }

        public RadioState State { get; private set; }
    }
}
