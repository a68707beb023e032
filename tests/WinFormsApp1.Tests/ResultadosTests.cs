/*
 * Checks CalculadoraResultados and CalculadoraCeros on projects built by Con, which sets only the
 * mean and range of the named series. The numbers fit 78.75 PD units per degree. Botavara gives
 * one PD per side with that side's zero mean subtracted, and averages the sides. Tangones takes
 * the port-to-starboard difference and adds the ranges. RM divides weight × WD by the angle.
 */
using WinFormsApp1.Calculos;
using WinFormsApp1.Modelos;
using Xunit;

namespace WinFormsApp1.Tests;

public class ResultadosTests
{
    private static Proyecto Con(string metodo, params (string id, double media, double? rango)[] series)
    {
        var p = Proyecto.Nuevo(metodo, "Ana", "ESP-7");
        foreach (var (id, media, rango) in series)
        {
            p.Series[id].Media = media;
            p.Series[id].Rango = rango;
        }
        return p;
    }

    [Fact]
    public void Botavara_PdRestaElCeroDeSuBanda_YRmUsaPesoYBrazo()
    {
        // Row 1: port |-3 - (-0.5)| = 2.5° gives 196.875, starboard 2.5 - 0.5 = 2° gives 157.5,
        // mean 177.1875; RM is 100 × 5 / 2.5 = 200 and 100 × 5 / 2 = 250, combined 39375 /
        // 177.1875.
        var p = Con("Botavara",
            ("BABOR_1", -3, 0.01), ("BABOR_0_1", -0.5, null),
            ("ESTRIBOR_1", 2.5, 0.02), ("ESTRIBOR_0_1", 0.5, null),
            ("BABOR_2", -2, null));
        p.FijarW(100);
        p.WD = 5;

        var r = CalculadoraResultados.Calcular(p);
        // Four rows, one per halyard, even when a row has no data.
        Assert.Equal([1, 2, 3, 4], r.Select(x => x.N));
        Assert.Equal(196.875, r[0].PdBabor!.Value, 9);
        Assert.Equal(157.5, r[0].PdEstribor!.Value, 9);
        Assert.Equal(177.1875, r[0].PdCombinado!.Value, 9);
        Assert.Equal(0.7875, r[0].RangoBabor!.Value, 9);
        // The combined range is the mean of 0.7875 and 0.02 × 78.75 = 1.575.
        Assert.Equal(1.18125, r[0].RangoCombinado!.Value, 9);
        Assert.Equal(200, r[0].RmBabor!.Value, 9);
        Assert.Equal(250, r[0].RmEstribor!.Value, 9);
        Assert.Equal(39375 / 177.1875, r[0].Rm!.Value, 9);

        // Sin cero de su banda la media se toma tal cual; una sola banda no da combinado.
        Assert.Equal(157.5, r[1].PdBabor!.Value, 9);
        Assert.Null(r[1].RangoBabor);
        Assert.Null(r[1].PdCombinado);
        Assert.Null(r[1].Rm);
        Assert.Equal(250, r[1].RmBabor!.Value, 9);
        // Row 3 has no series measured, so its PD is null.
        Assert.Null(r[2].PdBabor);

        Assert.Equal(39375 / 177.1875, CalculadoraResultados.RmMedio(r)!.Value, 9);
        // The port mean averages the two rows that have RmBabor: (200 + 250) / 2 = 225.
        Assert.Equal(225, CalculadoraResultados.RmMedioBabor(r)!.Value, 9);
        Assert.Equal(250, CalculadoraResultados.RmMedioEstribor(r)!.Value, 9);
    }

    [Fact]
    public void Tangones_PdEsLaDiferenciaEntreBandas_YLosRangosSeSuman()
    {
        var p = Con("Tangones", ("BABOR_1", -3, 0.01), ("ESTRIBOR_1", 3, 0.02), ("BABOR_2", -1, null));
        var r = CalculadoraResultados.Calcular(p);
        // The difference 3 - (-3) = 6° gives 472.5, and (0.01 + 0.02) × 78.75 gives 2.3625; no
        // per-side PD is produced.
        Assert.Equal(472.5, r[0].PdCombinado!.Value, 9);
        Assert.Equal(2.3625, r[0].RangoCombinado!.Value, 9);
        Assert.Null(r[0].PdBabor);
        Assert.Null(r[1].PdCombinado);
        Assert.Null(r[0].Rm);   // sin peso
    }

