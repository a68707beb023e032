/*
 * Checks sail areas from CalculadoraVelas for each sail type and sail creation through
 * ServicioVelas; the Vela and Mayor helpers are reused by the exporter tests.
 */
using WinFormsApp1.Calculos;
using WinFormsApp1.Modelos;
using WinFormsApp1.Servicios;
using Xunit;

namespace WinFormsApp1.Tests;

public class VelasTests
{
    internal static MedidasVela Vela(string id, TipoVela tipo, params (string campo, double valor)[] valores)
    {
        var v = new MedidasVela { Id = id, Tipo = tipo };
        foreach (var (campo, valor) in valores) v.Set(campo, valor);
        return v;
    }

    internal static MedidasVela Mayor() => Vela("MAIN", TipoVela.Mainsail,
        ("P", 10), ("E", 4), ("MQW", 3), ("MHW", 2.5), ("MTW", 1.5), ("MUW", 1), ("MHB", 0.2));

    [Fact]
    public void Area_DeLosCuatroTipos_YNulaSiFaltaUnaMedida()
    {
        // 22.9375 is the area for the values in Mayor, the same figure exported as SailArea.
        Assert.Equal(22.9375, CalculadoraVelas.Area(Mayor())!.Value, 9);
        var foque = Vela("J1", TipoVela.Headsail,
            ("HLU", 10), ("HLP", 5), ("HQW", 3), ("HHW", 2), ("HTW", 1), ("HUW", 0.5), ("HHB", 0.1));
        Assert.Equal(21.681225, CalculadoraVelas.Area(foque)!.Value, 9);
        // Symmetric sails take one luff value, SLU_SLE; the asymmetric sail with SLU 11 and SLE 9
        // gives the same 50 as luff 10.
        Assert.Equal(50, CalculadoraVelas.Area(Vela("S1", TipoVela.Symmetric, ("SLU_SLE", 10), ("SFL", 6), ("SHW", 6)))!.Value, 9);
        var asim = Vela("A1", TipoVela.Asymmetric, ("SLU", 11), ("SLE", 9), ("SFL", 6), ("SHW", 6));
        Assert.Equal(50, CalculadoraVelas.Area(asim)!.Value, 9);

        // Setting null removes the key, so the area can't be computed; a symmetric sail given SLU
        // instead of SLU_SLE also gets no area.
        asim.Set("SLE", null);
        Assert.False(asim.Valores.ContainsKey("SLE"));
        Assert.Null(CalculadoraVelas.Area(asim));
        Assert.Null(CalculadoraVelas.Area(Vela("S2", TipoVela.Symmetric, ("SLU", 10), ("SFL", 6), ("SHW", 6))));
    }

    [Fact]
    public void ServicioVelas_CreaUnaVezYConservaLaExistente()
    {
        var p = Proyecto.Nuevo("Botavara", "A", "1");
        var velas = new ServicioVelas(p);
        var storm = velas.ObtenerOCrear("STORM", TipoVela.Headsail);
        Assert.Same(storm, p.Velas["STORM"]);
        Assert.False(storm.TieneDatos);
        // A second call with another type returns the stored sail and keeps its first type.
        Assert.Same(storm, velas.ObtenerOCrear("STORM", TipoVela.Symmetric));
        Assert.Equal(TipoVela.Headsail, p.Velas["STORM"].Tipo);
        Assert.Equal(["SHW", "SFL", "SLU", "SLE"], CatalogoVelas.CamposDe(TipoVela.Asymmetric));
        Assert.Contains("STORM", CatalogoVelas.IdsDe(TipoVela.Symmetric));
    }
}
