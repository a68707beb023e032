/*
 * Scales a form's content so it fits the client area while keeping the proportions of a reference
 * size. Inicializar moves the form's content controls onto an inner canvas and records each
 * control's and tool strip item's geometry and font in reference units (pixels at 144 DPI). After
 * that, each resize lets Ajustar compute one fit factor. Aplicar then rewrites bounds, margins,
 * padding, table styles and fonts from those recorded values, so repeated resizes don't accumulate
 * rounding. Scaled fonts are cached pixel fonts, released by LiberarFuentesNoUsadas or Dispose.
 */
namespace WinFormsApp1.UI;

/// <summary>Envuelve el árbol de controles en una vista que conserva la proporción del tamaño original.</summary>
internal sealed class VistaProporcional : Panel {
    private readonly FormularioBase _formulario;
    private readonly Panel _lienzo;
    private readonly Size _referencia;
    /// <summary>
    /// Measurements are taken once in reference units, and Aplicar always recomputes from them
    /// rather than from current sizes.
    /// </summary>
    private readonly Dictionary<Control, MedidasControl> _medidas = [];
    private readonly Dictionary<ToolStripItem, MedidasItem> _items = [];
    /// <summary>
    /// Keyed by the already scaled spec, so controls with the same family, pixel size and style
    /// share one Font.
    /// </summary>
    private readonly Dictionary<EspecificacionFuente, Font> _fuentes = [];
    /// <summary>
    /// Specs requested since the last Aplicar cleared this set; LiberarFuentesNoUsadas disposes
    /// cached fonts missing from it.
    /// </summary>
    private readonly HashSet<EspecificacionFuente> _fuentesUsadas = [];
    private bool _inicializada;
    /// <summary>
    /// Set while controls are moved or rescaled, so the size changes this causes don't re-enter
    /// Ajustar.
    /// </summary>
    private bool _aplicando;
    /// <summary>
    /// Pixels per point; stays -1 until the first Aplicar, which Fuente(Control, Font) and
    /// ActualizarMenu check before scaling.
    /// </summary>
    private double _factorFuentes = -1;

    /// <summary>
    /// Pixels per reference unit: dpi/144 during Inicializar, then the fit ratio chosen by Ajustar.
    /// </summary>
    internal double Factor { get; private set; } = 1;
    internal Size Referencia => _referencia;
    internal Rectangle AreaDiseno => _lienzo.Bounds;
    internal bool Aplicando => _aplicando;
    internal double FactorFuentes => _factorFuentes;

    internal VistaProporcional(FormularioBase formulario, Size referencia) {
        _formulario = formulario;
        _referencia = referencia;
        Name = "vistaProporcional";
        Dock = DockStyle.Fill;
        BackColor = formulario.BackColor;
        _lienzo = new Panel { Name = "lienzoProporcional", BackColor = BackColor };
        Controls.Add(_lienzo);
    }

    /// <summary>
    /// Must run once before resizing has any effect, since Ajustar returns early until
    /// _inicializada is set.
    /// </summary>
    internal void Inicializar() {
        int dpi = Escalado.Dpi;
        // At 96 DPI this is 0.667, so the canvas first gets the reference size in device pixels.
        Factor = dpi / 144f;
        _aplicando = true;
        _formulario.SuspendLayout();
        try {
            // Copied first because adding each control to the canvas removes it from its previous
            // parent.
            Control[] controles = [.. _formulario.ControlesDeContenido];
            MenuStrip? menu = _formulario.MainMenuStrip;
            // The padding moves from the form to the canvas so it isn't applied twice.
            _lienzo.Padding = _formulario.Padding;
            _lienzo.Font = _formulario.Font;
            _lienzo.Size = Escalar(_referencia, Factor);
            _formulario.Padding = Padding.Empty;
            foreach (Control control in controles)
                _lienzo.Controls.Add(control);
            _formulario.Controls.Add(this);
            BringToFront();
            _formulario.MainMenuStrip = menu;
            // Turned off so WinForms doesn't rescale on top of the proportional factor.
            _formulario.AutoScaleMode = AutoScaleMode.None;
            // 144/dpi turns device pixels into reference units: at 96 DPI a 60-pixel-wide button
            // is stored as 90.
            Registrar(_lienzo, 144f / dpi);
            if (_formulario.AjustarTamanoInicial)
                Escalado.AjustarTamanoInicial(_formulario, _referencia);
        } finally { _formulario.ResumeLayout(true); _aplicando = false; }
        _formulario.PerformLayout();
        _inicializada = true;
        // Forces the first Aplicar so fonts and sizes are built even if the factors compare equal.
        Ajustar(forzar: true);
    }

