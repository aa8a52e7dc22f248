/*
 * Runs the cashier's sales screen for one catalog snapshot and one selected currency. The snapshot
 * supplies the currency tabs, draws and game tabs. The play list, selected draws and cached limits
 * belong to the current currency, and all three are cleared whenever the currency changes. A
 * session refresh replaces the catalog and reapplies it, keeping the current currency and plays
 * unless the list of currencies changed, then refetches the limits. MostrarCupo derives the
 * remaining amount for the typed number from those limits minus what is already in the play list.
 * An invalid-session event from the API client is shown once on the UI thread, then the form
 * closes with CerrarSesionSolicitado set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Apuesta.Contracts;
using Apuesta.Taquilla.Domain;
using Apuesta.Taquilla.Infrastructure;
using Apuesta.Taquilla.Printing;

namespace Apuesta.Taquilla.UI
{
    /// <summary>Pantalla principal de venta: sorteos visibles/seleccionados, entrada de jugadas, lista de jugadas y cupos.</summary>
    public partial class MainForm : Form
    {
        /// <summary>
        /// Catalog snapshot; replaced as a whole on every successful session refresh, never edited
        /// in place.
        /// </summary>
        Catalogo _cat;
        /// <summary>
        /// Selected currency; stays null until CambiarDivisa receives a valid index, and several
        /// methods return early while it is null.
        /// </summary>
        DivisaDto _divisa;
        /// <summary>
        /// ActualizarTodo does nothing while this is set.
        /// </summary>
        bool _vendiendo;
        /// <summary>
        /// Raised while tab pages are cleared, added or selected in code; ActualizarPestanas saves
        /// and restores the previous value so a nested rebuild does not clear it early.
        /// </summary>
        bool _actualizandoListas;
        /// <summary>
        /// Makes the invalid-session notice appear once; checked both before queuing and again
        /// inside the queued callback.
        /// </summary>
        bool _sesionInvalidaMostrada;
        int _indiceDivisaActual;
        /// <summary>
        /// Plays for the current currency only; CambiarDivisa clears them, and MostrarCupo
        /// subtracts their amounts from the limits.
        /// </summary>
        readonly List<JugadaVenta> _jugadas = new List<JugadaVenta>();
        readonly CheckBox chkPermuta = new CheckBox();
        readonly HashSet<int> _seleccionados = new HashSet<int>();
        readonly TabControl tabTipos = new TabControl();
        readonly ToolStripMenuItem mnuOrdenCierre = new ToolStripMenuItem("Ordenar sorteos por hora de cierre");
        readonly Button btnBuscar = new Button();
        readonly ToolStripMenuItem mnuBuscar = new ToolStripMenuItem("Buscar animalito por nombre...");
        readonly ToolStripSeparator mnuSepBuscar = new ToolStripSeparator();
        readonly Timer _tmrResultados = new Timer();
        TicketDto _ultimoTicket;
        string _cintillo;
        /// <summary>
        /// Limits for a single currency; MostrarCupo ignores them when their DivisaId differs from
        /// the selected currency.
        /// </summary>
        CuposTaquillaDto _cupos;
        /// <summary>
        /// Text of the chosen game tab; null when the currency has one tab or none.
        /// </summary>
        string _pestana;
        string _textoCintillo;
        string _textoResultados;
        bool[] _marcasCintillo;
        bool _buscandoResultados;
        /// <summary>
        /// False when the server fixes design 1 or 2, so the user cannot switch layouts.
        /// </summary>
        bool _puedeCambiarDiseno = true;
        bool _enLinea = true;

        IContainer components;
        MenuStrip menu;
        ToolStripMenuItem mnuReportes;
        ToolStripMenuItem mnuVentas;
        ToolStripMenuItem mnuTickets;
        ToolStripMenuItem mnuResultados;
        ToolStripMenuItem mnuAcciones;
        ToolStripMenuItem mnuPagar;
        ToolStripMenuItem mnuAnular;
        ToolStripMenuItem mnuRepetir;
        ToolStripMenuItem mnuReimprimir;
        ToolStripMenuItem mnuOpciones;
        ToolStripMenuItem mnuImpresora;
        ToolStripMenuItem mnuCerrarSesion;
        ToolStripMenuItem mnuTripleta;
        ToolStripMenuItem mnuAtajos;
        ToolStripMenuItem mnuAcercaDe;
        Panel pnlInferior;
        CintilloLabel lblCintillo;
        Label lblFecha;
        Label lblHora;
        TableLayoutPanel tlpPrincipal;
        Panel pnlSorteos;
        CheckedListBox lstSorteos;
        Label lblSorteos;
        TabControl tabDivisas;
        TableLayoutPanel tlpCentro;
        Label lblSeleccionados;
        CheckedListBox lstSeleccionados;
        Panel pnlFigura;
        Label lblNombreFigura;
        Label lblCupo;
        Label lblNumeroFigura;
        PictureBox picFigura;
        Panel pnlEntrada;
        Button btnAgregar;
        TextBox txtMonto;
        TextBox txtNumero;
        Label lblMonto;
        Label lblNumero;
        Panel pnlDerecho;
        ListView lvJugadas;
        ColumnHeader colNumero;
        ColumnHeader colSorteo;
        ColumnHeader colMonto;
        Panel pnlResumen;
        Label lblJugadas;
        Label lblJugadasTitulo;
        Label lblTotal;
        Label lblTotalTitulo;
        Label lblTicket;
        Label lblTicketTitulo;
        Panel pnlImprimiendo;
        PictureBox picImprimiendo;
        Label lblImprimiendo;
        Timer tmrReloj;
        Timer tmrSorteos;
        Timer tmrCintillo;
        Timer tmrSesion;
        ToolStripSeparator toolStripSeparator2;

        bool _moderno;
        bool _hayPestanasM;
        bool _hayFigurasM;
        bool? _dolarM;
        LinkLabel lnkQuitarElegidasM;
        int _segundosM;
        Rectangle _rectFiguraM;
        Rectangle _rectJugadasM;
        Rectangle _rectSorteosM;
        Rectangle _rectTotalM;
        Panel pnlInfoM;
        Panel pnlContenedorM;
        Panel pnlCabeceraM;
        Panel pnlCuerpoM;
        Panel pnlCentroTopM;
        Panel pnlGrillaM;
        TableLayoutPanel tlpM;
        TableLayoutPanel tlpCentroM;
        Tarjeta tarSorteosM;
        Tarjeta tarEntradaM;
        Tarjeta tarFigurasM;
        Tarjeta tarTicketM;
        ListaSorteosModerna lstSorteosM;
        Campo campoBuscarSorteoM;
        Campo campoNumeroM;
        Campo campoMontoM;
        Campo campoBuscarFiguraM;
        TextBox txtBuscarSorteoM;
        TextBox txtBuscarFiguraM;
        Segmentado segFiltroM;
        Segmentado segDivisasM;
        Segmentado segTiposM;
        Label lblSeleccionM;
        Label lblCoincidenciasM;
        Label lblAtajosM;
        Label lblRapidoM;
        LinkLabel lnkLimpiarSeleccionM;
        BotonModerno btnAgregarM;
        BotonModerno btnImprimirM;
        BotonModerno btnEditarM;
        BotonModerno btnQuitarM;
        BotonModerno btnLimpiarM;
        GrillaFiguras grillaM;
        BotonBarra btnTripletaM;
        BotonBarra btnOpcionesM;
        BotonBarra btnSalirM;
        ContextMenuStrip menuReportesM;
        ContextMenuStrip menuOpcionesM;
        readonly List<string> _elegidasM = new List<string>();
        string _textoSorteo = string.Empty;
        readonly List<BotonModerno> _rapidosM = new List<BotonModerno>();
        readonly List<BotonBarra> _botonesBarraM = new List<BotonBarra>();

        bool _renovado;
        Segmentado segDivisasR;
        Segmentado segTiposR;
        Panel pnlEspacioTiposR;
        Panel pnlOcultoR;
        PanelRedondo tarSeleccionadosR;
        PanelRedondo tileJugadasR;
        PanelRedondo tileTotalR;
        Button btnQuitarR;
        Button btnLimpiarR;
        Button btnEditarR;
        Button btnImprimirR;
        BotonTripleta btnTripletaR;
        Color _superficieR = Color.White;

        /// <summary>
        /// True only when the form closed because the session became invalid, so the caller can
        /// tell that close apart from an ordinary one.
        /// </summary>
        public bool CerrarSesionSolicitado { get; private set; }

        public MainForm(Catalogo catalogo)
        {
            InitializeComponent();
            // The catalog must be set before the design and AplicarCatalogo calls below, since
            // both read it.
            _cat = catalogo;
            tabTipos.Visible = false;
            tabTipos.TabStop = false;

            mnuOrdenCierre.CheckOnClick = true;
            mnuOrdenCierre.Checked = LocalSettings.Actual.OrdenarPorCierre;
            mnuOrdenCierre.ToolTipText = "Ordena la lista de sorteos por la hora en que cierran (el que cierra primero, arriba)";
            mnuOrdenCierre.Click += mnuOrdenCierre_Click;
            // Inserted just above the printer item so the sort option sits with the other options.
            mnuOpciones.DropDownItems.Insert(mnuOpciones.DropDownItems.IndexOf(mnuImpresora), mnuOrdenCierre);

            mnuAtajos.ShortcutKeyDisplayString = "F1";

            // lupa dentro de la cajita
            btnBuscar.Location = new Point(62, 24); btnBuscar.Size = new Size(28, 29);
            btnBuscar.FlatStyle = FlatStyle.Flat; btnBuscar.FlatAppearance.BorderSize = 0;
            btnBuscar.BackColor = Color.White; btnBuscar.Cursor = Cursors.Hand; btnBuscar.TabStop = false;
            // The magnifier image is scaled to a 20-pixel thumbnail to fit the 28x29 button.
            btnBuscar.Image = ImageStore.Miniatura("lupa", ImageStore.Get(ImageStore.Buscar), 20);
            btnBuscar.ImageAlign = ContentAlignment.MiddleCenter;
            btnBuscar.Click += (o, a) => BuscarFigura();
            pnlEntrada.Controls.Add(btnBuscar);

            // permuta del triple: casillita dentro del campo Número (oculta hasta que hay triples)
            chkPermuta.Text = "Permuta"; chkPermuta.AutoSize = true;
            chkPermuta.Font = new Font("Century Gothic", 8.25f, FontStyle.Bold);
            chkPermuta.ForeColor = Color.White; chkPermuta.BackColor = Color.Transparent;
            chkPermuta.Location = new Point(160, 2); chkPermuta.TabStop = false; chkPermuta.Visible = false;
            // Toggling permutation changes which numbers will be played, so the figure and limit
            // display is recomputed and focus returns to the number box.
            chkPermuta.CheckedChanged += (o, a) => { ActualizarFigura(); txtNumero.Focus(); };
            pnlEntrada.Controls.Add(chkPermuta);
            chkPermuta.BringToFront();
            Ui.TooltipSimple(chkPermuta, "Permuta (F6)", "Juega el triple (o terminal) en todas las formas de ordenar sus cifras: 123 = 123, 132, 213, 231, 312 y 321");

            mnuBuscar.ShortcutKeyDisplayString = "F3";
            mnuBuscar.Click += (o, a) => BuscarFigura();
            // The search item and its separator go at the very top of the Actions menu, in that
            // order.
            mnuAcciones.DropDownItems.Insert(0, mnuBuscar);
            mnuAcciones.DropDownItems.Insert(1, mnuSepBuscar);

            var ico = ImageStore.IconoAplicacion();
            if (ico != null) Icon = ico;
            picImprimiendo.Image = ImageStore.Get(ImageStore.Impresora);
            picFigura.Image = ImageStore.Get(ImageStore.Moneda);
            Ui.TooltipSimple(lblCupo,
                "Cupo disponible",
                "Lo que todavía se puede vender de este número en los sorteos seleccionados (el menor). Se actualiza con F5.");
            Ui.TooltipSimple(btnBuscar, "Buscar animalito (F3)", "Si no sabe el número, búsquelo por el nombre del animalito");
            txtNumero.CharacterCasing = CharacterCasing.Upper;
            txtNumero.KeyPress += txtNumero_KeyPress;
            // Under Mono a click on the list after a dialog can leave the focus on its inner item
            // control, where neither Supr nor the shortcut keys reach the form.
            lvJugadas.MouseDown += (o, a) => lvJugadas.Focus();
            Ui.SoloMonto(txtMonto);
            lblTicket.Visible = false; lblTicketTitulo.Visible = false;
            lblCintillo.Left = 0;
            lblCintillo.Width = pnlInferior.Width;
            lblCintillo.Height = lblCintillo.PreferredHeight;
            // Centers the ticker vertically in the bottom panel, clamped to 0 when the panel is
            // shorter than the label.
            lblCintillo.Top = Math.Max(0, (pnlInferior.Height - lblCintillo.PreferredHeight) / 2);
            lblCintillo.SendToBack();
            tmrCintillo.Interval = 16;   // animación del cintillo (unos 60 cuadros por segundo)
            AplicarCintillo();
            // The API client may raise this event away from the UI thread; Api_SesionInvalida
            // marshals back with BeginInvoke.
            ApiClient.Actual.SesionInvalida += Api_SesionInvalida;
            // Layout choice: design 2 always uses the modern layout and design 1 always the
            // renewed classic one. Any other value follows the local DisenoModerno preference. The
            // toggle option is added only on the classic path when switching is allowed; for
            // example, design 0 with the preference off adds the option and applies the classic
            // layout.
            int diseno = _cat.Taquilla?.Diseno ?? 0;
            LocalSettings.Actual.UltimoDisenoTaquilla = diseno;
            _puedeCambiarDiseno = !(diseno == 1 || diseno == 2);
            if (diseno == 2 || (diseno != 1 && LocalSettings.Actual.DisenoModerno)) AplicarDisenoModerno();
            else
            {
                if (_puedeCambiarDiseno) AgregarOpcionDisenoModerno();
                AplicarClasicoRenovado();
            }
            // Runs after the layout is built so the currency tabs exist when the first currency is
            // selected.
            AplicarCatalogo(true);
        }

        /// <summary>
        /// Rebuilds the currency tabs on the first call, while no currency is chosen or when the
        /// catalog's currency Ids differ; otherwise only refreshes the currency object and its
        /// draws, leaving plays untouched.
        /// </summary>
        void AplicarCatalogo(bool primeraVez)
        {
            var t = _cat.Taquilla;
            // The title shows "(ninguna)" when no printer resolves for the configured name.
            Text = $"Apuestas {ApiClient.Actual.VersionVisible} - {t.Nombre} <{t.Grupo}>  Usuario: {t.Usuario}  Impresora: {PrinterService.ImpresoraActual(t.NombreImpresora) ?? "(ninguna)"}";

            mnuTripleta.Visible = _cat.HayTripletas;

            if (primeraVez || _divisa == null || !MismasDivisas())
            {
                int idPrevio = _divisa?.Id ?? 0;
                _actualizandoListas = true;
                tabDivisas.TabPages.Clear();
                foreach (var d in _cat.Divisas)
                    tabDivisas.TabPages.Add(new TabPage(d.Codigo) { Tag = d, BackColor = Catalogo.ColorDivisa(d) });
                _actualizandoListas = false;
                // Reselects the previous currency by Id; if it is gone, FindIndex gives -1 and
                // Math.Max falls back to the first tab, so Id 7 missing means index 0.
                int idx = Math.Max(0, _cat.Divisas.FindIndex(d => d.Id == idPrevio));
                if (tabDivisas.TabPages.Count > 0) tabDivisas.SelectedIndex = idx;
                // Called directly even when the same currency is reselected, so every rebuild
                // clears the plays, the selection and the limits.
                CambiarDivisa(idx);
            }
            else
            {
                // Keeps the current currency and plays, falling back to the existing object if the
                // new catalog lookup returns null.
                _divisa = _cat.Divisa(_divisa.Id) ?? _divisa;
                RefrescarSorteos();
            }
        }

        /// <summary>
        /// Compares currency Ids in order, so the same currencies in a new order count as different
        /// and force a rebuild.
        /// </summary>
        bool MismasDivisas()
        {
            if (tabDivisas.TabPages.Count != _cat.Divisas.Count) return false;
            return tabDivisas.TabPages.Cast<TabPage>().Select(p => ((DivisaDto)p.Tag).Id)
                .SequenceEqual(_cat.Divisas.Select(d => d.Id));
        }

        /// <summary>
        /// On success the catalog is replaced and reapplied before the limits are fetched, so the
        /// limit request uses the refreshed currency. The connection marker updates whether or not
        /// the call succeeded.
        /// </summary>
        async Task ActualizarSesion(bool avisarError)
        {
            var res = await ApiClient.Actual.SesionAsync();
            MarcarConexionM(res.Ok);
            if (res.Ok)
            {
                _cat = new Catalogo(res.Data);
                AplicarCatalogo(false);
                AplicarCintillo();
                await ActualizarCupos(avisarError);
            }
            else if (avisarError)
                Ui.ErrorApi(this, res, "No se pudieron actualizar los sorteos.");
        }

        async Task ActualizarCupos(bool avisarError = false)
        {
            if (_divisa == null) return;
            // The currency Id is captured before the await; if the cashier switches currency
            // during the request, the reply is discarded rather than attached to the wrong
            // currency.
            int divisaId = _divisa.Id;
            var res = await ApiClient.Actual.CuposAsync(divisaId);
            if (res.Ok)
            {
                if (_divisa != null && _divisa.Id == divisaId) _cupos = res.Data;
                MostrarCupo();
            }
            else if (avisarError)
                Ui.ErrorApi(this, res, "No se pudieron actualizar los cupos disponibles.");
        }

        /// <summary>
        /// Fire-and-forget wrapper that swallows every exception, so a failed background refresh
        /// cannot surface as an unhandled error from an async void method.
        /// </summary>
        async void ActualizarCuposSinEsperar()
        {
            try { await ActualizarCupos(); } catch (Exception) { }
        }

        /// <summary>
        /// Shows the busy panel for the whole refresh; the finally block hides it and refocuses the
        /// number box even if the refresh throws.
        /// </summary>
        async void ActualizarTodo()
        {
            if (_vendiendo) return;
            MostrarPanel(true, "Actualizando sorteos, hora y cupos...");
            try
            {
                await ActualizarSesion(true);
                // Called directly so the clock display updates right after the refresh instead of
                // waiting for the timer.
                tmrReloj_Tick(this, EventArgs.Empty);
            }
            finally
            {
                MostrarPanel(false);
                txtNumero.Focus();
            }
        }

        // ---------------- cupos ----------------

        void MostrarCupo()
        {
            string numero = txtNumero.Text.Trim();
            // The limit is blank with no limits loaded, with limits for another currency, with an
            // empty number, or with a wildcard, which stands for many numbers.
            if (_cupos == null || _divisa == null || _cupos.DivisaId != _divisa.Id || numero.Length == 0 || ReglasNumero.TieneComodin(numero))
            { lblCupo.Text = string.Empty; return; }
            decimal? disponible = null;
            foreach (var s in SorteosSeleccionados())
            {
                var cupoJuego = _cupos.Juegos.FirstOrDefault(x => x.JuegoId == s.Juego.Id);
                if (cupoJuego == null) continue;
                string normalizado = _cat.NormalizarNumero(s.Juego, numero);
                if (normalizado == null) continue;
                var cupoNumero = cupoJuego.Numeros.FirstOrDefault(x => x.SorteoId == s.Id && x.Numero == normalizado);
                decimal? baseDisponible = cupoNumero?.Disponible ?? cupoJuego.Base;
                if (!baseDisponible.HasValue) continue;
                // Amounts already queued in the play list count as sold. Example: an entry of 40
                // with 15 queued leaves 25, while another draw with base 100 and nothing queued
                // leaves 100, so 25 is shown. Overselling is clamped to 0, which shows "Sin cupo"
                // in red.
                decimal vendido = _jugadas.Where(j => j.SorteoId == s.Id && j.Numero == normalizado).Sum(j => j.Monto);
                decimal libre = Math.Max(0m, baseDisponible.Value - vendido);
                if (!disponible.HasValue || libre < disponible.Value) disponible = libre;
            }
            if (!disponible.HasValue) { lblCupo.Text = string.Empty; return; }
            lblCupo.ForeColor = disponible.Value <= 0m ? Color.Red : Color.DarkGreen;
            lblCupo.Text = disponible.Value <= 0m ? "Sin cupo" : $"Cupo: {Catalogo.Monto(disponible.Value, _divisa)}";
        }

        void Api_SesionInvalida(ApiError error)
        {
            if (IsDisposed || _sesionInvalidaMostrada) return;
            BeginInvoke(new Action(() =>
            {
                if (_sesionInvalidaMostrada) return;
                _sesionInvalidaMostrada = true;
                // BLOCKED and PC_UNAUTHORIZED get their own messages; any other code, or a null
                // error, is treated as an expired session.
                string mensaje = error?.Code switch
                {
                    "BLOCKED" => "Servicio inactivo, comuníquese con administración.",
                    "PC_UNAUTHORIZED" => "Este equipo ya no está autorizado para vender.",
                    _ => "Su sesión expiró. Debe iniciar sesión nuevamente."
                };
                Ui.Aviso(this, mensaje, "Sesión");
                CerrarSesionSolicitado = true;
                // The flag is set before Close so the caller sees it when the form finishes
                // closing.
                Close();
            }));
        }

        void CambiarDivisa(int indice)
        {
            // An out-of-range index is ignored and leaves all state as it was.
            if (indice < 0 || indice >= _cat.Divisas.Count) return;
            _indiceDivisaActual = indice;
            _divisa = _cat.Divisas[indice];
            lblMonto.Text = "Monto " + _divisa.Simbolo;
            colMonto.Text = "Monto " + _divisa.Simbolo;
            RenovadoDivisa(_divisa.Codigo == "USD");
            _jugadas.Clear();          // la jugada pertenece a una divisa
            for (int i = 0; i < lstSorteos.Items.Count; i++)
                if (lstSorteos.GetItemChecked(i)) lstSorteos.SetItemChecked(i, false);
            _seleccionados.Clear();
            _cupos = null;
            RefrescarSorteos();
            RefrescarJugadas();
            LimpiarEntrada();
            // Skipped before the window handle exists, which is the case during the constructor's
            // first call.
            if (IsHandleCreated) ActualizarCuposSinEsperar();
        }

        void ActualizarPestanas()
        {
            // Tab texts come from the catalog for the currency; the TabPages are rebuilt only when
            // that text sequence changed.
            var pest = _cat.Pestanas(_divisa.Id);
            if (pest.Count <= 1) { _pestana = null; return; }   // una sola (o ninguna): sin pestañas
            bool igual = tabTipos.TabPages.Cast<TabPage>().Select(p => p.Text).SequenceEqual(pest);
            if (!igual)
            {
                bool prev = _actualizandoListas; _actualizandoListas = true;
                tabTipos.TabPages.Clear();
                foreach (var t in pest) tabTipos.TabPages.Add(new TabPage(t));
                _actualizandoListas = prev;
            }
            // Keeps the chosen tab if it still exists, otherwise takes the first; with tabs
            // ["A","B"] and a vanished choice, "A" at index 0 is selected.
            if (_pestana == null || !pest.Contains(_pestana)) _pestana = pest[0];
            int idx = pest.IndexOf(_pestana);
            if (tabTipos.SelectedIndex != idx) { bool prev = _actualizandoListas; _actualizandoListas = true; tabTipos.SelectedIndex = idx; _actualizandoListas = prev; }
        }

        // ---------------- entrada y jugadas ----------------

        bool PestanaConTriples() => _divisa != null && JuegosDePestana().Any(j => _cat.EsTriple(j));

        bool PermutaActiva() => chkPermuta.Checked && PestanaConTriples();

        List<string> NumerosAJugar(string texto)
        {
            // Wildcards expand to their list of numbers; a null expansion is passed back
            // unchanged.
            var lista = ReglasNumero.TieneComodin(texto) ? ReglasNumero.ExpandirComodin(texto) : new List<string> { texto };
            if (lista == null || !PermutaActiva()) return lista;
            // Each number becomes its permutations, or itself when Permutaciones returns null;
            // Distinct drops numbers produced more than once by the wildcard and permutation
            // steps.
            return lista.SelectMany(n => ReglasNumero.Permutaciones(n) ?? new List<string> { n }).Distinct().ToList();
        }

        /// <summary>
        /// True when the input may stand for several numbers.
        /// </summary>
        bool EsJugadaMultiple(string texto) =>
            ReglasNumero.TieneComodin(texto) || (PermutaActiva() && ReglasNumero.Permutaciones(texto) != null);

        /// <summary>Ajusta MaxLength a 3 (terminal/permuta) o 2, según haya triples; limpia si el texto ya no cabe.</summary>
        void AjustarLargoNumero()
        {
            bool triple = PestanaConTriples();
            chkPermuta.Visible = triple;
            // Unchecks permutation on tabs without triples so a hidden checkbox can never keep it
            // active.
            if (!triple && chkPermuta.Checked) chkPermuta.Checked = false;
            int max = triple ? 3 : 2;
            if (txtNumero.MaxLength == max) return;
            txtNumero.MaxLength = max;
            // Clears input that no longer fits, for example "123" left over when switching to a
            // two-digit tab.
            if (txtNumero.TextLength > max) LimpiarEntrada();
        }

        void mnuOrdenCierre_Click(object sender, EventArgs e)
        {
            // The preference is saved first, then the draw list is re-sorted with it.
            LocalSettings.Actual.OrdenarPorCierre = mnuOrdenCierre.Checked;
            RefrescarSorteos();
        }
    }
}
