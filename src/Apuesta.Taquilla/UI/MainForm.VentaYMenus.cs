/*
 * Runs the cashier's sale screen around an in-memory list of plays, `_jugadas`. After every
 * change, `RefrescarJugadas` sorts that list and redraws it into `lvJugadas`, and the edit, delete
 * and clear handlers all go back through it. `Vender` sends a copy of the list to the server
 * through `VentaFlujo` and prints the confirmed ticket. It then empties the list, the draw
 * selection and the amount. The shared `_vendiendo` flag blocks edits, draw refreshes, session
 * refreshes and closing while a sale runs. Timers started in `MainForm_Shown` keep the clock,
 * draws, session and a scrolling banner current, and menu handlers open modal dialogs, then
 * refresh the session where sales capacity may have changed.
 */
using Apuesta.Contracts;
using Apuesta.Taquilla.Domain;
using Apuesta.Taquilla.Infrastructure;
using Apuesta.Taquilla.Printing;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Apuesta.Taquilla.UI
{
    public partial class MainForm : Form
    {
        /// <summary>Bold underlined font of the rows at their maximum, made once and shared.</summary>
        private Font _fuenteTope;

        /// <summary>
        /// Sorts the plays and rebuilds the list view from scratch. Every change to `_jugadas` must
        /// be followed by this call so the rows, the count, the total and the other layouts stay in
        /// step.
        /// </summary>
        private void RefrescarJugadas()
        {
            // Sorts by game position, then draw time, then the rank from `ReglasNumero.Orden`, so
            // plays of one game and draw stay together whatever order they were added in.
            _jugadas.Sort((a, b) =>
            {
                int c = a.Juego.Posicion.CompareTo(b.Juego.Posicion);
                if (c != 0) return c;
                c = a.Sorteo.Sorteo.FechaHora.CompareTo(b.Sorteo.Sorteo.FechaHora);
                if (c != 0) return c;
                return ReglasNumero.Orden(a.Numero).CompareTo(ReglasNumero.Orden(b.Numero));
            });
            // `BeginUpdate`/`EndUpdate` hold off repainting while the whole list is cleared and
            // refilled.
            lvJugadas.BeginUpdate();
            lvJugadas.Items.Clear();
            foreach (JugadaVenta j in _jugadas)
            {
                TipoJuegoDto tipo = _cat.TipoNumeracion(j.Juego);
                // The number gets a figure name cut to 6 characters when its numbering type shows
                // figures or the number is a letter; otherwise the bare number is shown. `Tag`
                // keeps the play itself so selection handlers can map rows back to `_jugadas`.
                var it = new ListViewItem((tipo != null && tipo.MuestraFigura) || ReglasNumero.EsLetra(j.Numero)
                    ? j.Numero + " " + Figuras.Abreviar(_cat.NombreFigura(j.Juego, j.Numero), 6) : j.Numero) { Tag = j };
                it.SubItems.Add(j.Descripcion);
                it.SubItems.Add(Catalogo.Monto(j.Monto, _divisa));
                // Si una jugada ya está al tope de su máximo no acepta más: se resalta para que se vea.
                JuegoDivisaConfigDto cfg = _cat.Config(j.Juego.Id, _divisa.Id);
                // Uses `>=`, so a play exactly at the maximum is marked too: with maximum 100 and
                // amount 100 the row turns bold and underlined. Without a config for the game and
                // currency nothing is marked.
                if (cfg != null && j.Monto >= cfg.MaxApuesta)
                    it.Font = _fuenteTope ?? (_fuenteTope = new Font(lvJugadas.Font, FontStyle.Bold | FontStyle.Underline));
                lvJugadas.Items.Add(it);
            }
            lvJugadas.EndUpdate();
            lblJugadas.Text = _jugadas.Count.ToString();
            // The total sums every play's amount; an empty list shows 0 in the current currency
            // format.
            lblTotal.Text = Catalogo.Monto(_jugadas.Sum(j => j.Monto), _divisa);
            MostrarCupo();
            ModernoJugadas();
            RenovadoJugadas();
        }

        private void lvJugadas_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete) { EliminarSeleccionadas(); e.Handled = true; }
        }

        private void Quitar_Click(object sender, EventArgs e) => EliminarSeleccionadas();

        private void EliminarSeleccionadas()
        {
            // Does nothing during a sale or with no selection. Rows map to plays through `Tag`,
            // and removal is by reference, so the view must be rebuilt afterwards.
            if (_vendiendo || lvJugadas.SelectedItems.Count == 0) return;
            foreach (ListViewItem it in lvJugadas.SelectedItems) _jugadas.Remove((JugadaVenta)it.Tag);
            RefrescarJugadas();
        }

        // ---- Jugadas ----

        private void Limpiar_Click(object sender, EventArgs e) => LimpiarJugadas(true);

        private void LimpiarJugadas(bool preguntar)
        {
            // An empty list needs nothing. `preguntar` false skips the confirmation, for callers
            // that already asked or need none.
            if (_vendiendo || _jugadas.Count == 0) return;
            if (preguntar && !Ui.Confirmar(this, "¿Desea eliminar la lista de jugadas?", "Confirmación")) return;
            _jugadas.Clear();
            RefrescarJugadas();
            txtNumero.Focus();
        }

        private void Editar_Click(object sender, EventArgs e)
        {
            // During a sale this returns silently; with no selection it tells the cashier what to
            // do first.
            if (_vendiendo || lvJugadas.SelectedItems.Count == 0)
            {
                if (!_vendiendo) Ui.Info(this, "Seleccione en la lista las jugadas a las que desea cambiar el monto.", "Información");
                return;
            }
            // The dialog is told how many rows are selected and which currency symbol to show;
            // `null` means it was cancelled and nothing changes.
            decimal? monto = MontoDialog.Pedir(this, lvJugadas.SelectedItems.Count, _divisa.Simbolo);
            Ui.Reenfocar(this);
            if (monto == null) return;
            // Igual que al vender: el mismo monto se ajusta al máximo y al mínimo del juego.
            var avisos = new List<string>();
            foreach (ListViewItem it in lvJugadas.SelectedItems)
            {
                var j = (JugadaVenta)it.Tag;
                JuegoDivisaConfigDto cfg = _cat.Config(j.Juego.Id, _divisa.Id);
                decimal m = monto.Value;
                // The maximum is checked first, then the minimum. With minimum 5 and maximum 100,
                // an entered 150 becomes 100 and an entered 2 becomes 5, and each adjustment adds
                // a line naming the play and its number.
                if (cfg != null && m > cfg.MaxApuesta) { avisos.Add(j.Descripcion + " N° " + j.Numero + ": máximo " + Catalogo.Monto(cfg.MaxApuesta, _divisa) + "."); m = cfg.MaxApuesta; }
                if (cfg != null && m < cfg.MinApuesta) { avisos.Add(j.Descripcion + " N° " + j.Numero + ": mínimo " + Catalogo.Monto(cfg.MinApuesta, _divisa) + "."); m = cfg.MinApuesta; }
                j.Monto = m;
            }
            RefrescarJugadas();
            // The warnings are collected for all selected plays and shown once, after the list
            // already shows the adjusted amounts.
            if (avisos.Count > 0) Ui.Aviso(this, string.Join("\n", avisos), "Monto ajustado");
        }

        // ---- Venta ----

        private void Imprimir_Click(object sender, EventArgs e) => Vender();

        /// <summary>
        /// Reached from the print button and from F12/Esc. `_vendiendo` is set before the first
        /// await, so a second key press during the sale returns at the first line.
        /// </summary>
        private async void Vender()
        {
            if (_vendiendo) return;
            if (_jugadas.Count == 0) { Ui.Info(this, "No hay jugadas en la lista para vender.", "Información"); return; }
            // `TotalValido` decides whether the total may be sold; when it returns false the sale
            // stops before any confirmation.
            if (!VentaFlujo.TotalValido(this, _jugadas, _divisa)) return;
            if (!Ui.Confirmar(this, "¿Desea vender e imprimir la lista de jugadas?\n\nTotal: " + lblTotal.Text,
                    "Impresión")) return;

            _vendiendo = true;
            HabilitarVenta(false);
            try
            {
                // `enviadas` is a copy of the list as sent. The request is built from it, and the
                // adjustment callback maps the server's changes onto the live `_jugadas` through
                // it.
                var enviadas = _jugadas.ToList();
                var req = new CrearTicketRequest
                {
                    DivisaId = _divisa.Id, IdempotencyKey = Guid.NewGuid(),
                    Jugadas = enviadas.Select(j => new JugadaRequest
                    {
                        JuegoId = j.Juego.Id, SorteoId = j.SorteoId, Numero = j.Numero, Monto = j.Monto
                    }).ToList()
                };
                // `EnviarAsync` gets three callbacks: one shows or hides the lock panel, one
                // applies the server's adjustments and redraws, and one refreshes the session. A
                // `null` response ends here, and the finally block still restores the form.
                CrearTicketResponse resp = await VentaFlujo.EnviarAsync(this, req, enviadas, _divisa,
                    (mostrar, msg) => MostrarPanel(mostrar, msg),
                    ajustes =>
                    {
                        VentaFlujo.AplicarAjustes(ajustes, enviadas, _jugadas);
                        RefrescarJugadas();
                    },
                    () => ActualizarSesion(false));
                if (resp == null) return;

                // The ticket is stored and reprint enabled before printing, so a printer failure
                // still leaves the sold ticket available to reprint.
                _ultimoTicket = resp.Ticket;
                mnuReimprimir.Enabled = true;
                // Ya se vendió; si falla la impresora el ticket queda vendido y se reimprime luego.
                MostrarPanel(true, "Imprimiendo ticket...");
                await Imprimir(resp.Ticket);

                MostrarPanel(false);
                // The list is emptied only after printing has finished.
                _jugadas.Clear();
                RefrescarJugadas();
                LimpiarSeleccionYMontoVendidos();
                await ActualizarSesion(false); // disponibilidad reservada y tope máximo
            }
            finally
            {
                // Runs on every exit, including a `null` response or an exception, so the panel,
                // the controls, the flag and the focus are always restored.
                MostrarPanel(false);
                HabilitarVenta(true);
                _vendiendo = false;
                txtNumero.Focus();
            }
        }

        // Tras vender limpiamos la selección de sorteos y el monto. El monto debe
        // limpiarse siempre: si queda el mismo, puede parecer que la venta anterior
        // todavía está en la lista y el cajero lo vende dos veces.
        private void LimpiarSeleccionYMontoVendidos()
        {
            // The flag is raised while boxes are unchecked and then restored to its previous value
            // rather than set to false, so a caller that had already raised it keeps it raised.
            bool antes = _actualizandoListas;
            _actualizandoListas = true;
            try
            {
                // Only checked items are touched.
                for (int i = 0; i < lstSorteos.Items.Count; i++)
                    if (lstSorteos.GetItemChecked(i)) lstSorteos.SetItemChecked(i, false);
                _seleccionados.Clear();
                txtMonto.Clear();
                LimpiarEntrada();
            }
            finally { _actualizandoListas = antes; }
            // These run after the flag is back to its previous value.
            _elegidasM.Clear(); ActualizarElegidasM();
            RefrescarSeleccionados();
        }

        private async Task Imprimir(TicketDto ticket)
        {
            // The ticket text comes from `TicketFormatter`. The printer is picked by
            // `PrinterService` from the booth's configured printer name.
            string texto = TicketFormatter.Venta(ticket, _cat);
            string imp = PrinterService.ImpresoraActual(_cat.Taquilla.NombreImpresora);
            // When the ticket preview is enabled, the lock panel is hidden first so the preview
            // window and any error are in front.
            if (LocalSettings.Actual.VisualizarTicket) MostrarPanel(false);
            // El ticket queda confirmado en el servidor, así que sea como sea que termine
            // esto el cajero se queda con una venta vendida. Si el aviso se esconde detrás
            // del panel de bloqueo no lo lee nadie y parece que no se vendió.
            string aviso = await TicketPreviewForm.ImprimirAsync(this, texto, "ticket", imp, "Ticket N° " + ticket.Control);
            // A non-null result is an error message. The added text tells the cashier that the
            // ticket number shown was sold and where to reprint it.
            if (aviso != null)
                Ui.Error(this, aviso + '\n' + "\n" + "El ticket N° " + ticket.Control + " SÍ fue vendido. "
                    + "Puede reimprimirlo en Acciones > Reimprimir último ticket.", "Impresión");
        }

        /// <summary>
        /// Covers the input controls, tabs and menu. Key shortcuts still reach `ProcessCmdKey`,
        /// which is why `Vender`, `LimpiarJugadas` and `EliminarSeleccionadas` also check
        /// `_vendiendo`.
        /// </summary>
        private void HabilitarVenta(bool habilitar)
        {
            // Los datos siguen a la vista.
            lstSorteos.Enabled = lstSeleccionados.Enabled = habilitar;
            txtNumero.Enabled = txtMonto.Enabled = btnAgregar.Enabled = btnBuscar.Enabled = habilitar;
            tabDivisas.Enabled = tabTipos.Enabled = habilitar;
            menu.Enabled = habilitar;
            ModernoHabilitar(habilitar);
            RenovadoHabilitar(habilitar);
            Cursor = habilitar ? Cursors.Default : Cursors.WaitCursor;
        }

        // Panel de bloqueo local: se centra en la ventana mientras se vende o se imprime.
        private void MostrarPanel(bool mostrar, string mensaje = null)
        {
            // With no message, "Procesando..." is shown. Centering example: a client area 800 wide
            // and a panel 300 wide give `Left` 250. `Refresh` paints at once so the message is
            // visible before the following work.
            if (mostrar)
            {
                lblImprimiendo.Text = mensaje ?? "Procesando...";
                pnlImprimiendo.Left = (ClientSize.Width - pnlImprimiendo.Width) / 2;
                pnlImprimiendo.Top = (ClientSize.Height - pnlImprimiendo.Height) / 2;
                pnlImprimiendo.BringToFront();
                pnlImprimiendo.Visible = true;
                pnlImprimiendo.Refresh();
            }
            else
            {
                pnlImprimiendo.Visible = false;
            }
        }

        private void MainForm_Resize(object sender, EventArgs e)
        {
            // El panel depende del tamaño de la ventana: volver a centrarlo si cambia.
            if (pnlImprimiendo.Visible) MostrarPanel(true, lblImprimiendo.Text);
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Escape first tries `LimpiarBusquedaM`. Only when that returns false does it reach
            // the switch, where Escape sells just like F12.
            if (keyData == Keys.Escape && LimpiarBusquedaM()) return true;
            switch (keyData)
            {
                case Keys.F12:
                case Keys.Escape: Vender(); return true;
                case Keys.F2: LimpiarJugadas(true); return true;
                case Keys.F1: mnuAtajos_Click(this, EventArgs.Empty); return true;
                case Keys.F3: BuscarFigura(); return true; // buscar un animalito por su nombre
                case Keys.F5: ActualizarTodo(); return true;
                // F6 toggles permutation only while the checkbox is visible, but the key is
                // consumed either way.
                case Keys.F6:
                {
                    if (chkPermuta.Visible) chkPermuta.Checked = !chkPermuta.Checked;
                    return true;
                }
                // F4 is consumed only when focusing the figure search succeeds; otherwise it goes
                // on to the base handling.
                case Keys.F4: if (EnfocarBusquedaFiguraM()) return true; break;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        // ---- Arranque ----

        private void MainForm_Shown(object sender, EventArgs e)
        {
            tmrReloj.Start();
            tmrSorteos.Start();
            tmrCintillo.Start();
            tmrSesion.Start();
            // Results are polled every 120000 ms, which is 2 minutes. Because the handler is
            // attached here, the attachment relies on `Shown` firing once.
            _tmrResultados.Interval = 120000;
            _tmrResultados.Tick += delegate { ActualizarResultadosCintillo(); };
            _tmrResultados.Start();
            // The results and the clock are filled in at once instead of waiting for the first
            // timer tick.
            ActualizarResultadosCintillo();
            tmrReloj_Tick(this, EventArgs.Empty);
            ActualizarCuposSinEsperar();
            ReportarImpresora();
            txtNumero.Focus();
        }

        /// <summary>
        /// Fire-and-forget from an `async void`. Any exception is swallowed, so a failed report
        /// never reaches the cashier.
        /// </summary>
        private async void ReportarImpresora()
        {
            // Para que la gerencia vea qué impresora tiene cada taquilla.
            try { await ApiClient.Actual.ReportarImpresoraAsync(PrinterService.ImpresoraActual(_cat.Taquilla.NombreImpresora)); }
            catch (Exception) { /* mejor esfuerzo: que un corte de red no moleste */ }
        }

        // ---- Reloj y sorteos ----

        private void tmrReloj_Tick(object sender, EventArgs e)
        {
            // The time comes from `ServerClock`, not the local PC. `es-ES` day names are
            // lowercase, so the first letter is upper-cased; the hour uses a 12-hour clock with
            // invariant AM/PM.
            DateTime ahora = ServerClock.Now;
            string dia = ahora.ToString("dddd dd/MM", CultureInfo.GetCultureInfo("es-ES"));
            lblFecha.Text = char.ToUpper(dia[0]) + dia.Substring(1) + " ";
            lblHora.Text = ahora.ToString("hh:mm:ss tt", CultureInfo.InvariantCulture);
            ModernoReloj();
        }

        private void tmrSorteos_Tick(object sender, EventArgs e)
        {
            // While a sale runs, the draw list is left as it is and the next tick tries again.
            if (_vendiendo) return; // no quitar un sorteo de la lista mientras se vende
            RefrescarSorteos();
        }

        private void AplicarCintillo()
        {
            // El anuncio es de la taquilla; si por alguna razón no viene, queda el
            // que esté configurado en el programa.
            string nuevo = string.IsNullOrWhiteSpace(_cat?.Sesion?.Cintillo)
                ? AppConfig.Cintillo : _cat.Sesion.Cintillo;
            // When results are disabled in the session (minutes zero or less) but some are still
            // showing, they are dropped and the banner rebuilt, immediately only if the
            // announcement text also changed.
            if ((_cat?.Sesion?.CintilloResultadosMinutos ?? 0) <= 0 && _textoResultados != null)
            {
                _textoResultados = null;
                ArmarCintillo(nuevo != _textoCintillo);
            }
            // An unchanged announcement leaves the banner alone; a new one replaces it at once.
            if (nuevo == _textoCintillo) return;
            _textoCintillo = nuevo;
            ArmarCintillo(inmediato: true);
        }

        // Lo que sigue al texto fijo del cintillo: los resultados (en color) y un guion al final.
        private void ArmarCintillo(bool inmediato)
        {
            // `marcas` runs parallel to the text, with one flag per character, true for characters
            // of the results. For an announcement "HOLA", the first 10 characters ("   HOLA   ")
            // are false, the results are true, and the trailing spaces and dash are false.
            var sb = new StringBuilder();
            var marcas = new List<bool>();
            Action<string, bool> agregar = (s, m) => { sb.Append(s); for (int i = 0; i < s.Length; i++) marcas.Add(m); };

            agregar("   " + (_textoCintillo ?? string.Empty) + "   ", false);
            if (!string.IsNullOrEmpty(_textoResultados))
            {
                agregar(_textoResultados, true);
                agregar("   ", false);
            }
            agregar("-   ", false);

            _cintillo = sb.ToString();
            _marcasCintillo = marcas.ToArray();

            // `inmediato` chooses `Mostrar` over `Cambiar` for handing the new text and flags to
            // the banner.
            if (inmediato) lblCintillo.Mostrar(_cintillo, _marcasCintillo);
            else lblCintillo.Cambiar(_cintillo, _marcasCintillo);
        }

        // ---- Resultados en el cintillo ----

        // Consulta los resultados y arma el aviso. Si no están activados en la
        // sesión, sale sin consultar.
        private async void ActualizarResultadosCintillo()
        {
            int minutos = _cat?.Sesion?.CintilloResultadosMinutos ?? 0;
            // `_buscandoResultados` stops the timer and a direct call from running overlapping
            // queries; it is cleared in finally even on error.
            if (minutos <= 0 || _buscandoResultados) return;
            _buscandoResultados = true;
            try
            {
                DateTime ahora = ServerClock.Now;
                ApiResult<List<ResultadoDto>> r = await ApiClient.Actual.ResultadosAsync(ahora.Date);
                // Shortly after midnight the window also reaches the last results of the day before.
                if (r.Ok && r.Data != null && ahora.AddMinutes(-minutos).Date < ahora.Date)
                {
                    ApiResult<List<ResultadoDto>> ayer = await ApiClient.Actual.ResultadosAsync(ahora.AddMinutes(-minutos).Date);
                    if (ayer.Ok && ayer.Data != null) r.Data.AddRange(ayer.Data);
                }
                // The form may have closed during the await, so `IsDisposed` is checked before
                // touching it.
                if (!r.Ok || r.Data == null || IsDisposed) return;

                // Only results for games this session sells are shown.
                var vende = new HashSet<int>(_cat.Sesion.Juegos.Select(j => j.Id));
                // Window example: with 60 minutes and a server time of 10:00, results timed from
                // 9:00 up to 10:05 pass. Results with no number or an unreadable hour are dropped.
                DateTime desde = ahora.AddMinutes(-minutos);
                List<string> nuevos = r.Data
                    .Where(x => vende.Contains(x.JuegoId) && !string.IsNullOrWhiteSpace(x.Numero))
                    .Select(x => new { R = x, Hora = HoraDelResultado(x) })
                    .Where(x => x.Hora != null && x.Hora.Value >= desde && x.Hora.Value <= ahora.AddMinutes(5))
                    .OrderByDescending(x => x.Hora.Value) // lo más reciente va primero
                    .ThenBy(x => NombreResultado(x.R))
                    .Select(x => TextoResultado(x.R))
                    .ToList();

                // No matching results gives `null`, which removes the results part from the
                // banner.
                string aviso = nuevos.Count == 0 ? null
                    : "★ RESULTADOS: " + string.Join("  ·  ", nuevos);
                // Identical text means no rebuild, so the banner keeps scrolling undisturbed.
                if (aviso == _textoResultados) return;
                _textoResultados = aviso;
                ArmarCintillo(false);
            }
            catch (Exception) { /* el cintillo no debe caer por un problema de red */ }
            finally { _buscandoResultados = false; }
        }

        /// <summary>
        /// Returns `null` when the hour is blank or does not parse, and the caller then excludes
        /// that result.
        /// </summary>
        private static DateTime? HoraDelResultado(ResultadoDto x)
        {
            // x.Hora es solo "hh:mm"; se combina con la fecha del resultado.
            if (string.IsNullOrWhiteSpace(x.Hora) || !DateTime.TryParse(x.Hora,
                    CultureInfo.InvariantCulture, DateTimeStyles.NoCurrentDateDefault, out DateTime t)) return null;
            // Only the time of day from the parsed hour is kept. "09:30" becomes the result's own
            // date at 09:30.
            return x.Fecha.Date + t.TimeOfDay;
        }

        // Solo el nombre del sorteo, como lo ve el público en el pizarrón.
        private static string NombreResultado(ResultadoDto x)
            => !string.IsNullOrWhiteSpace(x.SorteoNombre) ? x.SorteoNombre : x.Juego;

        private static string TextoResultado(ResultadoDto x)
        {
            // `Trim` drops the outer spaces left when the name or hour is empty. Figure and bonus
            // are appended only when present, and the whole text is upper-cased using `es-ES`
            // rules.
            var t = new StringBuilder((NombreResultado(x) + " " + Catalogo.HoraBonita(x.Hora) + " " + x.Numero).Trim());
            if (!string.IsNullOrWhiteSpace(x.Figura)) t.Append(' ').Append(x.Figura.Trim());
            if (!string.IsNullOrWhiteSpace(x.Bono)) t.Append(" + ").Append(x.Bono.Trim());
            return t.ToString().ToUpper(CultureInfo.GetCultureInfo("es-ES"));
        }

        // Mantiene el cintillo a lo ancho del panel.
        private void MostrarCintillo()
        {
            // Only left, width and height are set; the vertical position is left as it is.
            lblCintillo.Left = 0;
            lblCintillo.Width = pnlInferior.Width;
            lblCintillo.Height = lblCintillo.PreferredHeight;
        }

        private void tmrCintillo_Tick(object sender, EventArgs e)
        {
            // The banner moves one unit per tick, so its speed follows the timer interval.
            lblCintillo.Avanzar(1);
        }

        private void pnlInferior_Resize(object sender, EventArgs e)
        {
            MostrarCintillo();
        }

        private async void tmrSesion_Tick(object sender, EventArgs e)
        {
            // While a sale runs the tick is skipped; the sale refreshes the session itself once it
            // finishes.
            if (_vendiendo) return; // nada de esto cambia mientras se vende
            await ActualizarSesion(false);
        }

        // ---- Acciones y reportes ----

        private void mnuVentas_Click(object sender, EventArgs e)
        {
            using (var f = new ReporteVentasForm(_cat, _divisa)) f.ShowDialog(this);
        }

        private void mnuTickets_Click(object sender, EventArgs e)
        {
            using (var f = new ReporteTicketsForm(_cat, _divisa)) f.ShowDialog(this);
        }

        private void mnuResultados_Click(object sender, EventArgs e)
        {
            using (var f = new ResultadosForm(_cat)) f.ShowDialog(this);
        }

        private void mnuPagar_Click(object sender, EventArgs e)
        {
            using (var f = new PagarTicketForm(_cat)) f.ShowDialog(this);
        }

        private async void mnuAnular_Click(object sender, EventArgs e)
        {
            // La anulación devuelve la disponibilidad y el tope: se actualiza en seguida.
            using (var f = new AnularTicketForm(_cat)) f.ShowDialog(this);
            // The session is refreshed after the dialog closes, whatever the dialog's result.
            await ActualizarSesion(false);
        }

        private void mnuRepetir_Click(object sender, EventArgs e)
        {
            if (_vendiendo) return;
            using (var f = new RepetirTicketForm(_cat, _divisa))
            {
                // Nothing is added when the dialog is cancelled or it returns no plays or no
                // target draws.
                if (f.ShowDialog(this) != DialogResult.OK || f.Jugadas.Count == 0 || f.SorteosDestino.Count == 0)
                    return;
                var avisos = new List<string>();
                int total = 0;
                // Cada jugada va a los sorteos de su mismo juego o de juegos que no están en el ticket.
                var juegosDelTicket = new HashSet<int>(f.Jugadas.Select(x => x.JuegoId));
                foreach (RepetirTicketForm.JugadaRepetir j in f.Jugadas)
                {
                    // Example: a ticket with games A and B, repeated onto draws of A and C. The
                    // play from A goes to the A and C draws, while the play from B goes only to
                    // the C draw.
                    var destinos = f.SorteosDestino
                        .Where(s => s.Juego.Id == j.JuegoId || !juegosDelTicket.Contains(s.Juego.Id)).ToList();
                    if (destinos.Count == 0) continue;
                    // `AgregarNumero` returns how many plays it added and any amount warnings; the
                    // totals are summed over all plays.
                    ResultadoAgregar r = AgregarNumero(j.Numero, j.Monto, destinos);
                    total += r.Agregadas;
                    avisos.AddRange(r.Avisos);
                }
                RefrescarJugadas();
                if (avisos.Count > 0)
                    Ui.Aviso(this, string.Join("\n", avisos.Distinct()), "Montos ajustados");
                if (total == 0) Ui.Aviso(this, "Ninguna jugada del ticket es válida para los sorteos elegidos.", "Atención");
            }
        }

        private async void mnuReimprimir_Click(object sender, EventArgs e)
        {
            // Reprints the last ticket sold on this form, which may also come from the tripleta
            // dialog.
            if (_ultimoTicket == null) return;
            if (!Ui.Confirmar(this, "¿Reimprimir el ticket N° " + _ultimoTicket.Control + "?", "Confirmación")) return;
            await Imprimir(_ultimoTicket);
        }

        private void mnuImpresora_Click(object sender, EventArgs e)
        {
            using (var f = new ImpresoraForm()) f.ShowDialog(this);
            // The catalog is reapplied after the printer dialog, and the printer now in use is
            // reported.
            AplicarCatalogo(false);
            ReportarImpresora(); // la nueva impresora, para la gerencia
        }

        private void mnuCerrarSesion_Click(object sender, EventArgs e)
        {
            if (_jugadas.Count > 0 &&
                !Ui.Confirmar(this, "Hay jugadas sin vender. ¿Desea cerrar la sesión de todas formas?", "Confirmación")) return;
            // The flag tells `MainForm_FormClosing` that the cashier already confirmed, so unsold
            // plays are not asked about twice.
            CerrarSesionSolicitado = true;
            Close();
        }

        private async void mnuTripleta_Click(object sender, EventArgs e)
        {
            if (_vendiendo) return;
            using (var f = new TripletaForm(_cat, _divisa))
            {
                f.ShowDialog(this);
                // A ticket sold in the dialog becomes the one to reprint.
                if (f.UltimoTicket != null) { _ultimoTicket = f.UltimoTicket; mnuReimprimir.Enabled = true; }
            }
            await ActualizarSesion(false); // la combinada afecta disponibilidad y tope de varios números
        }

        private void mnuAtajos_Click(object sender, EventArgs e)
        {
            var sb = new StringBuilder();
            sb.AppendLine("Enter  : pasar de número a monto / agregar jugada");
            sb.AppendLine("F12 o Esc : vender e imprimir");
            sb.AppendLine("F2  : borrar la lista de jugadas");
            sb.AppendLine("F3  : buscar un animalito por su nombre (si no sabe el número)");
            // F4 is listed only in the modern layout, where the figure search grid exists.
            if (_moderno) sb.AppendLine("F4  : escribir en el buscador de la cuadrícula de animalitos");
            sb.AppendLine("Supr: eliminar las jugadas seleccionadas");
            sb.AppendLine("F5  : actualizar sorteos, hora y cupos disponibles");
            sb.AppendLine("F6  : Permuta en Triples y Terminales (123 = 123, 132, 213, 231, 312, 321)");
            sb.AppendLine("*   : comodín en Triples y Terminales (10* = del 100 al 109)");
            Ui.Info(this, sb.ToString(), "Teclas rápidas");
        }

        private void mnuAcercaDe_Click(object sender, EventArgs e)
        {
            using (var f = new AcercaDeForm(_cat)) f.ShowDialog(this);
        }

        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (_vendiendo)
            {
                // The form cannot close during a sale or print; the close attempt is simply
                // dropped.
                e.Cancel = true; // no cerrar mientras se está vendiendo/imprimiendo
                return;
            }
            // Only a close started by the user asks about unsold plays; other close reasons skip
            // the question.
            if (!CerrarSesionSolicitado && e.CloseReason == CloseReason.UserClosing &&
                _jugadas.Count > 0 && !Ui.Confirmar(this, "Hay jugadas sin vender. ¿Desea salir de todas formas?", "Confirmación"))
            {
                e.Cancel = true;
                return;
            }
            // Detaches this form from the API client's event and stops every timer before the form
            // goes away.
            ApiClient.Actual.SesionInvalida -= Api_SesionInvalida;
            tmrReloj.Stop();
            tmrSorteos.Stop();
            tmrCintillo.Stop();
            tmrSesion.Stop();
            _tmrResultados.Stop();
            // `_tmrResultados` is disposed here because it is not among the designer's
            // `components`.
            _tmrResultados.Dispose();
        }

        protected override void Dispose(bool disposing)
        {
            // The designer's components, including the timers it created, are disposed only when
            // `disposing` is true.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
