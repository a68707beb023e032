/*
 * Converts sizes given at a 144 DPI base into pixels for the current screen or proportional view.
 * Factor uses the view factor of a containing FormularioBase when it has one, otherwise screen DPI
 * over 144. Px and Unidades build on Factor. The other methods register a form's design size and
 * keep windows fitted to the screen's working area.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace WinFormsApp1.UI;

internal static class Escalado
{
    public const float DPI_BASE = 144f;

    private static readonly Lazy<int> _dpi = new(() =>
    {
        using Graphics pantalla = Graphics.FromHwnd(IntPtr.Zero);
        return (int)Math.Round(pantalla.DpiX);
    });

    /// <summary>
    /// DPI de la pantalla, leído una vez de su contexto de dispositivo: Mono no tiene
    /// Control.DeviceDpi ni cambia el DPI de una ventana.
    /// </summary>
    public static int Dpi => _dpi.Value;

    public static void AplicarDpi(Form f, Size? diseno = null)
    {
        if (f is FormularioBase fm)
            fm.TamanoDiseno = diseno ?? f.ClientSize;
        f.AutoScaleDimensions = new SizeF(DPI_BASE, DPI_BASE);
        f.AutoScaleMode = AutoScaleMode.Dpi;
    }

    /// <summary>
    /// At 96 DPI with no view, the factor is 96/144, so Px(c, 12) returns 8.
    /// </summary>
    public static int Px(Control c, int px144) => (int)Math.Round(px144 * Factor(c));

    public static double Factor(Control c) =>
        (c.FindForm() as FormularioBase)?.Vista?.Factor ?? Dpi / DPI_BASE;

    /// <summary>
    /// A 96 DPI value is first raised to the 144 base. With no view on a 144 DPI screen,
    /// Unidades(c, 10) returns 15.
    /// </summary>
    public static int Unidades(Control c, int px96) => (int)Math.Round(px96 * Factor(c) * 144d / 96d);

    public static Font Fuente(Control c, Font original) =>
        (c.FindForm() as FormularioBase)?.Vista?.Fuente(c, original) ?? original;

    internal static void AjustarTamanoInicial(FormularioBase formulario, Size referencia)
    {
        Rectangle area = Screen.FromControl(formulario.Owner ?? formulario).WorkingArea;
        // The factor fits a 1600x900 reference into the working area minus the caption height; an
        // owned form reuses its owner's view factor. For a 1920x1040 area with a 23 px caption,
        // min(1.2, 1017/900) gives about 1.13.
        double tamano = formulario.Owner is FormularioBase principal
            ? principal.Vista?.Factor ?? Math.Min(area.Width / 1600d, (area.Height - SystemInformation.CaptionHeight) / 900d)
            : Math.Min(area.Width / 1600d, (area.Height - SystemInformation.CaptionHeight) / 900d);
        int bordeX = formulario.Width - formulario.ClientSize.Width;
        int bordeY = formulario.Height - formulario.ClientSize.Height;
        // The factor is further capped so the scaled client area plus borders leaves a 16 px
        // margin.
        tamano = Math.Min(tamano, Math.Min((area.Width - bordeX - 16d) / referencia.Width,
            (area.Height - bordeY - 16d) / referencia.Height));
        if (formulario.MinimumSize.IsEmpty)
            formulario.MinimumSize = new Size(240, 180);
        formulario.ClientSize = new Size(
            Math.Max(1, (int)Math.Round(referencia.Width * tamano)),
            Math.Max(1, (int)Math.Round(referencia.Height * tamano)));
    }

    internal static void MantenerEnAreaDeTrabajo(Form formulario)
    {
        // La reducción de DPI puede hacer que la geometría de partida, válida por su
        // esquina izquierda superior, deje una zona inválida a la derecha o debajo.
        Rectangle area = Screen.FromControl(formulario).WorkingArea;
        // Capping at 1 means the window can only shrink. A 1216 px window in a 1000 px area
        // shrinks by 984/1216, about 0.81.
        double reduccion = Math.Min(1d, Math.Min((area.Width - 16d) / formulario.Width,
            (area.Height - 16d) / formulario.Height));
        if (reduccion < 1d)
            formulario.Size = new Size((int)(formulario.Width * reduccion), (int)(formulario.Height * reduccion));
        // Max keeps the range valid when the window is still wider or taller than the area,
        // pinning it to the left or top edge.
        formulario.Location = new Point(
            Math.Clamp(formulario.Left, area.Left, Math.Max(area.Left, area.Right - formulario.Width)),
            Math.Clamp(formulario.Top, area.Top, Math.Max(area.Top, area.Bottom - formulario.Height)));
    }
}
