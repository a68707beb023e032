using System.Text.Json;

namespace WinFormsApp1.Servicios;

/// <summary>Equipo recordado.</summary>
internal sealed record EquipoBluetoothGuardado(ulong Direccion, string Nombre);

/// <summary>La preferencia es un historial ordenado por último uso y se
/// reescribe entera cada vez.</summary>
internal sealed class PreferenciaBluetooth
{
    private readonly string _ruta;
    private volatile EquipoBluetoothGuardado? _ultimo;
    private readonly object _sync = new();
    private volatile EquipoBluetoothGuardado[] _historial = [];

    internal PreferenciaBluetooth(string? ruta = null)
    {
        _ruta = ruta ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "HeelMetrics", "conexion.json");
        try
        {
            if (!File.Exists(_ruta)) return;
            using var documento = JsonDocument.Parse(File.ReadAllText(_ruta));
            var raiz = documento.RootElement;
            // Two layouts are read. The first is a "Historial" array. Otherwise the root itself is
            // a single device, which works because the writer also puts Direccion and Nombre at
            // the root.
            EquipoBluetoothGuardado?[] registros = raiz.TryGetProperty("Historial", out var historial)
                ? System.Text.Json.JsonSerializer.Deserialize<EquipoBluetoothGuardado?[]>(historial) ?? []
                : [System.Text.Json.JsonSerializer.Deserialize<EquipoBluetoothGuardado>(raiz)];
            // Invalid entries are dropped. For a repeated address the first entry, which is the
            // most recently used, wins.
            _historial = registros.Where(Valido).Select(e => e!).DistinctBy(e => e.Direccion).ToArray();
            // The head of the history is the last used device. It stays null when the history is
            // empty.
            _ultimo = _historial.FirstOrDefault();
        }
        catch (Exception)
        {
            // La preferencia es una ayuda de reconexión, no datos:
            // un fichero corrupto o bloqueado no debe impedir arrancar la app.
        }
    }

    /// <summary>El último equipo guardado; null si no hay preferencia válida.</summary>
    internal EquipoBluetoothGuardado? Ultimo => _ultimo;

    internal void Guardar(DispositivoSerie equipo)
    {
        var guardado = new EquipoBluetoothGuardado(equipo.Direccion, equipo.Nombre);
        if (!Valido(guardado)) return;
        lock (_sync)
        {
            // Record equality compares both address and name, so a renamed device is saved again.
            if (_ultimo == guardado) return;
            // The device moves to the front and any older entry with the same address is removed.
            // The array is replaced, never mutated, so readers outside the lock see a whole
            // snapshot.
            _historial = new[] { guardado }.Concat(_historial.Where(e => e.Direccion != guardado.Direccion)).ToArray();
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(_ruta))!);
                // La escritura atómica evita dejar un JSON parcial que borraría
                // la preferencia entera.
                string temporal = _ruta + ".tmp";
                File.WriteAllText(temporal, System.Text.Json.JsonSerializer.Serialize(new { guardado.Direccion, guardado.Nombre, Historial = _historial }));
                // Overwrite is true because the file usually exists already.
                File.Move(temporal, _ruta, true);
                // Set only once written, so after a failed write the same device saves again.
                _ultimo = guardado;
            }
            catch (Exception)
            {
                // La preferencia se reintentará con la próxima conexión.
                return;
            }
        }
    }

    /// <summary>
    /// The address must be non-zero and fit in 48 bits. The name must be 1 to 248 characters and
    /// not all whitespace.
    /// </summary>
    private static bool Valido(EquipoBluetoothGuardado? equipo) =>
        equipo is { Direccion: > 0 and <= 0xFFFF_FFFF_FFFFUL, Nombre.Length: not 0 and <= 248 } && !string.IsNullOrWhiteSpace(equipo.Nombre);

    internal IEnumerable<DispositivoSerie> Ordenar(IEnumerable<DispositivoSerie> equipos)
    {
        // ToDictionary cannot hit duplicate keys because the history holds distinct addresses.
        // Index 0 is the most recent.
        var prioridades = _historial.Select((equipo, indice) => (equipo.Direccion, indice)).ToDictionary(e => e.Direccion, e => e.indice);
        // Unknown devices get int.MaxValue and sort after remembered ones. Ties go by name
        // ignoring case, then by address, so the order is deterministic.
        return equipos.OrderBy(e => prioridades.GetValueOrDefault(e.Direccion, int.MaxValue)).ThenBy(e => e.Nombre, StringComparer.OrdinalIgnoreCase).ThenBy(e => e.Direccion);
    }

    internal static IEnumerable<DispositivoSerie> Ordenar(IEnumerable<DispositivoSerie> equipos, ulong preferido) =>
        equipos.OrderBy(e => e.Direccion == preferido ? 0 : 1).ThenBy(e => e.Nombre, StringComparer.OrdinalIgnoreCase).ThenBy(e => e.Direccion);
}
