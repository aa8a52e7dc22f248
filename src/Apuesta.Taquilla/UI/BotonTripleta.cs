/*
 * Draws a gold rounded button with a star icon and two lines of text. It is lighter while the
 * pointer is over it and greyed when disabled. Entering, leaving and enabling all repaint it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Apuesta.Taquilla.UI
{
    /// <summary>Botón dorado del centro de la taquilla para vender una tripleta.</summary>
    internal sealed class BotonTripleta : Control
    {
        private bool _sobre;

        public BotonTripleta()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            // Not selectable and not a tab stop, so the button never receives focus from clicks or
            // the Tab key.
            SetStyle(ControlStyles.Selectable, false);
            TabStop = false;
            Cursor = Cursors.Hand;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            var g = e.Graphics;
            // Outside the rounded corners the parent's background shows, or PaletaRenovada.Fondo without a
            // parent.
            g.Clear(Parent?.BackColor ?? PaletaRenovada.Fondo);
            EstiloModerno.Suave(g);
            Color fondo = !Enabled ? Color.FromArgb(236, 226, 200) : (_sobre ? PaletaRenovada.DoradoClaro : PaletaRenovada.Dorado);
            Color tinta = Enabled ? PaletaRenovada.TextoDorado : Color.FromArgb(150, 138, 110);
            EstiloModerno.Rellenar(g, new RectangleF(0.5f, 0.5f, Width - 1.5f, Height - 1.5f), EstiloModerno.S(10), fondo, null);

            // The icon is at most EstiloModerno.S(26) square, shrinks on short buttons to Height
            // minus EstiloModerno.S(14), and is centred vertically.
            int tam = Math.Min(EstiloModerno.S(26), Height - EstiloModerno.S(14));
            var cuad = new RectangleF(EstiloModerno.S(14), (Height - tam) / 2f, tam, tam);
            EstiloModerno.Icono(g, "estrella", cuad, tinta, 2f);

            int desde = (int)cuad.Right + EstiloModerno.S(12);
            var f1 = EstiloModerno.F(12.5f, FontStyle.Bold);
            var f2 = EstiloModerno.F(8.25f, FontStyle.Bold);
            int h1 = TextRenderer.MeasureText(g, "TRIPLETA", f1, Size.Empty, TextFormatFlags.NoPadding).Height;
            // A sample with a tall letter and a descender gives the full line height of the small
            // font. Both lines are then centred as one block: y = (Height - h1 - h2) / 2.
            int h2 = TextRenderer.MeasureText(g, "Ag", f2, Size.Empty, TextFormatFlags.NoPadding).Height;
            int y = (Height - h1 - h2) / 2;
            const TextFormatFlags fmt = TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine | TextFormatFlags.NoPadding;
            // Both lines stop EstiloModerno.S(8) short of the right edge and end in an ellipsis
            // when too long.
            TextRenderer.DrawText(g, "TRIPLETA", f1, new Rectangle(desde, y, Width - desde - EstiloModerno.S(8), h1), tinta, fmt);
            TextRenderer.DrawText(g, "Vender una tripleta", f2, new Rectangle(desde, y + h1, Width - desde - EstiloModerno.S(8), h2), tinta, fmt);
        }

        protected override void OnMouseEnter(EventArgs e) { _sobre = true; Invalidate(); base.OnMouseEnter(e); }
        protected override void OnMouseLeave(EventArgs e) { _sobre = false; Invalidate(); base.OnMouseLeave(e); }
        protected override void OnEnabledChanged(EventArgs e) { Invalidate(); base.OnEnabledChanged(e); }
    }
}
