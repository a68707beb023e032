using WinFormsApp1.Calculos;
using WinFormsApp1.Modelos;
using WinFormsApp1.Servicios;

namespace WinFormsApp1.UI
{
	/// <summary>
	/// Editor de VELAS. Una pestaña por tipo de vela (Mainsail, Headsail, Symmetric y Asymmetric).
	/// Cada pestaña tiene un selector de modelo, la imagen de la vela y sus campos de medida,
	/// con el área calculada debajo. Tiene su propia barra de menú con Exportar (.dxt y PDF).
	/// </summary>
	public class FormVelas : FormularioBase
	{
		private readonly Proyecto _proyecto;
		private readonly ServicioVelas _velas;
		private readonly List<Image> _imagenes = new();

		private readonly TabControl _tabs = new();
		private readonly Font _fuente = new("Segoe UI", 10F);
		private readonly Font _fuenteMono = new("Consolas", 10.5F);
		private readonly Font _fuenteLbl = new("Segoe UI", 10F, FontStyle.Bold);
		private readonly Font _fuenteCabecera = new("Segoe UI", 15F, FontStyle.Bold);
		private readonly Font _fuenteArea = new("Segoe UI", 11F, FontStyle.Bold);
		private static readonly Color COLOR_FONDO = Color.White;
		private static readonly Color COLOR_CABECERA = Color.FromArgb(30, 60, 120);
		private static readonly Color COLOR_LBL = Color.FromArgb(60, 60, 60);

		/// <summary>Se dispara al modificar cualquier medida (la app marca el proyecto como no guardado).</summary>
		public event EventHandler? DatosModificados;

		public FormVelas(Proyecto proyecto)
		{
			_proyecto = proyecto;
			_velas = new ServicioVelas(proyecto);
			ConstruirUI();
			Escalado.AplicarDpi(this);
		}

		/// <summary>
		/// Base disposal runs first so the picture boxes and labels are disposed before the images
		/// and fonts they still reference. Each resource getter gives this form its own image, and
		/// the form disposes it.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			if (!disposing) return;
			foreach (var img in _imagenes) img.Dispose();
			_fuente.Dispose(); _fuenteMono.Dispose(); _fuenteLbl.Dispose(); _fuenteCabecera.Dispose();
			_fuenteArea.Dispose();
		}

		// ---------------------------------------------------------------- Modelo ---

		private MedidasVela ObtenerVela(string id, TipoVela tipo)
			=> _velas.ObtenerOCrear(id, tipo);

		// ----------------------------------------------------------- Exportación ---

