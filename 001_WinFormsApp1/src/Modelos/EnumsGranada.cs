/*
 * Enums for series state, angle quality and sail type; each first member is the zero default.
 */
namespace WinFormsApp1.Modelos;

public enum EstadoSerie
{
    Vacia,
    EnCurso,
    Pausada,
    Completa
}

public enum CalidadAngulo
{
    SinValorar,
    Bueno,
    Regular,
    Malo
}

public enum TipoVela
{
    Mainsail,
    Headsail,
    Symmetric,
    Asymmetric
}
