/*
 * Builds the connection menu: a drop-down listing paired and discovered devices from
 * BluetoothSerieWindows, kept sorted and deduplicated by address. Opening the menu scans paired
 * devices, and the search item scans everything while keeping the menu open. Each result reaches
 * ActualizarEquipo through a Progress callback that a generation counter filters, so a cancelled
 * or superseded search cannot change the list. Clicking a device runs one connection at a time
 * through BluetoothReal. While it runs, searches and the menu are blocked. Dispose cancels both
 * searches and connections through the shared _cierre token.
 */
using WinFormsApp1.Servicios;

namespace WinFormsApp1.UI;

internal sealed class MenuConexionBluetooth : IDisposable
{
    private readonly Form _owner;
    private readonly BluetoothReal _fuente;
    private readonly Dictionary<ulong, DispositivoSerie> _equipos = [];
    private readonly Dictionary<ulong, ToolStripMenuItem> _items = [];
    private readonly CancellationTokenSource _cierre = new();
    private readonly Font _negrita = new(SystemFonts.MenuFont ?? SystemFonts.DefaultFont, FontStyle.Bold);
    private ToolStripMenuItem _enlazados, _disponibles;
    private ToolStripMenuItem _sinEnlazados, _sinDisponibles, _buscar;
    private CancellationTokenSource? _busqueda;
    /// <summary>
    /// Raised by each search start and each cancel; callbacks compare their captured value with it
    /// to tell whether their search is still current.
    /// </summary>
    private int _generacion;
    private bool _disposed, _ocupado, _buscando, _clickPendiente, _permitido = true;

    internal ToolStripMenuItem Item { get; } = new(Textos.MenuConexion) { Name = "conexionToolStripMenuItem" };

    internal MenuConexionBluetooth(Form owner, BluetoothReal fuente)
    {
        _owner = owner;
        _fuente = fuente;
        // The custom drop-down ignores clicks on the search item, so starting a search does not
        // close the menu.
        Item.DropDown = new MenuConexionDesplegable();
        Item.DropDownOpening += Abriendo;
        Item.DropDownClosed += (_, _) => CancelarBusqueda();
        PrepararMenu();
    }

    internal void ActualizarDisponibilidad(bool permitido)
    {
        _permitido = permitido;
        Item.Enabled = permitido && !_ocupado;
    }

    private async void Abriendo(object? sender, EventArgs _)
        => await BuscarAsync(true);

    private async Task BuscarAsync(bool soloEnlazados)
    {
        // Only one search runs at a time, and none while a connection is in progress.
        if (_disposed || _ocupado || _busqueda is not null)
            return;

        var generacion = ++_generacion;
        // Linked to _cierre, so Dispose also cancels a running search.
        var busqueda = CancellationTokenSource.CreateLinkedTokenSource(_cierre.Token);
        _busqueda = busqueda;
        var desplegable = Item.DropDown;
        desplegable.SuspendLayout();
        try
        {
            foreach (var item in _items.ToArray())
            {
                // A full search keeps paired entries and drops only the unpaired ones; the search
                // on opening clears every entry.
                if (!soloEnlazados && _equipos[item.Key].Enlazado)
                    continue;

                item.Value.Dispose();
                _items.Remove(item.Key);
                _equipos.Remove(item.Key);
            }
            _buscar.ToolTipText = "";
            CambiarBusqueda(true);
        }
        finally
        {
            desplegable.ResumeLayout(true);
        }

        // Progress created here reports back on the UI thread, where the menu items can be
        // changed.
        Progress<DispositivoSerie> progreso = new(equipo =>
        {
            if (!_disposed && !busqueda.IsCancellationRequested && generacion == _generacion)
                ActualizarEquipo(equipo);
        });
        try
        {
            bool incompleta = soloEnlazados
                ? await BluetoothSerieWindows.ExplorarEnlazadosAsync(new Dictionary<ulong, ulong>(), progreso, busqueda.Token)
                : await BluetoothSerieWindows.ExplorarAsync(progreso, busqueda.Token);
            if (!_disposed && !busqueda.IsCancellationRequested && generacion == _generacion)
                _buscar.ToolTipText = incompleta ? Textos.BusquedaIncompleta : "";
        }
        catch (OperationCanceledException)
        {
        }
        catch (Exception e)
        {
            if (!_disposed && !busqueda.IsCancellationRequested && generacion == _generacion)
                _buscar.ToolTipText = e.Message;
        }
        finally
        {
            // If CancelarBusqueda already cleared _busqueda, a newer search may own it, so only
            // the search that still holds it resets the state.
            if (_busqueda == busqueda)
            {
                _busqueda = null;
                if (!_disposed)
                    CambiarBusqueda(false);
            }
            busqueda.Dispose();
        }
    }

