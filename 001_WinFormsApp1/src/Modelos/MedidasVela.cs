namespace WinFormsApp1.Modelos
{
    /// <summary>
    /// Medidas de UNA vela (mayor, foque…) en metros. Claves = campos de
    /// <see cref="CatalogoVelas.CamposDe"/>. A diferencia de <see cref="Medidas"/>,
    /// un campo sin medir NO existe (clave ausente = sin medir), nunca se guarda
    /// como null.
    /// </summary>
    public class MedidasVela
    {
        public string Id { get; set; } = "";
        public TipoVela Tipo { get; set; }
        public Dictionary<string, double?> Valores { get; set; } = [];

        public double? Get(string nombre) => Valores.TryGetValue(nombre, out var v) ? v : null;

        /// <summary>Fija un valor; null BORRA la clave en vez de guardar un null.</summary>
        public void Set(string nombre, double? valor)
        {
            // Through Set no null is ever stored, so TieneDatos counts only measured fields. Nulls
            // can still arrive if Valores is assigned whole.
            if (valor is not null) Valores[nombre] = valor;
            else Valores.Remove(nombre);
        }

        public bool TieneDatos => Valores.Count > 0;
    }
}
