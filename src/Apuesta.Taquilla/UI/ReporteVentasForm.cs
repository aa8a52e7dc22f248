/*
 * Shows a sales report for a chosen currency and date range in a grid and can print it. Buscar is
 * the only loader. It runs when the form is shown, when the search button is clicked and whenever
 * the currency changes. It fetches the report, adds one row per game and a bold totals row, and,
 * when a participation share exists, adds a participation row and a net row. The result is kept in
 * _reporte, and printing formats only that stored report, so a successful search must come first.
 */
using System;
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
    public class ReporteVentasForm : FormBase
    {
        #region EstadoPrograma

        private readonly Catalogo _cat;
        /// <summary>
        /// Last report loaded successfully; a failed load sets it to null, which makes printing
        /// refuse.
        /// </summary>
        private ReporteVentasDto _reporte;
        /// <summary>
        /// Re-entry guard that stays true while a request is in flight.
        /// </summary>
        private bool _cargando;
        /// <summary>
        /// Divisa filtrada (se reemplaza del combo al elegir otra).
        /// </summary>
        private DivisaDto Divisa => cboDivisa.SelectedItem as DivisaDto;

        #endregion EstadoPrograma

        #region Controles

        private IContainer components;
        private Panel pnlFiltros;
        private Button btnImprimir;
        private Button btnBuscar;
        private CheckBox chkDetallado;
        private ComboBox cboDivisa;
        private Label lblDivisa;
        private DateTimePicker dtpHasta;
        private Label lblHasta;
        private DateTimePicker dtpDesde;
        private Label lblDesde;
        private DataGridView grid;
        private DataGridViewTextBoxColumn colJuego;
        private DataGridViewTextBoxColumn colVenta;
        private DataGridViewTextBoxColumn colPremio;
        private DataGridViewTextBoxColumn colPagado;
        private DataGridViewTextBoxColumn colComisionPct;
        private DataGridViewTextBoxColumn colComision;
        private DataGridViewTextBoxColumn colTotal;

        #endregion Controles

        #region Constructores

        public ReporteVentasForm(Catalogo cat, DivisaDto divisaActual)
        {
            InitializeComponent();
            _cat = cat;
            // The pickers start at the server's today, and Buscar sends only their Date part.
            dtpDesde.Value = dtpHasta.Value = ServerClock.Today;
            cboDivisa.DisplayMember = "Codigo";
            cboDivisa.DataSource = cat.Divisas.ToList();
            if (divisaActual != null)
            {
                // The current currency is matched by Id rather than by reference, so the passed
                // instance need not be one of the catalogue's items.
                cboDivisa.SelectedItem = cat.Divisas.FirstOrDefault(d => d.Id == divisaActual.Id);
            }
            // The handler is attached only after DataSource and SelectedItem are set, so
            // constructing the form does not start a search; the first load comes from Shown.
            cboDivisa.SelectedIndexChanged += async (s, e) => await Buscar();
        }

        #endregion Constructores

        #region EventosControles

        private async void ReporteVentasForm_Shown(object sender, EventArgs e) => await Buscar();
        private async void btnBuscar_Click(object sender, EventArgs e) => await Buscar();
        #endregion EventosControles

        #region MetodosPrivados

        private async Task Buscar()
        {
            // A click that arrives during a load is dropped, not queued; a currency picked meanwhile
            // is loaded when the running load ends.
            if (_cargando || Divisa == null) return;
            _cargando = true; btnBuscar.Enabled = btnImprimir.Enabled = false; Cursor = Cursors.WaitCursor;
            DivisaDto divisa = Divisa;
            try
            {
                grid.Rows.Clear();
                var r = await ApiClient.Actual.ReporteVentasAsync(divisa.Id, dtpDesde.Value.Date, dtpHasta.Value.Date);
                // On failure the grid is left cleared and the report is discarded.
                if (!r.Ok) { _reporte = null; Ui.ErrorApi(this, r, "No se pudo cargar el reporte."); return; }
                _reporte = r.Data;
                // ComisionPct is a fraction, so 0.125 is shown as "12.5%".
                foreach (var i in _reporte.Items)
                    grid.Rows.Add(i.Juego, Catalogo.Monto(i.Venta), Catalogo.Monto(i.Premio), Catalogo.Monto(i.Pagado),
                                  (i.ComisionPct * 100).ToString("0.##") + "%", Catalogo.Monto(i.Comision), Catalogo.Monto(i.Total));
                // The totals row sums the item values; its percentage cell stays empty because
                // percentages do not add up.
                var f = grid.Rows.Add("TOTAL " + divisa.Simbolo, Catalogo.Monto(_reporte.Items.Sum(i => i.Venta)),
                    Catalogo.Monto(_reporte.Items.Sum(i => i.Premio)), Catalogo.Monto(_reporte.Items.Sum(i => i.Pagado)), "",
                    Catalogo.Monto(_reporte.Items.Sum(i => i.Comision)), Catalogo.Monto(_reporte.Items.Sum(i => i.Total)));
                grid.Rows[f].DefaultCellStyle.Font = new Font(grid.Font, FontStyle.Bold);
                grid.Rows[f].DefaultCellStyle.BackColor = Color.Gainsboro;
                // The net figure is the summed totals minus Participacion; for example, totals of
                // 1000 with a participation of 150 give 850.
                if (_reporte.ParticipacionPct > 0)
                {
                    grid.Rows.Add("PARTICIPACIÓN " + (_reporte.ParticipacionPct * 100).ToString("0.##") + "%",
                        "", "", "", "", "", Catalogo.Monto(_reporte.Participacion));
                    var n = grid.Rows.Add("NETO FINAL " + divisa.Simbolo, "", "", "", "", "",
                        Catalogo.Monto(_reporte.Items.Sum(i => i.Total) - _reporte.Participacion));
                    grid.Rows[n].DefaultCellStyle.Font = new Font(grid.Font, FontStyle.Bold);
                    grid.Rows[n].DefaultCellStyle.BackColor = Color.Gainsboro;
                }
            }
            finally { _cargando = false; btnBuscar.Enabled = btnImprimir.Enabled = true; Cursor = Cursors.Default; }
            if (Divisa != divisa) await Buscar();
        }

        private async void btnImprimir_Click(object sender, EventArgs e)
        {
            // Prevents printing before any report has loaded, and after a failed load.
            if (_reporte == null) { Ui.Aviso(this, "Primero genere el reporte.", "Atención"); return; }
            var texto = TicketFormatter.ResumenVentas(_reporte, Divisa, chkDetallado.Checked, _cat, ServerClock.Now);
            // Nothing is printed unless the clerk accepts the preview of the formatted text.
            if (!VistaPreviaForm.Confirmar(this, texto, "Confirme la impresión")) return;
            // Printing runs off the UI thread, and a non-null return is shown as an error message.
            var error = await Task.Run(() => PrinterService.Imprimir(texto, "reporte-ventas",
                PrinterService.ImpresoraActual(_cat.Taquilla.NombreImpresora)));
            if (error != null) Ui.Error(this, error, "Impresión");
        }

        #endregion MetodosPrivados

        #region Diseñador

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null) components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout puts a 64-pixel filter panel docked on top, with the read-only grid
        /// filling the rest.
        /// </summary>
        private void InitializeComponent()
        {
            var estiloDerecha = new DataGridViewCellStyle();
            pnlFiltros = new Panel();
            btnImprimir = new Button();
            btnBuscar = new Button();
            chkDetallado = new CheckBox();
            cboDivisa = new ComboBox();
            lblDivisa = new Label();
            dtpHasta = new DateTimePicker();
            lblHasta = new Label();
            dtpDesde = new DateTimePicker();
            lblDesde = new Label();
            grid = new DataGridView();
            colJuego = new DataGridViewTextBoxColumn();
            colVenta = new DataGridViewTextBoxColumn();
            colPremio = new DataGridViewTextBoxColumn();
            colPagado = new DataGridViewTextBoxColumn();
            colComisionPct = new DataGridViewTextBoxColumn();
            colComision = new DataGridViewTextBoxColumn();
            colTotal = new DataGridViewTextBoxColumn();
            pnlFiltros.SuspendLayout();
            ((ISupportInitialize)grid).BeginInit();
            SuspendLayout();

            pnlFiltros.BackColor = Color.White;
            pnlFiltros.Controls.Add(btnImprimir);
            pnlFiltros.Controls.Add(btnBuscar);
            pnlFiltros.Controls.Add(chkDetallado);
            pnlFiltros.Controls.Add(cboDivisa);
            pnlFiltros.Controls.Add(lblDivisa);
            pnlFiltros.Controls.Add(dtpHasta);
            pnlFiltros.Controls.Add(lblHasta);
            pnlFiltros.Controls.Add(dtpDesde);
            pnlFiltros.Controls.Add(lblDesde);
            pnlFiltros.Dock = DockStyle.Top;
            pnlFiltros.Location = new Point(0, 0);
            pnlFiltros.Name = "pnlFiltros";
            pnlFiltros.Size = new Size(824, 64);
            pnlFiltros.TabIndex = 0;

            btnImprimir.Location = new Point(616, 24);
            btnImprimir.Name = "btnImprimir";
            btnImprimir.Size = new Size(100, 30);
            btnImprimir.TabIndex = 5;
            btnImprimir.Text = "Imprimir";
            btnImprimir.UseVisualStyleBackColor = true;
            btnImprimir.Click += btnImprimir_Click;

            btnBuscar.Location = new Point(510, 24);
            btnBuscar.Name = "btnBuscar";
            btnBuscar.Size = new Size(100, 30);
            btnBuscar.TabIndex = 4;
            btnBuscar.Text = "Buscar";
            btnBuscar.UseVisualStyleBackColor = true;
            btnBuscar.Click += btnBuscar_Click;

            chkDetallado.AutoSize = true;
            chkDetallado.Location = new Point(354, 30);
            chkDetallado.Name = "chkDetallado";
            chkDetallado.Size = new Size(117, 17);
            chkDetallado.TabIndex = 3;
            chkDetallado.Text = "Impresión detallada";
            chkDetallado.UseVisualStyleBackColor = true;

            cboDivisa.DropDownStyle = ComboBoxStyle.DropDownList;
            cboDivisa.Location = new Point(252, 28);
            cboDivisa.Name = "cboDivisa";
            cboDivisa.Size = new Size(90, 21);
            cboDivisa.TabIndex = 2;

            lblDivisa.AutoSize = true;
            lblDivisa.Location = new Point(252, 8);
            lblDivisa.Name = "lblDivisa";
            lblDivisa.Size = new Size(46, 13);
            lblDivisa.TabIndex = 6;
            lblDivisa.Text = "Moneda";

            dtpHasta.Format = DateTimePickerFormat.Short;
            dtpHasta.Location = new Point(132, 28);
            dtpHasta.Name = "dtpHasta";
            dtpHasta.Size = new Size(110, 20);
            dtpHasta.TabIndex = 1;

            lblHasta.AutoSize = true;
            lblHasta.Location = new Point(132, 8);
            lblHasta.Name = "lblHasta";
            lblHasta.Size = new Size(35, 13);
            lblHasta.TabIndex = 7;
            lblHasta.Text = "Hasta";

            dtpDesde.Format = DateTimePickerFormat.Short;
            dtpDesde.Location = new Point(12, 28);
            dtpDesde.Name = "dtpDesde";
            dtpDesde.Size = new Size(110, 20);
            dtpDesde.TabIndex = 0;

            lblDesde.AutoSize = true;
            lblDesde.Location = new Point(12, 8);
            lblDesde.Name = "lblDesde";
            lblDesde.Size = new Size(38, 13);
            lblDesde.TabIndex = 8;
            lblDesde.Text = "Desde";

            grid.AllowUserToAddRows = false;
            grid.AllowUserToDeleteRows = false;
            grid.AllowUserToResizeRows = false;
            grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            grid.BackgroundColor = Color.White;
            grid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            grid.Columns.AddRange(new DataGridViewColumn[] { colJuego, colVenta, colPremio, colPagado, colComisionPct, colComision, colTotal });
            grid.Dock = DockStyle.Fill;
            grid.Location = new Point(0, 64);
            grid.Name = "grid";
            grid.ReadOnly = true;
            grid.RowHeadersVisible = false;
            grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            grid.Size = new Size(824, 377);
            grid.TabIndex = 1;

            colJuego.FillWeight = 28f;
            colJuego.HeaderText = "Juego";
            colJuego.Name = "colJuego";
            colJuego.ReadOnly = true;

            estiloDerecha.Alignment = DataGridViewContentAlignment.MiddleRight;
            colVenta.DefaultCellStyle = estiloDerecha;
            colVenta.FillWeight = 13f;
            colVenta.HeaderText = "Venta";
            colVenta.Name = "colVenta";
            colVenta.ReadOnly = true;

            colPremio.DefaultCellStyle = estiloDerecha;
            colPremio.FillWeight = 13f;
            colPremio.HeaderText = "Premios";
            colPremio.Name = "colPremio";
            colPremio.ReadOnly = true;

            colPagado.DefaultCellStyle = estiloDerecha;
            colPagado.FillWeight = 13f;
            colPagado.HeaderText = "Pagado";
            colPagado.Name = "colPagado";
            colPagado.ReadOnly = true;

            colComisionPct.DefaultCellStyle = estiloDerecha;
            colComisionPct.FillWeight = 8f;
            colComisionPct.HeaderText = "% Com.";
            colComisionPct.Name = "colComisionPct";
            colComisionPct.ReadOnly = true;

            colComision.DefaultCellStyle = estiloDerecha;
            colComision.FillWeight = 12f;
            colComision.HeaderText = "Comisión";
            colComision.Name = "colComision";
            colComision.ReadOnly = true;

            colTotal.DefaultCellStyle = estiloDerecha;
            colTotal.FillWeight = 13f;
            colTotal.HeaderText = "Total";
            colTotal.Name = "colTotal";
            colTotal.ReadOnly = true;

            AutoScaleDimensions = new SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(824, 441);
            Controls.Add(grid);
            Controls.Add(pnlFiltros);
            MinimumSize = new Size(760, 380);
            Name = "ReporteVentasForm";
            Text = "Reporte de ventas";
            Shown += ReporteVentasForm_Shown;
            pnlFiltros.ResumeLayout(false);
            pnlFiltros.PerformLayout();
            ((ISupportInitialize)grid).EndInit();
            ResumeLayout(false);
        }

        #endregion Diseñador
    }
}
