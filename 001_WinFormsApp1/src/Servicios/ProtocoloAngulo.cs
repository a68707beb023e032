/*
 * Parses one text line from the sensor into a LecturaAnguloCalidad, using either the six-field
 * format with a quality report or the older two-field time,angle format. Both parsers return false
 * and leave the result null on any malformed field instead of throwing. The older format gives a
 * reading marked valid with no quality data, so its ratio can never make it doubtful.
 */
using System.Globalization;

namespace WinFormsApp1.Servicios;

/// <summary>
/// Lectura de pierna diagnosticada. <c>Angulo</c> es null cuando el firmware
/// publicó N/A; <c>Valida</c> refleja la decisión del firmware, no un cálculo
/// del cliente.
/// </summary>
public sealed class LecturaAnguloCalidad : EventArgs
{
    public const double RATIO_MINIMO = 0.6;

    public uint SensorMs { get; }
    public double? Angulo { get; }
    public bool Valida { get; }
    public ushort Flags { get; }
    public ushort LecturasValidas { get; }
    public ushort LecturasIntentadas { get; }
    public bool TieneCalidad { get; }

    public LecturaAnguloCalidad(uint sensorMs, double? angulo, bool valida, ushort flags,
        ushort lecturasValidas, ushort lecturasIntentadas, bool tieneCalidad = true)
    {
        SensorMs = sensorMs;
        Angulo = angulo;
        Valida = valida;
        Flags = flags;
        LecturasValidas = lecturasValidas;
        LecturasIntentadas = lecturasIntentadas;
        TieneCalidad = tieneCalidad;
    }

    /// <summary>
    /// With no attempted readings the ratio counts as 1.0, which avoids a division by zero. For
    /// example, 12 valid of 20 attempted gives 0.6, which is not below RATIO_MINIMO.
    /// </summary>
    public double Ratio => LecturasIntentadas == 0 ? 1.0 : (double)LecturasValidas / LecturasIntentadas;

    public bool EsDudosaOFallida =>
        !Valida || Angulo is null || (TieneCalidad && Ratio < RATIO_MINIMO);
}

public static class ProtocoloAngulo
{
    /// <summary>Protocolo nuevo: Q:SensorMs,Angulo|N/A,Calidad,Flags,Validas,Intentadas.</summary>
    public static bool TryParse(string? linea, out LecturaAnguloCalidad? lectura)
    {
        lectura = null;
        if (string.IsNullOrWhiteSpace(linea)) return false;
        string contenido = linea.Trim();
        // The Q: prefix is optional; without it the same six fields are accepted.
        if (contenido.StartsWith("Q:", StringComparison.Ordinal)) contenido = contenido[2..];

        string[] partes = contenido.Split(',');
        if (partes.Length != 6) return false;

        // NumberStyles.None rejects signs, spaces and decimal points in the integer fields, so
        // "-1" or " 5" fail.
        const NumberStyles styles = NumberStyles.None;
        var ci = CultureInfo.InvariantCulture;

        if (!uint.TryParse(partes[0], styles, ci, out uint sensorMs)) return false;
        // The quality field must be exactly "0" or "1". It is checked here but only turned into a
        // bool after the angle is read.
        if (partes[2] != "0" && partes[2] != "1") return false;
        if (!ushort.TryParse(partes[3], styles, ci, out ushort flags)) return false;
        if (!ushort.TryParse(partes[4], styles, ci, out ushort validas)) return false;
        if (!ushort.TryParse(partes[5], styles, ci, out ushort intentadas)) return false;
        if (validas > intentadas || intentadas > 100) return false;

        double? angulo;
        if (partes[1] == "N/A") angulo = null;
        else if (!double.TryParse(partes[1], NumberStyles.Float, ci, out var a) ||
                 double.IsNaN(a) || double.IsInfinity(a))
            return false;
        else angulo = a;

        bool valida = partes[2] == "1";
        // A line that claims validity is rejected when its angle is N/A or fewer than 10 readings
        // were valid. For example, "Q:1000,12.5,1,0,8,20" fails because only 8 readings were
        // valid.
        if (valida && (angulo is null || validas < 10)) return false;

        lectura = new LecturaAnguloCalidad(sensorMs, angulo, valida, flags, validas, intentadas);
        return true;
    }

    /// <summary>Protocolo previo, mantenido solo para editores antiguos.</summary>
    public static bool TryParseAntiguo(string? linea, out LecturaAnguloCalidad? lectura)
    {
        lectura = null;
        if (string.IsNullOrWhiteSpace(linea)) return false;
        string[] partes = linea.Trim().Split(',');
        var ci = CultureInfo.InvariantCulture;
        if (partes.Length != 2 ||
            !uint.TryParse(partes[0], NumberStyles.None, ci, out uint sensorMs) ||
            !double.TryParse(partes[1], NumberStyles.Float, ci, out var angulo) ||
            double.IsNaN(angulo) || double.IsInfinity(angulo))
            return false;

        lectura = new LecturaAnguloCalidad(sensorMs, angulo, true, 0, 0, 0, tieneCalidad: false);
        return true;
    }
}
