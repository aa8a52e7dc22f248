/*
 * Shows one ticket in a header, a totals strip and a grid of bets. Callers use `Mostrar` to fill
 * it from a `TicketDto` and `Catalogo`, or `Limpiar` to blank it. `Mostrar` always clears first,
 * so nothing from the previous ticket survives. `ColorEstado` maps a ticket state to the banner
 * colour and is public for reuse elsewhere.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Apuesta.Contracts;
using Apuesta.Taquilla.Domain;

namespace Apuesta.Taquilla.UI
{
    /// <summary>Panel reutilizable con el detalle de un ticket: encabezado con su estado, totales y
    /// el detalle de jugadas.</summary>
    public class TicketDetalleView : UserControl
    {
        private static readonly CultureInfo Cultura = CultureInfo.InvariantCulture;

        private IContainer components;
        private Panel pnlCabecera;
        private Label lblExtra;
        private Label lblVendido;
        private Label lblEstado;
        private TableLayoutPanel pnlTotales;
        private Label lblJugadasTitulo;
        private Label lblJugadas;
        private Label lblGanadorasTitulo;
        private Label lblGanadoras;
        private Label lblTotalTitulo;
        private Label lblTotal;
        private Label lblPremioTitulo;
        private Label lblPremio;
        private DataGridView grid;
        private DataGridViewTextBoxColumn colNumero;
        private DataGridViewTextBoxColumn colSorteo;
        private DataGridViewTextBoxColumn colMonto;
        private DataGridViewTextBoxColumn colPremio;

        public TicketDetalleView()
        {
            InitializeComponent();
        }

        /// <summary>Deja el panel en estado vacío mostrando <paramref name="mensaje"/> como título.</summary>
        public void Limpiar(string mensaje = "-")
        {
            // Resets the banner and date colours as well as the text, because `Mostrar` only sets
            // a colour for some states. The amount labels always read "0,00" here, whatever the
            // currency.
            lblEstado.Text = mensaje;
            lblEstado.BackColor = Color.Transparent;
            lblVendido.Text = string.Empty;
            lblExtra.Text = string.Empty;
            lblExtra.BackColor = Color.Transparent;
            lblJugadas.Text = "0";
            lblGanadoras.Text = "0";
            lblTotal.Text = "0,00";
            lblPremio.Text = "0,00";
            grid.Rows.Clear();
        }

        /// <summary>Muestra el detalle de <paramref name="t"/>, o el mensaje de vacío si es null.</summary>
        public void Mostrar(TicketDto t, Catalogo cat)
        {
            // Clearing first removes the previous ticket's grid rows and extra-line colour. A null
            // ticket therefore leaves the panel showing "-". `cat` is only used after this check.
            Limpiar();
            if (t == null) return;

            var divisa = cat.Divisa(t.DivisaId);
            lblEstado.Text = "Ticket N° " + t.Control + " - " + EstadoTicket.Nombre(t.Estado).ToUpperInvariant();
            lblEstado.BackColor = ColorEstado(t.Estado);

            lblVendido.Text = "Vendido el " + t.CreatedAt.ToString("dd/MM/yyyy hh:mm tt", Cultura);
            // The checks run in order: a void date (state -1) wins over a paid date (state 2). The
            // open-play count shows only when neither applies, so the extra line may stay empty.
            if (t.Estado == EstadoTicket.Anulado && t.AnuladoAt.HasValue)
            {
                lblExtra.Text = "Anulado el " + t.AnuladoAt.Value.ToString("dd/MM/yyyy hh:mm tt", Cultura);
                lblExtra.BackColor = Color.IndianRed;
            }
            else if (t.Estado == EstadoTicket.Pagado && t.PagadoAt.HasValue)
            {
                lblExtra.Text = "Pagado el " + t.PagadoAt.Value.ToString("dd/MM/yyyy hh:mm tt", Cultura);
                lblExtra.BackColor = Color.LightSkyBlue;
            }
            else if (t.JugadasAbiertas > 0)
            {
                lblExtra.Text = t.JugadasAbiertas + " jugada(s) esperando resultado";
            }

            lblJugadas.Text = t.CantidadJugadas.ToString();
            lblGanadoras.Text = t.CantidadGanadoras.ToString();
            // Totals are formatted with the ticket's currency, while play rows below use the
            // `Catalogo.Monto` overload without one.
            lblTotal.Text = Catalogo.Monto(t.Total, divisa);
            lblPremio.Text = Catalogo.Monto(t.PremioTotal, divisa);

            // Rows follow `Indice` order, not the order of `Jugadas` in the DTO.
            foreach (var j in t.Jugadas.OrderBy(x => x.Indice))
            {
                // A play with a `SorteoId` shows the draw name plus its time, falling back to
                // `Juego` when the name is blank. Otherwise it shows `Juego` with the window text
                // `Catalogo.VentanaTripleta` builds from the play and the ticket's `Fecha`.
                var sorteo = j.SorteoId.HasValue
                    ? (string.IsNullOrWhiteSpace(j.SorteoNombre) ? j.Juego : j.SorteoNombre) + " " + Catalogo.HoraBonita(j.SorteoHora)
                    : j.Juego + " (" + Catalogo.VentanaTripleta(j, t.Fecha) + ")";
                var numero = j.Aproximacion ? j.Numero + " (aprox.)" : j.Numero;
                // The prize cell stays blank unless the prize is above zero.
                int r = grid.Rows.Add(numero, sorteo, Catalogo.Monto(j.Monto),
                    j.Premio > 0 ? Catalogo.Monto(j.Premio) : string.Empty);
                // Plays in state 2 are light blue when the whole ticket is in state 2, otherwise
                // light green. Plays in state -1 get grey text, and state 0 gets yellow. Any other
                // state keeps the default style.
                if (j.Estado == 2)
                    grid.Rows[r].DefaultCellStyle.BackColor = t.Estado == EstadoTicket.Pagado ? Color.LightSkyBlue : Color.LightGreen;
                else if (j.Estado == -1)
                    grid.Rows[r].DefaultCellStyle.ForeColor = Color.Gray;
                else if (j.Estado == 0)
                    grid.Rows[r].DefaultCellStyle.BackColor = Color.LightYellow;
            }
        }

        /// <summary>Color del banner de estado del ticket.</summary>
        public static Color ColorEstado(int estado)
        {
            switch (estado)
            {
                case EstadoTicket.Anulado: return Color.IndianRed;
                case EstadoTicket.Ganador: return Color.LightGreen;
                case EstadoTicket.Pagado: return Color.LightSkyBlue;
                case EstadoTicket.Pendiente: return Color.NavajoWhite;
                // `Color.Empty` leaves the banner label with no colour of its own, so it takes its
                // parent's background.
                case EstadoTicket.Perdedor: return Color.Empty;
                default: return Color.Gainsboro;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Docked controls are laid out from the last added to the first. So `pnlCabecera` takes
        /// the top, `pnlTotales` the bottom, and `grid` fills what is left. In the header,
        /// `lblEstado` sits on top, then `lblVendido`, then `lblExtra`: 28+18+20 = 66, the header's
        /// height. The column fill weights 22+44+17+17 add up to 100. Both amount columns share one
        /// right-aligned style.
        /// </summary>
        private void InitializeComponent()
        {
            var estiloMonto = new DataGridViewCellStyle();
            pnlCabecera = new Panel();
            lblExtra = new Label();
            lblVendido = new Label();
            lblEstado = new Label();
            pnlTotales = new TableLayoutPanel();
            lblJugadasTitulo = new Label();
            lblJugadas = new Label();
            lblGanadorasTitulo = new Label();
            lblGanadoras = new Label();
            lblTotalTitulo = new Label();
            lblTotal = new Label();
            lblPremioTitulo = new Label();
            lblPremio = new Label();
            grid = new DataGridView();
            colNumero = new DataGridViewTextBoxColumn();
            colSorteo = new DataGridViewTextBoxColumn();
            colMonto = new DataGridViewTextBoxColumn();
            colPremio = new DataGridViewTextBoxColumn();
            pnlCabecera.SuspendLayout();
            pnlTotales.SuspendLayout();
            ((ISupportInitialize)grid).BeginInit();
            SuspendLayout();

            // pnlCabecera
            pnlCabecera.Controls.Add(lblExtra);
            pnlCabecera.Controls.Add(lblVendido);
            pnlCabecera.Controls.Add(lblEstado);
            pnlCabecera.Dock = DockStyle.Top;
            pnlCabecera.Name = "pnlCabecera";
            pnlCabecera.Size = new Size(520, 66);
            pnlCabecera.TabIndex = 0;

            // lblEstado
            lblEstado.Dock = DockStyle.Top;
            lblEstado.Font = new Font("Arial", 14f, FontStyle.Bold);
            lblEstado.Name = "lblEstado";
            lblEstado.Size = new Size(520, 28);
            lblEstado.TabIndex = 0;
            lblEstado.Text = "-";
            lblEstado.TextAlign = ContentAlignment.MiddleCenter;

            // lblVendido
            lblVendido.Dock = DockStyle.Top;
            lblVendido.Font = new Font("Arial", 9.75f);
            lblVendido.Name = "lblVendido";
            lblVendido.Size = new Size(520, 18);
            lblVendido.TabIndex = 1;
            lblVendido.TextAlign = ContentAlignment.MiddleCenter;

            // lblExtra
            lblExtra.Dock = DockStyle.Top;
            lblExtra.Font = new Font("Arial", 9.75f, FontStyle.Bold);
            lblExtra.Name = "lblExtra";
            lblExtra.Size = new Size(520, 20);
            lblExtra.TabIndex = 2;
            lblExtra.TextAlign = ContentAlignment.MiddleCenter;

            // pnlTotales
            pnlTotales.ColumnCount = 4;
            for (int i = 0; i < 4; i++)
                pnlTotales.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 25f));
            pnlTotales.Controls.Add(lblJugadasTitulo, 0, 0);
            pnlTotales.Controls.Add(lblJugadas, 1, 0);
            pnlTotales.Controls.Add(lblTotalTitulo, 2, 0);
            pnlTotales.Controls.Add(lblTotal, 3, 0);
            pnlTotales.Controls.Add(lblGanadorasTitulo, 0, 1);
            pnlTotales.Controls.Add(lblGanadoras, 1, 1);
            pnlTotales.Controls.Add(lblPremioTitulo, 2, 1);
            pnlTotales.Controls.Add(lblPremio, 3, 1);
            pnlTotales.Dock = DockStyle.Bottom;
            pnlTotales.Name = "pnlTotales";
            pnlTotales.RowCount = 2;
            pnlTotales.RowStyles.Add(new RowStyle(SizeType.Percent, 50f));
            pnlTotales.RowStyles.Add(new RowStyle(SizeType.Percent, 50f));
            pnlTotales.Size = new Size(520, 52);
            pnlTotales.TabIndex = 2;

            // lblJugadasTitulo
            lblJugadasTitulo.Dock = DockStyle.Fill;
            lblJugadasTitulo.Name = "lblJugadasTitulo";
            lblJugadasTitulo.Text = "Jugadas:";
            lblJugadasTitulo.TextAlign = ContentAlignment.MiddleRight;

            // lblJugadas
            lblJugadas.Dock = DockStyle.Fill;
            lblJugadas.Font = new Font("Arial", 10f, FontStyle.Bold);
            lblJugadas.Name = "lblJugadas";
            lblJugadas.Text = "0";
            lblJugadas.TextAlign = ContentAlignment.MiddleLeft;

            // lblGanadorasTitulo
            lblGanadorasTitulo.Dock = DockStyle.Fill;
            lblGanadorasTitulo.Name = "lblGanadorasTitulo";
            lblGanadorasTitulo.Text = "Premiadas:";
            lblGanadorasTitulo.TextAlign = ContentAlignment.MiddleRight;

            // lblGanadoras
            lblGanadoras.Dock = DockStyle.Fill;
            lblGanadoras.Font = new Font("Arial", 10f, FontStyle.Bold);
            lblGanadoras.Name = "lblGanadoras";
            lblGanadoras.Text = "0";
            lblGanadoras.TextAlign = ContentAlignment.MiddleLeft;

            // lblTotalTitulo
            lblTotalTitulo.Dock = DockStyle.Fill;
            lblTotalTitulo.Name = "lblTotalTitulo";
            lblTotalTitulo.Text = "Total:";
            lblTotalTitulo.TextAlign = ContentAlignment.MiddleRight;

            // lblTotal
            lblTotal.Dock = DockStyle.Fill;
            lblTotal.Font = new Font("Arial", 10f, FontStyle.Bold);
            lblTotal.Name = "lblTotal";
            lblTotal.Text = "0,00";
            lblTotal.TextAlign = ContentAlignment.MiddleLeft;

            // lblPremioTitulo
            lblPremioTitulo.Dock = DockStyle.Fill;
            lblPremioTitulo.Name = "lblPremioTitulo";
            lblPremioTitulo.Text = "Premio:";
            lblPremioTitulo.TextAlign = ContentAlignment.MiddleRight;

            // lblPremio
            lblPremio.Dock = DockStyle.Fill;
            lblPremio.Font = new Font("Arial", 11f, FontStyle.Bold);
            lblPremio.ForeColor = Color.DarkGreen;
            lblPremio.Name = "lblPremio";
            lblPremio.Text = "0,00";
            lblPremio.TextAlign = ContentAlignment.MiddleLeft;

            // grid
            grid.AllowUserToAddRows = false;
            grid.AllowUserToDeleteRows = false;
            grid.AllowUserToResizeRows = false;
            grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            grid.BackgroundColor = Color.White;
            grid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            grid.Columns.AddRange(new DataGridViewColumn[] { colNumero, colSorteo, colMonto, colPremio });
            grid.Dock = DockStyle.Fill;
            grid.Name = "grid";
            grid.ReadOnly = true;
            grid.RowHeadersVisible = false;
            grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            grid.TabIndex = 1;

            // colNumero
            colNumero.FillWeight = 22f;
            colNumero.HeaderText = "Número";
            colNumero.Name = "colNumero";
            colNumero.ReadOnly = true;

            // colSorteo
            colSorteo.FillWeight = 44f;
            colSorteo.HeaderText = "Sorteo";
            colSorteo.Name = "colSorteo";
            colSorteo.ReadOnly = true;

            // colMonto
            estiloMonto.Alignment = DataGridViewContentAlignment.MiddleRight;
            colMonto.DefaultCellStyle = estiloMonto;
            colMonto.FillWeight = 17f;
            colMonto.HeaderText = "Monto";
            colMonto.Name = "colMonto";
            colMonto.ReadOnly = true;

            // colPremio
            colPremio.DefaultCellStyle = estiloMonto;
            colPremio.FillWeight = 17f;
            colPremio.HeaderText = "Premio";
            colPremio.Name = "colPremio";
            colPremio.ReadOnly = true;

            // TicketDetalleView
            AutoScaleDimensions = new SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(grid);
            Controls.Add(pnlTotales);
            Controls.Add(pnlCabecera);
            Name = "TicketDetalleView";
            Size = new Size(520, 330);
            pnlCabecera.ResumeLayout(false);
            pnlTotales.ResumeLayout(false);
            ((ISupportInitialize)grid).EndInit();
            ResumeLayout(false);
        }
    }
}
