namespace WinFormsApp1.Tests;

/// Cierra las ventanas modales que se abran durante una prueba, o las contesta con `responder`,
/// y guarda sus títulos y textos.
internal sealed class Dialogos : IDisposable
{
    private readonly System.Windows.Forms.Timer _timer = new() { Interval = 50 };
    private readonly HashSet<Form> _previas;

    public List<string> Vistos { get; } = [];

    public Dialogos(Action<Form>? responder = null)
    {
        _previas = Application.OpenForms.Cast<Form>().ToHashSet();
        _timer.Tick += (_, _) =>
        {
            foreach (var f in Application.OpenForms.Cast<Form>().Where(f => f.Modal && !_previas.Contains(f)).ToArray())
            {
                Vistos.Add(f.Text + ": " + string.Join(" ", Textos(f)));
                if (responder is null) f.Close(); else { _previas.Add(f); responder(f); }
            }
        };
        _timer.Start();
    }

    private static IEnumerable<string> Textos(Control c) =>
        c.Controls.Cast<Control>().SelectMany(h => new[] { h.Text }.Concat(Textos(h))).Where(t => t.Length > 0);

    public void Dispose() => _timer.Dispose();
}