    protected override void OnSizeChanged(EventArgs e) {
        base.OnSizeChanged(e);
        Ajustar();
    }

    internal void Ajustar(bool forzar = false) {
        // Nothing happens before Inicializar, during an apply, after disposal, or when the client
        // area has no width or height.
        if (!_inicializada || _aplicando || IsDisposed || ClientSize.Width <= 0 || ClientSize.Height <= 0) return;
        // The smaller ratio keeps proportions: reference 800x600 in a 1200x600 client gives
        // min(1.5, 1.0) = 1.0, so nothing outgrows the height.
        double factor = Math.Min(ClientSize.Width / (double)_referencia.Width, ClientSize.Height / (double)_referencia.Height);
        // At factor 1.0 this is 2, so a 9-point font becomes 18 pixels, its size at 144 DPI.
        double fuentes = factor * 144d / 72d;
        // With unchanged factors only the canvas is resized to the new client area.
        if (!forzar && Math.Abs(factor - Factor) < .0001 && Math.Abs(fuentes - _factorFuentes) < .0001) { AjustarLienzo(); return; }
        Aplicar(factor, fuentes);
    }
    private void AjustarLienzo() => _lienzo.Bounds = ClientRectangle;

    private void Aplicar(double factor, double factorFuentes) {
        _aplicando = true;
        _fuentesUsadas.Clear();
        Factor = factor;
        _factorFuentes = factorFuentes;
        Control[] controles = [.. _medidas.Keys.Where(c => !c.IsDisposed)];
        foreach (Control c in controles) c.SuspendLayout();
        try {
            foreach (Control c in controles) {
                MedidasControl m = _medidas[c];
                c.Font = Fuente(m.Fuente);
                c.Margin = Escalar(m.Margen, factor);
                c.Padding = Escalar(m.Relleno, factor);
                c.MinimumSize = Escalar(m.Minimo, factor);
                // Controls inside a PanelVertical keep their current maximum size.
                if (c.Parent is not PanelVertical) c.MaximumSize = Escalar(m.Maximo, factor);
                // The canvas is sized by AjustarLienzo and split panels by their container, so
                // neither gets recorded bounds.
                if (c != _lienzo && c is not SplitterPanel) {
                    RectangleF b = m.Limites;
                    // Undocked controls get full bounds; Top/Bottom docking needs only a height,
                    // Left/Right only a width, and Fill takes its size from the parent.
                    if (c.Dock == DockStyle.None) c.Bounds = new Rectangle(Px(b.X), Px(b.Y), Px(b.Width), Px(b.Height));
                    else if (c.Dock == DockStyle.Top || c.Dock == DockStyle.Bottom) c.Height = Px(b.Height);
                    else if (c.Dock == DockStyle.Left || c.Dock == DockStyle.Right) c.Width = Px(b.Width);
                }
                if (c is TableLayoutPanel tabla) {
                    // Only columns recorded as absolute (non-negative) and still absolute are
                    // rescaled; percent and auto styles follow the table's size.
                    for (int i = 0; i < Math.Min(tabla.ColumnStyles.Count, m.Columnas.Length); i++)
                        if (tabla.ColumnStyles[i].SizeType == SizeType.Absolute && m.Columnas[i] >= 0) tabla.ColumnStyles[i].Width = (float)(m.Columnas[i] * factor);
                    for (int i = 0; i < Math.Min(tabla.RowStyles.Count, m.Filas.Length); i++)
                        if (tabla.RowStyles[i].SizeType == SizeType.Absolute && m.Filas[i] >= 0) tabla.RowStyles[i].Height = (float)(m.Filas[i] * factor);
                }
                if (c is TabControl tabs) {
                    tabs.Padding = new Point(Px(m.Tabs.X), Px(m.Tabs.Y));
                    tabs.ItemSize = Escalar(m.ItemPestana, factor);
                }
                if (c is ComboBox combo) combo.DropDownWidth = Math.Max(1, Px(m.Desplegable));
                // Single-line boxes had AutoSize turned off in Registrar, so they are grown here
                // to the height of the new font.
                if (c is TextBox texto && !texto.Multiline && texto.Height < texto.PreferredHeight) texto.Height = texto.PreferredHeight;
                if (c is ToolStrip barra) barra.ImageScalingSize = Escalar(m.Imagenes, factor);
            }
            foreach (KeyValuePair<ToolStripItem, MedidasItem> par in _items.Where(p => !p.Key.IsDisposed)) {
                (ToolStripItem item, MedidasItem m) = par;
                item.Font = Fuente(m.Fuente);
                item.Margin = Escalar(m.Margen, factor);
                item.Padding = Escalar(m.Relleno, factor);
                if (!item.AutoSize) item.Size = Escalar(m.Tamano, factor);
                if (item is ToolStripDropDownItem menu) menu.DropDown.Font = Fuente(m.Fuente);
            }
            AjustarLienzo();
        } finally {
            // Nested so that _aplicando is cleared even if a ResumeLayout call throws.
            try {
                // Layout is performed on resume only where children or tool strip items need
                // repositioning.
                foreach (Control c in controles) c.ResumeLayout(c.HasChildren || c is ToolStrip);
            } finally {
                _aplicando = false;
            }
        }
        if (!_formulario.PreparandoDiseno) _formulario.NotificarCambioEscala();
    }

