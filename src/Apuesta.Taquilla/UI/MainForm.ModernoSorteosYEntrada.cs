/*
 * Builds and lays out the modern panels of the sales form: the draw list on the left, the currency
 * and game-type selectors above the center, and the entry card with figure, number, amount, quick
 * amounts and the add button. The modern controls sit on top of older controls that still hold the
 * state. A draw click toggles the checked item in lstSorteos, the selectors move tabDivisas and
 * tabTipos while _actualizandoListas is raised, and RefrescarListaSorteosM rebuilds the modern
 * list from lstSorteos.Items. Each Crear method creates its controls and hooks Resize to its
 * Acomodar method, which places everything in scaled pixels through EstiloModerno.S. While
 * _vendiendo is set, the selection and quick-amount handlers do nothing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Apuesta.Taquilla.Domain;
using Apuesta.Taquilla.Infrastructure;

namespace Apuesta.Taquilla.UI
{
    public partial class MainForm
    {
        // ==============================================================
        // Panel de sorteos (izquierda)
        // ==============================================================
        private void CrearSorteosM()
        {
            txtBuscarSorteoM = new TextBox { Font = EstiloModerno.F(10F) };
            EstiloModerno.Marcador(txtBuscarSorteoM, "Buscar sorteo...");
            campoBuscarSorteoM = new Campo { Icono = "buscar" };
            campoBuscarSorteoM.Alojar(txtBuscarSorteoM);
            // The search text is trimmed and kept in _textoSorteo, where FiltroSorteoM reads it on
            // the RefrescarSorteos pass, so surrounding spaces never change the filter.
            txtBuscarSorteoM.TextChanged += delegate { _textoSorteo = txtBuscarSorteoM.Text.Trim(); RefrescarSorteos(); };

            // Orden de la lista (opción «Ordenar por cierre»):
            // Por sorteo agrupa por lotería; Hora de cierre ordena por la hora
            // de cierre.
            segFiltroM = new Segmentado { TamanoLetra = 8.25F, BackColor = Color.White };
            // Item order matters: index 0 is closing time and is preselected when OrdenarPorCierre
            // is set, which is why the handler below treats i == 0 as the closing-time order.
            segFiltroM.Poner(new[] { "Hora de cierre", "Por sorteo" }, LocalSettings.Actual.OrdenarPorCierre ? 0 : 1);
            segFiltroM.Elegido += delegate(int i)
            {
                // Aplica la opción del menú por su evento y recarga la lista.
                mnuOrdenCierre.Checked = (i == 0);
                // The menu item is checked first and its click handler is then invoked directly,
                // so the segmented control and the menu change the sort order through the same
                // path and stay in step.
                mnuOrdenCierre_Click(mnuOrdenCierre, EventArgs.Empty);
                // The segment is set again after the handler runs and repainted, then focus goes
                // back to the number box so the clerk can keep typing.
                segFiltroM.Seleccionado = i;
                segFiltroM.Invalidate();
                txtNumero.Focus();
            };
            Ui.TooltipSimple(segFiltroM, "Ordenar sorteos",
                "Hora de cierre: el que cierra primero, arriba. Por sorteo: agrupados por lotería.");

            // The check mark is read from _seleccionados by Id, not from the list item object, so
            // it follows the selection set.
            lstSorteosM = new ListaSorteosModerna
            {
                EstaMarcado = delegate(SorteoVenta s) { return _seleccionados.Contains(s.Id); },
                TextoDe = TextoSorteoM,
            };
            lstSorteosM.Alternar += AlternarSorteoM;

            lblSeleccionM = new Label
            {
                AutoSize = false, Font = EstiloModerno.F(9F), ForeColor = EstiloModerno.Gris,
                BackColor = Color.White, TextAlign = ContentAlignment.MiddleLeft
            };
            lnkLimpiarSeleccionM = new LinkLabel
            {
                Text = "Limpiar selección", AutoSize = false, TextAlign = ContentAlignment.MiddleRight,
                Font = EstiloModerno.F(9F), BackColor = Color.White,
                LinkColor = EstiloModerno.Gris, ActiveLinkColor = EstiloModerno.Morado,
                LinkBehavior = LinkBehavior.HoverUnderline, TabStop = false
            };
            lnkLimpiarSeleccionM.LinkClicked += delegate { LimpiarSeleccionM(); };

            tarSorteosM.Controls.AddRange(new Control[] { campoBuscarSorteoM, segFiltroM, lstSorteosM, lblSeleccionM, lnkLimpiarSeleccionM });
            tarSorteosM.Resize += delegate { AcomodarSorteosM(); };
            // The separator is placed S(3) above the selection label, so it moves with the label
            // on every layout.
            tarSorteosM.Paint += delegate(object o, PaintEventArgs e)
            {
                // Separador antes de la fila de selección.
                int y = lblSeleccionM.Top - EstiloModerno.S(3);
                using (Pen pl = new Pen(EstiloModerno.Borde))
                    e.Graphics.DrawLine(pl, EstiloModerno.S(1), y, tarSorteosM.Width - EstiloModerno.S(2), y);
            };
        }

        /// <summary>
        /// Stacks the controls from S(46) down: search field 36 high with a step of 44, then the
        /// segmented control 32 high with a step of 40, then the list down to the selection row,
        /// never shorter than S(20). The bottom row is split in half, with the link taking w - w /
        /// 2 so an odd width loses no pixel; at scale 1 with w = 301 the label gets 150 and the
        /// link 151.
        /// </summary>
        private void AcomodarSorteosM()
        {
            int m = EstiloModerno.S(14);
            int w = tarSorteosM.Width - 2 * m;
            int y = EstiloModerno.S(46);
            int selH = EstiloModerno.S(40);
            campoBuscarSorteoM.SetBounds(m, y, w, EstiloModerno.S(36));
            y += EstiloModerno.S(44);
            segFiltroM.SetBounds(m, y, w, EstiloModerno.S(32));
            y += EstiloModerno.S(40);
            lstSorteosM.SetBounds(EstiloModerno.S(6), y, tarSorteosM.Width - EstiloModerno.S(12), Math.Max(EstiloModerno.S(20), tarSorteosM.Height - y - selH - EstiloModerno.S(6)));
            lblSeleccionM.SetBounds(m, tarSorteosM.Height - selH, w / 2, selH - EstiloModerno.S(4));
            lnkLimpiarSeleccionM.SetBounds(m + w / 2, tarSorteosM.Height - selH, w - w / 2, selH - EstiloModerno.S(4));
            // Repaints so the separator follows the label's new position.
            tarSorteosM.Invalidate();
        }

        /// <summary>
        /// With closing-time order, draws of different lotteries are mixed, so every row shows the
        /// full Display. When grouped, the header already names the lottery, so a draw whose name
        /// equals its game's name shows only its time.
        /// </summary>
        private string TextoSorteoM(SorteoVenta s)
        {
            // Ordenado por cierre cada fila se identifica por su juego.
            if (LocalSettings.Actual.OrdenarPorCierre) return s.Display;
            return s.Nombre == s.Juego.Nombre ? s.HoraTexto : s.Display;
        }

        private bool FiltroSorteoM(SorteoVenta s)
        {
            // Outside modern mode nothing is filtered.
            if (!_moderno) return true;
            // A selected draw always passes, so a checked draw never vanishes while a search is
            // active.
            if (_seleccionados.Contains(s.Id)) return true;
            if (_textoSorteo.Length > 0)
            {
                // Both sides are reduced with BusquedaFiguras.Clave and compared as an ordinal
                // substring. If the search key comes out empty, nothing is filtered out.
                string t = BusquedaFiguras.Clave(_textoSorteo);
                if (t.Length > 0 && BusquedaFiguras.Clave(s.Display).IndexOf(t, StringComparison.Ordinal) < 0)
                    return false;
            }
            return true;
        }

        // Alterna la casilla de un sorteo (clic en la lista moderna); la casilla
        // real sigue mandando.
        private void AlternarSorteoM(SorteoVenta s)
        {
            // Ignored while a sale is in progress.
            if (_vendiendo) return;
            // The draw is looked up in the underlying list by Id rather than by reference. If it
            // is no longer there, nothing changes.
            List<SorteoVenta> lista = lstSorteos.Items.Cast<SorteoVenta>().ToList();
            int i = lista.FindIndex(x => x.Id == s.Id);
            if (i < 0) return;
            // The checked state of the underlying list is toggled, and the modern list is
            // repainted to show it.
            lstSorteos.SetItemChecked(i, !lstSorteos.GetItemChecked(i));
            lstSorteosM.Invalidate();
        }

        private void LimpiarSeleccionM()
        {
            // Every checked item is unchecked and _seleccionados is then cleared directly. The
            // refresh and refocus are posted with BeginInvoke, so they run after the link-click
            // event has finished.
            if (_vendiendo) return;
            for (int i = 0; i < lstSorteos.Items.Count; i++)
                if (lstSorteos.GetItemChecked(i)) lstSorteos.SetItemChecked(i, false);
            _seleccionados.Clear();
            BeginInvoke(new Action(delegate { RefrescarSorteos(); txtNumero.Focus(); }));
        }

        // Refresca la lista moderna: si los sorteos no cambiaron solo la
        // repinta; si cambiaron, conserva el desplazamiento.
        private void RefrescarListaSorteosM()
        {
            // Builds the row sequence from lstSorteos. When grouping, a header is inserted each
            // time Juego.Id differs from the previous draw. ultimo starts at int.MinValue, so the
            // first draw always gets one. Draws of one game must be adjacent: games 3, 3, 5 give
            // header, draw, draw, header, draw, while 3, 5, 3 give three headers.
            bool agrupar = !LocalSettings.Actual.OrdenarPorCierre;
            List<object> items = new List<object>();
            int ultimo = int.MinValue;
            foreach (SorteoVenta s in lstSorteos.Items.Cast<SorteoVenta>())
            {
                if (agrupar && s.Juego.Id != ultimo)
                {
                    items.Add(new EncabezadoSorteo { Nombre = s.Juego.Nombre });
                    ultimo = s.Juego.Id;
                }
                items.Add(s);
            }
            // Headers are new objects on every pass, so they are compared by name and draws by
            // reference. An equal sequence only repaints, which keeps the scroll position and
            // avoids rebuilding the list.
            bool igual = items.Count == lstSorteosM.Items.Count;
            for (int i = 0; igual && i < items.Count; i++)
            {
                object a = items[i], b = lstSorteosM.Items[i];
                igual = a is EncabezadoSorteo ? b is EncabezadoSorteo && ((EncabezadoSorteo)b).Nombre == ((EncabezadoSorteo)a).Nombre : a == b;
            }
            if (igual) { lstSorteosM.Invalidate(); return; }
            // The old top row is restored and clamped to the new length: top 40 with 12 rows gives
            // 11. The count check skips this when the list is empty.
            int top = lstSorteosM.TopIndex;
            lstSorteosM.BeginUpdate();
            lstSorteosM.Items.Clear();
            lstSorteosM.Items.AddRange(items.ToArray());
            if (lstSorteosM.Items.Count > 0)
                lstSorteosM.TopIndex = Math.Max(0, Math.Min(top, lstSorteosM.Items.Count - 1));
            lstSorteosM.EndUpdate();
        }

        /// <summary>Pone el diseño moderno al día con la divisa, la pestaña y los sorteos actuales.</summary>
        private void ModernoRefrescar()
        {
            if (!ModernoListo || _cat == null) return;
            // AcomodarCentroTopM reads _hayPestanasM to show or hide the types strip.
            _hayPestanasM = PonerSelectores(segDivisasM, segTiposM);
            _dolarM = _divisa == null ? (bool?)null : _divisa.Codigo == "USD";
            RefrescarListaSorteosM();
            int n = lstSeleccionados.Items.Count;
            lblSeleccionM.Text = n == 1 ? "1 seleccionado" : n + " seleccionados";
            RefrescarGrillaM();
            // Quick amounts follow the currency, and the entry row is laid out again because the
            // Permuta box may have appeared or gone.
            ActualizarRapidosM();
            AcomodarEntradaM();
            ActualizarInfoM();
            ActualizarBotonAgregarM();
            AcomodarCentroTopM();
            // The Tripleta button joins or leaves the header row when the catalogue changes.
            if (btnTripletaM.Visible != _cat.HayTripletas) AcomodarBarraM();
        }

        // ==============================================================
        // Selección de divisa y pestañas del centro
        // ==============================================================
        private void CrearCentroTopM()
        {
            segDivisasM = new Segmentado { BackColor = EstiloModerno.Fondo };
            // Each segment takes its currency's catalog color. Without a catalog, or for an index
            // outside the currency list, it falls back to Verde.
            segDivisasM.ColorDe = delegate(int i) { return _cat != null && i >= 0 && i < _cat.Divisas.Count ? Catalogo.ColorDivisa(_cat.Divisas[i]) : EstiloModerno.Verde; };
            segDivisasM.Elegido += ElegirDivisaM;

            segTiposM = new Segmentado { BackColor = EstiloModerno.Fondo };
            segTiposM.Elegido += ElegirPestanaM;

            lblAtajosM = new Label
            {
                Text = "F1 teclas rápidas  ·  F4 buscar animal  ·  F5 actualizar",
                AutoSize = false, TextAlign = ContentAlignment.MiddleRight,
                ForeColor = EstiloModerno.Gris, Font = EstiloModerno.F(8.25F), BackColor = EstiloModerno.Fondo,
                AutoEllipsis = true
            };

            pnlCentroTopM.Controls.AddRange(new Control[] { segDivisasM, segTiposM, lblAtajosM });
            pnlCentroTopM.Resize += delegate { AcomodarCentroTopM(); };
        }

        private void AcomodarCentroTopM()
        {
            // Returns until CrearCentroTopM has built the controls, since Resize can fire before
            // then.
            if (segDivisasM == null) return;
            int h = pnlCentroTopM.Height;
            int w = pnlCentroTopM.Width;
            segDivisasM.SetBounds(0, 0, segDivisasM.AnchoPreferido, h);
            int left = segDivisasM.Right + EstiloModerno.S(10);
            segTiposM.Visible = _hayPestanasM;
            if (_hayPestanasM)
            {
                // The types strip gets its preferred width, capped by the remaining space but
                // never below S(120), so on a narrow panel it can extend past the edge.
                segTiposM.SetBounds(left, 0, Math.Min(segTiposM.AnchoPreferido, Math.Max(EstiloModerno.S(120), w - left)), h);
                left = segTiposM.Right + EstiloModerno.S(10);
            }
            lblAtajosM.SetBounds(left, 0, Math.Max(0, w - left), h);
            // The shortcuts label takes what is left and is hidden when that is S(120) or less.
            lblAtajosM.Visible = w - left > EstiloModerno.S(120);
        }

        private void ElegirDivisaM(int i)
        {
            // Ignored while selling, without a catalog, for an index out of range, or when the
            // index equals _indiceDivisaActual.
            if (_vendiendo || _cat == null || i < 0 || i >= _cat.Divisas.Count || i == _indiceDivisaActual) return;
            // Declining the confirmation leaves the currency and the bet list untouched.
            if (_jugadas.Count > 0 && !Ui.Confirmar(this, "Al cambiar de moneda se borrará la lista de jugadas. ¿Desea continuar?", "Confirmación")) return;
            // The flag is raised only while the tab is synchronized and is reset in finally even
            // if that throws. CambiarDivisa then carries out the change.
            _actualizandoListas = true;
            try { if (i < tabDivisas.TabPages.Count) tabDivisas.SelectedIndex = i; }
            finally { _actualizandoListas = false; }
            CambiarDivisa(i);
            txtNumero.Focus();
        }

        private void ElegirPestanaM(int i) => ElegirPestana(segTiposM, i);

        /// <summary>Cambia a la pestaña elegida en un selector de tipos (moderno o renovado).</summary>
        private void ElegirPestana(Segmentado tipos, int i)
        {
            if (_vendiendo || i < 0 || i >= tipos.Items.Count) return;
            string tipo = tipos.Items[i];
            // Choosing the current type again does nothing.
            if (tipo == _pestana) return;
            // The tab is synchronized under the same flag as for currencies. _pestana is set
            // before RefrescarSorteos so the refresh sees the new type.
            _actualizandoListas = true;
            try { if (i < tabTipos.TabPages.Count) tabTipos.SelectedIndex = i; }
            finally { _actualizandoListas = false; }
            _pestana = tipo;
            RefrescarSorteos();
            txtNumero.Focus();
        }

        // ==============================================================
        // Zona de entrada: figura, número, monto rápido y agregar
        // ==============================================================
        private void CrearEntradaM()
        {
            // Moves existing form controls into the entry card and restyles them. picFigura is
            // undocked so AcomodarEntradaM can place it inside the figure frame.
            tarEntradaM.Controls.Add(picFigura);
            picFigura.Dock = DockStyle.None;
            picFigura.SizeMode = PictureBoxSizeMode.Zoom;
            picFigura.BackColor = EstiloModerno.Crema;

            tarEntradaM.Controls.Add(lblNumeroFigura);
            lblNumeroFigura.AutoSize = true;
            lblNumeroFigura.Font = EstiloModerno.F(12F, FontStyle.Bold);
            lblNumeroFigura.BackColor = Color.White;
            lblNumeroFigura.Padding = new Padding(EstiloModerno.S(5), EstiloModerno.S(1), EstiloModerno.S(5), EstiloModerno.S(1));

            tarEntradaM.Controls.Add(lblNombreFigura);
            lblNombreFigura.AutoSize = false;
            lblNombreFigura.Font = EstiloModerno.F(15.75F, FontStyle.Bold);
            lblNombreFigura.ForeColor = EstiloModerno.ColorTexto;
            lblNombreFigura.BackColor = Color.White;
            lblNombreFigura.TextAlign = ContentAlignment.MiddleLeft;
            lblNombreFigura.AutoEllipsis = true;

            tarEntradaM.Controls.Add(lblCupo);
            lblCupo.AutoSize = false;
            lblCupo.Font = EstiloModerno.F(9F, FontStyle.Bold);
            lblCupo.BackColor = Color.White;
            lblCupo.TextAlign = ContentAlignment.MiddleLeft;

            foreach (Label l in new[] { lblNumero, lblMonto })
            {
                tarEntradaM.Controls.Add(l);
                l.AutoSize = true;
                l.Font = EstiloModerno.F(7.5F, FontStyle.Bold);
                l.ForeColor = EstiloModerno.Gris;
                l.BackColor = Color.White;
            }
            lblNumero.Text = "NÚMERO";

            lblRapidoM = new Label { Text = "MONTO RÁPIDO", AutoSize = true, Font = EstiloModerno.F(7.5F, FontStyle.Bold), ForeColor = EstiloModerno.Gris, BackColor = Color.White };
            tarEntradaM.Controls.Add(lblRapidoM);

            txtNumero.Font = EstiloModerno.F(18F, FontStyle.Bold);
            // The text box leaves S(30) free on the right for the search button, which sits S(8)
            // from the field's right edge and is centered vertically.
            campoNumeroM = new Campo { ReservaDerecha = EstiloModerno.S(30) };
            campoNumeroM.Alojar(txtNumero);
            campoNumeroM.Controls.Add(btnBuscar);
            btnBuscar.BackColor = EstiloModerno.FondoCampo;
            btnBuscar.FlatAppearance.MouseOverBackColor = EstiloModerno.MoradoSuave;
            campoNumeroM.Resize += delegate { btnBuscar.SetBounds(campoNumeroM.Width - EstiloModerno.S(36), (campoNumeroM.Height - EstiloModerno.S(28)) / 2, EstiloModerno.S(28), EstiloModerno.S(28)); };
            // The button background follows the field's focus color, so it reads as part of the
            // field.
            txtNumero.Enter += delegate { btnBuscar.BackColor = Color.White; };
            txtNumero.Leave += delegate { btnBuscar.BackColor = EstiloModerno.FondoCampo; };
            tarEntradaM.Controls.Add(campoNumeroM);

            txtMonto.Font = EstiloModerno.F(18F, FontStyle.Bold);
            campoMontoM = new Campo();
            campoMontoM.Alojar(txtMonto);
            tarEntradaM.Controls.Add(campoMontoM);

            // Four buttons are always created. ActualizarRapidosM gives them amounts, and
            // AcomodarEntradaM hides any without a decimal Tag.
            for (int i = 0; i < 4; i++)
            {
                BotonModerno b = new BotonModerno { Estilo = EstiloBoton.Suave, TamanoLetra = 9.75F };
                b.Click += delegate(object o, EventArgs a) { UsarMontoRapidoM((BotonModerno)o); };
                _rapidosM.Add(b);
                tarEntradaM.Controls.Add(b);
            }
            Ui.TooltipSimple(lblRapidoM, "Monto rápido", "Escribe ese monto; Enter agrega la jugada");

            chkPermuta.ForeColor = EstiloModerno.Morado;
            chkPermuta.BackColor = Color.White;
            chkPermuta.Font = EstiloModerno.F(9.75F, FontStyle.Bold);
            chkPermuta.CheckedChanged += delegate { ActualizarBotonAgregarM(); };
            tarEntradaM.Controls.Add(chkPermuta);

            btnAgregarM = new BotonModerno { Estilo = EstiloBoton.Dorado, Icono = "mas", Tecla = "Enter", TamanoLetra = 12F, Text = "Agregar" };
            btnAgregarM.Click += delegate { AgregarJugada(); };
            Ui.TooltipSimple(btnAgregarM, "Agregar jugada (Enter)", "Agrega el número con el monto en cada sorteo seleccionado");
            tarEntradaM.Controls.Add(btnAgregarM);

            // El botón de agregar dice cuántas jugadas se agregan y en cuántos
            // sorteos a la vez (número × monto × sorteos seleccionados).
            txtNumero.TextChanged += delegate
            {
                // The figure grid highlights the number being typed.
                if (grillaM != null) { grillaM.Actual = txtNumero.Text.Trim(); grillaM.Invalidate(); }
                MostrarElegidasM();
                ActualizarBotonAgregarM();
            };
            txtMonto.TextChanged += delegate { ActualizarBotonAgregarM(); };
            txtNumero.KeyDown += delegate(object o, KeyEventArgs a)
            {
                // Enter on an empty number while animals are chosen jumps to the amount, since the
                // chosen figures stand in for the number.
                if (a.KeyCode == Keys.Return && txtNumero.TextLength == 0 && _elegidasM.Count > 0) txtMonto.Focus();
            };

            tarEntradaM.Resize += delegate { AcomodarEntradaM(); };
            tarEntradaM.Paint += delegate(object o, PaintEventArgs e)
            {
                // Nothing is drawn until AcomodarEntradaM has set the figure frame. Before that
                // its width is zero.
                if (_rectFiguraM.Width <= 0) return;
                EstiloModerno.Suave(e.Graphics);
                EstiloModerno.Rellenar(e.Graphics, _rectFiguraM, EstiloModerno.S(16), EstiloModerno.Crema, Color.FromArgb(0xF3, 0xD2, 0x7A), 2F);
            };
        }

        private void AcomodarEntradaM()
        {
            int w = tarEntradaM.Width, h = tarEntradaM.Height;
            if (w <= 0 || h <= 0) return;
            // The figure frame size depends on the card width: at least S(600) gives S(150), at
            // least S(480) gives S(118), otherwise S(92). It is centered vertically but never
            // above S(8).
            int fig = w >= EstiloModerno.S(600) ? EstiloModerno.S(150) : (w >= EstiloModerno.S(480) ? EstiloModerno.S(118) : EstiloModerno.S(92));
            _rectFiguraM = new Rectangle(EstiloModerno.S(16), Math.Max(EstiloModerno.S(8), (h - fig) / 2), fig, fig);
            // The picture is inset S(7) on every side of the frame. The number badge sits at the
            // frame's corner and is brought in front of the picture.
            picFigura.SetBounds(_rectFiguraM.X + EstiloModerno.S(7), _rectFiguraM.Y + EstiloModerno.S(7), fig - EstiloModerno.S(14), fig - EstiloModerno.S(14));
            lblNumeroFigura.Location = new Point(_rectFiguraM.X + EstiloModerno.S(8), _rectFiguraM.Y + EstiloModerno.S(8));
            lblNumeroFigura.BringToFront();

            int left = _rectFiguraM.Right + EstiloModerno.S(18);
            int anchoTexto = Math.Max(EstiloModerno.S(60), w - left - EstiloModerno.S(16));
            // When the permutation box is visible, the figure name is shortened by its width plus
            // S(10), so the two never overlap.
            int anchoPermuta = chkPermuta.Visible ? chkPermuta.PreferredSize.Width + EstiloModerno.S(10) : 0;
            chkPermuta.Location = new Point(w - EstiloModerno.S(16) - chkPermuta.PreferredSize.Width, EstiloModerno.S(18));
            lblNombreFigura.SetBounds(left, EstiloModerno.S(12), Math.Max(EstiloModerno.S(40), anchoTexto - anchoPermuta), EstiloModerno.S(32));
            lblCupo.SetBounds(left, EstiloModerno.S(44), anchoTexto, EstiloModerno.S(20));

            // Fila de entrada: NÚMERO · MONTO · botones del monto rápido.
            int yEtiq = EstiloModerno.S(70), yCampo = EstiloModerno.S(88), altCampo = EstiloModerno.S(48);
            int anchoNum = EstiloModerno.S(108), gap = EstiloModerno.S(10);
            lblNumero.Location = new Point(left, yEtiq);
            campoNumeroM.SetBounds(left, yCampo, anchoNum, altCampo);
            int xMonto = campoNumeroM.Right + gap;
            int libre = w - EstiloModerno.S(16) - xMonto;
            int anchoRapido = EstiloModerno.S(52), gapRapido = EstiloModerno.S(6);
            int totalRapidos = 4 * anchoRapido + 3 * gapRapido;
            // At scale 1, the quick buttons need 4 × 52 + 3 × 6 = 226 plus 14 of gap and 110 for
            // the amount, so 350 in all. With 400 free they fit and the amount field gets min(170,
            // 400 − 14 − 226) = 160. Otherwise the amount gets the free width, clamped to the
            // range S(60) to S(220).
            bool cabenRapidos = libre >= EstiloModerno.S(110) + EstiloModerno.S(14) + totalRapidos;
            int anchoMonto = cabenRapidos ? Math.Min(EstiloModerno.S(170), libre - EstiloModerno.S(14) - totalRapidos) : Math.Min(EstiloModerno.S(220), Math.Max(EstiloModerno.S(60), libre));
            lblMonto.Location = new Point(xMonto, yEtiq);
            campoMontoM.SetBounds(xMonto, yCampo, anchoMonto, altCampo);
            int xRapidos = campoMontoM.Right + EstiloModerno.S(14);
            lblRapidoM.Location = new Point(xRapidos, yEtiq);
            lblRapidoM.Visible = cabenRapidos;
            for (int i = 0; i < _rapidosM.Count; i++)
            {
                _rapidosM[i].SetBounds(xRapidos + i * (anchoRapido + gapRapido), yCampo + EstiloModerno.S(5), anchoRapido, altCampo - EstiloModerno.S(10));
                // A button shows only when the row fits and it holds an amount, so the fourth
                // stays hidden for currencies with three quick amounts.
                _rapidosM[i].Visible = cabenRapidos && _rapidosM[i].Tag is decimal;
            }

            // The add button spans the card under the entry row and is at least S(80) wide.
            btnAgregarM.SetBounds(left, yCampo + altCampo + EstiloModerno.S(12), Math.Max(EstiloModerno.S(80), w - left - EstiloModerno.S(16)), EstiloModerno.S(46));
            tarEntradaM.Invalidate();
        }

        // Montos de la fila «MONTO RÁPIDO» según la divisa.
        private decimal[] MontosRapidosM()
        {
            // The code is trimmed and upper-cased before comparing. Without a currency it becomes
            // empty and gets the last set.
            string d = (_divisa?.Codigo ?? string.Empty).Trim().ToUpperInvariant();
            if (d == "USD" || d == "EUR" || d == "USDT") return new[] { 1M, 2M, 5M };
            if (d == "COP") return new[] { 1000M, 2000M, 5000M, 10000M };
            return new[] { 50M, 100M, 200M, 500M }; // Bs. y cualquier otra divisa.
        }

        private void ActualizarRapidosM()
        {
            decimal[] montos = MontosRapidosM();
            for (int i = 0; i < _rapidosM.Count; i++)
            {
                // Slots beyond the currency's amounts get a null Tag and empty text. Visibility is
                // applied in AcomodarEntradaM, not here.
                _rapidosM[i].Tag = i < montos.Length ? (object)montos[i] : null;
                _rapidosM[i].Text = i < montos.Length ? montos[i].ToString("#,0.##", CultureInfo.CurrentCulture) : string.Empty;
            }
        }

        // Pone el monto en la casilla y avanza: al monto si ya hay número,
        // si no, al número.
        private void UsarMontoRapidoM(BotonModerno b)
        {
            if (_vendiendo || !(b.Tag is decimal)) return;
            // The amount is written without group separators, while the button shows "#,0.##" with
            // them, so 10000 appears grouped on the button but goes into the box as plain digits.
            txtMonto.Text = ((decimal)b.Tag).ToString("0.##", CultureInfo.CurrentCulture);
            // With a number already typed, focus goes to the end of the amount so Enter can add
            // the bet. Otherwise the clerk is sent to the number first.
            if (txtNumero.TextLength > 0)
            {
                txtMonto.Focus();
                txtMonto.SelectionStart = txtMonto.TextLength;
            }
            else
                txtNumero.Focus();
        }

        private void ActualizarBotonAgregarM()
        {
            // Does nothing until the modern layout is ready and the button exists.
            if (!ModernoListo || btnAgregarM == null) return;
            int sorteos = SorteosSeleccionados().Count;
            string rotulo = (sorteos == 1 ? "Agregar a 1 sorteo" : (sorteos == 0 ? "Seleccione un sorteo" : "Agregar a " + sorteos + " sorteos"));
            string texto = txtNumero.Text.Trim();
            List<string> numeros = NumerosElegidosM();
            // With animals chosen, the count comes from NumerosElegidosM instead of the typed
            // number.
            if (_elegidasM.Count > 0 && sorteos > 0)
                rotulo = "Agregar " + numeros.Count + (numeros.Count == 1 ? " animalito" : " animalitos") + " a " + sorteos + (sorteos == 1 ? " sorteo" : " sorteos");
            if (sorteos > 0 && (texto.Length > 0 || _elegidasM.Count > 0))
            {
                decimal monto;
                if (_divisa != null && Catalogo.TryParseMonto(txtMonto.Text, out monto) && monto > 0)
                {
                    int n = 1;
                    if (_elegidasM.Count > 0) n = numeros.Count;
                    else if (EsJugadaMultiple(texto)) n = NumerosAJugar(texto)?.Count ?? 0;
                    // Total is amount × plays × draws: 3 animals at 100 in 2 draws gives "Agregar
                    // 3 animalitos a 2 sorteos" followed by Monto(600).
                    if (n > 0) rotulo += "  ·  " + Catalogo.Monto(monto * n * sorteos, _divisa);
                }
            }
            // The text is assigned only when it changed, which avoids needless repaints on every
            // keystroke.
            if (btnAgregarM.Text != rotulo) btnAgregarM.Text = rotulo;
        }
    }
}
