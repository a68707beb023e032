namespace WinFormsApp1.UI;

/// <summary>Botón de una serie de medida (con apariencia de botón).</summary>
internal sealed class BotonSerie : RadioButton
{
}
