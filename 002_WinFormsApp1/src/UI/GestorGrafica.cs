using System.Collections.Generic;
using ScottPlot;
using ScottPlot.Plottables;
using ScottPlot.WinForms;
using WinFormsApp1.Modelos;
using Color = ScottPlot.Color;

namespace WinFormsApp1.UI
{
    /// <summary>
    /// Gestiona la representación de las series en la gráfica (ScottPlot 5).
    /// Cada serie se guarda en un <see cref="Scatter"/> independiente; se actualiza
    /// cada Scatter de forma individual, sin reconstruir los demás.
    /// </summary>
    public class GestorGrafica
    {
        private readonly FormsPlot _plot;

        // Serie que se está actualizando punto a punto, empleada para dibujar el
        // escaneo en curso en tiempo real con puntos crudos.
        private string? _serieEnCurso;
        /// <summary>
        /// Only tracks points added to the live series through AnadirPunto; it is false when no
        /// live redraw is due.
        /// </summary>
        private bool _hayCambiosPendientes;

        /// <summary>
        /// Every key in _xs also exists in _ys with a list of the same length. A key may have data
        /// and still no Scatter, for example when its list is empty.
        /// </summary>
        private readonly Dictionary<string, Scatter> _scatters = new();
        private readonly Dictionary<string, List<double>> _xs = new();   // tiempos de cada serie
        private readonly Dictionary<string, List<double>> _ys = new();   // ángulos en grados visuales para cada serie

        // Métricas de renderizado
        private readonly System.Diagnostics.Stopwatch _swRender = new();

        public GestorGrafica(FormsPlot plot)
        {
            _plot = plot;
        }

        //-------------------------------------------------------------------------

        /// <summary>
        /// Prepara una serie para recibir muestras en tiempo real.
        /// Si ya existía un scatter previo para esa serie, lo elimina.
        /// </summary>
        public void PrepararNuevaSerie(string idSerie)
        {
            // Earlier data for this id is dropped so a repeated scan starts from an empty list.
            EliminarScatter(idSerie);
            _xs.Remove(idSerie);
            _ys.Remove(idSerie);
            _serieEnCurso = idSerie;
            _hayCambiosPendientes = false;
        }

        /// <summary>
        /// Añade un punto a la serie en curso. No redibuja; llama a <see cref="Refrescar"/> 
        /// cuando quieras ver los puntos en pantalla.
        /// </summary>
        public void AnadirPunto(string idSerie, double t, double y)
        {
            // Lists are created for any id, but Refrescar only draws the points of _serieEnCurso.
            if (!_xs.ContainsKey(idSerie))
            {
                _xs[idSerie] = new List<double>();
                _ys[idSerie] = new List<double>();
            }

            _xs[idSerie].Add(t);
            _ys[idSerie].Add(y);
            _hayCambiosPendientes = true;
        }

        /// <summary>
        /// Crea o actualiza una serie para todos sus estados (vivo, en captura o capturada).
        /// Si se pasa <paramref name="grosorForzado"/>, se usa ese grosor de línea; si no,
        /// se aplica la rampa de pesos según la serie esté en curso, activa o no.
        /// </summary>
        public void CrearOActualizarSerie(Serie s, bool filtrado, bool esActiva, bool enCurso,
            float? grosorForzado = null)
        {
            // Si es la serie que se está escaneando en tiempo real o capturándose, no sobrescribimos sus puntos
            if (s.Id == _serieEnCurso && (s.Estado == EstadoSerie.EnCurso || s.Estado == EstadoSerie.Pausada))
            {
                // Stored samples must not replace the raw points gathered live for this series. In
                // any other state the series is redrawn from s and live tracking ends below.
                return;
            }

            if (!_xs.ContainsKey(s.Id))
            {
                _xs[s.Id] = new List<double>();
                _ys[s.Id] = new List<double>();
            }

            _xs[s.Id].Clear();
            _ys[s.Id].Clear();

            foreach (var m in s.Muestras)
                _xs[s.Id].Add(m.Tiempo);

            // Angulos must yield one value per sample, otherwise xs and ys lose their equal
            // length.
            _ys[s.Id].AddRange(s.Angulos(filtrado));

            // Eliminamos el scatter anterior si existe
            EliminarScatter(s.Id);

            // The old scatter is already removed, so a series with no samples disappears from the
            // plot while keeping its empty lists.
            if (_xs[s.Id].Count == 0)
            {
                return;
            }

            // Color de la serie según el lado
            var color = ColorPorLado(s.Lado);

            // Creamos el scatter
            var sc = _plot.Plot.Add.ScatterLine(_xs[s.Id].ToArray(), _ys[s.Id].ToArray());
            sc.MarkerSize = 0;
            // Series that are neither active nor in progress are drawn at 30% opacity.
            sc.LineColor = color.WithAlpha((esActiva || enCurso) ? 1.0 : 0.3);
            // A forced width wins; otherwise in progress 2.5, active 2 and any other 1.2. Nothing
            // is redrawn here, so callers must refresh.
            sc.LineWidth = grosorForzado ?? (enCurso ? 2.5f : esActiva ? 2 : 1.2f);

            _scatters[s.Id] = sc;

            // Si esta era la serie en curso, la completamos y limpiamos el estado temporal
            if (s.Id == _serieEnCurso)
            {
                // The finished series is now drawn from its stored data, so later Refrescar calls
                // must not rebuild it from the live lists.
                _serieEnCurso = null;
                _hayCambiosPendientes = false;
            }
        }

