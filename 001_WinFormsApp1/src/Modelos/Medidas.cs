namespace WinFormsApp1.Modelos
{
    /// <summary>Medidas del casco/botavara en metros; null = sin medir.</summary>
    public class Medidas
    {
        public Dictionary<string, double?> Valores { get; set; } = [];

        public double? Get(string nombre) => Valores.TryGetValue(nombre, out var v) ? v : null;
        /// <summary>
        /// A null is stored as a key with a null value, so Get returns null both for this and for a
        /// missing key.
        /// </summary>
        public void Set(string nombre, double? valor) => Valores[nombre] = valor;
    }
}
