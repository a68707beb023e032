namespace WinFormsApp1.Modelos
{
    /// <summary>
    /// Rellena el diccionario de series de un <see cref="Proyecto"/> con todos los
    /// identificadores permitidos: BABOR/ESTRIBOR_1–4,
    /// BABOR/ESTRIBOR_0_1–4 y DATUM.
    /// </summary>
    public static class CatalogoSeries
    {
        /// <summary>
        /// TryAdd keeps any series already present, samples included, so this only fills missing
        /// ids and can run on a loaded project. The result is 17 ids.
        /// </summary>
        public static void Completar(Dictionary<string, Serie> series)
        {
            for (int n = 1; n <= 4; n++)
            {
                Agregar(series, SerieId.Babor(n), "Babor", n);
                Agregar(series, SerieId.Estribor(n), "Estribor", n);
                // Every zero series gets Indice 0, so only the id tells BABOR_0_1 from BABOR_0_4.
                Agregar(series, SerieId.BaborCero(n), "Babor", 0);
                Agregar(series, SerieId.EstriborCero(n), "Estribor", 0);
            }
            Agregar(series, SerieId.Datum, "Datum", 0);
        }

        private static void Agregar(Dictionary<string, Serie> series, string id,
                                    string lado, int indice)
        {
            series.TryAdd(id, new Serie { Id = id, Lado = lado, Indice = indice });
        }
    }
}