    /// <summary>
    /// Fonts requested through Fuente and FuenteEstilo also count as used; the keys are copied to
    /// an array because the dictionary changes inside the loop.
    /// </summary>
    internal void LiberarFuentesNoUsadas() {
        foreach (EspecificacionFuente clave in _fuentes.Keys.Where(k => !_fuentesUsadas.Contains(k)).ToArray()) {
            _fuentes[clave].Dispose();
            _fuentes.Remove(clave);
        }
    }

    /// <summary>
    /// Reference units to pixels at the current Factor, rounded and never negative.
    /// </summary>
    private int Px(double medida) => Math.Max(0, (int)Math.Round(medida * Factor));

    private Font Fuente(EspecificacionFuente fuente, float minimoPixel = 1) {
        // The point size becomes pixels with a floor of minimoPixel: 9 points at factor 1.5 gives
        // 9 × 3 = 27 pixels.
        EspecificacionFuente ajustada = fuente with { Puntos = Math.Max(minimoPixel, (float)(fuente.Puntos * _factorFuentes)) };
        _fuentesUsadas.Add(ajustada);
        if (!_fuentes.TryGetValue(ajustada, out Font? salida)) {
            salida = new Font(ajustada.Familia, ajustada.Puntos, ajustada.Estilo, GraphicsUnit.Pixel);
            _fuentes.Add(ajustada, salida);
        }
        return salida;
    }

    /// <summary>
    /// Replaces the stored spec of a registered control so later Aplicar calls keep the new font,
    /// and returns the scaled font once a factor exists.
    /// </summary>
    internal Font Fuente(Control control, Font original) {
        EspecificacionFuente fuente = EspecificacionFuente.De(original);
        if (_medidas.TryGetValue(control, out MedidasControl? m)) m.Fuente = fuente;
        return _factorFuentes > 0 ? Fuente(fuente) : original;
    }

