using WinFormsApp1.Modelos;

namespace WinFormsApp1.Servicios;

public sealed class ServicioVelas
{
    private readonly Proyecto _proyecto;

    public ServicioVelas(Proyecto proyecto) => _proyecto = proyecto;

    /// <summary>Devuelve la MedidasVela de esa vela; la crea si no existe.</summary>
    public MedidasVela ObtenerOCrear(string id, TipoVela tipo)
    {
        // An existing entry is returned unchanged, and the given tipo is ignored for it.
        if (!_proyecto.Velas.TryGetValue(id, out var v))
        {
            v = new MedidasVela { Id = id, Tipo = tipo };
            _proyecto.Velas[id] = v;
        }
        return v;
    }
}
