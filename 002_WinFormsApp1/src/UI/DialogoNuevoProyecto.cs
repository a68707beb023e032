/*
 * Modal dialog that collects a required boat name, an optional model and an optional sail number
 * split into country letters and digits. The public properties read the text boxes on demand,
 * trimming them and upper-casing the country. Cancel closes the dialog directly. Accept runs
 * OnAceptar, which either shows a message in the error label and keeps the dialog open, or returns
 * OK. The layout is a single-column table holding a nested two-column table for the sail fields.
 * It is sized to its preferred size before the layout and DPI helpers run.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using WinFormsApp1.Servicios;

namespace WinFormsApp1.UI
{
    /// <summary>
    /// Ventana modal para introducir los datos del proyecto al crear uno
    /// nuevo: nombre del barco (obligatorio), número de vela con formato
    /// exacto PAIS_NUMERO (ambos opcionales) y modelo
    /// del barco (opcional, libre).
    /// </summary>
    public class DialogoNuevoProyecto : FormularioBase
    {
        /// <summary>
        /// The boat name is the only required field, and it is checked for blank or whitespace in
        /// OnAceptar.
        /// </summary>
        private readonly TextBox _txtNombre = new TextBox();
        private readonly TextBoxConPlaceholder _txtPais = new TextBoxConPlaceholder();
        private readonly TextBoxConPlaceholder _txtNumero = new TextBoxConPlaceholder();
        private readonly Label _lblError = new Label();
        private readonly Button _btnOk = new Button();
        private readonly Button _btnCancel = new Button();
        private readonly TextBox _txtModelo = new TextBox();
        /// <summary>
        /// The dialog owns both fonts and releases them in Dispose. _fuente also becomes the form's
        /// default Font, so child controls without their own font use it.
        /// </summary>
        private readonly Font _fuente = new Font("Segoe UI", 10.5f);
        private readonly Font _fuenteEtiqueta = new Font("Segoe UI", 10.5f, FontStyle.Bold);

        /// <summary>Nombre del barco ya normalizado (recortado).</summary>
        public string NombreBarco => _txtNombre.Text.Trim();

        /// <summary>País de la vela, en mayúsculas y sin espacios. Puede estar vacío.</summary>
        public string Pais => _txtPais.Text.Trim().ToUpperInvariant();

        /// <summary>Número de vela (solo dígitos). Puede estar vacío.</summary>
        public string Numero => _txtNumero.Text.Trim();

        /// <summary>Modelo del barco, recortado. Puede estar vacío.</summary>
        public string Modelo => _txtModelo.Text.Trim();

        /// <summary>
        /// Cadena "PAIS_NUMERO" (por ejemplo "ESP_1234") o vacía si el
        /// usuario no ha rellenado alguno de los dos campos de la vela.
        /// </summary>
        public string NumeroVela => (string.IsNullOrEmpty(Pais) || string.IsNullOrEmpty(Numero)) ? "" : Pais + "_" + Numero;

        public DialogoNuevoProyecto()
        {
            Text = Textos.TitNuevoProyecto;
            StartPosition = FormStartPosition.CenterParent;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Font = _fuente;

            // The outer column stacks its children in the order they are added further down, from
            // top to bottom.
            var tabla = new TableLayoutPanel
            {
                ColumnCount = 1,
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
                Anchor = AnchorStyles.Top | AnchorStyles.Left,
                Padding = new Padding(25)
            };

            var lblNombre = new Label
            {
                Text = Textos.LblNombreBarcoObl,
                AutoSize = true,
                Font = _fuenteEtiqueta,
                Margin = new Padding(0, 0, 0, 6)
            };
            _txtNombre.Width = 510;
            _txtNombre.MaxLength = 50;
            _txtNombre.Margin = new Padding(0, 0, 0, 18);

            var lblVela = new Label
            {
                Text = Textos.LblNumeroVelaOpc,
                AutoSize = true,
                Font = _fuenteEtiqueta,
                Margin = new Padding(0, 0, 0, 6)
            };
            // Labels go in row 0 and text boxes in row 1, so each label sits directly above its
            // box.
            var tablaVela = new TableLayoutPanel
            {
                ColumnCount = 2,
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
                Margin = new Padding(0, 0, 0, 12)
            };

            var lblModelo = new Label
            {
                Text = Textos.LblModeloOpc,
                AutoSize = true,
                Font = _fuenteEtiqueta,
                Margin = new Padding(0, 0, 0, 6)
            };
            _txtModelo.Width = 510;
            _txtModelo.MaxLength = 30;
            _txtModelo.Margin = new Padding(0, 0, 0, 18);

            var lblPais = new Label { Text = Textos.LblPais, AutoSize = true, Margin = new Padding(0, 0, 20, 4) };
            var lblNumero = new Label { Text = Textos.LblNumero, AutoSize = true, Margin = new Padding(0, 0, 0, 4) };
            _txtPais.Width = 150;
            // The country code is at most three characters, upper-cased as it is typed, and
            // restricted to letters by SoloLetras_KeyPress.
            _txtPais.MaxLength = 3;
            _txtPais.CharacterCasing = CharacterCasing.Upper;
            _txtPais.PlaceholderText = "ESP";
            _txtPais.KeyPress += SoloLetras_KeyPress;
            _txtPais.Margin = new Padding(0, 0, 20, 0);
            _txtNumero.Width = 340;
            _txtNumero.Margin = new Padding(0);
            // The sail number is at most six characters, restricted to digits by
            // SoloDigitos_KeyPress.
            _txtNumero.MaxLength = 6;
            _txtNumero.PlaceholderText = "1234";
            _txtNumero.KeyPress += SoloDigitos_KeyPress;
            tablaVela.Controls.Add(lblPais, 0, 0);
            tablaVela.Controls.Add(lblNumero, 1, 0);
            tablaVela.Controls.Add(_txtPais, 0, 1);
            tablaVela.Controls.Add(_txtNumero, 1, 1);

            // Etiqueta de error, vacía hasta que falla la validación al aceptar.
            _lblError.AutoSize = true;
            // A height of 0 leaves the height unlimited, so a long message wraps at 510 pixels
            // instead of widening the auto-sized label.
            _lblError.MaximumSize = new Size(510, 0);
            _lblError.ForeColor = Color.Firebrick;
            _lblError.Text = "";
            _lblError.Margin = new Padding(0, 0, 0, 14);

            // With a right-to-left flow, the first control added (Cancel) sits at the right edge
            // and OK sits to its left.
            var panelBotones = new FlowLayoutPanel
            {
                FlowDirection = FlowDirection.RightToLeft,
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
                Dock = DockStyle.Fill,
                Margin = new Padding(0)
            };
            _btnCancel.Text = Textos.BtnCancelar;
            _btnCancel.AutoSize = true;
            _btnCancel.Padding = new Padding(14, 6, 14, 6);
            // Cancel closes the dialog through its DialogResult. OK has no DialogResult, so
            // OnAceptar can validate and keep the dialog open on error.
            _btnCancel.DialogResult = DialogResult.Cancel;
            _btnOk.Text = Textos.BtnAceptar;
            _btnOk.AutoSize = true;
            _btnOk.Padding = new Padding(14, 6, 14, 6);
            _btnOk.Click += OnAceptar;
            panelBotones.Controls.Add(_btnCancel);
            panelBotones.Controls.Add(_btnOk);

            // Enter triggers the OK click and therefore validation, and Escape acts as Cancel.
            AcceptButton = _btnOk;
            CancelButton = _btnCancel;

            tabla.Controls.Add(lblNombre);
            tabla.Controls.Add(_txtNombre);
            tabla.Controls.Add(lblModelo);
            tabla.Controls.Add(_txtModelo);
            tabla.Controls.Add(lblVela);
            tabla.Controls.Add(tablaVela);
            tabla.Controls.Add(_lblError);
            tabla.Controls.Add(panelBotones);

            // The client size is taken from the table's preferred size after every control has
            // been added, and before the layout adjustments and anchors are applied.
            ClientSize = tabla.GetPreferredSize(Size.Empty);
            DisenoVertical.AjustarTabla(tabla, new[] { 0 });
            DisenoVertical.AjustarTabla(tablaVela, new[] { 0, 1 });

            // Anchoring to both sides lets each text box stretch with the width of its column.
            foreach (var tb in new[] { _txtNombre, _txtModelo, _txtPais, _txtNumero })
                tb.Anchor = AnchorStyles.Left | AnchorStyles.Right;

            var panel = new PanelVertical { Dock = DockStyle.Fill };
            panel.Controls.Add(tabla);
            Controls.Add(panel);

            Escalado.AplicarDpi(this, new Size(600, 500));
        }

        protected override void Dispose(bool disposing)
        {
            // The base form and its controls are disposed first, and then the two fonts they were
            // using.
            base.Dispose(disposing);
            if (disposing)
            {
                _fuente.Dispose();
                _fuenteEtiqueta.Dispose();
            }
        }

        /// <summary>
        /// Setting Handled discards a typed character that is not a letter. Control characters such
        /// as Backspace still pass.
        /// </summary>
        internal static void SoloLetras_KeyPress(object sender, KeyPressEventArgs e) { if (!char.IsControl(e.KeyChar) && !char.IsLetter(e.KeyChar)) e.Handled = true; }
        /// <summary>
        /// Same filter as above, but it allows only digits.
        /// </summary>
        internal static void SoloDigitos_KeyPress(object sender, KeyPressEventArgs e) { if (!char.IsControl(e.KeyChar) && !char.IsDigit(e.KeyChar)) e.Handled = true; }

        private void OnAceptar(object sender, EventArgs e)
        {
            // A name made only of spaces counts as empty. The message is shown and focus returns
            // to the name box.
            if (string.IsNullOrWhiteSpace(_txtNombre.Text))
            {
                _lblError.Text = Textos.NombreObligatorio;
                _txtNombre.Focus();
                return;
            }
            // These checks go through the trimmed properties, so a box holding only spaces counts
            // as empty.
            bool hayPais = !string.IsNullOrEmpty(Pais);
            bool hayNumero = !string.IsNullOrEmpty(Numero);
            // The sail fields must be both filled or both empty. For example, "ESP" with no number
            // fails here and the dialog stays open, while both empty passes and NumeroVela yields
            // "".
            if (hayPais != hayNumero)
            {
                _lblError.Text = Textos.AmbosCamposVela;
                return;
            }
            // The OK result reaches the caller of ShowDialog, which can then read NombreBarco,
            // Modelo and NumeroVela.
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
