// Stand-in for the ScottPlot.WinForms package (its FormsPlot control), which no registry serves
// here. It is a Windows Forms control that holds a plot of the ScottPlot core package and draws it
// with the core's own renderer at the control's size whenever it paints or is refreshed. It does
// not feed mouse input to the core's UserInputProcessor.
using ScottPlot.Interactivity;
using SkiaSharp;

namespace ScottPlot.WinForms;

public class FormsPlot : Control, IPlotControl
{
    public FormsPlot()
    {
        SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer
                 | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
        Plot = new Plot();
        Multiplot = new Multiplot(Plot);
        UserInputProcessor = new UserInputProcessor(this);
    }

    public Plot Plot { get; private set; }
    public IMultiplot Multiplot { get; set; }
    public UserInputProcessor UserInputProcessor { get; }
    public IPlotMenu? Menu { get; set; }
    public GRContext? GRContext => null;
    public float DisplayScale { get; set; } = 1;

    public float DetectDisplayScale() => DisplayScale;

    public void Reset() => Reset(new Plot());

    public void Reset(Plot plot)
    {
        Plot = plot;
        Multiplot = new Multiplot(plot);
        Refresh();
    }

    public void ShowContextMenu(Pixel position) => Menu?.ShowContextMenu(position);

    public void SetCursor(ScottPlot.Cursor cursor) => Cursor = cursor switch
    {
        ScottPlot.Cursor.Hand => Cursors.Hand,
        ScottPlot.Cursor.Cross => Cursors.Cross,
        ScottPlot.Cursor.Wait => Cursors.WaitCursor,
        ScottPlot.Cursor.No => Cursors.No,
        _ => Cursors.Default,
    };

    protected override void OnPaint(PaintEventArgs e)
    {
        base.OnPaint(e);
        if (Width <= 0 || Height <= 0) return;
        // The core renders into the bitmap's own memory: BGRA premultiplied is the layout of
        // Format32bppPArgb.
        using var imagen = new Bitmap(Width, Height, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
        var datos = imagen.LockBits(new Rectangle(0, 0, Width, Height), System.Drawing.Imaging.ImageLockMode.WriteOnly, imagen.PixelFormat);
        try
        {
            var info = new SKImageInfo(Width, Height, SKColorType.Bgra8888, SKAlphaType.Premul);
            using var superficie = SKSurface.Create(info, datos.Scan0, datos.Stride);
            Plot.Render(superficie.Canvas, Width, Height);
            superficie.Canvas.Flush();
        }
        finally
        {
            imagen.UnlockBits(datos);
        }
        e.Graphics.DrawImageUnscaled(imagen, 0, 0);
    }
}