        /// <summary>Refresca el plot si hay cambios pendientes.</summary>
        public void RefrescarSiHayCambios()
        {
            if (_hayCambiosPendientes)
            {
                Refrescar();
            }
        }

        /// <summary>Fuerza el refresco del plot.</summary>
        public void Refrescar()
        {
            _swRender.Restart();

            // Si hay una serie en curso con puntos nuevos, la añadimos como scatter temporal
            if (_hayCambiosPendientes && _serieEnCurso != null && _xs.TryGetValue(_serieEnCurso, out var xsEnCurso) && xsEnCurso.Count > 0)
            {
                var ysEnCurso = _ys[_serieEnCurso];
                // Eliminamos el scatter temporal anterior de esta serie
                EliminarScatter(_serieEnCurso);

                var sc = _plot.Plot.Add.ScatterLine(xsEnCurso.ToArray(), ysEnCurso.ToArray());
                sc.MarkerSize = 0;
                sc.LineWidth = 2.5f;
                // No Serie object is available here, so the colour is deduced from the id. The 2.5
                // width matches the in-progress width used above.
                sc.LineColor = ColorPorLado(LadoDesdeId(_serieEnCurso));

                _scatters[_serieEnCurso] = sc;
                _hayCambiosPendientes = false;
            }

            // The plot is redrawn even with no pending points.
            _plot.Refresh();

            _swRender.Stop();
        }

        /// <summary>Elimina una serie de la gráfica y del diccionario interno.</summary>
        /// <remarks>
        /// Con <paramref name="refrescar"/> a false no se redibuja el plot; el llamador
        /// redibuja por su cuenta.
        /// </remarks>
        public void BorrarSerie(string idSerie, bool refrescar = true)
        {
            EliminarScatter(idSerie);
            _xs.Remove(idSerie);
            _ys.Remove(idSerie);
            // Clearing the live state keeps a later Refrescar from drawing this series again.
            if (_serieEnCurso == idSerie) { _serieEnCurso = null; _hayCambiosPendientes = false; }
            if (refrescar) _plot.Refresh();
        }

        /// <summary>Borra todos los scatters de la gráfica.</summary>
        public void BorrarTodas()
        {
            // Each scatter is removed from the plot before the dictionaries are cleared.
            foreach (var sc in _scatters.Values) _plot.Plot.Remove(sc);
            _scatters.Clear();
            _xs.Clear();
            _ys.Clear();
            _serieEnCurso = null;
            _hayCambiosPendientes = false;
            _plot.Refresh();
        }

        /// <summary>
        /// Señala en rojo los bordes de la gráfica cuando el barco sale del rango del
        /// filtro, y los pinta en gris oscuro cuando vuelve a estar dentro. La lógica
        /// decide si el viento está fuera de rango; esto solo lo muestra.
        /// </summary>
        public void MarcoFueraDeRango(bool fuera)
        {
            // The frame change is not redrawn here and only appears on the next refresh of the
            // plot.
            var color = fuera ? Color.FromHex("#D32F2F") : Color.FromHex("#333333");
            float grosor = fuera ? 3f : 1f;
            _plot.Plot.Axes.Left.FrameLineStyle.Color = color;
            _plot.Plot.Axes.Bottom.FrameLineStyle.Color = color;
            _plot.Plot.Axes.Right.FrameLineStyle.Color = color;
            _plot.Plot.Axes.Top.FrameLineStyle.Color = color;
            _plot.Plot.Axes.Left.FrameLineStyle.Width = grosor;
            _plot.Plot.Axes.Bottom.FrameLineStyle.Width = grosor;
            _plot.Plot.Axes.Right.FrameLineStyle.Width = grosor;
            _plot.Plot.Axes.Top.FrameLineStyle.Width = grosor;
        }

        //-------------------------------------------------------------------------

        private void EliminarScatter(string idSerie)
        {
            // An unknown id does nothing.
            if (_scatters.TryGetValue(idSerie, out var s))
            {
                _plot.Plot.Remove(s);
                _scatters.Remove(idSerie);
            }
        }

        /// <summary>
        /// Matching is exact and case-sensitive; any other value, such as "Otro", is drawn in grey.
        /// </summary>
        private static Color ColorPorLado(string lado) =>
            lado switch
            {
                "Babor" => Color.FromHex("#D32F2F"),
                "Estribor" => Color.FromHex("#388E3C"),
                "Datum" => Color.FromHex("#1976D2"),
                _ => Color.FromHex("#424242")
            };

        // Deducción del lado a partir del Id de la serie (usada solo para el color de la serie en curso)
        private static string LadoDesdeId(string id)
        {
            // BABOR and ESTRIBOR match as prefixes, so an id starting with "BABOR" counts as
            // Babor. DATUM must match exactly.
            if (id.StartsWith("BABOR")) return "Babor";
            if (id.StartsWith("ESTRIBOR")) return "Estribor";
            if (id == "DATUM") return "Datum";
            return "Otro";
        }
    }
}