    private void PrepararMenu()
    {
        foreach (var item in Item.DropDownItems.Cast<ToolStripItem>().ToArray())
            item.Dispose();
        Item.DropDownItems.Clear();
        _equipos.Clear();
        _items.Clear();
        _enlazados = new(Textos.EquiposEnlazados) { Enabled = false, Font = _negrita };
        _disponibles = new(Textos.EquiposDisponibles) { Enabled = false, Font = _negrita };
        _sinEnlazados = new(Textos.SinEquiposEnlazados) { Enabled = false };
        _sinDisponibles = new(Textos.SinEquiposDisponibles) { Enabled = false };
        _buscar = new BuscarMenuItem { Text = Textos.ActualizarBusqueda };
        _buscar.Click += Buscar_Click;
        Item.DropDown.ShowItemToolTips = true;
        Item.DropDownItems.AddRange(
        [
            _enlazados,
            _sinEnlazados,
            new ToolStripSeparator(),
            _disponibles,
            _sinDisponibles,
            new ToolStripSeparator(),
            _buscar,
        ]);
    }

    private void Buscar_Click(object? sender, EventArgs e)
    {
        if (_disposed || _ocupado || _buscando || _clickPendiente)
            return;

        _clickPendiente = true;
        // The search is deferred until the click has been handled, and it starts only if the menu
        // is still open by then.
        _owner.BeginInvoke(() =>
        {
            _clickPendiente = false;
            if (!_disposed && Item.DropDown.Visible)
                _ = BuscarAsync(false);
        });
    }

    private void ActualizarEquipo(DispositivoSerie equipo)
    {
        if (!equipo.EsIxveRen)
            return;

        if (_equipos.TryGetValue(equipo.Direccion, out var actual))
        {
            // A paired entry is never replaced by an unpaired report of the same address.
            if (actual.Enlazado && !equipo.Enlazado)
                return;
            // A paired report without a port keeps the known one: if port 5 is stored and a report
            // comes with port 0, the stored record keeps port 5.
            if (equipo.Enlazado && equipo.Puerto == 0)
                equipo = equipo with { Puerto = actual.Puerto };
            // Record equality skips rebuilding an item when nothing changed.
            if (actual == equipo)
                return;
        }

        if (_items.Remove(equipo.Direccion, out var anterior))
            anterior.Dispose();
        _equipos[equipo.Direccion] = equipo;
        // The ampersand is doubled so it shows as text and is not read as a menu mnemonic.
        var item = new ToolStripMenuItem(equipo.Nombre.Replace("&", "&&"))
        {
            Tag = equipo,
            Font = equipo.EsIxveRen ? _negrita : Item.Font,
            Checked = _fuente.EsDispositivoBluetoothActual(equipo.Direccion)
                || equipo.Puerto != 0 && _fuente.EsPuertoBluetoothActual(equipo.Puerto),
            ToolTipText = $"{(equipo.Enlazado ? Textos.ConectarEquipo : Textos.EnlazarYConectarEquipo)} · {equipo.Direccion:X12}",
            Enabled = !_fuente.EstaGrabando,
        };
        item.Click += async (_, _) => await ConectarAsync(equipo);
        _items[equipo.Direccion] = item;

        // The item goes after its group header and after any same-group entries that sort before
        // or equal to it. With A and C listed, B lands between them. The scan stops at items whose
        // Tag is not a device, such as the separators.
        int indice = Item.DropDownItems.IndexOf(equipo.Enlazado ? _enlazados : _disponibles) + 1;
        while (indice < Item.DropDownItems.Count
            && Item.DropDownItems[indice].Tag is DispositivoSerie siguiente
            && siguiente.Enlazado == equipo.Enlazado
            && CompararEquipos(siguiente, equipo) <= 0)
        {
            indice++;
        }
        Item.DropDownItems.Insert(indice, item);
        ActualizarVacios();
    }

