using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace WinFormsApp1.UI;

/// <summary>
/// Formulario con escalado proporcional compartido. Su tamaño de diseño sirve de
/// referencia a <see cref="VistaProporcional"/>, que se crea al cargar el formulario.
/// </summary>
public class FormularioBase : Form
{
    /// <summary>
    /// Several paths can reach the same control (OnControlAdded, a parent's ControlAdded,
    /// recursion). This set keeps its handlers from being attached twice.
    /// </summary>
    private readonly HashSet<Control> _controlesConfigurados = [];
    private readonly Dictionary<Control, EdicionCampo> _campos = [];

    /// <summary>True mientras Esc revierte el Text de un campo, para evitar
    /// confirmar ese cambio transitorio al perder el foco.</summary>
    protected bool RestaurandoEdicion { get; private set; }

    /// <summary>True para formularios secundarios que se cierran con Esc cuando no
    /// hay ninguna edición que descartar.</summary>
    protected bool CerrarConEscape { get; set; }

    internal VistaProporcional Vista { get; private set; }
    internal Size TamanoDiseno { get; set; }
    internal bool PreparandoDiseno { get; private set; }

    internal virtual bool AjustarTamanoInicial => true;
    internal virtual IEnumerable<Control> ControlesDeContenido => Controls.Cast<Control>();

    protected override void OnLoad(EventArgs e)
    {
        // Layout stays suspended through Load handlers and view initialisation, including controls
        // they add.
        var suspenderDisposicion = new DisposicionPorLotes(this);
        PreparandoDiseno = true;
        try
        {
            base.OnLoad(e);
            if (Vista is null && !DesignMode && !TamanoDiseno.IsEmpty)
            {
                Vista = new VistaProporcional(this, TamanoDiseno);
                Vista.Inicializar();
            }
        }
        finally
        {
            // The nested finally clears PreparandoDiseno even if resuming layout throws.
            try
            {
                suspenderDisposicion.Dispose();
            }
            finally
            {
                PreparandoDiseno = false;
            }
        }
        // Notification runs only after layout has been resumed.
        if (Vista is not null) NotificarCambioEscala();
    }

    internal void NotificarCambioEscala()
    {
        AlCambiarEscala();
        Vista?.LiberarFuentesNoUsadas();
    }

    protected virtual void AlCambiarEscala() { }

    /// <summary>
    /// Asocia la acción que debe ejecutarse al confirmar (Entrar o perder el foco) la
    /// edición de este campo; el propio formulario se encarga de detectarla al soltar el
    /// control.
    /// </summary>
    protected void AlConfirmarCampo(Control campo, Action confirmar)
    {
        ConfigurarControl(campo);
        _campos[campo].Confirmar = confirmar;
    }

    /// <summary>Devuelve el foco a la propia ventana y borra la selección de los
    /// campos para que la pantalla se vea limpia.</summary>
    public void ConfirmarEdicionActual()
    {
        // Clearing ActiveControl makes the focused field raise Leave, which runs its confirm
        // action if the value changed.
        ActiveControl = null;
        QuitarSelecciones();
    }

    protected override void OnControlAdded(ControlEventArgs e)
    {
        base.OnControlAdded(e);
        ConfigurarControl(e.Control);
    }

    // Confirmar al perder el foco, Entrar o pulsar fuera del control. El controlador
    // se anexa exactamente una vez por control.
    private void ConfigurarControl(Control control)
    {
        if (control is null || !_controlesConfigurados.Add(control)) return;

        // Entries are dropped on dispose so the set and dictionary hold no disposed controls.
        control.Disposed += (_, _) =>
        {
            _controlesConfigurados.Remove(control);
            _campos.Remove(control);
        };
        control.ControlAdded += (_, e) => ConfigurarControl(e.Control);
        control.MouseDown += PulsarFueraDelCampo;
        if (control is TextBoxBase or ComboBox)
        {
            var edicion = new EdicionCampo();
            _campos.Add(control, edicion);

            void Capturar()
            {
                edicion.TextoOriginal = control.Text;
                edicion.IndiceOriginal = control is ComboBox c ? c.SelectedIndex : -1;
            }

            // The baseline is taken at registration, so a field that never received Enter still
            // has one.
            Capturar();
            control.Enter += (_, _) => Capturar();
            control.Leave += (_, _) =>
            {
                // Confirm runs only on a real change and never while Esc is restoring. Recapturing
                // afterwards makes the confirmed value the new baseline.
                if (!RestaurandoEdicion &&
                    (control.Text != edicion.TextoOriginal ||
                     (control is ComboBox combo && combo.SelectedIndex != edicion.IndiceOriginal)))
                    edicion.Confirmar?.Invoke();
                Capturar();
            };
        }

        foreach (Control hijo in control.Controls)
            ConfigurarControl(hijo);
    }

