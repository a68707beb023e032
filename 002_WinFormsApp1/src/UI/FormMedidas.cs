using WinFormsApp1.Modelos;
using WinFormsApp1.Servicios;

namespace WinFormsApp1.UI;

/// <summary>Ventana de introducción de las dimensiones del barco.</summary>
public class FormMedidas : FormularioBase
{
    private readonly Medidas _medidas;
    private readonly Proyecto _proyecto;
    private bool _densCustom;
    private const double DENSIDAD_DEFECTO = 1.025;
    private static readonly (string Nombre, double? Desplazamiento)[] _densidades =
    {
        (Textos.DensCustom, null),
        (Textos.DensEstandar, 1.025),
        (Textos.DensMediterraneo, 1.028),
        (Textos.DensAtlantico, 1.025),
        (Textos.DensBaltico, 1.010),
        (Textos.DensMarNegro, 1.014),
        (Textos.DensMarRojo, 1.031),
        (Textos.DensAguaDulce, 1.000),
        (Textos.DensPacificoNorte, 1.025),
    };

    // Imagen estática del barco y lienzo que ocupa toda la ventana.
    private PictureBox? _pbBarco;
    private Panel? _lienzo;
    private bool _recolocando;

    // Botón Aceptar y campos entre los que maniobrar
    private Button? _btnAceptar;
    private Label? _lblDens;
    private ComboBox? _cbDens;
    private Label? _lblDensUnidad;


    /// <summary>
    /// Each entry is a label position as fractions of the ship picture. A negative fy places the
    /// set above the picture and a value over 1 places it below; -0.30 is 30% of the picture height
    /// above its top.
    /// </summary>
    private readonly List<(string, double, double)> _defs = new()
        {
            ("FAMB", 0.04, -0.30), ("LOA", 0.44, -0.30), ("FFMB", 0.84, -0.30),
            ("FAME", 0.04, 1.02), ("LCF", 0.44, 1.02), ("FFME", 0.84, 1.02)
        };
    private readonly Dictionary<string, (Label Etiqueta, TextBox Caja, Label Unidad)> _campos = new();

    private double _ratioImagen = 2.27;
    private readonly Font _fuente = new Font("Segoe UI", 10f);
    private readonly Font _fuenteEtiqueta = new Font("Segoe UI", 9f, FontStyle.Bold);
    private readonly Font _fuenteUnidad = new Font("Segoe UI", 9f);
    private readonly Font _fuenteMono = new Font("Consolas", 10f);

    public FormMedidas(Proyecto proyecto)
    {
        _proyecto = proyecto;
        _medidas = proyecto.Medidas;
        ConstruirUI();
        CargarValoresExistentes();
        Escalado.AplicarDpi(this);
    }

    protected override void Dispose(bool disposing)
    {
        // Controls are disposed first, so the fonts they use are released only afterwards. The
        // picture's image is disposed separately here.
        base.Dispose(disposing);
        if (disposing)
        {
            _pbBarco?.Image?.Dispose();
            _fuente.Dispose(); _fuenteEtiqueta.Dispose(); _fuenteUnidad.Dispose(); _fuenteMono.Dispose();
        }
    }

    private double? DensidadEscrita()
    {
        string t = _cbDens!.Text.Trim();
        // Only the leading token is parsed, so a preset item such as "1.025  Estándar" gives
        // 1.025; text with no leading number gives whatever Parsear returns for it.
        int p = t.IndexOf(' ');   // «1.025  Estándar» → el número que viene delante
        return EntradaNumerica.Parsear(p > 0 ? t.Substring(0, p) : t);
    }

    private void CargarValoresExistentes()
    {
        foreach (var kv in _campos)
            kv.Value.Caja.Text = EntradaNumerica.Formatear(_medidas.Get(kv.Key), FormatoCampo(kv.Key));
        // A project without a density shows 1.025.
        _cbDens!.Text = EntradaNumerica.Formatear(_proyecto.DensidadAgua ?? DENSIDAD_DEFECTO, "0.000");
    }

