namespace WinFormsApp1.Servicios;

/// <summary>
/// Recibe el <c>string</c> ya decodificado por el transporte y lo interpreta.
/// </summary>
internal sealed class ReceptorAngulos
{
    private const int MuestrasParaFormatoAntiguo = 6;

    private readonly List<LecturaAnguloCalidad> _pendientes = new();
    private bool _calidadDetectada;
    private bool _formatoAntiguoConfirmado;
    private uint? _ultimaMarca;

    public void Reiniciar()
    {
        _pendientes.Clear();
        _calidadDetectada = false;
        _formatoAntiguoConfirmado = false;
        _ultimaMarca = null;
    }

    public List<LecturaAnguloCalidad> ProcesarLote(List<string> lineas)
    {
        var lecturas = new List<LecturaAnguloCalidad>();

        // One new-format line in a batch switches the receiver for good until Reiniciar and
        // discards the buffered old-format readings.
        if (!_calidadDetectada &&
            lineas.Any(l => l.TrimStart().StartsWith("Q:", StringComparison.Ordinal) ||
                            ProtocoloAngulo.TryParse(l, out _)))
        {
            _calidadDetectada = true;
            _pendientes.Clear();
        }

        void Publicar(LecturaAnguloCalidad lectura)
        {
            // A reading with the same sensor time as the last published one is dropped, also
            // across batches.
            if (_ultimaMarca == lectura.SensorMs) return;
            _ultimaMarca = lectura.SensorMs;
            lecturas.Add(lectura);
        }

        foreach (string linea in lineas)
        {
            if (_calidadDetectada)
            {
                if (ProtocoloAngulo.TryParse(linea, out var nueva) && nueva is not null)
                    Publicar(nueva);
                continue;
            }

            // El protocolo previo solo sirve para que un editor ya disponible siga
            // mostrando datos. Un segmento BLE puede cortar la línea en pedazos, por eso no
            // se acepta con una única lectura: se esperan varias coincidencias.
            if (!ProtocoloAngulo.TryParseAntiguo(linea, out var antigua) || antigua is null) continue;

            if (_formatoAntiguoConfirmado)
            {
                Publicar(antigua);
                continue;
            }

            // A repeated timestamp does not count toward the required samples.
            if (_pendientes.Count > 0 && _pendientes[^1].SensorMs == antigua.SensorMs)
                continue;

            _pendientes.Add(antigua);
            // After six distinct readings the old format is confirmed, and the buffered readings
            // are published in arrival order.
            if (_pendientes.Count < MuestrasParaFormatoAntiguo) continue;

            _formatoAntiguoConfirmado = true;
            foreach (var pendiente in _pendientes) Publicar(pendiente);
            _pendientes.Clear();
        }

        return lecturas;
    }
}
