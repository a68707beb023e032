/*
 * Computes a sail's area from its named measurements with a separate formula for each of four sail
 * types. It returns null for any other type, or when any measurement that the chosen formula needs
 * is missing.
 */
using WinFormsApp1.Modelos;

namespace WinFormsApp1.Calculos;

/// <summary>
/// Cálculo de áreas de velas.
/// </summary>
public static class CalculadoraVelas
{
    public static double? Area(MedidasVela v)
    {
        switch (v.Tipo)
        {
            case TipoVela.Mainsail:
            {
                // All seven measurements must be present; a single missing one makes the area
                // null.
                if (v.Get("P") is not { } p || v.Get("E") is not { } e ||
                    v.Get("MQW") is not { } q || v.Get("MHW") is not { } h ||
                    v.Get("MTW") is not { } t || v.Get("MUW") is not { } u ||
                    v.Get("MHB") is not { } mhb)
                    return null;
                return p / 8 * (e + 2 * q + 2 * h + 1.5 * t + u + 0.5 * mhb);
            }
            case TipoVela.Headsail:
            {
                if (v.Get("HLU") is not { } hlu || v.Get("HLP") is not { } hlp ||
                    v.Get("HQW") is not { } q || v.Get("HHW") is not { } h ||
                    v.Get("HTW") is not { } t || v.Get("HUW") is not { } u ||
                    v.Get("HHB") is not { } hhb)
                    return null;
                // The luff length HLU multiplies the sum of weighted widths, with HLP scaled by
                // 1.44444.
                return 0.1125 * hlu * (1.44444 * hlp + 2 * q + 2 * h + 1.5 * t + u + 0.5 * hhb);
            }
            case TipoVela.Symmetric:
            {
                if (v.Get("SLU_SLE") is not { } sl || v.Get("SFL") is not { } sfl || v.Get("SHW") is not { } shw)
                    return null;
                // The Symmetric case takes a single length from SLU_SLE.
                return sl * (sfl + 4 * shw) / 6;
            }
            case TipoVela.Asymmetric:
            {
                if (v.Get("SLU") is not { } slu || v.Get("SLE") is not { } sle ||
                    v.Get("SFL") is not { } sfl || v.Get("SHW") is not { } shw)
                    return null;
                // The Asymmetric case averages SLU and SLE where Symmetric uses one length. For
                // example, SLU 10, SLE 8, SFL 5 and SHW 6 give 9·29/6 = 43.5.
                return (slu + sle) / 2 * (sfl + 4 * shw) / 6;
            }
            default:
                return null;
        }
    }
}