    private void OnAceptar(object? sender, EventArgs e)
    {
        foreach (string clave in new[] { "LOA", "LCF" })
        {
            var caja = _campos[clave].Caja;
            // Only edited LOA/LCF boxes are checked, so a loaded value is accepted as it stands.
            if (caja.Text != EntradaNumerica.Formatear(_medidas.Get(clave), FormatoCampo(clave))
                && !EntradaNumerica.FormatoValido(caja.Text, 2, 2))
            {
                // The button's DialogResult is OK, so it must be reset here or the form would
                // close despite the warning.
                DialogResult = DialogResult.None;       // mantiene la ventana abierta
                MessageBox.Show(clave + ": 00.00 m", Textos.TitMedidasBarco, MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                caja.Focus();
                return;
            }
        }
        foreach (var kv in _campos)
        {
            // Un campo tal y como está cargado (sin editar) no se reescribe: por la
            // precisión con la que guarda la BD dejaría de coincidir con el
            // recortado a milímetros al reabrir y produciría avisos de cambios falsos.
            if (kv.Value.Caja.Text != EntradaNumerica.Formatear(_medidas.Get(kv.Key), FormatoCampo(kv.Key)))
                _medidas.Set(kv.Key, EntradaNumerica.Parsear(kv.Value.Caja.Text));
        }
        // An empty or unparseable density is stored as 1.025, never as null.
        _proyecto.DensidadAgua = DensidadEscrita() ?? DENSIDAD_DEFECTO;
        DialogResult = DialogResult.OK;
        Close();
    }

    // Formatea el campo con sus decimales (dos en LOA y LCF); campo vacío → vacío
    // = «no aplica»; un texto no interpretable se deja tal cual
    private void FormatearCampo(TextBox tb)
    {
        if (string.IsNullOrWhiteSpace(tb.Text)) { tb.Text = ""; return; }
        // Tag holds the measure name, set in CrearCampo.
        string campo = (string)tb.Tag! ?? "";
        bool dosDec = campo is "LOA" or "LCF";
        // Badly formatted LOA/LCF text is left as typed so that OnAceptar can warn about it.
        if (dosDec && !EntradaNumerica.FormatoValido(tb.Text, 2, 2)) return;
        double? v = EntradaNumerica.Parsear(tb.Text);
        if (v != null) tb.Text = EntradaNumerica.Formatear(v, FormatoCampo(campo));
    }

    private static string FormatoCampo(string nombre) =>
        nombre is "LOA" or "LCF" ? "0.00" : "0.000";

    // ------------------- Construcción de la pantalla -------------------
    private void ConstruirUI()
    {
        Text = Textos.TitMedidasBarco;
        ClientSize = new Size(1000, 620);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        StartPosition = FormStartPosition.CenterParent;
        MaximizeBox = false;
        MinimizeBox = false;
        Font = _fuente;
        BackColor = SystemColors.Control;
        Icon = Properties.Resources.icon;

        // Lienzo que ocupa toda la ventana; los controles se colocan encima y se
        // recolocan cada vez que cambia su tamaño.
        _lienzo = new Panel { Dock = DockStyle.Fill, Size = ClientSize };
        Controls.Add(_lienzo);

        _pbBarco = new PictureBox
        {
            SizeMode = PictureBoxSizeMode.StretchImage,
            BackColor = Color.Transparent,
            Image = Properties.Resources.barco
        };
        _lienzo.Controls.Add(_pbBarco);
        // If the image is missing or has zero height, the ratio stays at 2.27.
        if (_pbBarco.Image != null && _pbBarco.Image.Height > 0)
            _ratioImagen = (double)_pbBarco.Image.Width / _pbBarco.Image.Height;

        // Un conjunto de controles por cada medida, dentro del lienzo
        foreach (var (nombre, _, _) in _defs) CrearCampo(nombre);

        _btnAceptar = new Button { Text = Textos.BtnAceptar, AutoSize = true, Padding = new Padding(18, 7, 18, 7), DialogResult = DialogResult.OK };
        _btnAceptar.Click += OnAceptar;
        _lienzo.Controls.Add(_btnAceptar);
        AcceptButton = _btnAceptar;

        // Densidad del agua, maniobrable como cualquier campo (junto al botón)
        _lblDens = new Label
        {
            Text = Textos.LblSg, AutoSize = true, Font = _fuenteEtiqueta,
            ForeColor = Color.Black, BackColor = Color.Transparent
        };
        // DropDown style allows a typed value alongside the presets.
        _cbDens = new ComboBox { DropDownStyle = ComboBoxStyle.DropDown, Width = 190, Font = _fuenteMono };
        _lblDensUnidad = new Label
        {
            Text = Textos.UnidadDensidad, AutoSize = true, Font = _fuenteUnidad,
            ForeColor = Color.Black, BackColor = Color.Transparent
        };
        // Ancho del desplegable ajustado al texto mayor (en píxeles físicos)
        int anchoMax = 0;
        foreach (var (nombre, d) in _densidades)
        {
            // Two spaces separate the value from the name, and DensidadEscrita splits on the first
            // space. The custom entry has no number.
            _cbDens.Items.Add(d == null ? nombre : EntradaNumerica.Formatear(d, "0.000") + "  " + nombre);
        }
        foreach (var item in _cbDens.Items)
            anchoMax = Math.Max(anchoMax, TextRenderer.MeasureText(item.ToString()!, _fuenteMono).Width);
        // The drop-down is widened to fit the longest item, plus room for the scroll bar.
        _cbDens.DropDownWidth = anchoMax + SystemInformation.VerticalScrollBarWidth + Escalado.Unidades(this, 8);
        _cbDens.SelectedIndexChanged += (s, e) =>
        {
            int i = _cbDens.SelectedIndex;
            if (i < 0) return;
            // Combo items were added in the same order as _densidades, so the index maps straight
            // to its entry; only the first entry has no value and means custom.
            double? dens = _densidades[i].Item2 is double x ? x : null;
            _densCustom = dens == null;
            if (RestaurandoEdicion) return;
            // The combo writes the selected item's text after this event, so the plain number (or
            // the empty custom text) is set afterwards through BeginInvoke.
            BeginInvoke(() =>
            {
                if (dens != null) _cbDens.Text = EntradaNumerica.Formatear(dens, "0.000");
                else { _cbDens.Text = ""; _cbDens.Focus(); }   // «Personalizado»: número propio
            });
        };
        // Teclado propio: solo se escribe con «Personalizado», con un entero
        // y tres decimales como máximo
        _cbDens.KeyPress += (s, e) =>
        {
            // _densCustom starts false, so typing is blocked until the custom entry is chosen.
            if (!_densCustom) { e.Handled = true; return; }   // SG fijo: no se edita
            EntradaNumerica.FiltrarTecla(e, _cbDens.Text, _cbDens.SelectionStart,
                _cbDens.SelectionLength, 1, 3);
        };
        _lienzo.Controls.Add(_lblDensUnidad!);
        // Brought to the front so the unit label is drawn above the Aceptar button.
        _lblDensUnidad!.BringToFront();   // «t/m³» delante del botón
        _lienzo.Controls.Add(_lblDens);
        _lblDens.BringToFront();
        _lienzo.Controls.Add(_cbDens);
        _cbDens.BringToFront();

        CerrarConEscape = true;
        Shown += (s, e) =>
        {
            RecolocarTodo();   // barco, campos y Aceptar en su sitio
            // Reduces the density text to the bare number; if it cannot be parsed it becomes
            // 1.025.
            _cbDens!.Text = EntradaNumerica.Formatear(DensidadEscrita() ?? DENSIDAD_DEFECTO, "0.000");
            ActiveControl = null;   // ventana recién abierta: sin caja seleccionada
        };
        _lienzo.Layout += (s, e) => RecolocarTodo();
    }

    // Coloca barco, campos, botón y densidad a partir del tamaño actual del lienzo.
    private void RecolocarTodo()
    {
        // The guard stops re-entry: moving controls inside the canvas raises its Layout event
        // again, and that event calls back into this method.
        if (_recolocando || PreparandoDiseno || (Vista?.Aplicando ?? false) || _pbBarco == null || _btnAceptar == null) return;
        _recolocando = true;
        _lienzo!.SuspendLayout();   // colocación por bloques: sin repintados parciales
        try
        {
            var area = _lienzo.ClientSize;
            // El barco queda centrado entre la franja reservada a los campos de
            // arriba y la de los campos de abajo.
            int margenX = (int)(area.Width * 0.05);   // mismo margen en ambos lados
            // With a 1000×620 canvas: margenX 50, topRef 161, botBar 186, so the area is 900×273.
            int topRef = (int)(area.Height * 0.26);   // fondo reservado a FAMB/LOA/FFMB
            int botBar = (int)(area.Height * 0.30);   // fondo reservado a la barra y FFME
            int areaX = margenX, areaW = area.Width - areaX - margenX;
            int areaTop = topRef, areaH = area.Height - topRef - botBar;
            if (areaW <= 0 || areaH <= 0) return;

            // Tamaño máximo conservando la relación de la imagen
            int bw = areaW, bh = (int)(bw / _ratioImagen);
            // Example with ratio 2.27: 900/2.27 gives 396, which exceeds 273, so the picture is
            // 619×273 at (190, 161).
            if (bh > areaH) { bh = areaH; bw = (int)(bh * _ratioImagen); }
            int bx = areaX + (areaW - bw) / 2, by = areaTop + (areaH - bh) / 2;
            _pbBarco.Bounds = new Rectangle(bx, by, bw, bh);

            // Cada conjunto va en su punto relativo al barco, sin salirse del margen
            foreach (var (nombre, fx, fy) in _defs)
            {
                // A name without a created set is skipped.
                if (!_campos.TryGetValue(nombre, out var c)) continue;
                int x = bx + (int)(fx * bw);
                int y = by + (int)(fy * bh);
                // Each set is limited to roughly a third of the canvas width.
                int anchoCol = Math.Max(1, area.Width / 3 - Escalado.Unidades(this, 16));
                c.Caja.Width = Math.Max(1, Math.Min(Escalado.Px(this, 80),
                    anchoCol - c.Unidad.Width - Escalado.Unidades(this, 4)));
                // Math.Max keeps the upper bound at or above margenX, because Math.Clamp throws
                // when min is greater than max on narrow canvases.
                x = Math.Clamp(x, margenX, Math.Max(margenX,
                    area.Width - margenX - c.Caja.Width - c.Unidad.Width - Escalado.Unidades(this, 4)));
                c.Etiqueta.Location = new Point(x, y);
                c.Caja.Location = new Point(x, y + c.Etiqueta.Height + Escalado.Unidades(this, 2));
                c.Unidad.Location = new Point(x + c.Caja.Width + Escalado.Unidades(this, 4),
                    c.Caja.Top + Escalado.Unidades(this, 3));
            }

            // Aceptar abajo a la derecha
            _btnAceptar.Location = new Point(area.Width - _btnAceptar.Width - Escalado.Unidades(this, 20),
                area.Height - _btnAceptar.Height - Escalado.Unidades(this, 15));

            // Los conjuntos que se superpongan con el botón Aceptar se suben
            // por encima de él para que no queden tapados
            var botonUpd = _btnAceptar.Bounds;
            botonUpd.Inflate(Escalado.Unidades(this, 8), Escalado.Unidades(this, 8));
            foreach (var kv in _campos)
            {
                var (etiq, caja, unidad) = kv.Value;
                var conjunto = Rectangle.Union(Rectangle.Union(etiq.Bounds, caja.Bounds), unidad.Bounds);
                if (conjunto.IntersectsWith(botonUpd))
                {
                    // The shift lifts the set until its bottom meets the top of the enlarged
                    // button area.
                    int desp = conjunto.Bottom - botonUpd.Top;
                    etiq.Top -= desp;
                    caja.Top -= desp;
                    unidad.Top -= desp;
                }
            }

            // Densidad del agua: a la izquierda, a la altura del botón Aceptar
            if (_lblDens != null && _cbDens != null)
            {
                int margenD = Escalado.Unidades(this, 20);
                // The combo narrows so that the label, the box and its unit all fit left of
                // Aceptar, with a minimum width of 1.
                _cbDens.Width = Math.Max(1, Math.Min(Escalado.Px(this, 190),
                    _btnAceptar.Left - margenD - _lblDens.Width
                    - _lblDensUnidad!.Width - Escalado.Unidades(this, 32)));
                // La «S.G.» queda un poco más abajo que la caja, centrada con su texto.
                _lblDens.Location = new Point(margenD, _btnAceptar.Top + Escalado.Unidades(this, 4));
                _cbDens.Location = new Point(margenD + _lblDens.Width + Escalado.Unidades(this, 8),
                    _btnAceptar.Top);
                _lblDensUnidad!.Location = new Point(
                    _cbDens.Right + Escalado.Unidades(this, 6),
                    _cbDens.Top + Escalado.Unidades(this, 4));   // a la derecha de la caja, a la altura de la etiqueta
            }
        }
        finally
        {
            // Passing false skips an immediate layout pass, which would only raise Layout again
            // for controls that are already placed.
            _lienzo.ResumeLayout(false);
            _recolocando = false;
        }
    }

    protected override void AlCambiarEscala() => RecolocarTodo();

    // Cada medida tiene tres controles: etiqueta, caja y unidad
    private void CrearCampo(string nombre)
    {
        var etiq = new Label
        {
            Text = nombre, AutoSize = true, Font = _fuenteEtiqueta,
            ForeColor = Color.Black, BackColor = Color.Transparent
        };
        var tb = new TextBoxConPlaceholder
        {
            Name = "TXT_" + nombre,
            Tag = nombre,
            Width = 80,
            BorderStyle = BorderStyle.FixedSingle,
            TextAlign = HorizontalAlignment.Right,
            Font = _fuenteMono,
            // Formato esperado como texto de ayuda
            PlaceholderText = nombre is "LOA" or "LCF" ? "00.00" : "0.000",
        };
        // Dos enteros y dos (LOA, LCF) o tres decimales
        EntradaNumerica.LimitarDigitos(tb, 2, nombre is "LOA" or "LCF" ? 2 : 3);
        // Five characters fit the fixed "00.00" form.
        if (nombre is "LOA" or "LCF") tb.MaxLength = 5;     // 00.00 fija
        AlConfirmarCampo(tb, () => FormatearCampo(tb));
        var unidad = new Label
        {
            Text = Textos.UnidadMetros, AutoSize = true, Font = _fuenteUnidad,
            ForeColor = Color.Black, BackColor = Color.Transparent
        };
        _lienzo!.Controls.Add(etiq);
        _lienzo.Controls.Add(tb);
        _lienzo.Controls.Add(unidad);
        etiq.BringToFront(); tb.BringToFront(); unidad.BringToFront();   // por delante del barco
        _campos[nombre] = (etiq, tb, unidad);
    }
}