    private Control CampoActivo() => _campos.Keys.FirstOrDefault(c => c.ContainsFocus);

    private void PulsarFueraDelCampo(object sender, MouseEventArgs e)
    {
        Control activo = CampoActivo();
        // A click on the active field itself keeps editing. A click on the form or any other
        // configured control confirms.
        if (activo is not null && !ReferenceEquals(sender, activo))
            ConfirmarEdicionActual();
    }

    protected override void OnMouseDown(MouseEventArgs e)
    {
        PulsarFueraDelCampo(this, e);
        base.OnMouseDown(e);
    }

    protected override void OnDeactivate(EventArgs e)
    {
        // Switching to another window confirms the pending edit.
        ConfirmarEdicionActual();
        base.OnDeactivate(e);
    }

    private sealed class EdicionCampo
    {
        public Action Confirmar;
        public string TextoOriginal = "";
        public int IndiceOriginal = -1;
    }

    // Captura Entrar y Esc de forma centralizada.
    protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
    {
        // Enter is taken only while a field has focus, and not from a multi-line box that takes
        // Return. Otherwise it goes on to base processing.
        if (keyData == Keys.Enter && CampoActivo() is not (null or TextBox { Multiline: true, AcceptsReturn: true }))
        {
            ConfirmarEdicionActual();
            return true;
        }
        if (keyData == Keys.Escape)
        {
            Control activo = CampoActivo();
            if (activo is not null)
            {
                RestaurandoEdicion = true;
                try
                {
                    // Esc descarta la edición del campo en curso y deja el foco y la
                    // selección como con Entrar o pulsar fuera.
                    EdicionCampo edicion = _campos[activo];
                    // Read-only text boxes keep their text.
                    if (activo is not TextBoxBase { ReadOnly: true })
                    {
                        // The index is restored before Text.
                        if (activo is ComboBox ventana)
                            ventana.SelectedIndex = edicion.IndiceOriginal;
                        activo.Text = edicion.TextoOriginal;
                    }
                    ConfirmarEdicionActual();
                }
                finally { RestaurandoEdicion = false; }
            }

            // En ComboBoxStyle.DropDownList el Text de un combo se deriva de su
            // SelectedIndex, así que restaurarlo no basta para revertir. El índice
            // original, guardado por el controlador Enter, también se recupera arriba.
            bool descartado = ActiveControl is not null;
            // Compound assignment always calls QuitarSelecciones; it is not short-circuited.
            descartado |= QuitarSelecciones();

            // Esc is consumed whenever it reverted, unfocused or deselected something. Only an Esc
            // with nothing left to discard closes the window.
            if (activo is not null || descartado)
            {
                ConfirmarEdicionActual();
                return true;
            }

            if (CerrarConEscape)
            {
                // Setting Cancel before Close means ShowDialog returns Cancel.
                DialogResult = DialogResult.Cancel;
                Close();
                return true;
            }
        }
        return base.ProcessCmdKey(ref msg, keyData);
    }

    // Deselecciona el texto de cualquier TextBox o ComboBox del formulario actual.
    private bool QuitarSelecciones()
    {
        bool algo = false;
        foreach (Control lista in _campos.Keys)
        {
            if (lista is TextBoxBase { SelectionLength: > 0 } t) { t.DeselectAll(); algo = true; }
            else if (lista is ComboBox { SelectionLength: > 0 } c) { c.SelectionLength = 0; algo = true; }
        }
        return algo;
    }
}
