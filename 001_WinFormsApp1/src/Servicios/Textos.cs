/*
 * Supplies every piece of user-facing text in English or Spanish, chosen from a single static
 * language setting that is kept in a small file under the user's ApplicationData folder. Cargar
 * reads that file once at startup, and Guardar changes the setting and writes it back. Each text
 * property re-reads the setting every time it is read, so text fetched after a language change
 * comes out in the new language. Text already placed on controls keeps the old language, which is
 * why a change only shows fully after a restart. Some properties reuse others (titles, aliases,
 * composed strings) so the same wording stays consistent across windows.
 */
using WinFormsApp1.Modelos;

namespace WinFormsApp1.Servicios;

/// <summary>
/// Textos y reglas locales de la interfaz Windows.
/// Inglés es el idioma base y español se mantiene como traducción completa.
/// </summary>
public static class Textos
{
    /// <summary>
    /// Starts as English until Cargar finds a saved value. The private setter means only Cargar and
    /// Guardar can change it.
    /// </summary>
    public static Idioma Actual { get; private set; } = Idioma.English;
    /// <summary>
    /// Every bilingual property branches on this flag, so any Idioma value other than English gets
    /// the Spanish text.
    /// </summary>
    private static bool EN => Actual == Idioma.English;

    /// <summary>
    /// Rebuilt on each read: the ApplicationData folder, then a HeelMetrics subfolder, then
    /// idioma.cfg. Cargar and Guardar both go through this property, so they always use the same
    /// file.
    /// </summary>
    private static string RutaConfig => Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "HeelMetrics", "idioma.cfg");

    /// <summary>Carga el idioma guardado; si no hay ninguno se queda el idioma por defecto.</summary>
    public static void Cargar()
    {
        // Any exception from the file system or from reading (missing permissions, a locked file)
        // is swallowed here, so startup never fails because of the language file. Actual simply
        // stays at its current value.
        try
        {
            // The content is trimmed so a trailing newline or spaces still parse. This overload of
            // Enum.TryParse is case-sensitive, so the file has to hold the member name exactly as
            // Guardar writes it. An unreadable or unknown value leaves Actual unchanged.
            if (File.Exists(RutaConfig) &&
                Enum.TryParse(File.ReadAllText(RutaConfig).Trim(), out Idioma guardado))
                Actual = guardado;
        }
        catch { /* se queda el idioma por defecto */ }
    }

    /// <summary>Guarda el idioma (primer arranque, selector o menú).
    /// Se aplica en el reinicio siguiente.</summary>
    public static void Guardar(Idioma idioma)
    {
        // Actual is set before the write is attempted, so strings read later in this session
        // follow the new language even if saving the file fails.
        Actual = idioma;
        // If the folder or file cannot be written, the choice lasts only for this session and the
        // next start falls back to whatever Cargar finds.
        try
        {
            // CreateDirectory does nothing when the folder already exists. The null-forgiving
            // operator is safe here because the path built by RutaConfig always has a parent
            // directory.
            Directory.CreateDirectory(Path.GetDirectoryName(RutaConfig)!);
            // The enum member name written here is exactly the form that Enum.TryParse in Cargar
            // reads back.
            File.WriteAllText(RutaConfig, idioma.ToString());
        }
        catch { /* sin configuración persistente */ }
    }

    // ---------------- Comunes ----------------

    public static string Desconectado => EN ? "● Disconnected" : "● Desconectado";
    /// <summary>
    /// These fixed texts are identical in both languages and do not depend on Actual.
    /// </summary>
    public static string Cable => " Cable";
    public static string Bluetooth => " Bluetooth";
    public static string BateriaVacia => "🔋 --%";
    public static string TempVacia => "🌡 --°C";
    public static string AnguloVacio => "-.-- °";
    /// <summary>
    /// Shown when the firmware sends no quality fields.
    /// </summary>
    public static string FirmwareSinCalidad => EN
        ? "Legacy firmware: no sensor quality data."
        : "Firmware antiguo: sin datos de calidad del sensor.";

    // ---------------- Menú ----------------

    public static string MenuArchivo => EN ? "File" : "Archivo";
    public static string MenuMedicion => EN ? "Measurement" : "Medicion";
    public static string MenuDispositivo => EN ? "Device" : "Dispositivo";
    public static string MenuMetodo => EN ? "Method" : "Metodo";
    public static string MenuNuevo => EN ? "New" : "Nuevo";
    public static string MenuAbrir => EN ? "Open" : "Abrir";
    public static string MenuGuardar => EN ? "Save" : "Guardar";
    public static string MenuGuardarComo => EN ? "Save as" : "Guardar como";
    public static string MenuExportarPdf => EN ? "Export as PDF" : "Exportar como PDF";
    public static string MenuExportarDxt => EN ? "Export as DXT (ORC)" : "Exportar como DXT (ORC)";
    public static string MenuBotavara => EN ? "Boom" : "Botavara";
    public static string MenuTangones => EN ? "Spinnaker poles" : "Tangones";
    public static string MenuConectar => EN ? "Connect" : "Conectar";
    public static string MenuConexion => EN ? "Connection" : "Conexión";
    public static string EquiposEnlazados => EN ? "Paired devices" : "Equipos enlazados";
    public static string EquiposDisponibles => EN ? "Available to pair" : "Disponibles para enlazar";
    public static string SinEquiposEnlazados => EN ? "No paired serial devices" : "Ningún equipo serie enlazado";
    public static string SinEquiposDisponibles => EN ? "No devices found" : "Ningún dispositivo encontrado";
    public static string ActualizarBusqueda => EN ? "Search devices" : "Buscar dispositivos";
    public static string BusquedaTerminada => EN ? "Search complete" : "Búsqueda terminada";
    public static string BusquedaIncompleta => EN
        ? "Some devices could not be checked. Search again."
        : "No se pudieron comprobar algunos equipos. Vuelve a buscar.";
    public static string ErrorBusquedaBluetooth => EN
        ? "Bluetooth search failed"
        : "Error al buscar por Bluetooth";
    public static string SinAdaptadorBluetooth => EN
        ? "No Bluetooth adapter found"
        : "No se encontró un adaptador Bluetooth";
    public static string BluetoothApagado => EN
        ? "Turn on Bluetooth to search"
        : "Activa Bluetooth para buscar";
    public static string ConectarEquipo => EN ? "Connect to this device" : "Conectar con este equipo";
    public static string EnlazarYConectarEquipo => EN ? "Pair and connect" : "Enlazar y conectar";
    public static string DispositivoNoDisponible => EN
        ? "The device is unavailable. Turn it on and search again."
        : "El equipo no está disponible. Enciéndelo y vuelve a buscar.";
    public static string DispositivoBluetoothNoCompatible => EN
        ? "Select a HeelMetrics device offering the Bluetooth Serial Port service (SPP)."
        : "Selecciona un equipo HeelMetrics que ofrezca el servicio de puerto serie Bluetooth (SPP).";
    public static string PuertoSerieNoDisponible => EN
        ? "Windows has not created the device's serial port. Search again in a few seconds."
        : "Windows no ha creado el puerto serie del equipo. Vuelve a buscar en unos segundos.";
    public static string DetenerMedicionParaConectar => EN
        ? "Stop the measurement before changing the connection."
        : "Detén la medición antes de cambiar la conexión.";
    public static string NoPudoAbrirPuerto => EN
        ? "The serial connection could not be opened. Check that the device is on and not in use by another application."
        : "No se pudo abrir la conexión serie. Comprueba que el equipo está encendido y no lo utiliza otra aplicación.";
    /// <summary>
    /// The state text passed in is inserted unchanged inside the parentheses in either language.
    /// </summary>
    public static string ErrorEnlace(string estado) => EN
        ? $"Windows could not pair the device ({estado})."
        : $"Windows no pudo enlazar el equipo ({estado}).";
    /// <summary>
    /// The device name comes first, then a blank line, then the detail text passed in.
    /// </summary>
    public static string ErrorConexionEquipo(string nombre, string detalle) => EN
        ? $"Could not connect to {nombre}.\n\n{detalle}"
        : $"No se pudo conectar con {nombre}.\n\n{detalle}";
    public static string MenuFiltro => EN ? "Filter" : "Filtro";
    public static string MenuEscala => EN ? "Scale" : "Escala";
    /// <summary>
    /// The \n breaks make the tooltip show three lines. The ±0.5 s figure here is only wording;
    /// this class does no filtering.
    /// </summary>
    public static string TooltipFiltro => EN
        ? "Smooths the angles: removes isolated outliers and jagged noise (±0.5 s windows).\nThe graph, the series averages, PD and RM use the filtered angles.\nRaw data is always kept: uncheck it to go back to it."
        : "Suaviza los ángulos: quita los atípicos sueltos y el dentado (ventanas de ±0,5 s).\nLa gráfica, las medias de las series, los PD y el RM usan los ángulos filtrados.\nLos datos brutos se conservan siempre: desmárcalo para volver a ellos.";
    public static string EstadoFiltro => EN ? "Filtered data" : "Datos filtrados";
    public static string MenuVelas => EN ? "Sails" : "Velas";
    public static string MenuAnalisis => EN ? "Analysis" : "Análisis";
    /// <summary>
    /// Built from TabAnalisisAngulo, so it follows the current language. For example, in English
    /// with boat "B1" it yields "Angle analysis — B1".
    /// </summary>
    public static string AnalisisTitulo(string barco) => TabAnalisisAngulo + " — " + barco;
    public static string MenuIdioma => EN ? "Language" : "Idioma";
    public static string CambioIdioma => EN
        ? "The language change will take effect after restarting the application."
        : "El cambio de idioma se aplicará al reiniciar la aplicación.";

    // ---------------- Panel lateral ----------------

    public static string BtnMedidas => EN ? "Measurements" : "Medidas";
    public static string BtnResultados => EN ? "Results" : "Resultados";
    public static string TooltipDatosBarco => EN ? "Boat data" : "Datos del barco";
    public static string GrpDatosMedicion => EN ? "Measurement Data" : "Datos Medicion";
    public static string GrpResultados => EN ? "Results" : "Resultados";
    public static string GrpSeries => EN ? "Measurement Series" : "Series Medicion";
    public static string HdrBabor => EN ? "PORT" : "BABOR";
    public static string HdrEstribor => EN ? "STARBOARD" : "ESTRIBOR";
    public static string EjeAngulo => EN ? "Angle [°]" : "Ángulo [°]";
    public static string EjeTiempo => EN ? "Time [s]" : "Tiempo [s]";
    public static string Estribor => EN ? "STARBOARD ▲" : "ESTRIBOR ▲";
    public static string Babor => EN ? "PORT ▼" : "BABOR ▼";

    /// <summary>
    /// The index is shown in brackets. In English, i = 2 gives "No weight [2]". NombreSerieAnalisis
    /// also uses this for zero-weight series.
    /// </summary>
    public static string BotonCero(int i) => EN ? $"No weight [{i}]" : $"Sin peso [{i}]";
    /// <summary>
    /// The Spanish labels use shortened forms (BABR, ESTR) that have the same length as the English
    /// PORT and STBD.
    /// </summary>
    public static string BotonBabor(int i) => EN ? $"PORT [{i}]" : $"BABR [{i}]";
    public static string BotonEstribor(int i) => EN ? $"STBD [{i}]" : $"ESTR [{i}]";

    // ---------------- Tooltips de activación ----------------

    public static string TitVelas => MenuVelas;
    public static string TitDatosBarco => TooltipDatosBarco;
    public static string TitMedicionActiva => EN ? "Measurement in progress" : "Medición activa";
    public static string TitSeriePausada => EN ? "Series paused" : "Serie pausada";
    public static string TitSinSerie => EN ? "No series selected" : "Sin serie";
    public static string TitSensorNoConectado => EN ? "Sensor not connected" : "Sensor no conectado";
    public static string TitSerieConDatos => EN ? "Series has data" : "Serie con datos";
    public static string TitDescartar => EN ? "Discard" : "Descartar";
    public static string TitEliminarSerie => EN ? "Delete series" : "Eliminar serie";
    public static string TitErrorGuardar => EN ? "Save error" : "Error al guardar";
    /// <summary>
    /// The same word in both languages, so there is no branch.
    /// </summary>
    public static string TitError => "Error";
    public static string TitErrorConexion => EN ? "Connection error" : "Error de conexión";
    public static string TitExportarDxt => EN ? "Export DXT" : "Exportar DXT";
    public static string TitExportarPdf => EN ? "Export PDF" : "Exportar PDF";
    public static string TitRecuperar => EN ? "Recover measurement" : "Recuperar medición";

    // ---------------- Diálogos ----------------

    public static string PrimeroCreaProyecto => EN
        ? "Create or open a project first."
        : "Primero crea o abre un proyecto.";

    public static string MedicionEnCurso => EN
        ? "A measurement is in progress. Finish or discard it before changing the method."
        : "Hay una medición en curso. Termínala o descártala antes de cambiar de método.";

    public static string SeriePausadaMsg => EN
        ? "A series is paused. Resume it or discard it with the trash button before switching."
        : "Hay una serie pausada. Debes reanudarla o descartarla con la papelera antes de cambiar.";

    public static string SeleccionaSerie => EN
        ? "Select a series before starting."
        : "Selecciona una serie antes de iniciar.";

    public static string SinSensor => EN
        ? "No connection to the sensor. Connect it via cable or Bluetooth before starting the measurement."
        : "No hay conexión con el sensor. Conéctalo por cable o Bluetooth antes de iniciar la medición.";

    /// <summary>
    /// The id is placed in the message, and the question goes on a second line.
    /// </summary>
    public static string SerieYaTieneDatos(string id) => EN
        ? $"Series {id} already has recorded data.\nOverwrite?"
        : $"La serie {id} ya tiene datos registrados.\n¿Sobrescribir?";

    public static string DescartarParciales(string id) => EN
        ? $"Discard the partial data of {id}?"
        : $"¿Descartar los datos parciales de {id}?";

    public static string EliminarRegistrados(string id) => EN
        ? $"Delete the recorded data of {id}?"
        : $"¿Eliminar los datos registrados de {id}?";

    /// <summary>
    /// After the error text comes a blank line and a hint to use 'Save as'. That hint names the
    /// same label as MenuGuardarComo.
    /// </summary>
    public static string NoSePudoGuardar(string msg) => EN
        ? $"The project could not be saved: {msg}\n\nUse 'Save as' to save it to another location."
        : $"No se pudo guardar el proyecto: {msg}\n\nUsa 'Guardar como' para guardarlo en otra ubicación.";

    /// <summary>
    /// Same as NoSePudoGuardar, plus a sentence saying the measurement is still held in memory.
    /// </summary>
    public static string NoSePudoGuardarMedicion(string msg) => EN
        ? $"The project could not be saved: {msg}\n\nThe measurement data is still in memory. Use 'Save as' to save it to another location."
        : $"No se pudo guardar el proyecto: {msg}\n\nLos datos de la medición siguen en memoria. Usa 'Guardar como' para guardarlos en otra ubicación.";

    public static string NoSePudoGuardarNueva(string msg) => EN
        ? $"Could not save to the new location: {msg}"
        : $"No se pudo guardar en la nueva ubicación: {msg}";

    public static string NoSePudoAbrir => EN
        ? "The file could not be opened."
        : "No se pudo abrir el archivo.";

    /// <summary>
    /// The blank line separates the success message from the note about the digital signature.
    /// </summary>
    public static string DxtExportado => EN
        ? "DXT exported successfully.\n\nNote: the file does not include a digital signature (only the rating authority can sign it)."
        : "DXT exportado correctamente.\n\nNota: el archivo no incluye firma digital (solo la autoridad de rating puede firmarlo).";

    public static string PdfExportado => EN
        ? "PDF exported successfully."
        : "PDF exportado correctamente.";

    public static string ErrorExportar(string msg) => EN
        ? $"Export error: {msg}"
        : $"Error al exportar: {msg}";

    // ---------------- Backend Bluetooth ----------------

    public static string BuscandoDispositivos => EN ? "Searching..." : "Buscando...";
    public static string NoSeEncontraron => EN ? "No devices found" : "No se encontraron dispositivos";
    public static string ErrorConexionMsg => EN
        ? "Sensor data stopped arriving (timeout)."
        : "Se han dejado de recibir datos del sensor (Timeout).";

    // ---------------- ViewModel ----------------

    public static string ProyectoSinGuardar => EN ? "an unsaved project" : "un proyecto sin guardar";

    /// <summary>
    /// The date is shown with the custom pattern dd/MM/yyyy HH:mm. In .NET the '/' and ':' in that
    /// pattern become the current culture's date and time separators, so the exact characters can
    /// differ between machines.
    /// </summary>
    public static string MedicionInterrumpida(string nombre, DateTime fecha) => EN
        ? $"An interrupted measurement of {nombre} was found\n({fecha:dd/MM/yyyy HH:mm}).\n\nDo you want to recover it?"
        : $"Se encontró una medición interrumpida de {nombre}\n({fecha:dd/MM/yyyy HH:mm}).\n\n¿Quieres recuperarla?";

    public static string NoSeLeyoCopia => EN
        ? "The backup copy could not be read."
        : "No se pudo leer la copia de seguridad.";

    // ---------------- Filtros de archivo ----------------

    public static string FiltroHeel => EN
        ? "HeelMetrics project (*.heel)|*.heel"
        : "Proyecto HeelMetrics (*.heel)|*.heel";

    /// <summary>
    /// Two pairs, so the dialog offers both the project type and an all-files entry.
    /// </summary>
    public static string FiltroHeelTodos => EN
        ? "HeelMetrics project (*.heel)|*.heel|All files (*.*)|*.*"
        : "Proyecto HeelMetrics (*.heel)|*.heel|Todos los archivos (*.*)|*.*";

    /// <summary>
    /// The DXT and PDF filters are the same in both languages.
    /// </summary>
    public static string FiltroDxt => "ORC DXT (*.dxt)|*.dxt";
    public static string FiltroPdf => "PDF (*.pdf)|*.pdf";
    public static string SufijoInforme => EN ? "report" : "informe";

    // ---------------- Ventana de resultados ----------------

    public static string ResultadosTitulo(string barco, string metodo, bool filtrado) => EN
        ? $"Results — {barco} ({metodo}{(filtrado ? ", filtered data" : "")})"
        : $"Resultados — {barco} ({metodo}{(filtrado ? ", datos filtrados" : "")})";
    public static string MenuExportar => EN ? "Export" : "Exportar";
    public static string MenuExportarDat => EN ? "Export .dat" : "Exportar .dat";
    public static string MenuExportarCsv => EN ? "Export .csv" : "Exportar .csv";
    public static string MenuExportarDxtOrc => EN ? "Export .dxt (ORC)" : "Exportar .dxt (ORC)";
    public static string LblNombre => EN ? "Name:" : "Nombre:";
    public static string HdrMedia => EN ? "AVERAGE" : "MEDIA";
    public static string HdrPd => "PD";
    public static string TabAnalisisAngulo => EN ? "Angle analysis" : "Análisis de ángulo";
    public static string HdrSerie => EN ? "Series" : "Serie";
    public static string HdrAnguloMedio => EN ? "Mean angle (°)" : "Ángulo medio (°)";
    public static string HdrMinMax => EN ? "[MIN - MAX] (°)" : "[MÍN - MÁX] (°)";
    /// <summary>
    /// The long header and the compact header below hold the same two values: uncertainty in
    /// degrees and as a percentage.
    /// </summary>
    public static string HdrErrorAngulo => EN ? "Mean uncertainty ± (°) / %" : "Error de la media ± (°) / %";
    public static string HdrMediaAnguloCompacta => EN ? "Mean (°)" : "Media (°)";
    public static string HdrErrorAnguloCompacto => EN ? "Uncertainty ± (°) / %" : "Error ± (°) / %";
    public static string HdrCalidadAngulo => EN ? "Quality" : "Calidad";
    public static string DatosSinFiltrar => EN ? "Raw data" : "Datos sin filtrar";
    public static string AnalisisCalculando => EN ? "Calculating analysis…" : "Calculando análisis…";
    public static string AnalisisErrorActualizacion => EN
        ? "The analysis could not be updated."
        : "No se ha podido actualizar el análisis.";
    /// <summary>
    /// Both counts are inserted as given. For example, 6 and 4 give "6 series · 4 with data".
    /// </summary>
    public static string AnalisisResumen(int total, int conDatos) => EN
        ? $"{total} series · {conDatos} with data"
        : $"{total} series · {conDatos} con datos";
    /// <summary>
    /// Meant for the percentage column. AnalisisExplicacion states the percentage is undefined when
    /// the mean is zero.
    /// </summary>
    public static string PorcentajeNoDefinido => EN ? "n/a" : "n/d";
    public static string CalidadBueno => EN ? "Good" : "Bueno";
    /// <summary>
    /// "Regular" is spelled the same in both languages.
    /// </summary>
    public static string CalidadRegular => "Regular";
    public static string CalidadMalo => EN ? "Bad" : "Malo";
    /// <summary>
    /// The abbreviations depend on the language: "B" means Good in English and Bad… no, "B" means
    /// Bad in English but Bueno (good) in Spanish. The AnalisisCriterios legend spells out the
    /// meaning in each language.
    /// </summary>
    public static string CalidadBuenoAbreviada => EN ? "G" : "B";
    public static string CalidadMaloAbreviada => EN ? "B" : "M";
    public static string AnalisisSinMuestras => EN
        ? "No samples recorded."
        : "Sin muestras registradas.";
    /// <summary>
    /// The minimum of four samples appears only in the text. This property just supplies the
    /// message and checks no counts.
    /// </summary>
    public static string AnalisisPocasMuestras => EN
        ? "At least 4 samples are required to estimate uncertainty and quality."
        : "Se necesitan al menos 4 muestras para estimar el error y valorar la calidad.";
    /// <summary>
    /// Zero-weight series ignore lado and reuse the BotonCero text. Otherwise lado is lowercased
    /// and its first letter is capitalised. For example, "PORT" with n = 3 gives "Port 3", and
    /// "BABOR" gives "Babor 3". lado must have at least one character, because label[0] on an empty
    /// string throws.
    /// </summary>
    public static string NombreSerieAnalisis(string lado, int n, bool cero)
    {
        if (cero) return BotonCero(n);
        var label = lado.ToLowerInvariant();
        label = char.ToUpperInvariant(label[0]) + label[1..];
        return $"{label} {n}";
    }
    /// <summary>
    /// The legend under the analysis table. It states the meaning of ± and %, and says nothing is
    /// rated below four samples.
    /// </summary>
    public static string AnalisisExplicacion => EN
        ? "± = standard uncertainty of the mean (1σ), accounting for correlated readings. % = 100 × uncertainty / |mean|; undefined at zero. Fewer than 4 samples: no rating."
        : "± = incertidumbre estándar de la media (1σ), teniendo en cuenta la correlación entre lecturas. % = 100 × error / |media|; no definido en cero. Con menos de 4 muestras: sin valorar.";
    /// <summary>
    /// Gives the percentage limits and the fixed-degree limits for zero-weight or near-zero means.
    /// These limits are only text here; this class applies none of them.
    /// </summary>
    public static string AnalisisCriterios => EN
        ? "G = Good (≤ 1%); R = Regular (≤ 3%); B = Bad (> 3%). No weight or |mean| < 1°: G ≤ 0.05°; R ≤ 0.10°; B > 0.10°. App stability criteria; sensor calibration is not evaluated."
        : "B = Bueno (≤ 1%); R = Regular (≤ 3%); M = Malo (> 3%). Sin peso o |media| < 1°: B ≤ 0,05°; R ≤ 0,10°; M > 0,10°. Criterios de estabilidad de la aplicación; no evalúan la calibración del sensor.";
    public static string LblRango => EN ? "Range:" : "Rango:";
    /// <summary>
    /// These labels, units and abbreviations are the same in both languages.
    /// </summary>
    public static string LblRm => "RM:";
    public static string LblWdM => "WD (m):";
    public static string LblWKg => "W (Kg):";
    public static string LblFFM => "FFM:";
    public static string LblFAM => "FAM:";
    public static string LblSg => "SG";
    public static string UnidadMetros => "m";
    public static string UnidadDensidad => "g/cm³";
    public static string BtnAceptar => EN ? "OK" : "Aceptar";
    public static string FiltroCsv => "CSV (*.csv)|*.csv";
    public static string FiltroDat => EN ? "Data (*.dat)|*.dat" : "Datos (*.dat)|*.dat";
    public static string SufijoResultados => EN ? "results" : "resultados";
    public static string ExportadoOk => EN ? "Exported successfully." : "Exportado correctamente.";
    public static string TitExportar => EN ? "Export" : "Exportar";
    public static string ColBarco => EN ? "Boat" : "Barco";
    public static string ColVela => EN ? "Sail" : "Vela";
    public static string ColMetodo => EN ? "Method" : "Metodo";
    /// <summary>
    /// Column names change with the language, so output built from these in English and in Spanish
    /// has different headers. The range columns are written without spaces.
    /// </summary>
    public static string ColBabor => EN ? "Port" : "Babor";
    public static string ColRangoBabor => EN ? "PortRange" : "RangoBabor";
    public static string ColEstribor => EN ? "Starboard" : "Estribor";
    public static string ColRangoEstribor => EN ? "StarboardRange" : "RangoEstribor";
    public static string ColMedia => EN ? "Average" : "Media";
    public static string ColRangoMedia => EN ? "AverageRange" : "RangoMedia";
    public static string ColValor => EN ? "Value" : "Valor";
    public static string ColRango => EN ? "Range" : "Rango";

    // ---------------- Medidas del barco ----------------

    public static string TitMedidasBarco => EN ? "Boat measurements" : "Medidas del barco";
    /// <summary>
    /// "Custom" is not translated, unlike the other density presets.
    /// </summary>
    public static string DensCustom => "Custom";
    public static string DensEstandar => EN ? "Standard" : "Estandar";
    public static string DensMediterraneo => EN ? "Mediterranean" : "Mediterráneo";
    public static string DensAtlantico => EN ? "Atlantic" : "Atlántico";
    public static string DensBaltico => EN ? "Baltic" : "Báltico";
    public static string DensMarNegro => EN ? "Black Sea" : "Mar Negro";
    public static string DensMarRojo => EN ? "Red Sea" : "Mar Rojo";
    public static string DensAguaDulce => EN ? "Fresh water" : "Agua dulce";
    public static string DensPacificoNorte => EN ? "North Pacific" : "Pacífico Norte";

    // ---------------- Velas ----------------

    public static string VelasTitulo(string barco) => EN
        ? "Sails — " + barco
        : "Velas — " + barco;
    public static string MenuExportarPdfDot => EN ? "Export .pdf" : "Exportar .pdf";
    public static string SufijoVelas => EN ? "sails" : "velas";
    public static string LblVelaSelector => EN ? "Sail:" : "Vela:";
    /// <summary>
    /// The value is prefixed as received, with no number formatting here.
    /// </summary>
    public static string AreaVela(string valor) => EN ? "Area: " + valor : "Área: " + valor;

    // ---------------- PDF ----------------

    public static string PdfTitGrafica => EN ? "Heel angle over time" : "Evolución del ángulo";
    /// <summary>
    /// PDF section titles reuse the on-screen titles, so both always match.
    /// </summary>
    public static string PdfTitResultados => GrpResultados;
    public static string PdfTitMedidas => TitMedidasBarco;
    public static string PdfTitVelas => MenuVelas;
    /// <summary>
    /// Joins boat, sail and date (dd/MM/yyyy, with culture separators) with spaced dots. When
    /// filtrado is true, EstadoFiltro is added as a fourth part, for example "B1   ·   Sail: Main
    /// ·   &lt;date&gt;   ·   Filtered data".
    /// </summary>
    public static string PdfSubcabecera(string barco, string vela, DateTime fecha, bool filtrado)
    {
        var texto = EN
            ? $"{barco}   ·   Sail: {vela}   ·   {fecha:dd/MM/yyyy}"
            : $"{barco}   ·   Vela: {vela}   ·   {fecha:dd/MM/yyyy}";
        return filtrado ? texto + "   ·   " + EstadoFiltro : texto;
    }

    public static string PdfPdTangones => EN ? "PD (Port − Starboard)" : "PD (Babor − Estribor)";
    /// <summary>
    /// min and max are joined exactly as passed, so the caller decides their number format.
    /// </summary>
    public static string PdfRangoValido(string min, string max) => EN
        ? "Valid PD range:  " + min + " - " + max
        : "Rango válido PD:  " + min + " - " + max;
    public static string PdfSinVelas => EN
        ? "No sails with recorded measurements."
        : "No hay velas con medidas registradas.";
    public static string PdfColVela => EN ? "Sail" : "Vela";
    public static string PdfColArea => EN ? "Area (m²)" : "Área (m²)";

    // ---------------- Nuevo proyecto ----------------

    public static string BtnGuardar => MenuGuardar;
    public static string BtnCancelar => EN ? "Cancel" : "Cancelar";
    public static string LblNombreBarco => EN ? "Boat name:" : "Nombre del barco:";
    public static string LblModelo => EN ? "Model:" : "Modelo:";
    public static string LblNumeroVela => EN ? "Sail number:" : "Número de vela:";
    public static string NombreObligatorio => EN
        ? "The boat name is required."
        : "El nombre del barco es obligatorio.";

    // ---------------- TabNuevoProyecto ----------------

    public static string TitNuevoProyecto => EN ? "New project" : "Nuevo proyecto";
    /// <summary>
    /// The asterisk marks the boat name as the only required field, which NombreObligatorio reports
    /// when it is empty.
    /// </summary>
    public static string LblNombreBarcoObl => EN ? "Boat name *" : "Nombre del barco *";
    public static string LblModeloOpc => EN ? "Model (optional)" : "Modelo (opcional)";
    public static string LblNumeroVelaOpc => EN ? "Sail number (optional)" : "Número de vela (opcional)";
    /// <summary>
    /// The three-letter rule appears only in the label; this class does not check it.
    /// </summary>
    public static string LblPais => EN ? "Country (3 letters):" : "País (3 letras):";
    public static string LblNumero => EN ? "Number:" : "Número:";
    /// <summary>
    /// The message for when only one of the two sail-number fields (country and number) is filled
    /// in.
    /// </summary>
    public static string AmbosCamposVela => EN
        ? "Fill in both sail-number fields, or leave both empty."
        : "Rellena ambos campos del número de vela, o déjalos los dos vacíos.";
}
