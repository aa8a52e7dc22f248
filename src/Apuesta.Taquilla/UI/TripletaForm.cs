/*
 * Runs the counter's sale screen for three-number games: the operator picks a currency, checks one
 * or more games, types three numbers and a stake, and builds a list of plays that is then sent for
 * sale and printed. The checked games drive the hint text and the figure previews, and Agregar
 * turns the current input into one play per checked game. Each play is checked against that game's
 * draws, numbering and bet limits, and is merged into an existing play with the same numbers.
 * Vender sends a snapshot of the list, prints the returned ticket and reloads the session catalog.
 * The `_vendiendo` flag locks editing, closing and a second sale while the sale is running.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Apuesta.Contracts;
using Apuesta.Taquilla.Domain;
using Apuesta.Taquilla.Infrastructure;
using Apuesta.Taquilla.Printing;

namespace Apuesta.Taquilla.UI
{
    /// <summary>
    /// Form that holds the pending plays in memory until they are sold, discarded by F2, or lost
    /// when the currency changes.
    /// </summary>
    public class TripletaForm : FormBase
    {
        /// <summary>
        /// Catalog for games, currencies and bet limits; replaced by ActualizarSesion after each
        /// sale, so nothing should hold onto the old instance.
        /// </summary>
        private Catalogo _cat;
        /// <summary>
        /// Pending plays; Agregar keeps at most one entry per game and set of numbers, in any
        /// order, by merging stakes.
        /// </summary>
        private readonly List<JugadaVenta> _jugadas = new List<JugadaVenta>();
        /// <summary>
        /// True from just before the sale is sent until the finally block in Vender; Quitar, F2,
        /// closing and a second Vender all check it.
        /// </summary>
        private bool _vendiendo;
        /// <summary>
        /// Set only after the server returns a sold ticket; a failed print does not clear it.
        /// </summary>
        public TicketDto UltimoTicket { get; private set; }

        private System.ComponentModel.IContainer components;
        private Panel pnlIzquierdo;
        private CheckedListBox lstJuegos;
        private Label lblJuegos;
        private ComboBox cboDivisa;
        private Label lblDivisa;
        private Panel pnlCentro;
        private Label lblVentana;
        private Button btnAgregar;
        private TextBox txtMonto;
        private Label lblMonto;
        private TextBox txtFig3;
        private TextBox txtFig2;
        private TextBox txtFig1;
        private PictureBox picFig3;
        private PictureBox picFig2;
        private PictureBox picFig1;
        private Label lblNumeros;
        private Panel pnlDerecho;
        private DataGridView grid;
        private DataGridViewTextBoxColumn colJugada;
        private DataGridViewTextBoxColumn colMonto;
        private Panel pnlTotales;
        private Button btnVender;
        private Button btnQuitar;
        private Label lblTotal;
        private Label lblTicket;
        private Label lblEstado;

        public TripletaForm(Catalogo cat, DivisaDto divisaActual)
        {
            InitializeComponent();
            lblTicket.Visible = false;
            // lblTicket is hidden, so the total label moves up into its place.
            lblTotal.Top = 18;
            // Must be assigned before cboDivisa gets its DataSource, because the combo's
            // SelectedIndexChanged handler, wired in InitializeComponent, reaches `_cat` through
            // CargarJuegos.
            _cat = cat;
            CerrarConEscape = true;

            foreach (var t in new[] { txtFig1, txtFig2, txtFig3 })
            {
                Ui.SoloDigitos(t);
                t.TextChanged += Figura_TextChanged;
                t.KeyDown += Figura_KeyDown;
            }
            Ui.SoloMonto(txtMonto);

            txtMonto.KeyDown += (s, e) => { if (e.KeyCode == Keys.Return) { e.SuppressKeyPress = true; Agregar(); } };
            grid.KeyDown += (s, e) => { if (e.KeyCode == Keys.Delete) Quitar(); };

            lstJuegos.ItemCheck += (s, e) =>
            {
                // ItemCheck fires before the check state changes, so the refresh is posted with
                // BeginInvoke to run after CheckedIndices is updated; with no handle yet,
                // LlenarJuegos calls the handler directly instead.
                if (IsHandleCreated) BeginInvoke(new Action(() => lstJuegos_SelectedIndexChanged(lstJuegos, EventArgs.Empty)));
            };
            lstJuegos.KeyDown += (s, e) =>
            {
                if (e.Control && e.KeyCode == Keys.A)
                {
                    e.SuppressKeyPress = true;
                    // Each SetItemChecked raises ItemCheck, so Ctrl+A posts one refresh per item;
                    // the last one sees every game checked.
                    for (int i = 0; i < lstJuegos.Items.Count; i++) lstJuegos.SetItemChecked(i, true);
                }
                else if (e.KeyCode == Keys.Return) { e.SuppressKeyPress = true; txtFig1.Focus(); }
            };

            lstJuegos.DisplayMember = "Nombre";
            cboDivisa.DisplayMember = "Codigo";

            // Only currencies that have at least one tripleta game are offered; an empty list
            // leaves Divisa null, and TripletaForm_Shown then closes the form.
            var divisas = cat.Divisas.Where(d => cat.Tripletas(d.Id).Any()).ToList();
            cboDivisa.DataSource = divisas;
            // Keeps the caller's currency when it is offered, matched by Id; otherwise the first
            // one offered is used.
            var sel = divisas.FirstOrDefault(d => divisaActual != null && d.Id == divisaActual.Id)
                      ?? divisas.FirstOrDefault();
            if (sel != null) cboDivisa.SelectedItem = sel;

            CargarJuegos();
            LimpiarFiguras();
        }

        private DivisaDto Divisa { get { return cboDivisa.SelectedItem as DivisaDto; } }

        private List<JuegoDto> JuegosElegidos
        {
            // Checked games in list order, so the first checked game and the first four names
            // shown are stable.
            get { return lstJuegos.CheckedIndices.Cast<int>().OrderBy(i => i).Select(i => (JuegoDto)lstJuegos.Items[i]).ToList(); }
        }
        private JuegoDto Juego
        {
            // La referencia de normalización (la que determina los números que se
            // eligen, aunque el resultado se use en todas las marcadas) es la de más
            // números; el método de entrada se normaliza después por juego.
            get { return JuegosElegidos.OrderByDescending(j => CantidadNumeros(_cat.TipoNumeracion(j))).FirstOrDefault(); }
        }

        /// <summary>
        /// Count of selectable numbers; for example NumeroMaximo 36 with zero allowed and double
        /// zero not allowed gives 36 + 1 + 0 = 37. A null type counts 0, so it ranks last in Juego.
        /// </summary>
        private static int CantidadNumeros(TipoJuegoDto tipo)
        {
            return tipo == null ? 0 : tipo.NumeroMaximo + (tipo.PermiteCero ? 1 : 0) + (tipo.PermiteDobleCero ? 1 : 0);
        }

        private void LlenarJuegos()
        {
            // Checked Ids are read before Clear so the checks survive a reload, matched by Id
            // because the catalog objects may be new instances.
            var marcados = new HashSet<int>(JuegosElegidos.Select(j => j.Id));
            lstJuegos.BeginUpdate();
            lstJuegos.Items.Clear();
            if (Divisa != null)
            {
                foreach (var j in _cat.Tripletas(Divisa.Id)) lstJuegos.Items.Add(j);
            }
            for (int i = 0; i < lstJuegos.Items.Count; i++)
            {
                if (marcados.Contains(((JuegoDto)lstJuegos.Items[i]).Id)) lstJuegos.SetItemChecked(i, true);
            }
            if (lstJuegos.CheckedIndices.Count > 0) lstJuegos.SelectedIndex = lstJuegos.CheckedIndices[0];
            lstJuegos.EndUpdate();
            // Called directly because the deferred ItemCheck refresh does not run when no handle
            // exists yet.
            lstJuegos_SelectedIndexChanged(lstJuegos, EventArgs.Empty);
        }

        private static string Rango(TipoJuegoDto tipo)
        {
            // For example, zero and double zero allowed with NumeroMaximo 36 gives "0, 00, 01 al
            // 36"; a null type gives an empty string.
            return tipo == null ? string.Empty
                : (tipo.PermiteCero ? "0, " : string.Empty)
                  + (tipo.PermiteDobleCero ? "00, " : string.Empty)
                  + "01 al " + tipo.NumeroMaximo.ToString("00");
        }

        private void TripletaForm_Shown(object sender, EventArgs e)
        {
            // Divisa is null only when no currency has tripleta games, which the constructor's
            // filter decides.
            if (Divisa == null)
            {
                Ui.Aviso(this, "Su taquilla no tiene tripletas habilitadas.", "Atención");
                Close();
                return;
            }
            // A lone tripleta comes checked, so the cashier starts right at the numbers.
            if (lstJuegos.Items.Count == 1) { lstJuegos.SetItemChecked(0, true); txtFig1.Focus(); }
            else lstJuegos.Focus();
        }

        /// <summary>
        /// Plays are priced in the current currency, so a currency change drops them; the explicit
        /// refresh also covers the case where CargarJuegos returns early.
        /// </summary>
        private void cboDivisa_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_jugadas.Count > 0)
            {
                _jugadas.Clear();
                RefrescarLista();
            }
            CargarJuegos();
        }

        private void CargarJuegos()
        {
            if (Divisa == null) return;
            var color = Catalogo.ColorDivisa(Divisa);
            lblMonto.Text = "Monto " + Divisa.Simbolo;
            lblEstado.BackColor = color;
            // USD gets a dark green list background; every other currency keeps the default info
            // color.
            grid.BackgroundColor = Divisa.Codigo == "USD" ? Color.FromArgb(0, 110, 0) : SystemColors.Info;
            LlenarJuegos();
            RefrescarLista();
        }

        /// <summary>
        /// Rebuilds the hint text for three cases: nothing checked, several checked, or exactly
        /// one, where the draw window and number range are shown.
        /// </summary>
        private void lstJuegos_SelectedIndexChanged(object sender, EventArgs e)
        {
            var juegos = JuegosElegidos;
            var juego = juegos.FirstOrDefault();
            if (juego == null)
            {
                lblVentana.Text = "Marque una o varias tripletas";
                ActualizarFiguras();
                return;
            }
            if (juegos.Count > 1)
            {
                // With six games checked, this shows four names followed by " y 2 más".
                string nombres = string.Join(", ", juegos.Take(4).Select(x => x.Nombre))
                                 + (juegos.Count > 4 ? " y " + (juegos.Count - 4) + " más" : string.Empty);
                // Games with no draws are only counted here; Agregar lists them as omitted when it
                // skips them.
                int sinSorteos = juegos.Count(x => x.Sorteos == null || x.Sorteos.Count == 0);
                lblVentana.Text = $"{juegos.Count} tripletas marcadas: {nombres}.\n"
                                  + "La jugada se agrega en cada una; cada tripleta cubre sus propios próximos sorteos."
                                  + (sinSorteos > 0 ? $"\n{sinSorteos} no tiene(n) sorteos disponibles y no se agregará(n)." : string.Empty);
                ActualizarFiguras();
                return;
            }
            var tipo = _cat.TipoNumeracion(juego);
            string numeros = tipo == null ? string.Empty : "Números: " + Rango(tipo);
            var hoy = ServerClock.Now.Date;
            if (juego.Sorteos == null || juego.Sorteos.Count == 0)
            {
                // When there are no draws on a Saturday or Sunday the weekend explanation is
                // shown, and on other days the generic one.
                lblVentana.Text = (hoy.DayOfWeek == DayOfWeek.Sunday || hoy.DayOfWeek == DayOfWeek.Saturday
                                      ? "No disponible: la tripleta terminaría el lunes. Los domingos se vende solo en los primeros horarios, para que su premio sea el mismo día.\n"
                                      : "Este juego no tiene sorteos para cubrir una tripleta.\n")
                                  + numeros;
            }
            else
            {
                // The multiplier shows at most two decimals with trailing zeros dropped, so 500
                // prints as x500. The window runs from the first to the last draw in
                // juego.Sorteos.
                lblVentana.Text = string.Format("Paga x{0:0.##}. Debe acertar los 3 números, en cualquier orden, en los próximos {1} sorteos: ", juego.Multiplicador, juego.Sorteos.Count)
                                  + "de " + Catalogo.FechaHoraBonita(juego.Sorteos.First().FechaHora, hoy)
                                  + " a " + Catalogo.FechaHoraBonita(juego.Sorteos.Last().FechaHora, hoy)
                                  + " (según la hora de venta).\n" + numeros;
            }
            ActualizarFiguras();
        }

        private void Figura_TextChanged(object sender, EventArgs e) { ActualizarFiguras(); }

        private void ActualizarFiguras()
        {
            // All three boxes are validated against the numbering of the game with the most
            // numbers, so a number valid there may still be rejected for a smaller game in
            // Agregar.
            var tipo = _cat.TipoNumeracion(Juego);
            Mostrar(txtFig1, picFig1, tipo);
            Mostrar(txtFig2, picFig2, tipo);
            Mostrar(txtFig3, picFig3, tipo);
        }

        private static void Mostrar(TextBox txt, PictureBox pic, TipoJuegoDto tipo)
        {
            // A null result from Normalizar means the text is not a valid number for this type.
            string n = tipo == null ? null : ReglasNumero.Normalizar(txt.Text, tipo);
            // Empty text stays black; only text that does not normalize turns red.
            txt.ForeColor = txt.TextLength > 0 && n == null ? Color.Red : Color.Black;
            // The figure image appears only for a valid number in a type that shows figures;
            // otherwise the generic coin image is used.
            pic.Image = n != null && tipo.MuestraFigura ? ImageStore.Figura(n, tipo) : ImageStore.Get(ImageStore.Moneda);
        }

        private void LimpiarFiguras() { txtFig1.Clear(); txtFig2.Clear(); txtFig3.Clear(); ActualizarFiguras(); }

        private void Figura_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode != Keys.Return) return;
            e.SuppressKeyPress = true;
            // Enter moves focus from the first number to the second, then the third, then the
            // stake, where Enter runs Agregar. This lets a play be entered from the keyboard
            // alone.
            if (sender == txtFig1) txtFig2.Focus();
            else if (sender == txtFig2) txtFig3.Focus();
            else txtMonto.Focus();
        }

        private void btnAgregar_Click(object sender, EventArgs e) { Agregar(); }

        /// <summary>
        /// Validates the games and the stake once, then adds the same numbers to every checked game
        /// and collects per-game reasons for skipped or capped entries.
        /// </summary>
        private void Agregar()
        {
            var juegos = JuegosElegidos;
            if (juegos.Count == 0 || Divisa == null)
            {
                Ui.Aviso(this, "Marque una o varias tripletas.", "Atención");
                lstJuegos.Focus();
                return;
            }
            bool unoSolo = juegos.Count == 1;
            // Only a single checked game is rejected here; with several, games without draws are
            // skipped inside the loop and reported.
            if (unoSolo && (juegos[0].Sorteos == null || juegos[0].Sorteos.Count == 0))
            {
                Ui.Aviso(this, "Este juego no tiene sorteos para cubrir una tripleta.", "Juego cerrado");
                return;
            }

            decimal monto;
            if (!Catalogo.TryParseMonto(txtMonto.Text, out monto))
            {
                Ui.Aviso(this, "Ingrese un monto válido.", "Atención");
                txtMonto.Focus();
                return;
            }
            if (Catalogo.TieneDecimalesNoPermitidos(monto, Divisa))
            {
                Ui.Aviso(this, "En bolívares (Bs) el monto debe ser un número entero, sin decimales.", "Atención");
                txtMonto.Focus();
                return;
            }

            // La misma serie de tres números se usa en cada tripleta marcada.
            string entrada = txtFig1.Text + "," + txtFig2.Text + "," + txtFig3.Text;
            var omitidas = new List<string>();
            var ajustadas = new List<string>();
            int cuantas = 0;
            foreach (var juego in juegos)
            {
                if (juego.Sorteos == null || juego.Sorteos.Count == 0)
                {
                    omitidas.Add(juego.Nombre + ": no tiene sorteos disponibles.");
                    continue;
                }
                var tipo = _cat.TipoNumeracion(juego);
                if (tipo == null)
                {
                    omitidas.Add(juego.Nombre + ": no tiene configurada su numeración.");
                    continue;
                }
                string numero = ReglasNumero.NormalizarTripleta(
                    entrada, tipo.NumeroMaximo, tipo.PermiteCero, tipo.PermiteDobleCero);
                if (numero == null)
                {
                    // Games that reject the numbers are skipped without an entry in omitidas; the
                    // "three valid numbers" warning appears only when nothing was added and
                    // nothing was listed.
                    continue;
                }
                decimal montoJ = monto;
                var cfg = _cat.Config(juego.Id, Divisa.Id);
                // A stake below the minimum skips the game; a stake above the maximum is cut to
                // it. For example, with limits 1 and 100, a stake of 150 is added as 100 and
                // listed in ajustadas.
                if (cfg != null && montoJ < cfg.MinApuesta)
                {
                    omitidas.Add(juego.Nombre + ": la apuesta mínima es " + Catalogo.Monto(cfg.MinApuesta, Divisa) + ".");
                    continue;
                }
                if (cfg != null && montoJ > cfg.MaxApuesta)
                {
                    ajustadas.Add(juego.Nombre + ": " + Catalogo.Monto(cfg.MaxApuesta, Divisa));
                    montoJ = cfg.MaxApuesta;
                }
                // Matches the same game and the same three numbers in any order, so "05,12,30" and
                // "30,05,12" merge into one play.
                var existente = _jugadas.FirstOrDefault(x => x.Juego.Id == juego.Id
                    && ReglasNumero.SonMismosNumeros(ReglasNumero.PartesTripleta(x.Numero), ReglasNumero.PartesTripleta(numero)));
                if (existente != null)
                    existente.Monto = cfg != null ? Math.Min(cfg.MaxApuesta, existente.Monto + montoJ) : existente.Monto + montoJ;
                else
                    _jugadas.Add(new JugadaVenta { Juego = juego, Numero = numero, Monto = montoJ });
                // Counts both new and merged plays.
                cuantas++;
            }
            if (cuantas == 0)
            {
                if (omitidas.Count == 0)
                {
                    Ui.Aviso(this, "Ingrese tres números válidos y distintos.", "Atención");
                    txtFig1.Focus();
                    return;
                }
                if (unoSolo)
                {
                    // With one game, the "Name: " prefix is dropped and only the reason after ": "
                    // is shown.
                    Ui.Aviso(this, omitidas[0].Substring(omitidas[0].IndexOf(": ", StringComparison.Ordinal) + 2), "Atención");
                    return;
                }
                Ui.Aviso(this, "No se agregó en ninguna tripleta:\n\n" + string.Join("\n", omitidas), "Atención");
                txtFig1.Focus();
                return;
            }
            // The list is refreshed before the notices, so the new rows are already visible behind
            // the dialogs.
            RefrescarLista();
            if (ajustadas.Count > 0)
                Ui.Aviso(this, unoSolo
                        ? "Monto excedido. Se establece la apuesta máxima (" + ajustadas[0].Substring(ajustadas[0].IndexOf(": ", StringComparison.Ordinal) + 2) + ")."
                        : "Monto excedido. Se establece la apuesta máxima en:\n\n" + string.Join("\n", ajustadas),
                    "Monto ajustado");
            if (omitidas.Count > 0)
                Ui.Aviso(this, "Se agregó en " + cuantas + " de " + juegos.Count + " tripletas. No se agregó en:\n\n" + string.Join("\n", omitidas), "Tripletas no agregadas");
            // Only the numbers are cleared; the stake stays so the next play can reuse it.
            LimpiarFiguras();
            txtFig1.Focus();
        }

        private void btnQuitar_Click(object sender, EventArgs e) { Quitar(); }

        /// <summary>
        /// Removes every selected row's play through its Tag reference, and does nothing while a
        /// sale is running.
        /// </summary>
        private void Quitar()
        {
            if (_vendiendo) return;
            foreach (DataGridViewRow fila in grid.SelectedRows)
            {
                var jugada = fila.Tag as JugadaVenta;
                if (jugada != null) _jugadas.Remove(jugada);
            }
            RefrescarLista();
        }

        private void RefrescarLista()
        {
            grid.Rows.Clear();
            foreach (var jugada in _jugadas)
            {
                // Rows are rebuilt from `_jugadas`; the commas in the number become " - ", and the
                // Tag links the row back to its play for Quitar.
                int r = grid.Rows.Add(jugada.Juego.Nombre + "  " + jugada.Numero.Replace(",", " - "), Catalogo.Monto(jugada.Monto, Divisa));
                grid.Rows[r].Tag = jugada;
            }
            lblTotal.Text = "Total: " + Catalogo.Monto(_jugadas.Sum(x => x.Monto), Divisa) + "  (" + _jugadas.Count + " jug.)";
        }

        private void btnVender_Click(object sender, EventArgs e) { Vender(); }

        /// <summary>
        /// Sends the whole list as one ticket and prints it. The flag is set before the first
        /// await, so the button and F12 cannot start a second sale, and the finally block always
        /// restores the form.
        /// </summary>
        private async void Vender()
        {
            if (_vendiendo) return;
            if (_jugadas.Count == 0) { Ui.Info(this, "No hay jugadas en la lista para vender.", "Información"); return; }
            if (!VentaFlujo.TotalValido(this, _jugadas, Divisa)) return;
            if (!Ui.Confirmar(this, "¿Desea vender e imprimir las tripletas?\n\n" + lblTotal.Text, "Impresión")) return;
            _vendiendo = true;
            Habilitar(false);
            try
            {
                var divisa = Divisa;
                // Solo se modifica la lista que realmente se envió.
                var enviadas = _jugadas.ToList();
                var req = new CrearTicketRequest
                {
                    DivisaId = divisa.Id,
                    IdempotencyKey = Guid.NewGuid(),
                    Jugadas = enviadas.Select(j => new JugadaRequest { JuegoId = j.Juego.Id, SorteoId = null, Numero = j.Numero, Monto = j.Monto }).ToList()
                };
                var vendido = await VentaFlujo.EnviarAsync(this, req, enviadas, divisa,
                    (mostrar, msg) => lblEstado.Text = mostrar ? msg : "Listo",
                    ajustes => { VentaFlujo.AplicarAjustes(ajustes, enviadas, _jugadas); RefrescarLista(); },
                    ActualizarSesion);
                // A null result means nothing was sold; the list is kept, and the finally block
                // re-enables the form.
                if (vendido == null) return;
                UltimoTicket = vendido.Ticket;
                lblEstado.Text = "Imprimiendo ticket...";
                string texto = TicketFormatter.Venta(vendido.Ticket, _cat);
                string impresora = PrinterService.ImpresoraActual(_cat.Taquilla.NombreImpresora);
                string error = await TicketPreviewForm.ImprimirAsync(this, texto, "tripleta", impresora, "Ticket N° " + vendido.Ticket.Control);
                // A print failure does not undo the sale, so the list is cleared below anyway and
                // the message points to reprinting.
                if (error != null)
                    Ui.Error(this, error + "\n\nEl ticket N° " + vendido.Ticket.Control + " SÍ fue vendido. Puede reimprimirlo en Acciones > Reimprimir último ticket.", "Impresión");
                _jugadas.Clear();
                RefrescarLista();
                await ActualizarSesion();
            }
            finally
            {
                _vendiendo = false;
                Habilitar(true);
                lblEstado.Text = "Listo";
                txtFig1.Focus();
            }
        }

        /// <summary>
        /// Reloads the session and replaces the catalog; on failure the old catalog stays.
        /// Remaining plays are re-pointed to the new game objects, keeping the old object when the
        /// Id is gone.
        /// </summary>
        private async System.Threading.Tasks.Task ActualizarSesion()
        {
            var res = await ApiClient.Actual.SesionAsync();
            if (!res.Ok) return;
            _cat = new Catalogo(res.Data);
            LlenarJuegos();
            foreach (var j in _jugadas) j.Juego = _cat.Juego(j.Juego.Id) ?? j.Juego;
        }

        /// <summary>
        /// During a sale every input is disabled, Escape no longer closes the form and the wait
        /// cursor is shown.
        /// </summary>
        private void Habilitar(bool h)
        {
            cboDivisa.Enabled = lstJuegos.Enabled = txtFig1.Enabled = txtFig2.Enabled = txtFig3.Enabled = txtMonto.Enabled = btnAgregar.Enabled = btnQuitar.Enabled = btnVender.Enabled = h;
            CerrarConEscape = h;
            Cursor = h ? Cursors.Default : Cursors.WaitCursor;
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            switch (keyData)
            {
                case Keys.F2:
                    // F2 clears the whole list after confirmation and does nothing while selling
                    // or when the list is empty.
                    if (!_vendiendo && _jugadas.Count > 0 && Ui.Confirmar(this, "¿Desea eliminar la lista de tripletas?", "Confirmación"))
                    {
                        _jugadas.Clear();
                        RefrescarLista();
                    }
                    // F2 and F12 return true, so the key is consumed even when no action runs.
                    return true;
                case Keys.F12:
                    Vender();
                    return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Closing is refused while a sale is running, whatever the close reason.
            if (_vendiendo) { e.Cancel = true; return; }
            // The unsold-list prompt appears only when the user closes the form; other close
            // reasons skip it.
            if (_jugadas.Count > 0 && e.CloseReason == CloseReason.UserClosing
                && !Ui.Confirmar(this, "Hay tripletas sin vender. ¿Desea cerrar la ventana?", "Confirmación"))
            {
                e.Cancel = true;
                return;
            }
            base.OnFormClosing(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null) components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout: currency and game list on the left, numbers and stake in the center,
        /// the play list and totals on the right, and the status bar at the bottom. It also wires
        /// the list, combo, button and Shown handlers that the rest of the form relies on. Each
        /// number box accepts at most two characters.
        /// </summary>
        private void InitializeComponent()
        {
            var estiloMonto = new DataGridViewCellStyle();
            pnlIzquierdo = new Panel();
            lstJuegos = new CheckedListBox();
            lblJuegos = new Label();
            cboDivisa = new ComboBox();
            lblDivisa = new Label();
            pnlCentro = new Panel();
            lblVentana = new Label();
            btnAgregar = new Button();
            txtMonto = new TextBox();
            lblMonto = new Label();
            txtFig3 = new TextBox();
            txtFig2 = new TextBox();
            txtFig1 = new TextBox();
            picFig3 = new PictureBox();
            picFig2 = new PictureBox();
            picFig1 = new PictureBox();
            lblNumeros = new Label();
            pnlDerecho = new Panel();
            grid = new DataGridView();
            colJugada = new DataGridViewTextBoxColumn();
            colMonto = new DataGridViewTextBoxColumn();
            pnlTotales = new Panel();
            btnVender = new Button();
            btnQuitar = new Button();
            lblTotal = new Label();
            lblTicket = new Label();
            lblEstado = new Label();
            pnlIzquierdo.SuspendLayout();
            pnlCentro.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)picFig3).BeginInit();
            ((System.ComponentModel.ISupportInitialize)picFig2).BeginInit();
            ((System.ComponentModel.ISupportInitialize)picFig1).BeginInit();
            pnlDerecho.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)grid).BeginInit();
            pnlTotales.SuspendLayout();
            SuspendLayout();
            // 
            // pnlIzquierdo
            // 
            pnlIzquierdo.Controls.Add(lstJuegos);
            pnlIzquierdo.Controls.Add(lblJuegos);
            pnlIzquierdo.Controls.Add(cboDivisa);
            pnlIzquierdo.Controls.Add(lblDivisa);
            pnlIzquierdo.Dock = DockStyle.Left;
            pnlIzquierdo.Location = new Point(0, 0);
            pnlIzquierdo.Name = "pnlIzquierdo";
            pnlIzquierdo.Padding = new Padding(6);
            pnlIzquierdo.Size = new Size(210, 421);
            pnlIzquierdo.TabIndex = 0;
            // 
            // lstJuegos
            // 
            lstJuegos.CheckOnClick = true;
            lstJuegos.Dock = DockStyle.Fill;
            lstJuegos.Font = new Font("Century Gothic", 11.25f);
            lstJuegos.IntegralHeight = false;
            lstJuegos.ItemHeight = 20;
            lstJuegos.Location = new Point(6, 81);
            lstJuegos.Name = "lstJuegos";
            lstJuegos.Size = new Size(198, 334);
            lstJuegos.TabIndex = 1;
            lstJuegos.SelectedIndexChanged += lstJuegos_SelectedIndexChanged;
            // 
            // lblJuegos
            // 
            lblJuegos.Dock = DockStyle.Top;
            lblJuegos.Font = new Font("Arial", 9.75f, FontStyle.Bold);
            lblJuegos.Location = new Point(6, 53);
            lblJuegos.Name = "lblJuegos";
            lblJuegos.Padding = new Padding(0, 8, 0, 0);
            lblJuegos.Size = new Size(198, 28);
            lblJuegos.TabIndex = 2;
            lblJuegos.Text = "Tripletas";
            // 
            // cboDivisa
            // 
            cboDivisa.Dock = DockStyle.Top;
            cboDivisa.DropDownStyle = ComboBoxStyle.DropDownList;
            cboDivisa.Font = new Font("Arial", 12f, FontStyle.Bold);
            cboDivisa.Location = new Point(6, 26);
            cboDivisa.Name = "cboDivisa";
            cboDivisa.Size = new Size(198, 27);
            cboDivisa.TabIndex = 0;
            cboDivisa.SelectedIndexChanged += cboDivisa_SelectedIndexChanged;
            // 
            // lblDivisa
            // 
            lblDivisa.Dock = DockStyle.Top;
            lblDivisa.Font = new Font("Arial", 9.75f, FontStyle.Bold);
            lblDivisa.Location = new Point(6, 6);
            lblDivisa.Name = "lblDivisa";
            lblDivisa.Size = new Size(198, 20);
            lblDivisa.TabIndex = 3;
            lblDivisa.Text = "Moneda";
            // 
            // pnlCentro
            // 
            pnlCentro.BackColor = Color.White;
            pnlCentro.Controls.Add(lblVentana);
            pnlCentro.Controls.Add(btnAgregar);
            pnlCentro.Controls.Add(txtMonto);
            pnlCentro.Controls.Add(lblMonto);
            pnlCentro.Controls.Add(txtFig3);
            pnlCentro.Controls.Add(txtFig2);
            pnlCentro.Controls.Add(txtFig1);
            pnlCentro.Controls.Add(picFig3);
            pnlCentro.Controls.Add(picFig2);
            pnlCentro.Controls.Add(picFig1);
            pnlCentro.Controls.Add(lblNumeros);
            pnlCentro.Dock = DockStyle.Left;
            pnlCentro.Location = new Point(210, 0);
            pnlCentro.Name = "pnlCentro";
            pnlCentro.Size = new Size(300, 421);
            pnlCentro.TabIndex = 1;
            // 
            // lblVentana
            // 
            lblVentana.Font = new Font("Arial", 9.75f);
            lblVentana.ForeColor = Color.DimGray;
            lblVentana.Location = new Point(12, 244);
            lblVentana.Name = "lblVentana";
            lblVentana.Size = new Size(274, 79);
            lblVentana.TabIndex = 0;
            lblVentana.Text = "Seleccione una tripleta";
            // 
            // btnAgregar
            // 
            btnAgregar.Font = new Font("Arial", 12f, FontStyle.Bold);
            btnAgregar.Location = new Point(200, 196);
            btnAgregar.Name = "btnAgregar";
            btnAgregar.Size = new Size(86, 35);
            btnAgregar.TabIndex = 4;
            btnAgregar.Text = "Agregar";
            btnAgregar.UseVisualStyleBackColor = true;
            btnAgregar.Click += btnAgregar_Click;
            // 
            // txtMonto
            // 
            txtMonto.Font = new Font("Arial", 18f, FontStyle.Bold);
            txtMonto.Location = new Point(12, 196);
            txtMonto.MaxLength = 12;
            txtMonto.Name = "txtMonto";
            txtMonto.Size = new Size(180, 35);
            txtMonto.TabIndex = 3;
            txtMonto.TextAlign = HorizontalAlignment.Right;
            // 
            // lblMonto
            // 
            lblMonto.AutoSize = true;
            lblMonto.Font = new Font("Arial", 9.75f, FontStyle.Bold);
            lblMonto.Location = new Point(12, 176);
            lblMonto.Name = "lblMonto";
            lblMonto.Size = new Size(46, 16);
            lblMonto.TabIndex = 5;
            lblMonto.Text = "Monto";
            // 
            // txtFig3
            // 
            txtFig3.Font = new Font("Arial", 18f, FontStyle.Bold);
            txtFig3.Location = new Point(200, 126);
            txtFig3.MaxLength = 2;
            txtFig3.Name = "txtFig3";
            txtFig3.Size = new Size(86, 35);
            txtFig3.TabIndex = 2;
            txtFig3.TextAlign = HorizontalAlignment.Center;
            // 
            // txtFig2
            // 
            txtFig2.Font = new Font("Arial", 18f, FontStyle.Bold);
            txtFig2.Location = new Point(106, 126);
            txtFig2.MaxLength = 2;
            txtFig2.Name = "txtFig2";
            txtFig2.Size = new Size(86, 35);
            txtFig2.TabIndex = 1;
            txtFig2.TextAlign = HorizontalAlignment.Center;
            // 
            // txtFig1
            // 
            txtFig1.Font = new Font("Arial", 18f, FontStyle.Bold);
            txtFig1.Location = new Point(12, 126);
            txtFig1.MaxLength = 2;
            txtFig1.Name = "txtFig1";
            txtFig1.Size = new Size(86, 35);
            txtFig1.TabIndex = 0;
            txtFig1.TextAlign = HorizontalAlignment.Center;
            // 
            // picFig3
            // 
            picFig3.Location = new Point(200, 34);
            picFig3.Name = "picFig3";
            picFig3.Size = new Size(86, 86);
            picFig3.SizeMode = PictureBoxSizeMode.Zoom;
            picFig3.TabIndex = 6;
            picFig3.TabStop = false;
            // 
            // picFig2
            // 
            picFig2.Location = new Point(106, 34);
            picFig2.Name = "picFig2";
            picFig2.Size = new Size(86, 86);
            picFig2.SizeMode = PictureBoxSizeMode.Zoom;
            picFig2.TabIndex = 7;
            picFig2.TabStop = false;
            // 
            // picFig1
            // 
            picFig1.Location = new Point(12, 34);
            picFig1.Name = "picFig1";
            picFig1.Size = new Size(86, 86);
            picFig1.SizeMode = PictureBoxSizeMode.Zoom;
            picFig1.TabIndex = 8;
            picFig1.TabStop = false;
            // 
            // lblNumeros
            // 
            lblNumeros.AutoSize = true;
            lblNumeros.Font = new Font("Arial", 9.75f, FontStyle.Bold);
            lblNumeros.Location = new Point(12, 10);
            lblNumeros.Name = "lblNumeros";
            lblNumeros.Size = new Size(138, 16);
            lblNumeros.TabIndex = 9;
            lblNumeros.Text = "Números (3 distintos)";
            // 
            // pnlDerecho
            // 
            pnlDerecho.Controls.Add(grid);
            pnlDerecho.Controls.Add(pnlTotales);
            pnlDerecho.Dock = DockStyle.Fill;
            pnlDerecho.Location = new Point(510, 0);
            pnlDerecho.Name = "pnlDerecho";
            pnlDerecho.Size = new Size(314, 421);
            pnlDerecho.TabIndex = 2;
            // 
            // grid
            // 
            grid.AllowUserToAddRows = false;
            grid.AllowUserToDeleteRows = false;
            grid.AllowUserToResizeRows = false;
            grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            grid.BackgroundColor = SystemColors.Info;
            grid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            grid.Columns.AddRange(new DataGridViewColumn[] { colJugada, colMonto });
            grid.Dock = DockStyle.Fill;
            grid.Font = new Font("Arial", 10f, FontStyle.Bold);
            grid.Location = new Point(0, 0);
            grid.Name = "grid";
            grid.ReadOnly = true;
            grid.RowHeadersVisible = false;
            grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            grid.Size = new Size(314, 311);
            grid.TabIndex = 0;
            grid.TabStop = false;
            // 
            // colJugada
            // 
            colJugada.FillWeight = 65f;
            colJugada.HeaderText = "Jugada";
            colJugada.Name = "colJugada";
            colJugada.ReadOnly = true;
            // 
            // colMonto
            // 
            estiloMonto.Alignment = DataGridViewContentAlignment.MiddleRight;
            colMonto.DefaultCellStyle = estiloMonto;
            colMonto.FillWeight = 35f;
            colMonto.HeaderText = "Monto";
            colMonto.Name = "colMonto";
            colMonto.ReadOnly = true;
            // 
            // pnlTotales
            // 
            pnlTotales.Controls.Add(btnVender);
            pnlTotales.Controls.Add(btnQuitar);
            pnlTotales.Controls.Add(lblTotal);
            pnlTotales.Controls.Add(lblTicket);
            pnlTotales.Dock = DockStyle.Bottom;
            pnlTotales.Location = new Point(0, 311);
            pnlTotales.Name = "pnlTotales";
            pnlTotales.Size = new Size(314, 110);
            pnlTotales.TabIndex = 1;
            // 
            // btnVender
            // 
            btnVender.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            btnVender.BackColor = Color.SeaGreen;
            btnVender.Font = new Font("Arial", 11f, FontStyle.Bold);
            btnVender.ForeColor = Color.White;
            btnVender.Location = new Point(150, 64);
            btnVender.Name = "btnVender";
            btnVender.Size = new Size(156, 36);
            btnVender.TabIndex = 1;
            btnVender.TabStop = false;
            btnVender.Text = "Vender (F12)";
            btnVender.UseVisualStyleBackColor = false;
            btnVender.Click += btnVender_Click;
            // 
            // btnQuitar
            // 
            btnQuitar.Location = new Point(8, 64);
            btnQuitar.Name = "btnQuitar";
            btnQuitar.Size = new Size(110, 36);
            btnQuitar.TabIndex = 0;
            btnQuitar.TabStop = false;
            btnQuitar.Text = "Quitar (Supr)";
            btnQuitar.UseVisualStyleBackColor = true;
            btnQuitar.Click += btnQuitar_Click;
            // 
            // lblTotal
            // 
            lblTotal.AutoSize = true;
            lblTotal.Font = new Font("Arial", 12f, FontStyle.Bold);
            lblTotal.ForeColor = Color.DarkRed;
            lblTotal.Location = new Point(8, 30);
            lblTotal.Name = "lblTotal";
            lblTotal.Size = new Size(87, 19);
            lblTotal.TabIndex = 2;
            lblTotal.Text = "Total: 0,00";
            // 
            // lblTicket
            // 
            lblTicket.AutoSize = true;
            lblTicket.Font = new Font("Arial", 10f, FontStyle.Bold);
            lblTicket.Location = new Point(8, 8);
            lblTicket.Name = "lblTicket";
            lblTicket.Size = new Size(85, 16);
            lblTicket.TabIndex = 3;
            lblTicket.Text = "Ticket N°: 0";
            // 
            // lblEstado
            // 
            lblEstado.BackColor = Color.DodgerBlue;
            lblEstado.Dock = DockStyle.Bottom;
            lblEstado.Font = new Font("Arial", 9.75f, FontStyle.Bold);
            lblEstado.ForeColor = Color.White;
            lblEstado.Location = new Point(0, 421);
            lblEstado.Name = "lblEstado";
            lblEstado.Padding = new Padding(6, 0, 0, 0);
            lblEstado.Size = new Size(824, 24);
            lblEstado.TabIndex = 3;
            lblEstado.Text = "Listo";
            lblEstado.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // TripletaForm
            // 
            AutoScaleDimensions = new SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(824, 445);
            Controls.Add(pnlDerecho);
            Controls.Add(pnlCentro);
            Controls.Add(pnlIzquierdo);
            Controls.Add(lblEstado);
            MinimumSize = new Size(820, 440);
            Name = "TripletaForm";
            Text = "Tripletas";
            Shown += TripletaForm_Shown;
            pnlIzquierdo.ResumeLayout(false);
            pnlCentro.ResumeLayout(false);
            pnlCentro.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)picFig3).EndInit();
            ((System.ComponentModel.ISupportInitialize)picFig2).EndInit();
            ((System.ComponentModel.ISupportInitialize)picFig1).EndInit();
            pnlDerecho.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)grid).EndInit();
            pnlTotales.ResumeLayout(false);
            pnlTotales.PerformLayout();
            ResumeLayout(false);
        }
    }
}
