/*
 * Panel that paints its own rounded background. Outside the corners it shows the parent's colour,
 * or white without a parent; inside it fills with Relleno and outlines with Borde. Neither follows
 * the currency by itself: callers set them, as RenovadoDivisa does with Relleno.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Apuesta.Taquilla.UI
{
    /// <summary>Panel con esquinas redondeadas dentro de los contenedores, sin mover nada: su color se decide a mano.</summary>
    internal sealed class PanelRedondo : Panel
    {
        public Color Relleno { get; set; } = Color.White;
        public Color? Borde { get; set; }

        public PanelRedondo()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            BackColor = Color.White;
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            e.Graphics.Clear(Parent?.BackColor ?? Color.White);
            EstiloModerno.Suave(e.Graphics);
            EstiloModerno.Rellenar(e.Graphics, new RectangleF(0.5f, 0.5f, Width - 1.5f, Height - 1.5f), EstiloModerno.S(10), Relleno, Borde);
        }
    }
}
