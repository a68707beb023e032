namespace WinFormsApp1.Modelos
{
    /// <summary>
    /// Identificadores y campos (logs de medidas) de cada vela. Nombres de log:
    /// MAIN; J0–J5, STORM (foque); S0–S5, STORM (simétrico); A0–A5, STORM (asimétrico).
    /// </summary>
    public static class CatalogoVelas
    {
        /// <summary>
        /// STORM appears under three types, so an id alone does not fix the type; MedidasVela keeps
        /// Tipo separately. An unknown type gives an empty list, not an exception.
        /// </summary>
        public static IReadOnlyList<string> IdsDe(TipoVela tipo) => tipo switch
        {
            TipoVela.Mainsail => ["MAIN"],
            TipoVela.Headsail => ["J0", "J1", "J2", "J3", "J4", "J5", "STORM"],
            TipoVela.Symmetric => ["S0", "S1", "S2", "S3", "S4", "S5", "STORM"],
            TipoVela.Asymmetric => ["A0", "A1", "A2", "A3", "A4", "A5", "STORM"],
            _ => []
        };

        /// <summary>
        /// Symmetric sails store one combined SLU_SLE field, while asymmetric sails keep SLU and
        /// SLE apart.
        /// </summary>
        public static IReadOnlyList<string> CamposDe(TipoVela tipo) => tipo switch
        {
            TipoVela.Mainsail => ["MHB", "MUW", "MTW", "MHW", "MQW", "P", "E"],
            TipoVela.Headsail => ["HHB", "HUW", "HTW", "HHW", "HQW", "HLU", "HLP"],
            TipoVela.Symmetric => ["SHW", "SFL", "SLU_SLE"],
            TipoVela.Asymmetric => ["SHW", "SFL", "SLU", "SLE"],
            _ => []
        };

        /// Etiqueta visible de un campo en la UI (SLU_SLE se presenta "SLU / SLE").
        public static string EtiquetaDe(string campo) => campo == "SLU_SLE" ? "SLU / SLE" : campo;
    }
}