    [Fact]
    public void Rm_SinPesoOBrazoValidoNoSeCalcula()
    {
        var p = Con("Botavara", ("BABOR_1", -3, null), ("ESTRIBOR_1", 3, null));
        p.WD = 5;
        // A zero weight yields no RM, and so does a negative WD.
        p.FijarW(0);
        Assert.Null(CalculadoraResultados.Calcular(p)[0].RmBabor);
        p.FijarW(100);
        p.WD = -1;
        Assert.Null(CalculadoraResultados.Calcular(p)[0].Rm);
        Assert.Null(CalculadoraResultados.RmMedio(CalculadoraResultados.Calcular(p)));
    }

    [Fact]
    public void Wd_CadaBandaHeredaWD_YLaMediaEsLaDeAmbas()
    {
        var p = Proyecto.Nuevo("Botavara", "A", "1");
        p.WD = 5;
        p.WdBabor = 4;
        // Port takes WdBabor 4, starboard inherits WD 5, and the tuple ends with their mean 4.5;
        // without WD the starboard value and the mean are null.
        Assert.Equal((4, 5, 4.5), CalculadoraResultados.Wd(p));
        p.WD = null;
        Assert.Equal((4, null, null), CalculadoraResultados.Wd(p));
    }

    [Fact]
    public void Francobordos_MediaDeAmbosLadosOElQueHaya()
    {
        var p = Proyecto.Nuevo("Botavara", "A", "1");
        p.Medidas.Set("FFMB", 1.0);
        p.Medidas.Set("FFME", 1.2);
        p.Medidas.Set("FAME", 0.8);
        // FFM averages both sides; FAM, with only FAME set, takes that side as it is.
        Assert.Equal(1.1, CalculadoraResultados.FFM(p)!.Value, 12);
        Assert.Equal(0.8, CalculadoraResultados.FAM(p));
        p.Medidas.Set("FAME", null);
        Assert.Null(CalculadoraResultados.FAM(p));
    }

    [Fact]
    public void RangoValido_DependeDelMetodoYDeLaEslora()
    {
        Assert.Equal((157.5, 315), CalculadoraResultados.RangoValido("Botavara", 20));
        Assert.Equal((157.5, 315), CalculadoraResultados.RangoValido("Botavara"));
        // Length 30 halves the lower limit given for 20 or no length; Tangones at 24 doubles both
        // Botavara limits.
        Assert.Equal((78.75, 315), CalculadoraResultados.RangoValido("Botavara", 30));
        Assert.Equal((315, 630), CalculadoraResultados.RangoValido("Tangones", 24));
    }

    [Fact]
    public void Ceros_MediaDeLosMedidos_YReferenciaPorBandaODatum()
    {
        var p = Con("Botavara", ("BABOR_0_1", -0.5, null), ("BABOR_0_3", -1.5, null), ("DATUM", -0.25, null));
        // Zero means average only the measured zeros under a prefix: (-0.5 + -1.5) / 2 = -1.0.
        Assert.Equal(-1.0, CalculadoraCeros.Media(p, "BABOR_0_"));
        Assert.Null(CalculadoraCeros.Media(p, "ESTRIBOR_0_"));
        Assert.Null(CalculadoraCeros.Media(null, "BABOR_0_"));
        // Without tangones a series shows the absolute zero mean of its own side, and DATUM gets
        // none; with tangones the DATUM mean -0.25 gives 0.25.
        Assert.Equal(1.0, CalculadoraCeros.ReferenciaVisible(p, p.Series["BABOR_2"], tangones: false));
        Assert.Null(CalculadoraCeros.ReferenciaVisible(p, p.Series["ESTRIBOR_2"], tangones: false));
        Assert.Null(CalculadoraCeros.ReferenciaVisible(p, p.Series["DATUM"], tangones: false));
        Assert.Equal(0.25, CalculadoraCeros.ReferenciaVisible(p, p.Series["ESTRIBOR_2"], tangones: true));
    }
}
