/*
 * Shows a ticket report for a chosen currency, status and date range, and lets the user open a
 * ticket's detail or print the listing. Buscar asks the API for the report, fills the grid with
 * one coloured row per ticket, keeps the result in _lista and writes totals in the bottom label.
 * The first load runs when the form is shown, and later loads run from the Buscar button or when
 * the currency or status selection changes. The print button formats _lista as text, asks the user
 * to confirm it in a preview, and then sends it to the counter's printer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Apuesta.Contracts;
using Apuesta.Taquilla.Domain;
using Apuesta.Taquilla.Infrastructure;
using Apuesta.Taquilla.Printing;

namespace Apuesta.Taquilla.UI
{
    /// <summary>Reporte de tickets de la taquilla filtrado por rango de fechas, moneda y estado.
    /// Doble clic en una fila abre ese ticket; Imprimir imprime el listado.</summary>
    public class ReporteTicketsForm : FormBase
    {
        private readonly Catalogo _cat;
        /// <summary>
        /// Holds the last successful load, or null before any load and after a failed one; printing
        /// refuses to run while it is null.
        /// </summary>
        private List<ReporteTicketItemDto> _lista;
        /// <summary>
        /// Is true while a load is running, so Buscar ignores overlapping calls; a currency or status
        /// picked meanwhile is loaded when the running load ends.
        /// </summary>
        private bool _cargando;
        /// <summary>
        /// Date range of _lista, which the printed listing states.
        /// </summary>
        private DateTime _desde, _hasta;

        private IContainer components;
        private Panel pnlFiltros;
        private Button btnImprimir;
        private Button btnBuscar;
        private ComboBox cboEstado;
        private Label lblEstado;
        private ComboBox cboDivisa;
        private Label lblDivisa;
        private DateTimePicker dtpHasta;
        private Label lblHasta;
        private DateTimePicker dtpDesde;
        private Label lblDesde;
        private DataGridView grid;
        private DataGridViewTextBoxColumn colFecha;
        private DataGridViewTextBoxColumn colControl;
        private DataGridViewTextBoxColumn colHora;
        private DataGridViewTextBoxColumn colVenta;
        private DataGridViewTextBoxColumn colPremio;
        private DataGridViewTextBoxColumn colEstado;
        private DataGridViewTextBoxColumn colCierre;
        private Label lblTotales;

        public ReporteTicketsForm(Catalogo cat, DivisaDto divisaActual)
        {
            InitializeComponent();
            _cat = cat;

            dtpDesde.Value = dtpHasta.Value = ServerClock.Today;

            cboDivisa.DisplayMember = "Codigo";
            // The currency is matched by Id rather than by reference, so an equal DivisaDto from
            // another list still selects the right item.
            cboDivisa.DataSource = cat.Divisas.ToList();
            if (divisaActual != null) cboDivisa.SelectedItem = cat.Divisas.FirstOrDefault(d => d.Id == divisaActual.Id);

            // A null Valor means no status filter; -1 marks cancelled tickets, which the totals
            // exclude.
            cboEstado.Items.AddRange(new object[]
            {
                new OpcionEstado { Valor = null, Nombre = "Todos" },
                new OpcionEstado { Valor = EstadoTicket.Pendiente, Nombre = "Pendientes" },
                new OpcionEstado { Valor = EstadoTicket.Ganador, Nombre = "Ganadores" },
                new OpcionEstado { Valor = EstadoTicket.Pagado, Nombre = "Pagados" },
                new OpcionEstado { Valor = EstadoTicket.Perdedor, Nombre = "Perdedores" },
                new OpcionEstado { Valor = EstadoTicket.Anulado, Nombre = "Anulados" }
            });
            cboEstado.SelectedIndex = 0;

            // These handlers are attached only after the initial selections above are made, so
            // building the form does not start any loads; the first load comes from Shown.
            cboDivisa.SelectedIndexChanged += async (s, e) => await Buscar();
            cboEstado.SelectedIndexChanged += async (s, e) => await Buscar();
        }

        private DivisaDto Divisa { get { return cboDivisa.SelectedItem as DivisaDto; } }
        private int? Estado { get { var o = cboEstado.SelectedItem as OpcionEstado; return o == null ? null : o.Valor; } }

        private async void ReporteTicketsForm_Shown(object sender, EventArgs e) { await Buscar(); }
        private async void btnBuscar_Click(object sender, EventArgs e) { await Buscar(); }

        private async Task Buscar()
        {
            // With no currency selected there is nothing to query, so Buscar returns.
            if (_cargando || Divisa == null) return;
            _cargando = true;
            btnBuscar.Enabled = btnImprimir.Enabled = false;
            Cursor = Cursors.WaitCursor;
            // The filter is read once, so the rows and totals use the currency that was asked for.
            DivisaDto divisa = Divisa;
            int? estado = Estado;
            DateTime desde = dtpDesde.Value.Date, hasta = dtpHasta.Value.Date;
            try
            {
                grid.Rows.Clear();
                lblTotales.Text = string.Empty;
                // The .Date calls drop the time of day, so the range runs from one whole day to
                // another.
                var r = await ApiClient.Actual.ReporteTicketsAsync(divisa.Id, desde, hasta, estado);
                // This early return still passes through finally, which clears _cargando and turns
                // the buttons back on.
                if (!r.Ok) { _lista = null; Ui.ErrorApi(this, r, "No se pudo cargar el reporte."); return; }
                _lista = r.Data ?? new List<ReporteTicketItemDto>();
                _desde = desde;
                _hasta = hasta;

                foreach (var t in _lista)
                {
                    // If a ticket has both times, the payment time wins.
                    var dt = t.PagadoAt ?? t.AnuladoAt;           // fecha/hora de la acción (pago o anulación)
                    // For example, a ticket created at 14:05 shows "02:05 PM" in Hora, and a zero
                    // prize leaves the Premio cell empty.
                    int i = grid.Rows.Add(
                        t.Fecha.ToString("dd/MM/yyyy"), t.Control,
                        t.CreatedAt.ToString("hh:mm tt", CultureInfo.InvariantCulture),
                        Catalogo.Monto(t.Total, divisa),
                        t.Premio > 0 ? Catalogo.Monto(t.Premio, divisa) : string.Empty,
                        EstadoTicket.Nombre(t.Estado),
                        dt.HasValue ? dt.Value.ToString("dd/MM hh:mm tt", CultureInfo.InvariantCulture) : string.Empty);
                    // The row keeps its DTO in Tag so a double-click can tell which ticket to
                    // open.
                    grid.Rows[i].Tag = t;
                    grid.Rows[i].DefaultCellStyle.BackColor = TicketDetalleView.ColorEstado(t.Estado);
                }

                // Example: ticket A (Total 10, state 2, Premio 50) and ticket B (Total 5, state
                // -1) give Tickets: 2, Venta: 10, Premios: 50, Pagado: 50, Anulados: 1. The ticket
                // count includes cancelled tickets, but the amounts do not.
                var activos = _lista.Where(t => t.Estado != EstadoTicket.Anulado).ToList();
                lblTotales.Text = string.Format(
                    "Tickets: {0}    Venta: {1}    Premios: {2}    Pagado: {3}    Anulados: {4}",
                    _lista.Count,
                    Catalogo.Monto(activos.Sum(t => t.Total), divisa),
                    Catalogo.Monto(activos.Sum(t => t.Premio), divisa),
                    Catalogo.Monto(activos.Where(t => t.Estado == EstadoTicket.Pagado).Sum(t => t.Premio), divisa),
                    _lista.Count(t => t.Estado == EstadoTicket.Anulado));
            }
            finally
            {
                _cargando = false;
                btnBuscar.Enabled = btnImprimir.Enabled = true;
                Cursor = Cursors.Default;
            }
            if (Divisa != divisa || Estado != estado) await Buscar();
        }

        private void grid_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // A negative RowIndex means the click was on the column header.
            if (e.RowIndex < 0) return;
            var t = grid.Rows[e.RowIndex].Tag as ReporteTicketItemDto;
            if (t == null) return;
            using (var f = new VerTicketForm(_cat, t.Control, t.Fecha)) f.ShowDialog(this);
        }

        private async void btnImprimir_Click(object sender, EventArgs e)
        {
            if (_lista == null) { Ui.Aviso(this, "Primero genere el reporte.", "Atención"); return; }
            string texto = TicketFormatter.ListadoTickets(_lista, Estado, Divisa, _cat, _desde, _hasta, ServerClock.Now);
            if (!VistaPreviaForm.Confirmar(this, texto, "Confirme la impresión")) return;
            // Printing runs on a worker thread so the form keeps responding; a null result means
            // it succeeded.
            string error = await Task.Run(() => PrinterService.Imprimir(texto, "reporte-tickets", PrinterService.ImpresoraActual(_cat.Taquilla.NombreImpresora)));
            if (error != null) Ui.Error(this, error, "Impresión");
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null) components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            var estiloDerecha = new DataGridViewCellStyle();
            pnlFiltros = new Panel();
            btnImprimir = new Button();
            btnBuscar = new Button();
            cboEstado = new ComboBox();
            lblEstado = new Label();
            cboDivisa = new ComboBox();
            lblDivisa = new Label();
            dtpHasta = new DateTimePicker();
            lblHasta = new Label();
            dtpDesde = new DateTimePicker();
            lblDesde = new Label();
            grid = new DataGridView();
            colFecha = new DataGridViewTextBoxColumn();
            colControl = new DataGridViewTextBoxColumn();
            colHora = new DataGridViewTextBoxColumn();
            colVenta = new DataGridViewTextBoxColumn();
            colPremio = new DataGridViewTextBoxColumn();
            colEstado = new DataGridViewTextBoxColumn();
            colCierre = new DataGridViewTextBoxColumn();
            lblTotales = new Label();
            pnlFiltros.SuspendLayout();
            ((ISupportInitialize)grid).BeginInit();
            SuspendLayout();

            pnlFiltros.BackColor = Color.White;
            pnlFiltros.Controls.Add(btnImprimir);
            pnlFiltros.Controls.Add(btnBuscar);
            pnlFiltros.Controls.Add(cboEstado);
            pnlFiltros.Controls.Add(lblEstado);
            pnlFiltros.Controls.Add(cboDivisa);
            pnlFiltros.Controls.Add(lblDivisa);
            pnlFiltros.Controls.Add(dtpHasta);
            pnlFiltros.Controls.Add(lblHasta);
            pnlFiltros.Controls.Add(dtpDesde);
            pnlFiltros.Controls.Add(lblDesde);
            pnlFiltros.Dock = DockStyle.Top;
            pnlFiltros.Name = "pnlFiltros";
            pnlFiltros.Size = new Size(784, 64);
            pnlFiltros.TabIndex = 0;

            lblDesde.AutoSize = true;
            lblDesde.Location = new Point(12, 8);
            lblDesde.Name = "lblDesde";
            lblDesde.Text = "Desde";

            dtpDesde.Format = DateTimePickerFormat.Short;
            dtpDesde.Location = new Point(12, 28);
            dtpDesde.Name = "dtpDesde";
            dtpDesde.Size = new Size(105, 20);
            dtpDesde.TabIndex = 0;

            lblHasta.AutoSize = true;
            lblHasta.Location = new Point(126, 8);
            lblHasta.Name = "lblHasta";
            lblHasta.Text = "Hasta";

            dtpHasta.Format = DateTimePickerFormat.Short;
            dtpHasta.Location = new Point(126, 28);
            dtpHasta.Name = "dtpHasta";
            dtpHasta.Size = new Size(105, 20);
            dtpHasta.TabIndex = 1;

            lblDivisa.AutoSize = true;
            lblDivisa.Location = new Point(240, 8);
            lblDivisa.Name = "lblDivisa";
            lblDivisa.Text = "Moneda";

            cboDivisa.DropDownStyle = ComboBoxStyle.DropDownList;
            cboDivisa.Location = new Point(240, 27);
            cboDivisa.Name = "cboDivisa";
            cboDivisa.Size = new Size(80, 21);
            cboDivisa.TabIndex = 2;

            lblEstado.AutoSize = true;
            lblEstado.Location = new Point(330, 8);
            lblEstado.Name = "lblEstado";
            lblEstado.Text = "Estado";

            cboEstado.DropDownStyle = ComboBoxStyle.DropDownList;
            cboEstado.Location = new Point(330, 27);
            cboEstado.Name = "cboEstado";
            cboEstado.Size = new Size(110, 21);
            cboEstado.TabIndex = 3;

            btnBuscar.Location = new Point(456, 22);
            btnBuscar.Name = "btnBuscar";
            btnBuscar.Size = new Size(100, 30);
            btnBuscar.TabIndex = 4;
            btnBuscar.Text = "Buscar";
            btnBuscar.UseVisualStyleBackColor = true;
            btnBuscar.Click += btnBuscar_Click;

            btnImprimir.Location = new Point(562, 22);
            btnImprimir.Name = "btnImprimir";
            btnImprimir.Size = new Size(100, 30);
            btnImprimir.TabIndex = 5;
            btnImprimir.Text = "Imprimir";
            btnImprimir.UseVisualStyleBackColor = true;
            btnImprimir.Click += btnImprimir_Click;

            grid.AllowUserToAddRows = false;
            grid.AllowUserToDeleteRows = false;
            grid.AllowUserToResizeRows = false;
            grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            grid.BackgroundColor = Color.White;
            grid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            grid.Columns.AddRange(new DataGridViewColumn[] { colFecha, colControl, colHora, colVenta, colPremio, colEstado, colCierre });
            grid.Dock = DockStyle.Fill;
            grid.MultiSelect = false;
            grid.Name = "grid";
            grid.ReadOnly = true;
            grid.RowHeadersVisible = false;
            grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            grid.TabIndex = 1;
            grid.CellDoubleClick += grid_CellDoubleClick;

            estiloDerecha.Alignment = DataGridViewContentAlignment.MiddleRight;

            colFecha.FillWeight = 13f;
            colFecha.HeaderText = "Fecha";
            colFecha.Name = "colFecha";

            colControl.FillWeight = 10f;
            colControl.HeaderText = "N° Ticket";
            colControl.Name = "colControl";

            colHora.FillWeight = 11f;
            colHora.HeaderText = "Hora";
            colHora.Name = "colHora";

            colVenta.DefaultCellStyle = estiloDerecha;
            colVenta.FillWeight = 14f;
            colVenta.HeaderText = "Venta";
            colVenta.Name = "colVenta";

            colPremio.DefaultCellStyle = estiloDerecha;
            colPremio.FillWeight = 14f;
            colPremio.HeaderText = "Premio";
            colPremio.Name = "colPremio";

            colEstado.FillWeight = 12f;
            colEstado.HeaderText = "Estado";
            colEstado.Name = "colEstado";

            colCierre.FillWeight = 20f;
            colCierre.HeaderText = "Pagado / anulado";
            colCierre.Name = "colCierre";

            lblTotales.BackColor = Color.Gainsboro;
            lblTotales.Dock = DockStyle.Bottom;
            lblTotales.Font = new Font("Arial", 9.75f, FontStyle.Bold);
            lblTotales.Name = "lblTotales";
            lblTotales.Padding = new Padding(8, 0, 0, 0);
            lblTotales.Size = new Size(784, 30);
            lblTotales.TabIndex = 2;
            lblTotales.TextAlign = ContentAlignment.MiddleLeft;

            AutoScaleDimensions = new SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(784, 481);
            Controls.Add(grid);
            Controls.Add(lblTotales);
            Controls.Add(pnlFiltros);
            MinimumSize = new Size(720, 380);
            Name = "ReporteTicketsForm";
            Text = "Reporte de tickets (doble clic para ver el detalle)";
            Shown += ReporteTicketsForm_Shown;

            pnlFiltros.ResumeLayout(false);
            pnlFiltros.PerformLayout();
            ((ISupportInitialize)grid).EndInit();
            ResumeLayout(false);
        }

        /// <summary>
        /// ToString supplies the text the status combo shows, since that combo has no
        /// DisplayMember.
        /// </summary>
        private sealed class OpcionEstado
        {
            public int? Valor { get; set; }
            public string Nombre { get; set; }
            public override string ToString() { return Nombre; }
        }
    }
}
