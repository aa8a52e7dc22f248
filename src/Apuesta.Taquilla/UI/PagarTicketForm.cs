/*
 * Looks up a ticket by its control number through the API, lets the cashier pick one when several
 * days share that number, shows it in the detail view and pays it after asking for its serial. The
 * ticket in play is kept in _ticket. Every edit of the number box clears it and disables Pay, so a
 * payment always refers to the ticket the current search displayed. Buscar must select an active
 * ticket before btnPagar_Click can act. A successful payment replaces _ticket with the copy the
 * server returns, and failed payments are turned into messages by MostrarError.
 */
using System;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using Apuesta.Contracts;
using Apuesta.Taquilla.Domain;
using Apuesta.Taquilla.Infrastructure;

namespace Apuesta.Taquilla.UI
{
    public class PagarTicketForm : FormBase
    {
        private readonly Catalogo _cat;
        /// <summary>
        /// Ticket currently shown; it is null when nothing was found or when the number box was
        /// edited after the last search.
        /// </summary>
        private TicketDto _ticket;

        /// <summary>Pagar un ticket ganador. Funciona con tickets de cualquier día.</summary>
        public PagarTicketForm(Catalogo cat)
        {
            InitializeComponent();
            _cat = cat;
            Ui.SoloDigitos(txtControl);

            // Any change to the number drops the loaded ticket, so Pay can never act on a ticket
            // whose number no longer matches the box.
            txtControl.TextChanged += (s, e) => { _ticket = null; btnPagar.Enabled = false; };
            detalle.Limpiar("-");
        }

        private void Form_Shown(object sender, EventArgs e)
        {
            txtControl.Focus();
        }

        private async void btnAccion_Click(object sender, EventArgs e)
        {
            await Buscar();
        }

        private async Task Buscar()
        {
            // Empty, non-numeric, zero or negative input, or a value too large for int, only
            // returns focus to the box and never reaches the API.
            if (!int.TryParse(txtControl.Text, out int control) || control <= 0)
            {
                txtControl.Focus();
                return;
            }

            // Search stays disabled during the await, so a second click can't start an overlapping
            // lookup. The finally block re-enables it on every exit path, including the early
            // returns.
            btnAccion.Enabled = false;
            Cursor = Cursors.WaitCursor;
            string buscado = txtControl.Text;
            try
            {
                var r = await ApiClient.Actual.BuscarTicketsAsync(control);
                // A number edited while awaiting makes this result stale; the new number needs its
                // own search.
                if (txtControl.Text != buscado) return;
                if (!r.Ok)
                {
                    Ui.ErrorApi(this, r);
                    return;
                }

                var todos = r.Data ?? new System.Collections.Generic.List<TicketDto>();
                if (todos.Count == 0)
                {
                    _ticket = null;
                    detalle.Limpiar("No encontrado");
                    Ui.Aviso(this, "No se encontró un ticket N° " + control + " vendido por usted.", "No encontrado");
                    return;
                }

                // Los que todavía se pueden pagar (activos).
                var activos = todos.FindAll(t => t.Estado == EstadoTicket.Activo);
                // Selection rule: a single result is taken directly even if it is not active.
                // Otherwise a single active ticket wins. Otherwise the dialog lists the active
                // tickets when there are two or more, else all of them. Example: three tickets
                // numbered 120 with one active gives that one without a dialog. Two active gives a
                // dialog with just those two.
                var seleccion = todos.Count == 1 ? todos[0]
                              : activos.Count == 1 ? activos[0]
                              : ElegirTicketDialog.Elegir(this, activos.Count > 1 ? activos : todos, _cat,
                                    "Hay varios tickets N° " + control + " (de distintos días). Elija el que va a pagar:");
                // A null choice ends the search before _ticket or the detail view is touched.
                if (seleccion == null) return;

                _ticket = seleccion;
                detalle.Mostrar(_ticket, _cat);
                // Only active tickets can be paid; any other state is shown with Pay left
                // disabled.
                btnPagar.Enabled = _ticket.Estado == EstadoTicket.Activo;
                if (_ticket.Estado == EstadoTicket.Activo) btnPagar.Focus();
            }
            finally
            {
                btnAccion.Enabled = true;
                Cursor = Cursors.Default;
            }
        }