    /// <summary>
    /// Scales a font not tied to a registered control; minimoPixel sets the smallest pixel size.
    /// </summary>
    internal Font FuenteEstilo(Font original, float minimoPixel = 1) => Fuente(EspecificacionFuente.De(original), minimoPixel);

    /// <summary>
    /// Controls already in _medidas keep their first measurements, but their children are still
    /// visited.
    /// </summary>
    private void Registrar(Control control, double normalizar) {
        if (!_medidas.ContainsKey(control)) _medidas.Add(control, new MedidasControl(control, normalizar));
        if (control is TextBox texto && !texto.Multiline) texto.AutoSize = false;
        if (control is ContainerControl contenedor) contenedor.AutoScaleMode = AutoScaleMode.None;
        if (control is ToolStrip barra) RegistrarItems(barra.Items, normalizar);
        foreach (Control hijo in control.Controls) Registrar(hijo, normalizar);
    }
    /// <summary>
    /// A drop-down item subscribes to DropDownOpening only when first added, so registering again
    /// adds no duplicate handlers.
    /// </summary>
    private void RegistrarItems(ToolStripItemCollection items, double normalizar) {
        foreach (ToolStripItem item in items) {
            if (!_items.ContainsKey(item)) {
                _items.Add(item, new MedidasItem(item, normalizar));
                if (item is ToolStripDropDownItem menu) menu.DropDownOpening += (_, _) => ActualizarMenu(menu);
            }
            if (item is ToolStripDropDownItem menu2) RegistrarItems(menu2.DropDownItems, normalizar);
        }
    }

    /// <summary>
    /// Registers items added to a menu after start-up and rescales the whole drop-down each time it
    /// opens.
    /// </summary>
    private void ActualizarMenu(ToolStripDropDownItem menu) {
        if (_factorFuentes <= 0) return;
        foreach (ToolStripItem item in _items.Keys.Where(i => i.IsDisposed).ToArray()) _items.Remove(item);
        foreach (ToolStripItem item in menu.DropDownItems) {
            if (_items.ContainsKey(item)) continue;
            // New items are normalized at the current DPI, as Registrar does at start-up.
            MedidasItem medidas = new(item, 144f / Escalado.Dpi);
            // An item that inherited the menu's scaled pixel font would be scaled twice: a 9-point
            // menu at font factor 3 is 27 px, which De reads as 13.5 points. Such an item takes
            // the menu's stored spec with its own style instead.
            if (item.Font.Equals(menu.Font) || item.Font.Unit == GraphicsUnit.Pixel && Math.Abs(item.Font.Size - menu.Font.Size) < .01 && item.Font.FontFamily.Name == menu.Font.FontFamily.Name)
                medidas = medidas with { Fuente = _items[menu].Fuente with { Estilo = item.Font.Style } };
            _items.Add(item, medidas);
            if (item is ToolStripDropDownItem hijo) hijo.DropDownOpening += (_, _) => ActualizarMenu(hijo);
        }
        menu.DropDown.Font = Fuente(_items[menu].Fuente);
        menu.DropDown.ImageScalingSize = new Size(Escalado.Px(_formulario, 24), Escalado.Px(_formulario, 24));
        foreach (ToolStripItem item in menu.DropDownItems) {
            MedidasItem m = _items[item];
            item.Font = Fuente(m.Fuente);
            item.Margin = Escalar(m.Margen, Factor);
            item.Padding = Escalar(m.Relleno, Factor);
            if (!item.AutoSize) item.Size = Escalar(m.Tamano, Factor);
        }
    }

    private static Size Escalar(SizeF medida, double factor) => new Size(Math.Max(0, (int)Math.Round(medida.Width * factor)), Math.Max(0, (int)Math.Round(medida.Height * factor)));
    private static Padding Escalar(PaddingF p, double factor) => new((int)Math.Round(p.Izquierda * factor), (int)Math.Round(p.Arriba * factor), (int)Math.Round(p.Derecha * factor), (int)Math.Round(p.Abajo * factor));

