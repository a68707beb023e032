/*
 * Writes a project to an XML file nested as ORC, then INPUT, then a SAILS block, where every value
 * is a FIELD element with a fieldname attribute and an optional value attribute. Generar writes
 * the identification fields, the W and PD values, figures derived by CalculadoraResultados and the
 * mainsail P and E, then calls EscribirSeccion once per sail type in a fixed order. Numbers pass
 * through Num, which formats them in the invariant culture so decimals always use a point. Campo
 * then leaves out the value attribute when the formatted text is null or empty. Each
 * WriteStartElement must be closed by a WriteEndElement in reverse order for the nesting to hold.
 */
using System.Globalization;
using System.IO;
using System.Xml;
using WinFormsApp1.Calculos;
using WinFormsApp1.Modelos;

namespace WinFormsApp1.Servicios;

/// <summary>
/// Genera un DXT (XML) con los campos del formato ORC.
///
/// Campos de la sección INPUT:
///   W1-W4, PD1-PD4, WD, SG, FFM, FAM, LCF, GSA, RSA, PLM y, si hay mayor, P + E.
/// Velas (sección SAILS):
///   Mayor → HB, MGT, MGU, MGM, MGL.
///   Génova → JH, JGT, JGU, JGM, JGL + LPG y JIBLUFF.
///   Spinnaker simétrico → SLU, SLE, SL, SMG, SF.
///   Spinnaker asimétrico → SLU, SLE, ASL, AMG, ASF.
/// </summary>
public static class ExportadorDXT
{
    public static void Generar(Proyecto p, string ruta)
    {
        var settings = new XmlWriterSettings { Indent = true };
        // The using block disposes the writer, which flushes the XML to ruta; XmlWriter.Create
        // with a path replaces any existing file there.
        using (var w = XmlWriter.Create(ruta, settings))
        {
            w.WriteStartElement("ORC");
            w.WriteStartElement("INPUT");
            w.WriteAttributeString("version", "2026");

            Campo(w, "YachtName", p.NombreBarco);
            // Underscores in the sail number become hyphens; a null NumeroVela stays null through
            // ?. and Campo then writes the field with no value attribute.
            Campo(w, "SailNo", p.NumeroVela?.Replace("_", "-"));
            Campo(w, "Class", p.Modelo);
            Campo(w, "Metric", "1");

            // Resultados calculados y medidas de la mayor (sección INPUT).
            var resultados = CalculadoraResultados.Calcular(p);
            // Only W slots that hold a value are written, so with W2 missing the output has W1, W3
            // and W4 and no placeholder for W2.
            for (int i = 1; i <= 4; i++)
            {
                if (p.ObtenerW(i) is null) continue;
                Campo(w, $"W{i}", Num(p.ObtenerW(i), "0.##"));
            }
            // PD field names take each result's N rather than the loop index, so numbering follows
            // what CalculadoraResultados returns; the value written is the combined PD.
            for (int i = 0; i < resultados.Count; i++)
                Campo(w, $"PD{resultados[i].N}", Num(resultados[i].PdCombinado, "0.##"));

            Campo(w, "WD", Num(p.WD, "0.##"));
            Campo(w, "SG", Num(p.DensidadAgua, "0.000"));
            Campo(w, "FFM", Num(CalculadoraResultados.FFM(p), "0.000"));
            Campo(w, "FAM", Num(CalculadoraResultados.FAM(p), "0.000"));
            Campo(w, "LCF", Num(p.Medidas.Get("LCF"), "0.000"));
            Campo(w, "GSA", "1");
            Campo(w, "RSA", "1");
            // The literal depends only on the method string: "4500" when Metodo is exactly
            // "Tangones", "9000" for any other value, including null.
            Campo(w, "PLM", p.Metodo == "Tangones" ? "4500" : "9000");

            // P and E are written only when Velas has a "MAIN" key; otherwise INPUT carries
            // neither field.
            if (p.Velas.TryGetValue("MAIN", out var mayor))
            {
                Campo(w, "P", Num(mayor.Get("P"), "0.##"));
                Campo(w, "E", Num(mayor.Get("E"), "0.##"));
            }

            // SAILS is nested inside INPUT, so it has to close before the INPUT and ORC end
            // elements below.
            w.WriteStartElement("SAILS");
            EscribirSeccion(w, p, TipoVela.Mainsail, "main");
            EscribirSeccion(w, p, TipoVela.Headsail, "jib");
            EscribirSeccion(w, p, TipoVela.Symmetric, "sym_spin");
            EscribirSeccion(w, p, TipoVela.Asymmetric, "asym_spin");
            w.WriteEndElement(); // SAILS

            w.WriteEndElement(); // INPUT
            w.WriteEndElement(); // ORC
        }
    }