		private void ExportarDxt()
		{
			// Commits the box being edited first, so a value that has been typed but not yet
			// confirmed is in the project when it is exported.
			ConfirmarEdicionActual();
			// A null NumeroVela gives just ".dxt". Underscores are removed, so "AB_12" suggests
			// "AB12.dxt".
			using var dlg = new SaveFileDialog { Filter = Textos.FiltroDxt, FileName = _proyecto.NumeroVela?.Replace("_", "") + ".dxt" };
			if (dlg.ShowDialog() != DialogResult.OK) return;
			try
			{
				ExportadorDXT.Generar(_proyecto, dlg.FileName);
				MessageBox.Show(Textos.DxtExportado, Textos.TitExportarDxt, MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
			catch (Exception ex) { MessageBox.Show(Textos.ErrorExportar(ex.Message), Textos.TitError, MessageBoxButtons.OK, MessageBoxIcon.Error); }
		}

		private void ExportarPdf()
		{
			ConfirmarEdicionActual();
			using var dlg = new SaveFileDialog { Filter = Textos.FiltroPdf, FileName = _proyecto.NombreBarco + "_" + Textos.SufijoVelas + ".pdf" };
			if (dlg.ShowDialog() != DialogResult.OK) return;
			try
			{
				ExportadorPDF.GenerarVelas(dlg.FileName, _proyecto);
				MessageBox.Show(Textos.PdfExportado, Textos.TitExportarPdf, MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
			catch (Exception ex) { MessageBox.Show(Textos.ErrorExportar(ex.Message), Textos.TitError, MessageBoxButtons.OK, MessageBoxIcon.Error); }
		}

		// -------------------------------------------- Imagen por tipo de vela ---

		private static Image ImagenDe(TipoVela t) => t switch
		{
			TipoVela.Mainsail => Properties.Resources.vela_mainsail,
			TipoVela.Headsail => Properties.Resources.vela_headsail,
			TipoVela.Symmetric => Properties.Resources.vela_sym,
			TipoVela.Asymmetric => Properties.Resources.vela_asym,
			_ => null,
		};

		// ------------------------------------------------------ Interfaz ---

		private void ConstruirUI()
		{
			// NombreBarco must be non-null here, or building the form throws.
			Text = Textos.VelasTitulo(_proyecto.NombreBarco.ToUpperInvariant());
			StartPosition = FormStartPosition.CenterParent;
			FormBorderStyle = FormBorderStyle.FixedSingle;
			MaximizeBox = false;
			MinimizeBox = true;
			ShowInTaskbar = true;
			ClientSize = new Size(1000, 720);
			Font = _fuente;
			Icon = Properties.Resources.icon;
			BackColor = COLOR_FONDO;

			// Pestañas ocupando todo el cuerpo.
			_tabs.Dock = DockStyle.Fill;
			_tabs.Padding = new Point(Escalado.Px(this, 14), Escalado.Px(this, 6));

			// Cuerpo blanco con un margen de 12 alrededor de las pestañas.
			var cuerpo = new Panel { Dock = DockStyle.Fill, Padding = new Padding(12), BackColor = COLOR_FONDO };
			cuerpo.Controls.Add(_tabs);
			// Barra de menú con Exportar (.dxt y PDF).
			var menu = new MenuStrip();
			var exportar = new ToolStripMenuItem(Textos.MenuExportar);
			var exportarDxt = new ToolStripMenuItem(Textos.MenuExportarDxtOrc);
			var exportarPdf = new ToolStripMenuItem(Textos.MenuExportarPdfDot);
			exportarDxt.Click += (_, __) => ExportarDxt();
			exportarPdf.Click += (_, __) => ExportarPdf();
			exportar.DropDownItems.Add(exportarDxt);
			exportar.DropDownItems.Add(exportarPdf);
			menu.Items.Add(exportar);

			// One tab per enum value, in declaration order.
			foreach (var tipo in Enum.GetValues<TipoVela>())
				_tabs.TabPages.Add(CrearPestana(tipo));

			// Docking is resolved from the back of the z-order. The menu is docked to the top
			// first, and the body brought to the front then fills what remains. Without
			// BringToFront the body would fill the whole client area under the menu.
			Controls.Add(cuerpo);
			MainMenuStrip = menu;
			Controls.Add(menu);
			cuerpo.BringToFront();
			CerrarConEscape = true;
		}

		/// <summary>Una pestaña: choice de modelo arriba + imagen de la vela + panel de campos a la derecha.</summary>
		private TabPage CrearPestana(TipoVela tipo)
		{
			var pagina = new TabPage(NombrePestana(tipo)) { BackColor = COLOR_FONDO, Padding = new Padding(14) };
			var raiz = new TableLayoutPanel
			{
				Dock = DockStyle.Fill, ColumnCount = 1, RowCount = 2, BackColor = COLOR_FONDO,
			};
			raiz.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			raiz.RowStyles.Add(new RowStyle(SizeType.AutoSize));
			raiz.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));

			// ---- Cabecera: nombre de la vela (la más grande) + selector de modelo a la derecha ----
			var lblCabecera = new Label
			{
				Text = NombrePestana(tipo), Font = _fuenteCabecera, ForeColor = COLOR_CABECERA,
				AutoSize = true, Margin = new Padding(2, 0, 0, 8),
			};
			var cabecera = new TableLayoutPanel
			{
				Dock = DockStyle.Fill, ColumnCount = 2, RowCount = 1, AutoSize = true,
				Margin = new Padding(0, 0, 0, 10),
			};
			cabecera.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			cabecera.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
			cabecera.Controls.Add(lblCabecera, 0, 0);
			raiz.Controls.Add(cabecera, 0, 0);

			var elige = new FlowLayoutPanel
			{
				AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, Margin = Padding.Empty,
				Anchor = AnchorStyles.Right, WrapContents = false, BackColor = COLOR_FONDO,
			};
			var lblVela = new Label
			{
				Text = Textos.LblVelaSelector, Font = _fuenteLbl, ForeColor = COLOR_LBL,
				AutoSize = true, Margin = new Padding(2, 6, 8, 0),
			};
			var combo = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 150 };
			foreach (var id in CatalogoVelas.IdsDe(tipo)) combo.Items.Add(id);
			// The catalogue must give at least one id, or this throws. It is set before
			// SelectedIndexChanged is hooked, so it does not trigger Rellenar before the boxes
			// exist.
			combo.SelectedIndex = 0;
			elige.Controls.Add(lblVela);
			elige.Controls.Add(combo);
			// Mainsail: sólo la vela general, así que no hay qué elegir. La FILA se deja (ocupada, con la
			// imagen) para que la tabla de los campos quede a su altura en todas las pestañas; sólo se
			// quita el elector, porque con un único modelo el ComboBox anchaba la ventana y descolocaba.
			if (tipo == TipoVela.Mainsail) elige.Visible = false;
			cabecera.Controls.Add(elige, 1, 0);

			// ---- Contenido: imagen de la vela + columna derecha con los campos y el área ----
			var contenido = new TableLayoutPanel
			{
				Dock = DockStyle.Fill, ColumnCount = 2, RowCount = 1,
				BackColor = COLOR_FONDO, Name = "contenido_" + tipo.ToString(),
			};
			// La imagen se lleva el espacio sobrante; la columna de los campos es de ancho fijo.
			contenido.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			// Placeholder width. AjustarAnchoCampos replaces it with the scaled width.
			contenido.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 326F));
			contenido.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));

			var imagenVela = ImagenDe(tipo);
			if (imagenVela != null)
				_imagenes.Add(imagenVela);
			var pic = new PictureBox
			{
				Image = imagenVela,
				SizeMode = PictureBoxSizeMode.Zoom,
				Dock = DockStyle.Fill,
				BackColor = COLOR_FONDO,
				Margin = new Padding(0, 0, 24, 0),
				Name = "imagen_" + tipo.ToString(),
			};
			contenido.Controls.Add(pic, 0, 0);

			// Panel desplazable con los campos: aparecen barras de desplazamiento si no caben.
			var scrollCampos = new PanelVertical
			{
				Dock = DockStyle.Fill,
				AutoScroll = true,
				BackColor = COLOR_FONDO,
				Name = "campos_" + tipo.ToString(),
				Padding = new Padding(8, 0, 8, 0),
			};
			var tabla = new TableLayoutPanel
			{
				AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, Anchor = AnchorStyles.Top | AnchorStyles.Left,
				BackColor = COLOR_FONDO, ColumnCount = 2,
			};
			tabla.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
			tabla.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
			var cajas = new Dictionary<string, TextBox>();
			var campos = CatalogoVelas.CamposDe(tipo);
			// Área calculada de la vela, debajo de los campos. Se actualiza con cada dato que se introduce.
			var lblArea = new Label
			{
				Text = Textos.AreaVela("—"), Font = _fuenteArea, ForeColor = COLOR_CABECERA,
				AutoSize = true,
				Margin = new Padding(0, 16, 0, 0), BackColor = Color.Transparent,
			};
			// The row index campos.Count keeps the area below every field row, even though it is
			// added before them.
			tabla.Controls.Add(lblArea, 0, campos.Count);
			tabla.SetColumnSpan(lblArea, 2);
			// Etiqueta a la izquierda y su cuadro de medida a la derecha.
			for (var i = 0; i < campos.Count; i++)
			{
				var campo = campos[i];
				var lbl = new Label
				{
					Text = CatalogoVelas.EtiquetaDe(campo) + ":", Font = _fuenteLbl, ForeColor = COLOR_LBL, AutoSize = true,
					Anchor = AnchorStyles.Left, Margin = new Padding(0, 8, 12, 8),
				};
				var tb = CrearCajaMedida();
				// A repeated field name would replace the earlier box in the dictionary, and only
				// the last box would get a commit handler.
				cajas[campo] = tb;
				tabla.Controls.Add(lbl, 0, i); tabla.Controls.Add(tb, 1, i);
			}
			scrollCampos.Controls.Add(tabla);
			// El ancho mínimo del panel de campos se recalcula en cada layout (sigue el escalado).
			scrollCampos.Layout += (_, __) => AjustarAnchoCampos();
			AjustarAnchoCampos();
			contenido.Controls.Add(scrollCampos, 1, 0);
			raiz.Controls.Add(contenido, 0, 1);
			pagina.Controls.Add(raiz);

			// Eventos: cada caja guarda al validarse; cambio de modelo en el selector.
			foreach (var kv in cajas)
			{
				var campo = kv.Key; var tb = kv.Value;
				AlConfirmarCampo(tb, () =>
				{
					// The model is resolved when the value is committed, so the value goes to the
					// model shown in the selector. It is created on its first write.
					var vela = ObtenerVela(IdActual(combo, tipo), tipo);
					var nuevo = EntradaNumerica.Parsear(tb.Text);
					var anterior = vela.Get(campo);
					vela.Set(campo, nuevo);
					tb.Text = EntradaNumerica.Formatear(nuevo, "0.000", "");
					// Only a real change marks the project unsaved. Confirming an untouched box
					// does not.
					if (anterior != nuevo) DatosModificados?.Invoke(this, EventArgs.Empty);
					ActualizarArea();
				});
			}

			combo.SelectedIndexChanged += (_, __) =>
			{
				// This must run before Rellenar, which overwrites every box with the new model's
				// values.
				ConfirmarEdicionActual();
				Rellenar();
			};

			Rellenar();
			return pagina;

			void ActualizarArea()
			{
				var area = CalculadoraVelas.Area(ObtenerVela(IdActual(combo, tipo), tipo));
				// When there is no area, a dash is shown instead of a number.
				lblArea.Text = Textos.AreaVela(area.HasValue ? EntradaNumerica.Formatear(area, "0.00", "") + " m²" : "—");
			}

			void AjustarAnchoCampos()
			{
				// 320 logical pixels scaled to the current DPI, for example 480 at 150%.
				var ancho = Escalado.Px(this, 320);
				if (scrollCampos.MinimumSize.Width != ancho)
					scrollCampos.MinimumSize = new Size(ancho, 0);
				// The column includes the panel margin so the panel is not clipped.
				contenido.ColumnStyles[1].Width = ancho + scrollCampos.Margin.Horizontal;
			}

			void Rellenar()
			{
				var id = IdActual(combo, tipo);
				// Other sails show the model with the type, for example "J1 — Headsail".
				lblCabecera.Text = tipo == TipoVela.Mainsail ? "Mainsail" : id + " — " + NombrePestana(tipo);
				var vela = ObtenerVela(id, tipo);
				foreach (var kv in cajas)
					kv.Value.Text = EntradaNumerica.Formatear(vela.Get(kv.Key), "0.000", "");
				ActualizarArea();
			}
		}

		private TextBox CrearCajaMedida()
		{
			// 00.000: dos enteros y tres decimales.
			var tb = new TextBoxConPlaceholder
			{
				Width = 130, BorderStyle = BorderStyle.FixedSingle, BackColor = Color.White, Font = _fuenteMono,
				TextAlign = HorizontalAlignment.Center, Anchor = AnchorStyles.Left, Margin = new Padding(0, 4, 0, 4),
				PlaceholderText = "00.000",
			};
			// Two integer and three decimal digits, matching the "00.000" placeholder.
			EntradaNumerica.LimitarDigitos(tb, 2, 3);
			return tb;
		}

		/// <summary>Id del modelo de una pestaña: MAIN para mainsail, el del catálogo para el resto.</summary>
		private static string IdActual(ComboBox combo, TipoVela tipo)
			=> tipo == TipoVela.Mainsail ? "MAIN" : combo.SelectedItem?.ToString() ?? "";

		/// <summary>
		/// Unlisted enum values fall back to their own name, so every tab still gets a label.
		/// </summary>
		private static string NombrePestana(TipoVela t) => t switch
		{
			TipoVela.Mainsail => "Mainsail",
			TipoVela.Headsail => "Headsail",
			TipoVela.Symmetric => "Symmetric",
			TipoVela.Asymmetric => "Asymmetric",
			_ => t.ToString(),
		};
	}
}
