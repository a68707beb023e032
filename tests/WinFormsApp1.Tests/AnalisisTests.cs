using WinFormsApp1.Calculos;
using WinFormsApp1.Modelos;
using Xunit;

namespace WinFormsApp1.Tests;

public class AnalisisTests
{
    private static Serie SerieDe(string id, params double[] angulos) => new()
    {
        Id = id,
        Muestras = angulos.Select((a, i) => new MuestraBT(i * 0.05, a)).ToList()
    };

    [Fact]
    public void Estadisticas_ErrorDeLaMediaConMuestrasEfectivas()
    {
        Assert.Equal((null, null), Serie.Estadisticas([]));
        Assert.Equal((2.0, 0.0), Serie.Estadisticas([1, 2, 3]));
        Assert.Equal((4.0, 0.0), Serie.Estadisticas([4, 4, 4, 4, 4]));

        var (media, error) = Serie.Estadisticas([1, 2, 3, 4]);
        Assert.Equal(2.5, media);
        Assert.Equal(Math.Sqrt(5.0 / 3) / 2, error!.Value, 12);

        // Autocorrelación positiva en el retardo 1: n efectivo = 8 / 2.25.
        (media, error) = Serie.Estadisticas([1, 1, 1, 1, 2, 2, 2, 2]);
        Assert.Equal(1.5, media);
        Assert.Equal(Math.Sqrt(2.0 / 7) / Math.Sqrt(8 / 2.25), error!.Value, 12);
    }

    [Fact]
    public void Serie_MediaFiltradaSeRecalculaAlLlegarMuestras_YLimpiarVacia()
    {
        var s = SerieDe("BABOR_1", 1, 1, 10, 1, 1);
        s.CalcularMedia(filtrado: true);
        Assert.Equal(1.0, s.Media);
        s.CalcularMedia();
        Assert.Equal(2.8, s.Media!.Value, 12);
        s.Muestras.Add(new MuestraBT(0.25, 6));
        Assert.Equal(6, s.Angulos(true).Length);
        s.Estado = EstadoSerie.Completa;
        s.Limpiar();
        Assert.Empty(s.Muestras);
        Assert.Null(s.Media);
        Assert.Equal(EstadoSerie.Vacia, s.Estado);
        Assert.Empty(s.Angulos(true));
    }

    [Fact]
    public void Filtro_SustituyePicosPromediaMedioSegundoYRespetaElOrden()
    {
        MuestraBT[] M(params (double t, double a)[] v) => v.Select(x => new MuestraBT(x.t, x.a)).ToArray();
        Assert.Equal([1, 1, 1, 1, 1], FiltroAngulos.Filtrar(M((0, 1), (0.25, 1), (0.5, 10), (0.75, 1), (1, 1))));
        Assert.Equal([1, 1.5, 2, 2.5, 3], FiltroAngulos.Filtrar(M((0, 0), (0.25, 1), (0.5, 2), (0.75, 3), (1, 4))));
        Assert.Equal([3, 1, 1.5, 2, 2.5], FiltroAngulos.Filtrar(M((1, 4), (0, 0), (0.25, 1), (0.5, 2), (0.75, 3))));
        Assert.Empty(FiltroAngulos.Filtrar([]));
    }

    [Fact]
    public void Calidad_PorcentajeSobreLaMediaOErrorAbsolutoCercaDelCero()
    {
        var bueno = CalculadoraAnalisisAngulo.Calcular(SerieDe("BABOR_1", 9.9, 10.1, 9.9, 10.1), false);
        Assert.Equal(CalidadAngulo.Bueno, bueno.Calidad);
        Assert.Equal(4, bueno.Muestras);
        Assert.Equal(10, bueno.Media!.Value, 12);
        Assert.Equal(9.9, bueno.Minimo);
        Assert.Equal(10.1, bueno.Maximo);
        Assert.Equal(Math.Sqrt(0.04 / 3) / 2, bueno.Error!.Value, 12);
        Assert.Equal(100 * bueno.Error.Value / 10, bueno.PorcentajeError!.Value, 9);

        Assert.Equal(CalidadAngulo.Regular, CalculadoraAnalisisAngulo.Calcular(SerieDe("ESTRIBOR_2", 9.5, 10.5, 9.5, 10.5), false).Calidad);
        Assert.Equal(CalidadAngulo.Malo, CalculadoraAnalisisAngulo.Calcular(SerieDe("ESTRIBOR_2", 9, 11, 9, 11), false).Calidad);

        // Serie de cero: error absoluto 0.0577 > 0.05 → Regular, aunque su porcentaje sea alto.
        var cero = CalculadoraAnalisisAngulo.Calcular(SerieDe("BABOR_0_1", 0.4, 0.6, 0.4, 0.6), false);
        Assert.Equal(CalidadAngulo.Regular, cero.Calidad);
        Assert.Equal(CalidadAngulo.Bueno, CalculadoraAnalisisAngulo.Calcular(SerieDe("DATUM", 0.49, 0.51, 0.49, 0.51), false).Calidad);

        var pocas = CalculadoraAnalisisAngulo.Calcular(SerieDe("BABOR_1", 3, 3.1), false);
        Assert.Equal(CalidadAngulo.SinValorar, pocas.Calidad);
        Assert.Null(pocas.Error);
        Assert.Equal(3.05, pocas.Media!.Value, 12);

        var vacia = CalculadoraAnalisisAngulo.Calcular(SerieDe("BABOR_1"), true);
        Assert.Equal(new AnalisisAngulo(0, null, null, null, null, null, CalidadAngulo.SinValorar), vacia);
    }

    [Fact]
    public void Instantanea_CopiaLasSeriesEnOrdenFijoYDetectaCambios()
    {
        var p = Proyecto.Nuevo("Botavara", "Ana", "1");
        p.Series["ESTRIBOR_1"].Muestras.AddRange([new(0, 9.9), new(0.05, 10.1), new(0.1, 9.9), new(0.15, 10.1)]);
        var foto = InstantaneaAnalisisAngulo.Capturar(p);
        var r = foto.Calcular();
        Assert.Equal(16, r.Length);
        Assert.Equal(("ESTRIBOR_1", true, 1, false), (r[0].Id, r[0].Estribor, r[0].Numero, r[0].SinPeso));
        Assert.Equal(("ESTRIBOR_0_1", true, 1, true), (r[4].Id, r[4].Estribor, r[4].Numero, r[4].SinPeso));
        Assert.Equal("BABOR_0_4", r[15].Id);
        Assert.Equal(CalidadAngulo.Bueno, r[0].Valores.Calidad);
        Assert.Equal(0, r[1].Valores.Muestras);

        Assert.True(foto.Equivale(InstantaneaAnalisisAngulo.Capturar(p)));
        p.Series["ESTRIBOR_1"].Muestras[0].Angulo = 11;
        Assert.False(foto.Equivale(InstantaneaAnalisisAngulo.Capturar(p)));
        Assert.Equal(CalidadAngulo.Bueno, foto.Calcular()[0].Valores.Calidad);   // la copia no cambia

        p.Metodo = "Tangones";
        var tangones = InstantaneaAnalisisAngulo.Capturar(p);
        Assert.False(foto.Equivale(tangones));
        Assert.Equal("DATUM", tangones.Calcular()[16].Id);

        using var cancelado = new CancellationTokenSource();
        cancelado.Cancel();
        Assert.Throws<OperationCanceledException>(() => foto.Calcular(cancelado.Token));
    }
}
