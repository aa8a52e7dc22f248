/*
 * Builds the animal panel: a search box, a match label, a link that clears the chosen figures, and
 * a scrolling grid. Typing refilters the grid and scrolls it back to the top. Enter chooses the
 * first match from BusquedaFiguras.Filtrar over the grid's figures, or with empty text moves to
 * the amount when animals are already chosen. Grid clicks go to ElegirFiguraM, and
 * AcomodarFigurasM repositions everything on resize.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Apuesta.Taquilla.Domain;

namespace Apuesta.Taquilla.UI
{
    public partial class MainForm
    {
        // ==============================================================
        // Panel de animales
        // ==============================================================
        private void CrearFigurasM()
        {
            txtBuscarFiguraM = new TextBox { Font = EstiloModerno.F(10F) };
            EstiloModerno.Marcador(txtBuscarFiguraM, "Buscar animal por nombre (F4)");
            campoBuscarFiguraM = new Campo { Icono = "buscar" };
            campoBuscarFiguraM.Alojar(txtBuscarFiguraM);
            txtBuscarFiguraM.TextChanged += delegate { RefrescarGrillaM(); pnlGrillaM.AutoScrollPosition = Point.Empty; };
            txtBuscarFiguraM.KeyDown += delegate(object o, KeyEventArgs a)
            {
                if (a.KeyCode != Keys.Return) return;
                // Marks Enter as handled, so the text box itself never processes the key.
                a.SuppressKeyPress = true;
                // Sin nada escrito: Enter pasa al monto para ir directo a agregar.
                if (txtBuscarFiguraM.Text.Trim().Length == 0) { if (_elegidasM.Count > 0) txtMonto.Focus(); return; }
                List<FiguraBuscable> r = BusquedaFiguras.Filtrar(grillaM.Figuras, txtBuscarFiguraM.Text);
                if (r.Count > 0) ElegirFiguraM(r[0]);
            };

            lblCoincidenciasM = new Label
            {
                AutoSize = false, Font = EstiloModerno.F(9F, FontStyle.Bold), ForeColor = EstiloModerno.Morado,
                BackColor = Color.White, TextAlign = ContentAlignment.MiddleLeft, AutoEllipsis = true
            };

            pnlGrillaM = new Panel { AutoScroll = true, BackColor = Color.White };
            // The grid sits at the origin of an autoscroll panel, which does the scrolling while
            // AcomodarGrillaM sizes the grid.
            grillaM = new GrillaFiguras { Imagen = ImagenFiguraM, Location = Point.Empty };
            grillaM.Elegida += ElegirFiguraM;
            pnlGrillaM.Controls.Add(grillaM);
            pnlGrillaM.Resize += delegate { AcomodarGrillaM(); };

            // Vaciar la selección múltiple (varios animalitos con el mismo monto).
            lnkQuitarElegidasM = new LinkLabel
            {
                Text = "Quitar selección", AutoSize = false, TextAlign = ContentAlignment.MiddleRight,
                Font = EstiloModerno.F(9F, FontStyle.Bold), BackColor = Color.White,
                LinkColor = EstiloModerno.OroOscuro, ActiveLinkColor = EstiloModerno.Morado,
                LinkBehavior = LinkBehavior.HoverUnderline, TabStop = false, Visible = false
            };
            // Clearing empties _elegidasM, then ActualizarElegidasM updates the display and focus
            // returns to the number box.
            lnkQuitarElegidasM.LinkClicked += delegate { _elegidasM.Clear(); ActualizarElegidasM(); txtNumero.Focus(); };

            Ui.TooltipSimple(pnlGrillaM, "Elegir animalitos",
                "Haga clic en uno o varios animalitos; el monto se aplica a todos. Otro clic lo quita.");

            tarFigurasM.Controls.AddRange(new Control[] { campoBuscarFiguraM, lblCoincidenciasM, lnkQuitarElegidasM, pnlGrillaM });
            tarFigurasM.Resize += delegate { AcomodarFigurasM(); };
        }

        private void AcomodarFigurasM()
        {
            int w = tarFigurasM.Width, h = tarFigurasM.Height, m = EstiloModerno.S(14);
            if (w <= 0 || h <= 0) return;
            // The search field is right-aligned, S(270) wide or half the card if that is smaller.
            int anchoCampo = Math.Min(EstiloModerno.S(270), w / 2);
            campoBuscarFiguraM.SetBounds(w - m - anchoCampo, EstiloModerno.S(9), anchoCampo, EstiloModerno.S(34));
            int derechaTitulo = m + EstiloModerno.S(4) + EstiloModerno.Ancho(tarFigurasM.Titulo, EstiloModerno.F(11.25F, FontStyle.Bold)) + EstiloModerno.S(16);
            // The match label starts past the measured title width. It ends at the search field
            // when figures are present, otherwise at the margin.
            int limite = _hayFigurasM ? campoBuscarFiguraM.Left - EstiloModerno.S(8) : w - m;
            int anchoQuitar = EstiloModerno.S(150);
            lnkQuitarElegidasM.SetBounds(limite - anchoQuitar, EstiloModerno.S(9), anchoQuitar, EstiloModerno.S(34));
            // The clear link is always placed, but only takes space from the match label while
            // animals are chosen.
            if (_elegidasM.Count > 0) limite -= anchoQuitar + EstiloModerno.S(6);
            lblCoincidenciasM.SetBounds(derechaTitulo, EstiloModerno.S(9), Math.Max(0, limite - derechaTitulo), EstiloModerno.S(34));
            pnlGrillaM.SetBounds(m, EstiloModerno.S(52), w - 2 * m, Math.Max(EstiloModerno.S(10), h - EstiloModerno.S(52) - m));
            AcomodarGrillaM();
        }
    }
}
