using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Apuesta.Taquilla.UI
{
    /// <summary>Estilo del botón del encabezado: cómo pesa la acción.</summary>
    internal enum EstiloBoton { Dorado, Contorno, Suave, Principal = Dorado }
}
