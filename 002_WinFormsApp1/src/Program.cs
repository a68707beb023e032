using WinFormsApp1.Servicios;

namespace WinFormsApp1;

internal static class Program
{
    /// <summary>
    /// Argumentos opcionales: la ruta de un proyecto .heel que se abre al arrancar y
    /// <c>--simulador</c>, que mide con el simulador del sensor en lugar del sensor real.
    /// </summary>
    [STAThread]
    private static void Main(string[] args)
    {
        // Los textos leen el idioma al consultarse, así que se carga antes de crear ventanas.
        Textos.Cargar();
        Application.EnableVisualStyles();
        Application.SetCompatibleTextRenderingDefault(false);
        bool simulador = args.Contains("--simulador");
        string? ruta = args.FirstOrDefault(a => a != "--simulador");
        Application.Run(new Form1(ruta, simulador));
    }
}