        private async void btnPagar_Click(object sender, EventArgs e)
        {
            if (_ticket == null) return;
            // The currency is used only to format the prize in the confirmation message.
            var divisa = _cat.Divisa(_ticket.DivisaId);

            // A null serial means the cashier cancelled, and nothing is sent.
            string serial = SerialDialog.Pedir(this, "Serial del ticket N° " + _ticket.Control);
            if (serial == null) return;

            btnPagar.Enabled = false;
            Cursor = Cursors.WaitCursor;
            try
            {
                // Both control number and date are sent, since the same number can belong to
                // tickets of different days.
                var r = await ApiClient.Actual.PagarTicketAsync(_ticket.Control, _ticket.Fecha, serial);
                if (!r.Ok)
                {
                    MostrarError(r);
                    // Si el serial estaba mal se permite reintentar; si no, no tiene caso.
                    // _ticket is null when the number was edited while awaiting, and Pay stays off.
                    btnPagar.Enabled = _ticket?.Estado == EstadoTicket.Activo && r.Code == ErrorCodes.SerialInvalido;
                    return;
                }

                // Pay is left disabled after success, because it was switched off above and is not
                // re-enabled. This keeps the same ticket from being paid twice, while the view
                // shows the server's updated ticket.
                _ticket = r.Data;
                detalle.Mostrar(_ticket, _cat);
                Ui.Info(this, "Ticket pagado.\n\nPremio a entregar: " + Catalogo.Monto(_ticket.PremioTotal, divisa), "Pago realizado");
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Translates API error codes into messages. For PREMIO_CADUCADO the server's own text is
        /// shown, and any other code falls back to the generic API error display.
        /// </summary>
        private void MostrarError(ApiResult<TicketDto> r)
        {
            switch (r.Code)
            {
                case ErrorCodes.NotFound:
                    Ui.Aviso(this, "Ticket no encontrado, verifique los datos.", "No encontrado");
                    break;
                case ErrorCodes.SerialInvalido:
                    Ui.Error(this, "El serial no corresponde a este ticket.", "Serial inválido");
                    break;
                case ErrorCodes.IsNotWinner:
                    Ui.Aviso(this, "Este ticket no es ganador.", "Ticket inválido");
                    break;
                case ErrorCodes.HasOpenJugadas:
                    Ui.Aviso(this, "No se puede pagar: el ticket tiene jugadas esperando resultado.", "Ticket inválido");
                    break;
                case ErrorCodes.IsAnulado:
                    Ui.Aviso(this, "No se puede pagar un ticket anulado.", "Ticket inválido");
                    break;
                case ErrorCodes.IsPagado:
                    Ui.Aviso(this, "Este ticket ya fue pagado.", "Ticket inválido");
                    break;
                case "PREMIO_CADUCADO":
                    Ui.Aviso(this, r.Mensaje, "Premio caducado");
                    break;
                default:
                    Ui.ErrorApi(this, r, "No se pudo pagar el ticket.");
                    break;
            }
        }

        #region Diseño

        private System.ComponentModel.IContainer components = null;
        private Panel pnlBusqueda;
        private Button btnAccion;
        private TextBox txtControl;
        private Label lblControl;
        private TicketDetalleView detalle;
        private Button btnPagar;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Search is the AcceptButton, so Enter in the number box runs the lookup. Pay starts
        /// disabled until a search selects an active ticket.
        /// </summary>
        private void InitializeComponent()
        {
            this.pnlBusqueda = new Panel();
            this.btnPagar = new Button();
            this.btnAccion = new Button();
            this.txtControl = new TextBox();
            this.lblControl = new Label();
            this.detalle = new TicketDetalleView();
            this.pnlBusqueda.SuspendLayout();
            this.SuspendLayout();

            this.pnlBusqueda.BackColor = Color.White;
            this.pnlBusqueda.Controls.Add(this.btnPagar);
            this.pnlBusqueda.Controls.Add(this.btnAccion);
            this.pnlBusqueda.Controls.Add(this.txtControl);
            this.pnlBusqueda.Controls.Add(this.lblControl);
            this.pnlBusqueda.Dock = DockStyle.Top;
            this.pnlBusqueda.Name = "pnlBusqueda";
            this.pnlBusqueda.Size = new Size(560, 66);
            this.pnlBusqueda.TabIndex = 0;

            this.lblControl.AutoSize = true;
            this.lblControl.Location = new Point(12, 8);
            this.lblControl.Name = "lblControl";
            this.lblControl.TabIndex = 0;
            this.lblControl.Text = "Ticket N° (de cualquier día)";

            this.txtControl.Font = new Font("Arial", 14F, FontStyle.Bold);
            this.txtControl.Location = new Point(12, 26);
            this.txtControl.MaxLength = 9;
            this.txtControl.Name = "txtControl";
            this.txtControl.Size = new Size(150, 29);
            this.txtControl.TabIndex = 0;
            this.txtControl.TextAlign = HorizontalAlignment.Center;

            this.btnAccion.Font = new Font("Arial", 10F, FontStyle.Bold);
            this.btnAccion.Location = new Point(176, 24);
            this.btnAccion.Name = "btnAccion";
            this.btnAccion.Size = new Size(120, 33);
            this.btnAccion.TabIndex = 1;
            this.btnAccion.Text = "Buscar";
            this.btnAccion.UseVisualStyleBackColor = true;
            this.btnAccion.Click += new EventHandler(this.btnAccion_Click);

            this.btnPagar.BackColor = Color.SeaGreen;
            this.btnPagar.Enabled = false;
            this.btnPagar.Font = new Font("Arial", 10F, FontStyle.Bold);
            this.btnPagar.ForeColor = Color.White;
            this.btnPagar.Location = new Point(302, 24);
            this.btnPagar.Name = "btnPagar";
            this.btnPagar.Size = new Size(120, 33);
            this.btnPagar.TabIndex = 2;
            this.btnPagar.Text = "Pagar";
            this.btnPagar.UseVisualStyleBackColor = false;
            this.btnPagar.Click += new EventHandler(this.btnPagar_Click);

            this.detalle.Dock = DockStyle.Fill;
            this.detalle.Name = "detalle";
            this.detalle.TabIndex = 1;

            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AcceptButton = this.btnAccion;
            this.ClientSize = new Size(560, 460);
            this.Controls.Add(this.detalle);
            this.Controls.Add(this.pnlBusqueda);
            this.MinimumSize = new Size(560, 400);
            this.Name = "PagarTicketForm";
            this.Text = "Pagar ticket";
            this.Shown += new EventHandler(this.Form_Shown);
            this.pnlBusqueda.ResumeLayout(false);
            this.pnlBusqueda.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
