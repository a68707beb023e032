using WinFormsApp1.Modelos;

namespace WinFormsApp1.UI;

/// <summary>Una fila del informe de análisis: la serie, su nombre visible, su banda y sus valores.</summary>
internal sealed record FilaInformeAnalisis(string Id, string Nombre, string Lado, AnalisisAngulo Valores);
