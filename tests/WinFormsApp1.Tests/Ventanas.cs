namespace WinFormsApp1.Tests;

/// Cierra las ventanas modales que se abran durante una prueba y guarda sus títulos y textos.
internal sealed class Dialogos : IDisposable
{
    private readonly System.Windows.Forms.Timer _timer = new() { Interval = 50 };
    private readonly HashSet<Form> _previas;

    public List<string> Vistos { get; } = [];

    public Dialogos()
    {
        _previas = Application.OpenForms.Cast<Form>().ToHashSet();
        _timer.Tick += (_, _) =>
        {
            foreach (var f in Application.OpenForms.Cast<Form>().Where(f => f.Modal && !_previas.Contains(f)).ToArray())
            {
                Vistos.Add(f.Text + ": " + string.Join(" ", Textos(f)));
                f.Close();
            }
        };
        _timer.Start();
    }

    private static IEnumerable<string> Textos(Control c) =>
        c.Controls.Cast<Control>().SelectMany(h => new[] { h.Text }.Concat(Textos(h))).Where(t => t.Length > 0);

    public void Dispose() => _timer.Dispose();
}
