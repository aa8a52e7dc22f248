/*
 * Builds the modern design of the main ticket screen on top of the classic form. It hides the
 * classic menu and grid and adds a hand-painted header, an action bar of buttons, a three-column
 * body and a footer info strip. AplicarDisenoModerno creates everything once and sets _moderno and
 * tlpM, which ModernoListo checks before later resize work; the Shown handler then reapplies
 * column widths and bar layout once real sizes exist. MedirCabeceraM computes header geometry for
 * both the button layout and the paint handler, so buttons stop before the status chip. Menus
 * reuse the classic click handlers, and a design switch saves the preference, clears unsold plays
 * and closes the form.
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
    /// <summary>Pantalla principal de la taquilla (ticket digital).</summary>
    public partial class MainForm : Form
    {
        /// <summary>
        /// Set to true only by CambiarDiseno, just before Close, so the code that opened the form
        /// can tell a design switch from an ordinary close and reopen the screen.
        /// </summary>
        public bool CambiarDisenoSolicitado { get; private set; }

        /// <summary>Catálogo actual.</summary>
        public Catalogo CatalogoActual { get { return _cat; } }

        /// <summary>Diseño moderno activo y su rejilla ya construida.</summary>
        private bool ModernoListo
        {
            // Both conditions are needed: handlers that fire before AplicarDisenoModerno has built
            // the grid, or in the classic design, do nothing.
            get { return _moderno && tlpM != null; }
        }

        /// <summary>
        /// Adds the entry to the classic Options menu. CambiarDiseno(true) still refuses during a
        /// sale or when design switching is not allowed.
        /// </summary>
        private void AgregarOpcionDisenoModerno()
        {
            var mOpc = new ToolStripMenuItem("Usar el diseño moderno");
            mOpc.ToolTipText = "Menú lateral, sorteos agrupados por lotería, cuadrícula de animalitos y ticket en curso";
            mOpc.Click += (o, a) => CambiarDiseno(true);
            mnuOpciones.DropDownItems.Add(new ToolStripSeparator());
            mnuOpciones.DropDownItems.Add(mOpc);
        }

        /// <summary>Guarda la preferencia de diseño y cierra la pantalla para que se reabra con el
        /// otro diseño. Si hay jugadas sin vender, pide confirmación antes de borrarlas.</summary>
        private void CambiarDiseno(bool moderno)
        {
            // No switch happens while a sale is in progress or when _puedeCambiarDiseno is false;
            // the call simply returns.
            if (_vendiendo || !_puedeCambiarDiseno) return;
            // Confirmation is asked only when unsold plays exist. Declining leaves the preference,
            // the plays and the form unchanged.
            if (_jugadas.Count > 0 &&
                !Ui.Confirmar(this, "Al cambiar el diseño se borrará la lista de jugadas sin vender. ¿Desea continuar?", "Confirmación"))
                return;
            // The preference is stored before Close so the reopened screen reads the new design.
            LocalSettings.Actual.DisenoModerno = moderno;
            _jugadas.Clear();
            CambiarDisenoSolicitado = true;
            Close();
        }

        /// <summary>Acomoda la pantalla principal al diseño moderno: cabecera con reloj y estado,
        /// barra de acciones, sorteos, cuadrícula de animalitos y ticket en curso.</summary>
        private void AplicarDisenoModerno()
        {
            // Set first; ModernoListo becomes true only once tlpM is also assigned below.
            _moderno = true;
            // Layout stays suspended while all the modern controls are created. It resumes with
            // performLayout true at the end of this method.
            SuspendLayout();
            BackColor = EstiloModerno.Fondo;

            // La barra superior y la rejilla clásicas dejan su sitio a los paneles modernos.
            menu.Visible = false;
            tlpPrincipal.Visible = false;

            // Menus must exist before CrearBarraM, because the Reportes and Opciones buttons
            // capture menuReportesM and menuOpcionesM.
            CrearMenusM();

            // Cabecera: marca a la izquierda; reloj, fecha y estado de conexión a la derecha.
            pnlCabeceraM = new Panel { Dock = DockStyle.Top, Height = EstiloModerno.S(62) };
            // The header is painted by hand, so it is double-buffered and invalidated on every
            // resize; the clock and status chip are right-anchored and move with the width.
            EstiloModerno.DobleBuffer(pnlCabeceraM);
            pnlCabeceraM.Paint += PintarCabeceraM;
            pnlCabeceraM.Resize += (o, a) => pnlCabeceraM.Invalidate();
            // CrearBarraM adds its buttons to pnlCabeceraM, so the header panel must already
            // exist.
            CrearBarraM();

            pnlCuerpoM = new Panel
            {
                Dock = DockStyle.Fill,
                BackColor = EstiloModerno.Fondo,
                Padding = new Padding(EstiloModerno.S(12)),
            };

            // Rejilla principal: columna de sorteos · columna central (entrada + animalitos) · ticket en curso.
            tlpM = new TableLayoutPanel
            {
                Dock = DockStyle.Fill,
                ColumnCount = 3,
                RowCount = 1,
                BackColor = EstiloModerno.Fondo,
                Margin = Padding.Empty,
                Padding = Padding.Empty,
            };
            // These are only starting widths. AcomodarColumnasM later sets the side columns to
            // 308/352, or to 276/316 when the body is narrow.
            tlpM.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, EstiloModerno.S(268)));
            tlpM.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            tlpM.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, EstiloModerno.S(352)));
            tlpM.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
            pnlCuerpoM.Controls.Add(tlpM);
            // Every body resize recomputes the side column widths.
            pnlCuerpoM.Resize += (o, a) => AcomodarColumnasM();

            tarSorteosM = new Tarjeta
            {
                Titulo = "Sorteos abiertos",
                Dock = DockStyle.Fill,
                Margin = new Padding(0, 0, EstiloModerno.S(15), 0),
            };

            // Columna central: franja superior, entrada y cuadrícula de animalitos.
            tlpCentroM = new TableLayoutPanel
            {
                Dock = DockStyle.Fill,
                ColumnCount = 1,
                RowCount = 3,
                BackColor = EstiloModerno.Fondo,
                Margin = new Padding(0, 0, EstiloModerno.S(12), 0),
                Padding = Padding.Empty,
            };
            tlpCentroM.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            // Fixed heights: 52 for the top strip and 214 for the entry card; the animal grid gets
            // the remaining height.
            tlpCentroM.RowStyles.Add(new RowStyle(SizeType.Absolute, EstiloModerno.S(52)));
            tlpCentroM.RowStyles.Add(new RowStyle(SizeType.Absolute, EstiloModerno.S(214)));
            tlpCentroM.RowStyles.Add(new RowStyle(SizeType.Percent, 100));

            tarTicketM = new Tarjeta { Dock = DockStyle.Fill, Margin = Padding.Empty };

            tlpM.Controls.Add(tarSorteosM, 0, 0);
            tlpM.Controls.Add(tlpCentroM, 1, 0);
            tlpM.Controls.Add(tarTicketM, 2, 0);

            pnlCentroTopM = new Panel
            {
                Dock = DockStyle.Fill,
                BackColor = EstiloModerno.Fondo,
                Margin = new Padding(0, 0, 0, EstiloModerno.S(10)),
            };
            tarEntradaM = new Tarjeta
            {
                Dock = DockStyle.Fill,
                Margin = new Padding(0, 0, 0, EstiloModerno.S(12)),
            };
            tarFigurasM = new Tarjeta { Titulo = "Elegir animalito", Dock = DockStyle.Fill, Margin = Padding.Empty };
            tlpCentroM.Controls.Add(pnlCentroTopM, 0, 0);
            tlpCentroM.Controls.Add(tarEntradaM, 0, 1);
            tlpCentroM.Controls.Add(tarFigurasM, 0, 2);

            // Each card's contents are filled only after the cards are placed in their grids.
            CrearSorteosM();
            CrearCentroTopM();
            CrearEntradaM();
            CrearFigurasM();
            CrearTicketM();

            // Se coloca en la posición 0 de las hijas del formulario: los hermanos dockeados se
            // acomodan en orden inverso, así que este Dock = Fill llena el espacio que dejan los demás.
            pnlContenedorM = new Panel { Dock = DockStyle.Fill, BackColor = EstiloModerno.Fondo };
            pnlContenedorM.Controls.Add(pnlCuerpoM);
            // The header is added after the body, so it gets the higher index and is docked first,
            // taking the top. The body, at index 0, fills what remains.
            pnlContenedorM.Controls.Add(pnlCabeceraM);
            Controls.Add(pnlContenedorM);
            Controls.SetChildIndex(pnlContenedorM, 0);
            // The printing overlay is raised above the new container so it still covers the screen
            // while a ticket prints.
            pnlImprimiendo.BringToFront();

            // Pie: cintillo sobre fondo morado; fecha y hora pasan a la cabecera.
            pnlInferior.BackColor = EstiloModerno.MoradoOscuro;
            // The date and time labels are hidden but keep being updated; PintarCabeceraM reads
            // their Text to draw the clock.
            lblFecha.Visible = false;
            lblHora.Visible = false;
            lblCintillo.BackColor = EstiloModerno.MoradoOscuro;
            lblCintillo.ForeColor = Color.FromArgb(233, 224, 255);
            lblCintillo.Font = EstiloModerno.F(10, FontStyle.Bold);
            // Centers the strip label vertically in the footer. Math.Max keeps Top at 0 when the
            // label is taller than the footer.
            lblCintillo.Top = Math.Max(0, (pnlInferior.Height - lblCintillo.PreferredHeight) / 2);
            MostrarCintillo();

            // Taquilla · usuario · impresora, anclados a la derecha del pie.
            CrearInfoM();

            pnlImprimiendo.BackColor = Color.White;
            lblImprimiendo.BackColor = EstiloModerno.Morado;

            // Si el tamaño deseado no cabe en el área de trabajo, se abre maximizado.
            MinimumSize = new Size(EstiloModerno.S(1000), EstiloModerno.S(640));
            // Uses the working area of the screen under the mouse cursor.
            var area = Screen.FromPoint(Cursor.Position).WorkingArea;
            var deseado = new Size(EstiloModerno.S(1320), EstiloModerno.S(780));
            // Requires a 40 px margin on each axis. Example at unit scale: a 1366×728 area fits
            // the 1360 width test, but 728 < 780+40, so the form opens maximized.
            if (area.Width < deseado.Width + 40 || area.Height < deseado.Height + 40)
                WindowState = FormWindowState.Maximized;
            else
                Size = deseado;

            // Layout is repeated once the form is shown, because sizes set before the first show
            // can still change.
            Shown += (o, a) => AsegurarMedidasM();
            ResumeLayout(true);
        }

        private void AsegurarMedidasM()
        {
            if (!ModernoListo) return;
            pnlCabeceraM.Height = EstiloModerno.S(62);
            AcomodarColumnasM();
            AcomodarBarraM();
            ModernoRefrescar();
            // Focus goes to the number entry so the operator can type right away.
            txtNumero.Focus();
        }

        private void AcomodarColumnasM()
        {
            if (tlpM == null) return;
            // The layout counts as compact below S(1120) of body width. Example at unit scale: a
            // 1000 px body gets side columns of 276 and 316, leaving 408 px minus padding for the
            // center.
            bool compacta = pnlCuerpoM.ClientSize.Width < EstiloModerno.S(1120);
            float izq = EstiloModerno.S(compacta ? 276 : 308);
            float der = EstiloModerno.S(compacta ? 316 : 352);
            // A width is assigned only when it differs by more than half a pixel, so repeated
            // resize events don't set the same value again.
            if (Math.Abs(tlpM.ColumnStyles[0].Width - izq) > 0.5f) tlpM.ColumnStyles[0].Width = izq;
            if (Math.Abs(tlpM.ColumnStyles[2].Width - der) > 0.5f) tlpM.ColumnStyles[2].Width = der;
        }

        private void CrearMenusM()
        {
            // Reportes: mismos ítems que el menú clásico, reutilizando los manejadores existentes.
            menuReportesM = new ContextMenuStrip { Font = EstiloModerno.F(10, FontStyle.Regular) };
            // Report items call the classic menu handlers directly, so both designs share the same
            // behavior.
            menuReportesM.Items.Add("Ventas", MenuModerno.Icono("reportes"), (o, a) => mnuVentas_Click(o, a));
            menuReportesM.Items.Add("Tickets", MenuModerno.Icono("vender"), (o, a) => mnuTickets_Click(o, a));
            MenuModerno.Aplicar(menuReportesM);

            // Opciones: lo mismo que en clásico (el orden de sorteos sigue el Checked de
            // mnuOrdenCierre) más el salto de vuelta al diseño clásico.
            menuOpcionesM = new ContextMenuStrip { Font = EstiloModerno.F(10, FontStyle.Regular) };
            var mActualizar = new ToolStripMenuItem("Actualizar sorteos, hora y cupos", MenuModerno.Icono("repetir"),
                (o, a) => ActualizarTodo()) { ShortcutKeyDisplayString = "F5" };
            var mBuscar = new ToolStripMenuItem("Buscar animalito por nombre...", MenuModerno.Icono("buscar"),
                (o, a) => BuscarFigura()) { ShortcutKeyDisplayString = "F3" };
            var mReimprimir = new ToolStripMenuItem("Reimprimir último ticket", MenuModerno.Icono("impresora"),
                (o, a) => mnuReimprimir_Click(o, a));
            var mImpresora = new ToolStripMenuItem("Impresora...", MenuModerno.Icono("opciones"),
                (o, a) => mnuImpresora_Click(o, a));
            var mOrden = new ToolStripMenuItem("Ordenar sorteos por hora de cierre");
            // The modern item flips the classic mnuOrdenCierre.Checked and then runs its handler.
            // The classic item stays the single holder of the sort setting.
            mOrden.Click += (o, a) =>
            {
                mnuOrdenCierre.Checked = !mnuOrdenCierre.Checked;
                mnuOrdenCierre_Click(mnuOrdenCierre, EventArgs.Empty);
            };
            var mAtajos = new ToolStripMenuItem("Teclas rápidas", MenuModerno.Icono("editar"),
                (o, a) => mnuAtajos_Click(o, a)) { ShortcutKeyDisplayString = "F1" };
            var mAcerca = new ToolStripMenuItem("Acerca de", MenuModerno.Icono("taquilla"),
                (o, a) => mnuAcercaDe_Click(o, a));
            var mClasico = new ToolStripMenuItem("Usar el diseño clásico", MenuModerno.Icono("salir"),
                (o, a) => CambiarDiseno(false));
            menuOpcionesM.Items.AddRange(new ToolStripItem[] { mActualizar, mBuscar, mReimprimir,
                new ToolStripSeparator(), mImpresora, mOrden, mAtajos, mAcerca });
            // The item that switches back to the classic design is added only when switching is
            // allowed.
            if (_puedeCambiarDiseno)
                menuOpcionesM.Items.AddRange(new ToolStripItem[] { new ToolStripSeparator(), mClasico });
            MenuModerno.Aplicar(menuOpcionesM);
            // States are refreshed every time the menu opens. Reprint needs a last ticket, search
            // needs at least one option, and the sort check mirrors the classic item.
            menuOpcionesM.Opening += (o, a) =>
            {
                mReimprimir.Enabled = _ultimoTicket != null;
                mOrden.Checked = mnuOrdenCierre.Checked;
                mBuscar.Enabled = OpcionesBusqueda().Count > 0;
            };
        }

        /// <summary>Barra superior del diseño moderno: Reportes · Pagar · Anular · Repetir ·
        /// Resultados · [Tripleta, solo si la taquilla la tiene] · Opciones, y a la derecha el botón
        /// de salida. Cuando no cabe todo, los botones encogen a solo iconos.</summary>
        private void CrearBarraM()
        {
            // The order of these calls becomes the left-to-right order in AcomodarBarraM, since
            // _botonesBarraM keeps insertion order.
            AgregarBotonBarraM("Reportes", "reportes", (o, a) => MostrarMenuM(menuReportesM, (Control)o),
                "Reportes", "Ventas y tickets").Desplegable = true;
            AgregarBotonBarraM("Pagar", "pagar", (o, a) => mnuPagar_Click(o, a),
                "Pagar ticket", "Paga un ticket premiado");
            AgregarBotonBarraM("Anular", "anular", (o, a) => mnuAnular_Click(o, a),
                "Anular ticket", "Anula un ticket vendido");
            AgregarBotonBarraM("Repetir", "repetir", (o, a) => mnuRepetir_Click(o, a),
                "Repetir ticket", "Copia las jugadas de un ticket anterior a la lista");
            AgregarBotonBarraM("Resultados", "resultados", (o, a) => mnuResultados_Click(o, a),
                "Resultados", "Resultados de los sorteos");
            // The Tripleta button is always created. AcomodarBarraM hides it and leaves it out of
            // the row when the catalog has no tripletas.
            btnTripletaM = AgregarBotonBarraM("Tripleta", "estrella", (o, a) => mnuTripleta_Click(o, a),
                "Tripleta", "Vender una tripleta");
            btnTripletaM.Destacado = true;
            btnOpcionesM = AgregarBotonBarraM("Opciones", "opciones", (o, a) => MostrarMenuM(menuOpcionesM, (Control)o),
                "Opciones", _puedeCambiarDiseno
                    ? "Actualizar, impresora, ordenar sorteos, teclas rápidas y diseño clásico"
                    : "Actualizar, impresora, ordenar sorteos y teclas rápidas");
            btnOpcionesM.Desplegable = true;
            // The exit button has no text. AcomodarBarraM places it on its own at the right edge,
            // outside the flowing row.
            btnSalirM = AgregarBotonBarraM(string.Empty, "salir", (o, a) => mnuCerrarSesion_Click(o, a),
                "Cerrar sesión", "Vuelve a la pantalla de inicio");
            btnSalirM.Redondo = true;
            // This handler is attached after the buttons exist, so AcomodarBarraM finds btnSalirM
            // set.
            pnlCabeceraM.Resize += (o, a) => AcomodarBarraM();
        }

        /// <summary>
        /// Creates a button with a starting 90×40 size, a tooltip and a click handler, and
        /// registers it in the header and in _botonesBarraM. AcomodarBarraM later sets its final
        /// position, width and icon-only mode.
        /// </summary>
        private BotonBarra AgregarBotonBarraM(string texto, string icono, EventHandler clic, string titulo, string ayuda)
        {
            var b = new BotonBarra
            {
                Text = texto,
                Icono = icono,
                Size = new Size(EstiloModerno.S(90), EstiloModerno.S(40)),
            };
            b.Click += clic;
            Ui.TooltipSimple(b, titulo, ayuda);
            pnlCabeceraM.Controls.Add(b);
            _botonesBarraM.Add(b);
            return b;
        }

        private static void MostrarMenuM(ContextMenuStrip menuM, Control junto)
        {
            // The menu opens at the button's left edge, 2 px below its bottom.
            menuM.Show(junto, new Point(0, junto.Height + 2));
        }

        /// <summary>Reparte la cabecera del diseño moderno: marca a la izquierda; reloj y chip de
        /// estado anclados a la derecha.</summary>
        private void MedirCabeceraM(out int finMarca, out int xReloj, out int anchoReloj, out int xEstado)
        {
            // Repeats the measurements PintarCabeceraM uses so layout and painting agree. On the
            // right, the exit button takes 14 of margin and 40 of width, plus a 16 gap before the
            // clock.
            int h = pnlCabeceraM.Height;
            int ancho = pnlCabeceraM.Width;
            int x = EstiloModerno.S(16);
            var logo = ImageStore.Get(ImageStore.LogoPequeno);
            // With a logo, the brand text starts 10 after the fitted logo; without one it starts
            // at 16. Math.Max(1, …) keeps the fitting box height positive on a very short header.
            if (logo != null)
                x = EstiloModerno.Ajustar(logo.Size, new Rectangle(x, EstiloModerno.S(6), EstiloModerno.S(66),
                        Math.Max(1, h - EstiloModerno.S(12))))
                    .Right + EstiloModerno.S(10);
            var fuenteMarca = EstiloModerno.F(17, FontStyle.Bold);
            x += EstiloModerno.Ancho("APUESTAS", fuenteMarca);
            // finMarca is the first x where action buttons may start.
            finMarca = x + EstiloModerno.S(14);

            int finReloj = ancho - EstiloModerno.S(14) - EstiloModerno.S(40) - EstiloModerno.S(16);
            // The clock box is the wider of a sample time string and the current date, plus 2, so
            // its width holds steady as the digits change.
            anchoReloj = Math.Max(EstiloModerno.Ancho("00:00:00 AM", EstiloModerno.F(15, FontStyle.Bold)),
                EstiloModerno.Ancho((lblFecha.Text ?? string.Empty).Trim(), EstiloModerno.F(8.25f, FontStyle.Regular))) + EstiloModerno.S(2);
            xReloj = finReloj - anchoReloj;
            // The chip width comes from AnchoChipM, which uses the same parts as ChipM. Example at
            // unit scale with width 1320: finReloj = 1320−14−40−16 = 1250.
            xEstado = xReloj - EstiloModerno.S(16) - AnchoChipM(_enLinea ? "En línea" : "Sin conexión");
        }

        private void AcomodarBarraM()
        {
            // Header resizes can fire before CrearBarraM has assigned btnSalirM; those calls are
            // ignored.
            if (pnlCabeceraM == null || btnSalirM == null) return;
            MedirCabeceraM(out int finMarca, out int xReloj, out int anchoReloj, out int xEstado);
            int h = pnlCabeceraM.Height, altoBoton = EstiloModerno.S(40);
            int arriba = (h - altoBoton) / 2;
            int sep = EstiloModerno.S(2);

            // The exit button is a 40×40 square, centered vertically, 14 px from the right edge.
            btnSalirM.SetBounds(pnlCabeceraM.Width - EstiloModerno.S(14) - EstiloModerno.S(40),
                (h - EstiloModerno.S(40)) / 2, EstiloModerno.S(40), EstiloModerno.S(40));

            bool hayTripletas = _cat != null && _cat.HayTripletas;
            btnTripletaM.Visible = hayTripletas;
            // The flowing row holds every registered button except exit, and includes Tripleta
            // only when the catalog has tripletas.
            var propios = _botonesBarraM.Where(b => b != btnSalirM && (b != btnTripletaM || hayTripletas)).ToList();
            // Space runs from the end of the brand to 12 px before the status chip.
            int derDisponible = xEstado - EstiloModerno.S(12) - finMarca;

            // All buttons switch to icon-only together when their widths with text, plus 2 px
            // gaps, exceed the space. Example: six buttons of 90 need 540+10 = 550, so with 500
            // available the row becomes compact.
            bool compactos = propios.Sum(b => b.AnchoPreferido(false)) + sep * Math.Max(0, propios.Count - 1) > derDisponible;
            int x = finMarca;
            foreach (var b in propios)
            {
                b.SoloIcono = compactos;
                int ancho = b.AnchoPreferido(compactos);
                b.SetBounds(x, arriba, ancho, altoBoton);
                // Each button is shown and repainted because SoloIcono and the bounds may have
                // just changed.
                b.Visible = true;
                b.Invalidate();
                x += ancho + sep;
            }
        }

        /// <summary>Anota si la última llamada a la API respondió; en el diseño moderno lo muestra el chip de la cabecera.</summary>
        private void MarcarConexionM(bool ok)
        {
            _enLinea = ok;
            if (!ModernoListo) return;
            // "En línea" and "Sin conexión" differ in width, so the buttons are laid out again.
            AcomodarBarraM();
            pnlCabeceraM.Invalidate();
        }

        /// <summary>Cada segundo: repinta el reloj de la cabecera y las cuentas regresivas de los sorteos.</summary>
        private void ModernoReloj()
        {
            if (!ModernoListo) return;
            pnlCabeceraM.Invalidate();
            lstSorteosM.Invalidate();
            // Once a minute (and on the first tick) the date may have changed: its width moves the
            // clock box, and the ticket card shows it too.
            if (_segundosM++ % 60 == 0)
            {
                AcomodarBarraM();
                tarTicketM.Invalidate();
            }
        }

        /// <summary>Apaga o enciende los controles modernos mientras se vende (el menú clásico está oculto).</summary>
        private void ModernoHabilitar(bool habilitar)
        {
            if (!ModernoListo) return;
            foreach (Control c in _botonesBarraM.Concat<Control>(_rapidosM).Concat(new Control[] { btnEditarM, btnQuitarM,
                btnLimpiarM, btnImprimirM, btnAgregarM, segDivisasM, segTiposM, segFiltroM, lstSorteosM, lnkLimpiarSeleccionM,
                grillaM, lnkQuitarElegidasM, txtBuscarSorteoM, txtBuscarFiguraM }))
                c.Enabled = habilitar;
        }

        private void PintarCabeceraM(object sender, PaintEventArgs e)
        {
            var rc = ((Control)sender).ClientRectangle;
            // Nothing is drawn until a catalog is loaded or while the panel has zero size.
            if (rc.Width <= 0 || rc.Height <= 0 || _cat == null) return;
            var g = e.Graphics;
            EstiloModerno.DegradadoCabecera(g, rc);
            EstiloModerno.Suave(g);

            int x = EstiloModerno.S(16);
            var logo = ImageStore.Get(ImageStore.LogoPequeno);
            if (logo != null)
            {
                var r = EstiloModerno.Ajustar(logo.Size, new Rectangle(x, EstiloModerno.S(6), EstiloModerno.S(66),
                    rc.Height - EstiloModerno.S(12)));
                g.DrawImage(logo, r);
                x = r.Right + EstiloModerno.S(10);
            }
            var fuenteMarca = EstiloModerno.F(17, FontStyle.Bold);
            TextRenderer.DrawText(g, "APUESTAS", fuenteMarca, new Point(x, EstiloModerno.S(8)),
                EstiloModerno.Oro, TextFormatFlags.NoPadding);
            TextRenderer.DrawText(g, "T A Q U I L L A", EstiloModerno.F(7.5f, FontStyle.Bold),
                new Point(x + EstiloModerno.S(2), EstiloModerno.S(38)), EstiloModerno.Lila, TextFormatFlags.NoPadding);

            // The same measurements as AcomodarBarraM, so the clock and chip sit exactly where the
            // buttons stop.
            MedirCabeceraM(out int finMarca, out int xReloj, out int anchoReloj, out int xEstado);

            // Reloj y fecha: se toman de lblHora y lblFecha, que en este diseño quedan ocultos.
            string hora = lblHora.Text ?? string.Empty;
            string fecha = (lblFecha.Text ?? string.Empty).Trim();
            // The time is right-aligned in the measured box, with the date in a smaller box below
            // it.
            TextRenderer.DrawText(g, hora, EstiloModerno.F(15, FontStyle.Bold),
                new Rectangle(xReloj, EstiloModerno.S(6), anchoReloj, EstiloModerno.S(30)),
                EstiloModerno.Oro, TextFormatFlags.Right | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);
            TextRenderer.DrawText(g, fecha, EstiloModerno.F(8.25f, FontStyle.Regular),
                new Rectangle(xReloj, EstiloModerno.S(35), anchoReloj, EstiloModerno.S(18)),
                EstiloModerno.Lila, TextFormatFlags.Right | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);

            // Estado de conexión con la API, a la izquierda del reloj.
            ChipM(g, rc.Height, xReloj - EstiloModerno.S(16),
                _enLinea ? "En línea" : "Sin conexión", null,
                _enLinea ? Color.FromArgb(62, 224, 138) : EstiloModerno.Rojo, 0);
        }

        /// <summary>Ancho que necesita un chip de estado en la cabecera.</summary>
        private static int AnchoChipM(string texto)
        {
            // Pill width is 12 left padding, 16 for the dot or icon, 7 gap, the text capped at
            // 180, and 14 right padding. It must match ChipM or the buttons overlap the chip.
            return EstiloModerno.S(12) + EstiloModerno.S(16) + EstiloModerno.S(7)
                      + Math.Min(EstiloModerno.Ancho(texto ?? string.Empty, EstiloModerno.F(9, FontStyle.Regular)), EstiloModerno.S(180))
                      + EstiloModerno.S(14);
        }

        /// <summary>Franja de información del pie del diseño moderno (taquilla, usuario e impresora),
        /// anclada a la derecha de pnlInferior.</summary>
        private void CrearInfoM()
        {
            pnlInfoM = new Panel
            {
                Dock = DockStyle.Right,
                Width = EstiloModerno.S(300),
                BackColor = EstiloModerno.MoradoOscuro,
            };
            EstiloModerno.DobleBuffer(pnlInfoM);
            pnlInfoM.Paint += PintarInfoM;
            pnlInferior.Controls.Add(pnlInfoM);
            // Moves the info panel to the front of the footer's z-order.
            pnlInfoM.BringToFront();
        }

        /// <summary>Taquilla, usuario e impresora actuales; se omiten los valores vacíos.</summary>
        private List<KeyValuePair<string, string>> DatosInfoM()
        {
            var datos = new List<KeyValuePair<string, string>>();
            // Without a catalog the list is empty, so the footer strip shows nothing.
            if (_cat == null) return datos;
            var t = _cat.Taquilla;
            datos.Add(new KeyValuePair<string, string>("taquilla", t.Nombre));
            datos.Add(new KeyValuePair<string, string>("usuario", t.Usuario));
            // When ImpresoraActual returns null, a placeholder is shown instead of dropping the
            // entry.
            datos.Add(new KeyValuePair<string, string>("impresora",
                PrinterService.ImpresoraActual(t.NombreImpresora) ?? "(sin impresora)"));
            // Entries with an empty or whitespace value are dropped. Each key also serves as the
            // icon name that PintarInfoM passes to EstiloModerno.Icono.
            return datos.Where(d => !string.IsNullOrWhiteSpace(d.Value)).ToList();
        }

        private static int AnchoInfoM(string texto)
        {
            // Each entry takes a 15 icon, a 6 gap, the text width and 18 of trailing space.
            return EstiloModerno.S(15) + EstiloModerno.S(6) + EstiloModerno.Ancho(texto, EstiloModerno.F(9)) + EstiloModerno.S(18);
        }

        private void ActualizarInfoM()
        {
            if (pnlInfoM == null) return;
            // Panel width is a 10 left margin plus the sum of entry widths, the same steps
            // PintarInfoM advances by.
            int ancho = EstiloModerno.S(10) + DatosInfoM().Sum(d => AnchoInfoM(d.Value));
            if (pnlInfoM.Width != ancho) pnlInfoM.Width = ancho;
            pnlInfoM.Invalidate();
        }

        private void PintarInfoM(object sender, PaintEventArgs e)
        {
            var g = e.Graphics;
            int h = pnlInfoM.Height;
            int x = EstiloModerno.S(10);
            int icono = EstiloModerno.S(15);
            var tinte = Color.FromArgb(217, 204, 247);
            using (var pen = new Pen(Color.FromArgb(60, 255, 255, 255)))
                g.DrawLine(pen, 0, EstiloModerno.S(6), 0, h - EstiloModerno.S(6));
            foreach (var d in DatosInfoM())
            {
                EstiloModerno.Icono(g, d.Key, new RectangleF(x, (h - icono) / 2f, icono, icono), tinte, 1.9f);
                // The text box is the measured width plus 2 so the last glyph is not clipped.
                int ancho = EstiloModerno.Ancho(d.Value, EstiloModerno.F(9)) + 2;
                EstiloModerno.Texto(g, d.Value, EstiloModerno.F(9), new Rectangle(x + icono + EstiloModerno.S(6), 0,
                    ancho, h), tinte, TextFormatFlags.Default);
                x += AnchoInfoM(d.Value);
            }
        }

        /// <summary>Píldora del diseño moderno: punto de color con su halo, o un icono con tinte
        /// lila; alineada a la derecha (der) sin pasar del límite izquierdo.</summary>
        private static int ChipM(Graphics g, int altoBarra, int der, string texto, string icono, Color? punto, int limite)
        {
            // Blank text draws nothing and returns der unchanged, so a following chip takes its
            // place.
            if (string.IsNullOrWhiteSpace(texto)) return der;
            var fuente = EstiloModerno.F(9);
            int ancho = Math.Min(EstiloModerno.Ancho(texto, fuente), EstiloModerno.S(180));
            int pill = EstiloModerno.S(12) + EstiloModerno.S(16) + EstiloModerno.S(7) + ancho + EstiloModerno.S(14);
            int h = EstiloModerno.S(32);
            // If the pill would cross limite, nothing is drawn and der comes back unchanged; the
            // header passes 0 as the limit.
            if (der - pill < limite) return der;
            int y = (altoBarra - h) / 2;
            var rc = new Rectangle(der - pill, y, pill, h);
            EstiloModerno.Rellenar(g, rc, h / 2f, Color.FromArgb(26, 255, 255, 255), Color.FromArgb(40, 255, 255, 255), 1f);
            int x = rc.X + EstiloModerno.S(12);
            var tinte = Color.FromArgb(239, 232, 255);
            if (punto != null)
            {
                int d = EstiloModerno.S(9);
                // The halo is 6 px larger than the 9 px dot and offset 3 up and 3 left, so it
                // surrounds the dot evenly.
                using (var halo = new SolidBrush(Color.FromArgb(70, punto.Value)))
                    g.FillEllipse(halo, x + EstiloModerno.S(2), y + (h - d) / 2 - EstiloModerno.S(3),
                        d + EstiloModerno.S(6), d + EstiloModerno.S(6));
                using (var nucleo = new SolidBrush(punto.Value))
                    g.FillEllipse(nucleo, x + EstiloModerno.S(5), y + (h - d) / 2, d, d);
            }
            else
            {
                EstiloModerno.Icono(g, icono, new RectangleF(x, y + (h - EstiloModerno.S(16)) / 2f,
                    EstiloModerno.S(16), EstiloModerno.S(16)), tinte, 1.9f);
            }
            EstiloModerno.Texto(g, texto, fuente, new Rectangle(x + EstiloModerno.S(16) + EstiloModerno.S(7), y,
                ancho + EstiloModerno.S(2), h), tinte, TextFormatFlags.Default);
            // Returns the pill's left edge minus 8, so a caller can place another chip to its
            // left.
            return rc.X - EstiloModerno.S(8);
        }
    }
}
