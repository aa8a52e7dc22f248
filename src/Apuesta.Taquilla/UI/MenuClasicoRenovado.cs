/*
 * Paints the menu in the refreshed look. The top MenuStrip is a flat navy bar with no border, and
 * dropdowns are white with a thin outline and no image margin. Bar items are styled by their Tag:
 * "dorado" gives a gold pill, "borde" an outlined navy box, and any other Tag a lighter box only
 * when highlighted. ColoresMenuRenovado supplies the colours for the parts the base renderer still
 * draws, such as checks and item borders.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Apuesta.Taquilla.UI
{
    /// <summary>Renderizador del menú clásico renovado: sin los bordes viejos de Windows.</summary>
    internal sealed class MenuClasicoRenovado : ToolStripProfessionalRenderer
    {
        /// <summary>
        /// RoundedEdges off keeps the toolstrip corners square.
        /// </summary>
        public MenuClasicoRenovado() : base(new ColoresMenuRenovado()) => RoundedEdges = false;

        /// <summary>
        /// An item is on the bar only when its owner is a MenuStrip; dropdown items and null items
        /// are not.
        /// </summary>
        private static bool EnBarra(ToolStripItem item) => item?.Owner is MenuStrip;

        protected override void OnRenderToolStripBackground(ToolStripRenderEventArgs e)
        {
            if (e.ToolStrip is MenuStrip)
                using (var pincel = new SolidBrush(PaletaRenovada.Marino))
                    e.Graphics.FillRectangle(pincel, new Rectangle(Point.Empty, e.ToolStrip.Size));
            else
                e.Graphics.Clear(Color.White);
        }

        protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
        {
            // The bar has no border. Dropdowns get a one-pixel outline sized Width-1 by Height-1,
            // so its right and bottom edges fall inside the strip.
            if (e.ToolStrip is MenuStrip) return;
            using (var lapiz = new Pen(PaletaRenovada.Borde))
                e.Graphics.DrawRectangle(lapiz, new Rectangle(0, 0, e.ToolStrip.Width - 1, e.ToolStrip.Height - 1));
        }

        /// <summary>
        /// Left empty so the icon and check column gets no paint beyond the white background.
        /// </summary>
        protected override void OnRenderImageMargin(ToolStripRenderEventArgs e) {}

        protected override void OnRenderMenuItemBackground(ToolStripItemRenderEventArgs e)
        {
            var item = e.Item;
            EstiloModerno.Suave(e.Graphics);
            if (EnBarra(item))
            {
                var r = new RectangleF(1, EstiloModerno.S(1), item.Width - 2, item.Height - EstiloModerno.S(2));
                string rol = item.Tag as string;
                bool resaltado = item.Selected || item.Pressed;
                // A gold item's corner radius is half its height, which makes it a pill; hovering
                // or pressing lightens it.
                if (rol == "dorado")
                    EstiloModerno.Rellenar(e.Graphics, r, r.Height / 2f, resaltado ? PaletaRenovada.DoradoClaro : PaletaRenovada.Dorado, null);
                else if (rol == "borde")
                    EstiloModerno.Rellenar(e.Graphics, r, EstiloModerno.S(6), resaltado ? PaletaRenovada.MarinoClaro : PaletaRenovada.Marino, PaletaRenovada.BordeBarra);
                else if (resaltado)
                    EstiloModerno.Rellenar(e.Graphics, r, EstiloModerno.S(6), PaletaRenovada.MarinoClaro, null);
                return;
            }
            // In dropdowns only a selected, enabled item gets a background, drawn as an inset
            // rounded row.
            if (!item.Selected || !item.Enabled) return;
            var fila = new RectangleF(EstiloModerno.S(4), 1, item.Width - EstiloModerno.S(8), item.Height - 2);
            EstiloModerno.Rellenar(e.Graphics, fila, EstiloModerno.S(6), PaletaRenovada.Suave, null);
        }

        protected override void OnRenderItemText(ToolStripItemTextRenderEventArgs e)
        {
            // On the bar the text is dark on gold items and white on all others.
            if (EnBarra(e.Item))
                e.TextColor = e.Item.Tag as string == "dorado" ? PaletaRenovada.TextoDorado : Color.White;
            else
            {
                // El texto alineado a la derecha y los atajos de teclado se pintan como secundarios.
                bool derecha = e.TextFormat.HasFlag(TextFormatFlags.Right)
                    || (e.Item is ToolStripMenuItem mi && e.Text == mi.ShortcutKeyDisplayString);
                // Disabled text is the same light grey whatever its alignment.
                e.TextColor = !e.Item.Enabled ? Color.FromArgb(160, 170, 182) : derecha ? PaletaRenovada.Gris : PaletaRenovada.Texto;
            }
            base.OnRenderItemText(e);
        }

        protected override void OnRenderArrow(ToolStripArrowRenderEventArgs e)
        {
            // En la barra la flecha va en blanco; en los desplegables, en gris.
            e.ArrowColor = EnBarra(e.Item) ? Color.White : PaletaRenovada.Gris;
            base.OnRenderArrow(e);
        }

        protected override void OnRenderSeparator(ToolStripSeparatorRenderEventArgs e)
        {
            // One line across the middle of the item's height, inset EstiloModerno.S(10) at each
            // end.
            int mitad = e.Item.Height / 2;
            using (var lapiz = new Pen(PaletaRenovada.Borde))
                e.Graphics.DrawLine(lapiz, EstiloModerno.S(10), mitad, e.Item.Width - EstiloModerno.S(10), mitad);
        }
    }

    internal sealed class ColoresMenuRenovado : ProfessionalColorTable
    {
        public override Color ToolStripDropDownBackground => Color.White;
        public override Color ImageMarginGradientBegin => Color.White;
        public override Color ImageMarginGradientMiddle => Color.White;
        public override Color ImageMarginGradientEnd => Color.White;
        public override Color MenuBorder => PaletaRenovada.Borde;
        public override Color MenuItemBorder => PaletaRenovada.Suave;
        public override Color MenuItemSelected => PaletaRenovada.Suave;
        public override Color CheckBackground => PaletaRenovada.Suave;
        public override Color CheckSelectedBackground => PaletaRenovada.Borde;
        public override Color CheckPressedBackground => PaletaRenovada.Borde;
        public override Color ButtonSelectedBorder => PaletaRenovada.Marino;
        public override Color SeparatorDark => PaletaRenovada.Borde;
        public override Color SeparatorLight => Color.White;
    }
}
