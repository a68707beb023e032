namespace WinFormsApp1.Modelos
{
    /// Una muestra bruta serie BT: tiempo (s desde el inicio) y ángulo (° pdc).
    public class MuestraBT
    {
        public double Tiempo { get; set; }
        public double Angulo { get; set; }

        /// <summary>
        /// Parameterless constructor so a serializer can create the object and then set its
        /// properties.
        /// </summary>
        public MuestraBT() { }
        public MuestraBT(double t, double a) { Tiempo = t; Angulo = a; }
    }
}