    private void CambiarBusqueda(bool buscando)
    {
        _buscando = buscando;
        _buscar.Text = buscando ? Textos.BuscandoDispositivos : Textos.ActualizarBusqueda;
        _buscar.Enabled = !buscando;
        ActualizarVacios();
    }

    private void ActualizarVacios()
    {
        _sinEnlazados.Visible = !_buscando && !_equipos.Values.Any(d => d.Enlazado);
        _sinDisponibles.Visible = !_buscando && !_equipos.Values.Any(d => !d.Enlazado);
    }

    private static int CompararEquipos(DispositivoSerie primero, DispositivoSerie segundo)
    {
        // Arguments are swapped so that true sorts first; ties fall back to a culture-aware,
        // case-insensitive name order.
        int heelmetrics = segundo.EsIxveRen.CompareTo(primero.EsIxveRen);
        return heelmetrics != 0
            ? heelmetrics
            : StringComparer.CurrentCultureIgnoreCase.Compare(primero.Nombre, segundo.Nombre);
    }

    private async Task ConectarAsync(DispositivoSerie equipo)
    {
        if (_disposed || _ocupado)
            return;

        // Set before awaiting, so repeated clicks and new searches return early.
        _ocupado = true;
        Item.Enabled = false;
        _owner.UseWaitCursor = true;
        CancelarBusqueda();
        try
        {
            await _fuente.ConectarDispositivoAsync(equipo, _cierre.Token);
        }
        catch (OperationCanceledException)
        {
        }
        catch (Exception e)
        {
            if (!_disposed)
                MessageBox.Show(
                    _owner,
                    Textos.ErrorConexionEquipo(equipo.Nombre, e.Message),
                    Textos.MenuConexion,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
        }
        finally
        {
            _ocupado = false;
            if (!_disposed)
            {
                // Re-enabled only if the owner allows it and no recording is running.
                Item.Enabled = _permitido && !_fuente.EstaGrabando;
                _owner.UseWaitCursor = false;
            }
        }
    }

    private void CancelarBusqueda()
    {
        // Bumping the generation voids pending progress callbacks even before the cancellation is
        // seen.
        _generacion++;
        _busqueda?.Cancel();
        _busqueda = null;
        if (!_disposed)
            CambiarBusqueda(false);
    }

    public void Dispose()
    {
        if (_disposed)
            return;

        // Set first so callbacks that still arrive skip their work; _cierre is then cancelled to
        // stop any connection in progress.
        _disposed = true;
        CancelarBusqueda();
        _cierre.Cancel();
        Item.Dispose();
        _negrita.Dispose();
        _cierre.Dispose();
    }

    /// <summary>
    /// Not dismissing on click keeps the drop-down open while the search runs.
    /// </summary>
    private sealed class BuscarMenuItem : ToolStripMenuItem
    {
        protected override bool DismissWhenClicked => false;
    }

    private sealed class MenuConexionDesplegable : ToolStripDropDownMenu
    {
        protected override void OnItemClicked(ToolStripItemClickedEventArgs e)
        {
            if (e.ClickedItem is BuscarMenuItem)
                return;
            base.OnItemClicked(e);
        }
    }
}