    /// <summary>
    /// Writes one SAIL element tagged with sailCode and one RECORD for each sail of the given type
    /// that has data; a type with no such sails still yields an empty SAIL element. Records follow
    /// the dictionary's enumeration order, unsorted.
    /// </summary>
    private static void EscribirSeccion(XmlWriter w, Proyecto p,
                                        TipoVela tipo, string sailCode)
    {
        w.WriteStartElement("SAIL");
        w.WriteAttributeString("SailCode", sailCode);

        foreach (var vela in p.Velas.Values.Where(v => v.Tipo == tipo && v.TieneDatos))
        {
            w.WriteStartElement("RECORD");
            Campo(w, "SailId", vela.Id);
            Campo(w, "Active", "1");

            switch (tipo)
            {
                case TipoVela.Mainsail:
                    // Output names differ from the stored keys, e.g. MGT reads MUW and MGU reads
                    // MTW, so a renamed key in the sail model has to be changed here too.
                    Campo(w, "HB", Num(vela.Get("MHB"), "0.##"));
                    Campo(w, "MGT", Num(vela.Get("MUW"), "0.##"));
                    Campo(w, "MGU", Num(vela.Get("MTW"), "0.##"));
                    Campo(w, "MGM", Num(vela.Get("MHW"), "0.##"));
                    Campo(w, "MGL", Num(vela.Get("MQW"), "0.##"));
                    break;
                case TipoVela.Headsail:
                    Campo(w, "JH", Num(vela.Get("HHB"), "0.##"));
                    Campo(w, "JGT", Num(vela.Get("HUW"), "0.##"));
                    Campo(w, "JGU", Num(vela.Get("HTW"), "0.##"));
                    Campo(w, "JGM", Num(vela.Get("HHW"), "0.##"));
                    Campo(w, "JGL", Num(vela.Get("HQW"), "0.##"));
                    Campo(w, "LPG", Num(vela.Get("HLP"), "0.##"));
                    Campo(w, "JIBLUFF", Num(vela.Get("HLU"), "0.##"));
                    break;
                case TipoVela.Symmetric:
                    // The single stored SLU_SLE value is written to SLU, SLE and SL alike.
                    Campo(w, "SLU", Num(vela.Get("SLU_SLE"), "0.##"));
                    Campo(w, "SLE", Num(vela.Get("SLU_SLE"), "0.##"));
                    Campo(w, "SL", Num(vela.Get("SLU_SLE"), "0.##"));
                    Campo(w, "SMG", Num(vela.Get("SHW"), "0.##"));
                    Campo(w, "SF", Num(vela.Get("SFL"), "0.##"));
                    break;
                case TipoVela.Asymmetric:
                    var slu = vela.Get("SLU"); var sle = vela.Get("SLE");
                    Campo(w, "SLU", Num(slu, "0.##"));
                    Campo(w, "SLE", Num(sle, "0.##"));
                    // ASL is written only when both edges are present, as their mean: SLU 14.2 and
                    // SLE 12.8 give 13.5.
                    if (slu.HasValue && sle.HasValue)
                        Campo(w, "ASL", Num((slu.Value + sle.Value) / 2.0, "0.##"));
                    Campo(w, "AMG", Num(vela.Get("SHW"), "0.##"));
                    Campo(w, "ASF", Num(vela.Get("SFL"), "0.##"));
                    break;
            }

            var area = CalculadoraVelas.Area(vela);
            // SailArea appears only when an area can be computed, and keeps up to six decimals
            // instead of two.
            if (area.HasValue) Campo(w, "SailArea", Num(area, "0.######"));

            w.WriteEndElement();
        }
        w.WriteEndElement();
    }

    private static void Campo(XmlWriter w, string nombre, string? valor)
    {
        w.WriteStartElement("FIELD");
        w.WriteAttributeString("fieldname", nombre);
        // A missing value still produces the FIELD with its fieldname.
        if (!string.IsNullOrEmpty(valor)) w.WriteAttributeString("value", valor);
        w.WriteEndElement();
    }

    /// <summary>
    /// A null input gives null; "0.##" drops trailing zeros, so 7.50 becomes "7.5" and 7.0 becomes
    /// "7".
    /// </summary>
    private static string? Num(double? v, string fmt = "0.##") =>
        v?.ToString(fmt, CultureInfo.InvariantCulture);
}
