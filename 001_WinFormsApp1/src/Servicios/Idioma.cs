/*
 * Languages the application can use: Español, which is the zero default value, and English.
 */
namespace WinFormsApp1.Servicios;

public enum Idioma
{
    Español,
    English
}
