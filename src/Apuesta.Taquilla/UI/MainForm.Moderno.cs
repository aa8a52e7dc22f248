/*
 * Runs the modern layout of the sales screen: a grid of animal figures the clerk toggles or
 * searches, and an owner-drawn card for the current ticket. Picks live in _elegidasM in click
 * order. ElegirFiguraM toggles them and ActualizarElegidasM pushes them to the grid, labels and
 * figure card. AgregarElegidasM checks draws and amount, hands each chosen number to
 * AgregarNumero, then clears the picks. RefrescarGrillaM rebuilds the grid from the search and
 * drops picks no longer shown. CrearTicketM must run first: it moves lvJugadas into the ticket
 * card, and AcomodarTicketM computes the rectangles that PintarTicketM and DibujarJugadaM paint
 * into.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Apuesta.Contracts;
using Apuesta.Taquilla.Domain;

namespace Apuesta.Taquilla.UI
{
    public partial class MainForm
    {
        /// <summary>
        /// Sizes the grid to the height it needs at the panel's width. If that height overflows the
        /// panel and the vertical scrollbar is not showing yet, it assumes the scrollbar will
        /// appear and measures again at the narrower width. Example: needed height 900 in a
        /// 500-high panel with no scrollbar means the width drops by VerticalScrollBarWidth and the
        /// height is recomputed for that width.
        /// </summary>
        private void AcomodarGrillaM()
        {
            // Nothing can be measured before the panel exists or while it has no width.
            if (pnlGrillaM == null || pnlGrillaM.Width <= 0) return;
            int ancho = pnlGrillaM.ClientSize.Width;
            int alto = grillaM.AltoNecesario(ancho);
            if (alto > pnlGrillaM.ClientSize.Height && !pnlGrillaM.VerticalScroll.Visible)
            {
                ancho = pnlGrillaM.Width - SystemInformation.VerticalScrollBarWidth;
                alto = grillaM.AltoNecesario(ancho);
            }
            // An empty grid is stretched to at least the visible height so it does not collapse to
            // nothing.
            if (grillaM.Figuras.Count == 0) alto = Math.Max(alto, pnlGrillaM.ClientSize.Height);
            var nuevo = new Size(Math.Max(EstiloModerno.S(10), ancho), alto);
            // The size is assigned only when it really changes.
            if (grillaM.Size != nuevo) grillaM.Size = nuevo;
        }

        // =================== Animalitos (búsqueda y elección) ===================
        private Image ImagenFiguraM(FiguraBuscable f)
        {
            var fuente = f.EsComodin ? ImageStore.Comodin(f.Numero) : ImageStore.Figura(f.Numero, f.TipoImagen);
            // The first argument joins a prefix, the image type slug and the number, so a wildcard
            // and a figure with the same number, or one number under two image types, give
            // different strings.
            return ImageStore.Miniatura((f.EsComodin ? "com-" : "fig-") + (f.TipoImagen?.Slug ?? "") + "-" + f.Numero, fuente, EstiloModerno.S(40));
        }

        private void ElegirFiguraM(FiguraBuscable f)
        {
            // Clicks are ignored while a sale is in progress.
            if (_vendiendo || f == null) return;
            // Remove returns false when the number is absent, so the first click adds it and a
            // second click removes it. The list keeps click order, which MostrarElegidasM relies
            // on to find the last pick.
            if (!_elegidasM.Remove(f.Numero)) _elegidasM.Add(f.Numero);
            // Focus is read before the search box is cleared. If the clerk was typing a search,
            // focus stays there so they can keep searching. Otherwise it moves to the amount when
            // picks and draws are both ready, or back to the number box.
            bool escribiendoBusqueda = txtBuscarFiguraM.Focused;
            if (txtBuscarFiguraM.TextLength > 0) txtBuscarFiguraM.Clear();
            ActualizarElegidasM();
            if (escribiendoBusqueda) return;
            if (_elegidasM.Count > 0 && lstSeleccionados.Items.Count > 0)
            {
                txtMonto.Focus();
                txtMonto.SelectAll();
            }
            else txtNumero.Focus();
        }

        /// <summary>Elegidos a jugar: lo destacado de la grilla más lo que haya escrito.</summary>
        private List<string> NumerosElegidosM()
        {
            // Example: picks {"05"} with "5" typed gives ["05"], because "0"+"5" already matches.
            // With "12" typed it gives ["05","12"]. Multi-play entries typed in the box are never
            // added here.
            var res = new List<string>(_elegidasM);
            string escrito = txtNumero.Text.Trim();
            if (escrito.Length > 0 && !EsJugadaMultiple(escrito) && !res.Any(n => n == escrito || n == "0" + escrito)) res.Add(escrito);
            return res;
        }

        /// <summary>
        /// Does nothing until the modern layout is ready.
        /// </summary>
        private void ActualizarElegidasM()
        {
            if (!ModernoListo) return;
            // The grid gets its own copy, so later changes to _elegidasM reach it only through
            // this method.
            grillaM.Elegidas = new HashSet<string>(_elegidasM);
            grillaM.Invalidate();
            // The link text is singular for one pick and plural otherwise, and the link is hidden
            // when there are no picks.
            lnkQuitarElegidasM.Text = _elegidasM.Count == 1 ? "Quitar 1 elegido" : "Quitar " + _elegidasM.Count + " elegidos";
            lnkQuitarElegidasM.Visible = _elegidasM.Count > 0;
            AcomodarFigurasM();
            ActualizarFigura();
            // Runs after ActualizarFigura, so with picks and an empty number box its image and
            // labels are the ones written last.
            MostrarElegidasM();
            ActualizarBotonAgregarM();
        }

        /// <summary>Imagen y resumen de la elección en la tarjeta de figuras (último elegido).</summary>
        private void MostrarElegidasM()
        {
            // A typed number takes priority: the card is left to whatever shows that number.
            if (!ModernoListo || _elegidasM.Count == 0 || txtNumero.TextLength > 0) return;
            // Each pick is mapped to its figure in the grid, keeping pick order. Picks not found
            // in the grid are dropped.
            var elegidos = _elegidasM
                .Select(n => grillaM.Figuras.FirstOrDefault(f => f.Numero == n))
                .Where(f => f != null).ToList();
            if (elegidos.Count == 0) return;
            var ultima = elegidos[elegidos.Count - 1];
            picFigura.Image = ultima.EsComodin ? ImageStore.Comodin(ultima.Numero) : ImageStore.Figura(ultima.Numero, ultima.TipoImagen);
            lblNumeroFigura.ForeColor = EstiloModerno.ColorTexto;
            // One pick shows its number and name. Several show the count and all names. Example:
            // two picks give "2" and "2 animalitos: A, B".
            lblNumeroFigura.Text = elegidos.Count == 1 ? ultima.Numero : elegidos.Count.ToString(CultureInfo.CurrentCulture);
            lblNombreFigura.Text = elegidos.Count == 1 ? ultima.Nombre : elegidos.Count + " animalitos: " + string.Join(", ", elegidos.Select(f => f.Nombre));
            lblCupo.Text = string.Empty;
        }

        /// <summary>Considera los elegidos como listos para agregar: los añade y vacía la selección.</summary>
        private bool AgregarElegidasM()
        {
            // Returns false only when there is nothing to add, so the caller can treat the key
            // some other way. Every other path returns true, including when a warning stops the
            // add.
            if (!ModernoListo || _elegidasM.Count == 0) return false;
            var sorteos = SorteosSeleccionados();
            if (sorteos.Count == 0) { Ui.Aviso(this, "Debe seleccionar al menos un sorteo.", "Atención"); return true; }
            decimal monto;
            if (!Catalogo.TryParseMonto(txtMonto.Text, out monto)) { Ui.Aviso(this, "Ingrese un monto de apuesta válido.", "Atención"); txtMonto.Focus(); return true; }
            // Amounts with decimals are refused when the currency does not allow them.
            if (Catalogo.TieneDecimalesNoPermitidos(monto, _divisa))
            { Ui.Aviso(this, "En bolívares (Bs) el monto debe ser un número entero, sin decimales.", "Atención"); txtMonto.Focus(); return true; }
            // Adds every chosen number for all selected draws and adds up the added count and the
            // warnings from each call.
            var r = new ResultadoAgregar();
            foreach (var num in NumerosElegidosM())
            {
                var parcial = AgregarNumero(num, monto, sorteos);
                r.Agregadas += parcial.Agregadas;
                r.Avisos.AddRange(parcial.Avisos);
            }
            // If nothing was added and nothing was adjusted, one generic warning is shown.
            // Adjustment warnings are shown once each. A fully successful add shows no dialog.
            if (r.Agregadas == 0 && r.Avisos.Count == 0)
                Ui.Aviso(this, "Los animalitos elegidos no son válidos para los sorteos seleccionados.", "Atención");
            else if (r.Avisos.Count > 0)
                Ui.Aviso(this, string.Join("\n", r.Avisos.Distinct()), "Monto ajustado");
            // Once validation passes, the picks are cleared even if no bet was accepted.
            _elegidasM.Clear();
            RefrescarJugadas();
            LimpiarEntrada();
            ActualizarElegidasM();
            txtNumero.Focus();
            return true;
        }

        /// <summary>
        /// Returns false when the grid has no figures, so the caller can use the key for something
        /// else.
        /// </summary>
        private bool EnfocarBusquedaFiguraM()
        {
            if (!ModernoListo || !_hayFigurasM) return false;
            txtBuscarFiguraM.Focus();
            txtBuscarFiguraM.SelectAll();
            return true;
        }

        /// <summary>
        /// Clears the first search box that has focus and text, and returns true only then.
        /// Clearing the figure search sends focus to the number box, while the draw search box
        /// keeps focus.
        /// </summary>
        private bool LimpiarBusquedaM()
        {
            if (!ModernoListo) return false;
            foreach (var caja in new[] { txtBuscarFiguraM, txtBuscarSorteoM })
                if (caja.Focused && caja.TextLength > 0)
                {
                    caja.Clear();
                    if (caja == txtBuscarFiguraM) txtNumero.Focus();
                    return true;
                }
            return false;
        }

        /// <summary>Rellena la grilla de figuras; las coincidencias de la búsqueda van primero.</summary>
        private void RefrescarGrillaM()
        {
            if (!ModernoListo || grillaM == null) return;
            var opciones = OpcionesBusqueda();
            string texto = txtBuscarFiguraM.Text.Trim();
            // With no search text there are no matches, and the grid shows the options in their
            // own order.
            var resultados = texto.Length > 0 ? BusquedaFiguras.Filtrar(opciones, texto) : new List<FiguraBuscable>();
            if (resultados.Count > 0)
            {
                // Matches come first in the order Filtrar returns them, followed by the remaining
                // options in their own order, each figure once. Example: options A,B,C,D with
                // matches C,A give C,A,B,D.
                var dentro = new HashSet<FiguraBuscable>(resultados);
                grillaM.Poner(resultados.Concat(opciones.Where(f => !dentro.Contains(f))).ToList());
            }
            else grillaM.Poner(opciones);
            // Picks whose number is no longer in the grid are removed. If any went,
            // ActualizarElegidasM is queued with BeginInvoke to run after the current message,
            // which needs a window handle.
            int antesQuitar = _elegidasM.Count;
            _elegidasM.RemoveAll(n => !grillaM.Figuras.Any(f => f.Numero == n));
            if (_elegidasM.Count != antesQuitar && IsHandleCreated) BeginInvoke(new Action(ActualizarElegidasM));
            // With search text and figures, matches are highlighted. The label lists up to three
            // names, adds "..." beyond that, and turns red when nothing matched.
            if (texto.Length > 0 && grillaM.Figuras.Count > 0)
            {
                grillaM.Coincidencias = new HashSet<string>(resultados.Select(f => f.Numero));
                lblCoincidenciasM.ForeColor = resultados.Count == 0 ? EstiloModerno.Rojo : EstiloModerno.Morado;
                lblCoincidenciasM.Text = resultados.Count == 0 ? "Sin coincidencias"
                    : "Coincidencias: " + string.Join(", ", resultados.Take(3).Select(f => f.Nombre)) + (resultados.Count > 3 ? "..." : string.Empty);
            }
            else
            {
                grillaM.Coincidencias = null;
                lblCoincidenciasM.Text = string.Empty;
            }
            grillaM.Actual = txtNumero.Text.Trim();
            // The guidance message appears only when the grid is empty, and its text depends on
            // whether the draws' tab takes triples.
            grillaM.Mensaje = grillaM.Figuras.Count > 0 ? null
                : (PestanaConTriples() ? "Triples y Terminales: escriba 3 cifras para el triple o 2 para el terminal. Use * como comodín (10* = del 100 al 109) y F6 para la Permuta."
                    : "Los sorteos elegidos no tienen animalitos: escriba el número.");
            bool hay = grillaM.Figuras.Count > 0;
            // _hayFigurasM is what EnfocarBusquedaFiguraM checks before focusing the search.
            _hayFigurasM = hay;
            campoBuscarFiguraM.Visible = hay;
            string titulo = hay ? "Elegir animalito" : "Cómo jugar";
            // The figure card is re-laid out only when its title actually changes.
            if (tarFigurasM.Titulo != titulo)
            {
                tarFigurasM.Titulo = titulo;
                AcomodarFigurasM();
            }
            AcomodarGrillaM();
            grillaM.Invalidate();
            tarFigurasM.Invalidate();
        }

        // =================== Ticket en curso (columna derecha) ===================
        private void CrearTicketM()
        {
            // La lista y los totales son los del diseño: aquí solo
            // cambian su dibujo y el arreglo en que se muestran las mismas columnas.
            tarTicketM.Controls.Add(lvJugadas);
            // lvJugadas is owner drawn. DrawItem does nothing, so every row is painted by
            // DibujarJugadaM on its subitem.
            lvJugadas.Dock = DockStyle.None;
            lvJugadas.OwnerDraw = true;
            lvJugadas.HeaderStyle = ColumnHeaderStyle.None;
            lvJugadas.GridLines = false;
            lvJugadas.BorderStyle = BorderStyle.None;
            lvJugadas.BackColor = Color.White;
            lvJugadas.ForeColor = EstiloModerno.ColorTexto;
            lvJugadas.Font = EstiloModerno.F(10f);
            // The 1-pixel-wide images only fix the row height, capped at 250.
            lvJugadas.SmallImageList = new ImageList { ImageSize = new Size(1, Math.Min(250, EstiloModerno.S(50))) };
            lvJugadas.DrawColumnHeader += (o, a) => a.DrawDefault = true;
            lvJugadas.DrawItem += (o, a) => { };
            lvJugadas.DrawSubItem += DibujarJugadaM;
            lvJugadas.MouseUp += JugadasMouseUpM;
            // Resizing re-fits the columns so column 0 keeps spanning the list.
            lvJugadas.Resize += (o, a) => AjustarColumnasM();
            EstiloModerno.DobleBuffer(lvJugadas);

            btnEditarM = new BotonModerno { Estilo = EstiloBoton.Contorno, Icono = "editar", Text = "Editar", TamanoLetra = 9.75f };
            btnQuitarM = new BotonModerno { Estilo = EstiloBoton.Contorno, Icono = "quitar", Text = "Quitar", TamanoLetra = 9.75f };
            btnLimpiarM = new BotonModerno { Estilo = EstiloBoton.Contorno, Icono = "limpiar", Text = "Limpiar", TamanoLetra = 9.75f };
            btnImprimirM = new BotonModerno { Estilo = EstiloBoton.Dorado, Icono = "impresora", Text = "Imprimir ticket", Tecla = "F12", TamanoLetra = 12.75f };
            // Each button forwards to the existing handler, so the modern buttons behave like the
            // ones they replace.
            btnEditarM.Click += (o, a) => Editar_Click(o, a);
            btnQuitarM.Click += (o, a) => Quitar_Click(o, a);
            btnLimpiarM.Click += (o, a) => Limpiar_Click(o, a);
            btnImprimirM.Click += (o, a) => Imprimir_Click(o, a);
            Ui.TooltipSimple(btnEditarM, "Cambiar monto", "Cambia el monto de las jugadas seleccionadas en la lista");
            Ui.TooltipSimple(btnQuitarM, "Quitar (Supr)", "Quita de la lista las jugadas seleccionadas");
            Ui.TooltipSimple(btnLimpiarM, "Borrar todo (F2)", "Limpia la lista de jugadas");
            Ui.TooltipSimple(btnImprimirM, "Vender e imprimir (F12)", "Envía el ticket al servidor y lo imprime");
            tarTicketM.Controls.AddRange(new Control[] { btnEditarM, btnQuitarM, btnLimpiarM, btnImprimirM });
            tarTicketM.Paint += PintarTicketM;
            tarTicketM.Resize += (o, a) => AcomodarTicketM();
            // PintarTicketM draws these labels' text itself, so any change to them must repaint
            // the card.
            foreach (var l in new[] { lblTotal, lblJugadas }) l.TextChanged += (o, a) => tarTicketM.Invalidate();
        }

        /// <summary>
        /// Lays out the card from the bottom up: print button, a row of three buttons, the total
        /// box, the two count boxes, and then the list filling the space from S(78) down.
        /// </summary>
        private void AcomodarTicketM()
        {
            int w = tarTicketM.Width;
            int h = tarTicketM.Height;
            int margen = EstiloModerno.S(14);
            int sep = EstiloModerno.S(8);
            // A card with no size is skipped, and the stored rectangles keep their last values.
            if (w <= 0 || h <= 0) return;
            int yPag = h - margen - EstiloModerno.S(50);
            btnImprimirM.SetBounds(margen, yPag, w - 2 * margen, EstiloModerno.S(50));
            int altoB = EstiloModerno.S(40);
            int yB = yPag - sep - altoB;
            // Each of the first two buttons gets a third of the row. Limpiar takes what is left,
            // which absorbs the rounding. Example: 256 usable pixels give 85, 85 and 86.
            int ancho = (w - 2 * margen - 2 * sep) / 3;
            btnEditarM.SetBounds(margen, yB, ancho, altoB);
            btnQuitarM.SetBounds(margen + ancho + sep, yB, ancho, altoB);
            btnLimpiarM.SetBounds(margen + 2 * (ancho + sep), yB, w - 2 * margen - 2 * (ancho + sep), altoB);
            _rectTotalM = new Rectangle(margen, yB - EstiloModerno.S(10) - EstiloModerno.S(58), w - 2 * margen, EstiloModerno.S(58));
            int yDatos = _rectTotalM.Y - sep - EstiloModerno.S(50);
            int cajaJug = (w - 2 * margen - sep) / 2;
            _rectJugadasM = new Rectangle(margen, yDatos, cajaJug, EstiloModerno.S(50));
            _rectSorteosM = new Rectangle(margen + cajaJug + sep, yDatos, w - 2 * margen - cajaJug - sep, EstiloModerno.S(50));
            int yLista = EstiloModerno.S(78);
            // The list never gets shorter than S(20), even when the card is very small.
            lvJugadas.SetBounds(EstiloModerno.S(8), yLista, w - EstiloModerno.S(16), Math.Max(EstiloModerno.S(20), yDatos - EstiloModerno.S(10) - yLista));
            AjustarColumnasM();
            tarTicketM.Invalidate();
        }

        /// <summary>
        /// The first column spans the client width less one pixel, and the other two are hidden.
        /// The row card draws number, description and amount inside column 0. The method waits
        /// until the three columns exist.
        /// </summary>
        private void AjustarColumnasM()
        {
            if (lvJugadas.Columns.Count < 3) return;
            int usar = Math.Max(10, lvJugadas.ClientSize.Width - 1);
            if (colNumero.Width != usar) colNumero.Width = usar;
            if (colSorteo.Width != 0) colSorteo.Width = 0;
            if (colMonto.Width != 0) colMonto.Width = 0;
        }

        /// <summary>Tras rehacer la lista de jugadas: ajusta la columna y repinta la tarjeta del ticket.</summary>
        private void ModernoJugadas()
        {
            if (!ModernoListo) return;
            // New rows can bring or remove the scrollbar, and the "Sorteos" box is counted on paint.
            AjustarColumnasM();
            tarTicketM.Invalidate();
        }

        /// <summary>Título, fecha, línea punteada, cajas de conteo y total a pagar del ticket.</summary>
        private void PintarTicketM(object sender, PaintEventArgs e)
        {
            var gT = e.Graphics;
            EstiloModerno.Suave(gT);
            int w = tarTicketM.Width;
            int margen = EstiloModerno.S(16);
            int anchoT = Math.Max(10, w - 2 * margen);
            EstiloModerno.Texto(gT, "Ticket en curso", EstiloModerno.F(12f, FontStyle.Bold), new Rectangle(margen, EstiloModerno.S(12), anchoT, EstiloModerno.S(26)), EstiloModerno.ColorTexto);
            // The footer is the date label plus the currency code when a currency is set.
            string pie = (lblFecha.Text ?? string.Empty).Trim() + (_divisa != null ? "  ·  " + _divisa.Codigo : string.Empty);
            EstiloModerno.Texto(gT, pie, EstiloModerno.F(8.25f), new Rectangle(margen, EstiloModerno.S(38), anchoT, EstiloModerno.S(20)), EstiloModerno.Gris);
            using (var pluma = new Pen(EstiloModerno.Borde, 1.2f) { DashStyle = DashStyle.Dash })
                gT.DrawLine(pluma, margen, EstiloModerno.S(68), w - margen, EstiloModerno.S(68));
            // The boxes are drawn only after AcomodarTicketM has given the rectangles a size.
            if (_rectJugadasM.Width > 0)
            {
                CajaDatoM(gT, _rectJugadasM, "Jugadas", lblJugadas.Text);
                // The draw count is the number of distinct SorteoId values among the bets.
                CajaDatoM(gT, _rectSorteosM, "Sorteos", _jugadas.Select(j => j.SorteoId).Distinct().Count().ToString(CultureInfo.CurrentCulture));
            }
            if (_rectTotalM.Width > 0 && _rectTotalM.Height > 0)
            {
                // The label sits in the left half and the amount is right-aligned in the right two
                // thirds, so the two areas overlap in the middle.
                using (var redondo = EstiloModerno.Redondeado(_rectTotalM, EstiloModerno.S(12)))
                using (var brocha = new LinearGradientBrush(_rectTotalM, EstiloModerno.MoradoOscuro, EstiloModerno.Morado, LinearGradientMode.Horizontal))
                    gT.FillPath(brocha, redondo);
                int desc = EstiloModerno.S(14);
                EstiloModerno.Texto(gT, "TOTAL A PAGAR", EstiloModerno.F(8.25f, FontStyle.Bold), new Rectangle(_rectTotalM.X + desc, _rectTotalM.Y, _rectTotalM.Width / 2, _rectTotalM.Height), EstiloModerno.Lila);
                EstiloModerno.Texto(gT, lblTotal.Text, EstiloModerno.F(18f, FontStyle.Bold), new Rectangle(_rectTotalM.X + _rectTotalM.Width / 3, _rectTotalM.Y, _rectTotalM.Width * 2 / 3 - desc, _rectTotalM.Height), EstiloModerno.Oro, TextFormatFlags.Right);
            }
        }

        /// <summary>
        /// Draws a rounded box with a small grey title at the top and a large value below it.
        /// </summary>
        private static void CajaDatoM(Graphics g, Rectangle r, string titulo, string valor)
        {
            EstiloModerno.Rellenar(g, r, EstiloModerno.S(10), EstiloModerno.FondoCampo);
            int desc = EstiloModerno.S(12);
            EstiloModerno.Texto(g, titulo, EstiloModerno.F(8.25f, FontStyle.Bold), new Rectangle(r.X + desc, r.Y + EstiloModerno.S(4), r.Width - 2 * desc, EstiloModerno.S(18)), EstiloModerno.Gris);
            EstiloModerno.Texto(g, valor, EstiloModerno.F(14f, FontStyle.Bold), new Rectangle(r.X + desc, r.Y + EstiloModerno.S(20), r.Width - 2 * desc, r.Height - EstiloModerno.S(22)), EstiloModerno.ColorTexto);
        }

        /// <summary>Cada jugada como tarjeta: número, descripción y monto; la X borra sola esa fila.</summary>
        private void DibujarJugadaM(object sender, DrawListViewSubItemEventArgs e)
        {
            // Only column 0 is painted, since the other columns have zero width.
            if (e.ColumnIndex != 0) return;
            var j = e.Item.Tag as JugadaVenta;
            var r = e.Bounds;
            var g = e.Graphics;
            // The background is filled before the null check, so a row without a bet still gets
            // cleared.
            using (var fondo = new SolidBrush(EstiloModerno.Superficie)) g.FillRectangle(fondo, r);
            if (j == null || _cat == null) return;
            EstiloModerno.Suave(g);
            var area = new RectangleF(r.X + 2, r.Y + 2, r.Width - 4, r.Height - 4);
            // Selected rows are highlighted. Odd rows get a stripe, which turns green when _dolarM
            // is true.
            if (e.Item.Selected) EstiloModerno.Rellenar(g, area, EstiloModerno.S(9), EstiloModerno.MoradoSuave, EstiloModerno.MoradoClaro);
            else if (e.ItemIndex % 2 == 1) EstiloModerno.Rellenar(g, area, EstiloModerno.S(9), _dolarM == true ? Color.FromArgb(196, 231, 206) : EstiloModerno.FondoCampo);

            int tam = Math.Min(EstiloModerno.S(38), r.Height - EstiloModerno.S(8));
            var caja = new Rectangle(r.X + EstiloModerno.S(8), r.Y + (r.Height - tam) / 2, tam, tam);
            var tipo = _cat.TipoNumeracion(j.Juego);
            bool comodin = ReglasNumero.EsLetra(j.Numero);
            // An image is shown for a wildcard letter, or for a type that shows figures and is not
            // a triple. Anything else shows the number as text, in a smaller font for more than
            // two digits.
            bool conFigura = comodin || (tipo != null && tipo.MuestraFigura && !tipo.EsTriple);
            if (conFigura)
            {
                var imgFig = comodin ? ImageStore.Comodin(j.Numero) : ImageStore.Figura(j.Numero, tipo);
                EstiloModerno.Rellenar(g, caja, EstiloModerno.S(8), EstiloModerno.Crema);
                var mini = ImageStore.Miniatura((comodin ? "com-" : "fig-") + (tipo?.Slug ?? string.Empty) + "-" + j.Numero, imgFig, tam - 2);
                if (mini != null) g.DrawImage(mini, caja.X + 1, caja.Y + 1, tam - 2, tam - 2);
            }
            else
            {
                EstiloModerno.Rellenar(g, caja, EstiloModerno.S(8), EstiloModerno.MoradoSuave);
                EstiloModerno.Texto(g, j.Numero, EstiloModerno.F(j.Numero.Length > 2 ? 9.75f : 11.25f, FontStyle.Bold), caja, EstiloModerno.Morado, TextFormatFlags.HorizontalCenter);
            }
            string titulo = j.Numero;
            if (conFigura) titulo = j.Numero + " · " + _cat.NombreFigura(j.Juego, j.Numero);
            else if (tipo != null && tipo.EsTriple) titulo = (j.Numero.Length >= 3 ? "Triple " : "Terminal ") + j.Numero;

            int xTxt = caja.Right + EstiloModerno.S(10);
            int anchoX = EstiloModerno.S(28);
            string monto = _divisa != null ? Catalogo.Monto(j.Monto, _divisa) : Catalogo.Monto(j.Monto);
            var fMonto = EstiloModerno.F(10.5f, FontStyle.Bold);
            int anchoMonto = EstiloModerno.Ancho(monto, fMonto) + EstiloModerno.S(4);
            var config = _divisa != null ? _cat.Config(j.Juego.Id, _divisa.Id) : null;
            // An amount at or above the maximum for that game and currency is shown in orange, and
            // its description gains "· máximo".
            bool pasaMax = config != null && j.Monto >= config.MaxApuesta;
            // Laid out from the right: the S(28) close-icon strip, then the amount at its measured
            // width, with the text filling the rest.
            int xMonto = r.Right - anchoX - anchoMonto;
            EstiloModerno.Texto(g, monto, fMonto, new Rectangle(xMonto, r.Y, anchoMonto, r.Height), pasaMax ? EstiloModerno.Naranja : EstiloModerno.ColorTexto, TextFormatFlags.Right);
            int taX = EstiloModerno.S(13);
            EstiloModerno.Icono(g, "cerrar", new RectangleF(r.Right - anchoX + EstiloModerno.S(7), r.Y + (r.Height - taX) / 2f, taX, taX), Color.FromArgb(180, 170, 205), 2.4f);

            // The description width never drops below 10 pixels.
            int anchoDesc = Math.Max(10, xMonto - EstiloModerno.S(6) - xTxt);
            EstiloModerno.Texto(g, titulo, EstiloModerno.F(10f, FontStyle.Bold), new Rectangle(xTxt, r.Y + EstiloModerno.S(4), anchoDesc, r.Height / 2 - EstiloModerno.S(2)), EstiloModerno.ColorTexto);
            EstiloModerno.Texto(g, j.Descripcion + (pasaMax ? "  ·  máximo" : string.Empty), EstiloModerno.F(8.25f), new Rectangle(xTxt, r.Y + r.Height / 2, anchoDesc, r.Height / 2 - EstiloModerno.S(5)), pasaMax ? EstiloModerno.Naranja : EstiloModerno.Gris);
        }

        /// <summary>Clic en la X de una fila: borra esa jugada de la lista.</summary>
        private void JugadasMouseUpM(object sender, MouseEventArgs e)
        {
            // Only left clicks in the rightmost S(32) pixels count, slightly wider than the S(28)
            // strip where the X is drawn. Nothing happens during a sale.
            if (_vendiendo || e.Button != MouseButtons.Left) return;
            if (e.X < lvJugadas.ClientSize.Width - EstiloModerno.S(32)) return;
            var j = lvJugadas.GetItemAt(e.X, e.Y)?.Tag as JugadaVenta;
            if (j == null) return;
            // The bet is removed from _jugadas by object, and RefrescarJugadas then rebuilds the
            // list and totals.
            _jugadas.Remove(j);
            RefrescarJugadas();
            txtNumero.Focus();
        }
    }
}