    private readonly record struct PaddingF(double Izquierda, double Arriba, double Derecha, double Abajo) {
        internal static PaddingF De(Padding p, double factor) => new(p.Left * factor, p.Top * factor, p.Right * factor, p.Bottom * factor);
    }
    private readonly record struct EspecificacionFuente(string Familia, float Puntos, FontStyle Estilo) {
        /// <summary>
        /// Pixel fonts are read as pixels at 144 DPI, so 18 px becomes 9 points; other units use
        /// SizeInPoints.
        /// </summary>
        internal static EspecificacionFuente De(Font fuente) => new(fuente.FontFamily.Name, fuente.Unit == GraphicsUnit.Pixel ? fuente.Size * 72f / 144f : fuente.SizeInPoints, fuente.Style);
    }
    private sealed class MedidasControl {
        /// <summary>
        /// Mutable because Fuente(Control, Font) replaces it when a control gets a new font.
        /// </summary>
        public EspecificacionFuente Fuente;
        public readonly RectangleF Limites;
        public readonly SizeF Minimo, Maximo, Imagenes, ItemPestana;
        public readonly PaddingF Margen, Relleno;
        public readonly float[] Columnas, Filas;
        public readonly PointF Tabs;
        public readonly double Desplegable;

        public MedidasControl(Control c, double n) {
            Fuente = EspecificacionFuente.De(c.Font);
            Limites = new RectangleF((float)(c.Left * n), (float)(c.Top * n), (float)(c.Width * n), (float)(c.Height * n));
            Minimo = new SizeF((float)(c.MinimumSize.Width * n), (float)(c.MinimumSize.Height * n));
            Maximo = new SizeF((float)(c.MaximumSize.Width * n), (float)(c.MaximumSize.Height * n));
            Margen = PaddingF.De(c.Margin, n);
            Relleno = PaddingF.De(c.Padding, n);
            // Non-absolute styles are stored as -1 so Aplicar skips them.
            Columnas = c is TableLayoutPanel tc ? [.. tc.ColumnStyles.Cast<ColumnStyle>().Select(s => s.SizeType == SizeType.Absolute ? (float)(s.Width * n) : -1f)] : [];
            Filas = c is TableLayoutPanel tr ? [.. tr.RowStyles.Cast<RowStyle>().Select(s => s.SizeType == SizeType.Absolute ? (float)(s.Height * n) : -1f)] : [];
            Tabs = c is TabControl t ? new PointF((float)(t.Padding.X * n), (float)(t.Padding.Y * n)) : default;
            ItemPestana = c is TabControl tp ? new SizeF((float)(tp.ItemSize.Width * n), (float)(tp.ItemSize.Height * n)) : default;
            Desplegable = c is ComboBox cb ? cb.DropDownWidth * n : 0;
            Imagenes = c is ToolStrip ts ? new SizeF((float)(ts.ImageScalingSize.Width * n), (float)(ts.ImageScalingSize.Height * n)) : default;
        }
    }
    /// <summary>
    /// A record so ActualizarMenu can copy it with a different Fuente.
    /// </summary>
    private sealed record MedidasItem(EspecificacionFuente Fuente, PaddingF Margen, PaddingF Relleno, SizeF Tamano) {
        public MedidasItem(ToolStripItem item, double n) : this(EspecificacionFuente.De(item.Font), PaddingF.De(item.Margin, n), PaddingF.De(item.Padding, n), new SizeF((float)(item.Width * n), (float)(item.Height * n))) { }
    }
    protected override void Dispose(bool disposing) {
        base.Dispose(disposing);
        // Cached fonts belong to this view and are disposed with it.
        if (disposing) foreach (Font fuente in _fuentes.Values) fuente.Dispose();
    }
}
