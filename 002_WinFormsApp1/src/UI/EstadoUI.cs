/*
 * Defines four UI states, numbered zero to three in declaration order.
 */
namespace WinFormsApp1.UI
{
	public enum EstadoUI
	{
		SinProyecto,
		Idle,
		Midiendo,
		Pausada
	}
}
