/*
 * Looks up one of today's tickets and voids it through ApiClient.Actual. The clerk either types a
 * control number and presses Buscar, or ticks the checkbox to load their last sale. Buscar puts
 * the ticket in _ticket and the detail view, and enables Anular only when the ticket can be
 * voided. btnAnular_Click then sends the void, with the serial from SerialDialog or, for the last
 * sale, without one, and turns the server's error codes into messages. _ticket, _esUltimo and the
 * button states are shared between these steps, and any change to the input clears them, so every
 * void needs a fresh search.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Apuesta.Contracts;
using Apuesta.Taquilla.Domain;
using Apuesta.Taquilla.Infrastructure;

namespace Apuesta.Taquilla.UI
{
    public partial class AnularTicketForm : FormBase
    {
        /// <summary>
        /// Passed to the detail view each time a ticket is shown, and read once in the constructor
        /// for the time limit in the title.
        /// </summary>
        private readonly Catalogo _cat;
        /// <summary>
        /// Ticket currently loaded. It is null whenever the number changes, the checkbox toggles or
        /// a search finds nothing, so btnAnular_Click only acts on the ticket whose details are on
        /// screen.
        /// </summary>
        private TicketDto _ticket;
        /// <summary>
        /// Records whether the loaded ticket came from the last-sale lookup, which picks the void
        /// call and whether a serial is asked for. It is set only when a search succeeds, so it
        /// always matches _ticket.
        /// </summary>
        private bool _esUltimo;

        public AnularTicketForm(Catalogo cat)
        {
            InitializeComponent();
            _cat = cat;

            Ui.SoloDigitos(txtControl);
            // Any edit of the number drops the loaded ticket and disables voiding, including the
            // Clear done when the checkbox is ticked.
            txtControl.TextChanged += delegate { Olvidar(); };
            btnAnular.BackColor = Color.IndianRed;
            btnAnular.ForeColor = Color.White;
            detalle.Limpiar("-");

            // A value of zero or less leaves the title set in the designer.
            if (cat.Taquilla.MinutosAnulacion > 0)
            {
                Text = "Anular ticket (hasta " + cat.Taquilla.MinutosAnulacion + " minutos después de la venta)";
            }
        }

        private void Form_Shown(object sender, EventArgs e) { txtControl.Focus(); }
        private void Olvidar() { _ticket = null; btnAnular.Enabled = false; }

        // Si se marca, se toma el último ticket vendido y se puede anular sin pedir
        // serial. El ticket N° queda deshabilitado.
        private async void chkUltimo_CheckedChanged(object sender, EventArgs e)
        {
            txtControl.Enabled = !chkUltimo.Checked;
            Olvidar();
            detalle.Limpiar("-");
            if (chkUltimo.Checked)
            {
                // Clearing the field fires TextChanged, which calls Olvidar again; the search then
                // runs in last-sale mode with no number.
                txtControl.Clear();
                await Buscar();
            }
            else
            {
                txtControl.Focus();
            }
        }

        private async void btnAccion_Click(object sender, EventArgs e)
        {
            await Buscar();
        }

        // Se obtienen los tickets con ese control y se toma el de hoy.
        private async Task Buscar()
        {
            // The checkbox is read once, so the whole search and _esUltimo use the same mode even
            // if the box changes while awaiting.
            bool ultimo = chkUltimo.Checked;
            int control = 0;
            // In number mode, text that is empty, not numeric, too large or not positive ("",
            // "abc", "0") returns before any request. In last-sale mode control stays 0 and is
            // never sent.
            if (!ultimo && (!int.TryParse(txtControl.Text, out control) || control <= 0))
            {
                txtControl.Focus();
                return;
            }

            // The search button is off while awaiting, so a second Enter cannot start an
            // overlapping request; the finally block turns it back on even after the early error
            // returns.
            btnAccion.Enabled = false;
            Cursor = Cursors.WaitCursor;
            string buscado = txtControl.Text;
            try
            {
                TicketDto t;
                if (ultimo)
                {
                    ApiResult<TicketDto> u = await ApiClient.Actual.UltimoTicketAsync();
                    // NOT_FOUND means the clerk has no last sale and falls through as no ticket;
                    // any other failure is reported and ends the search.
                    if (!u.Ok && u.Code != ErrorCodes.NotFound) { Ui.ErrorApi(this, u); return; }
                    t = u.Ok ? u.Data : null;
                }
                else
                {
                    ApiResult<List<TicketDto>> res = await ApiClient.Actual.BuscarTicketsAsync(control);
                    if (!res.Ok) { Ui.ErrorApi(this, res); return; }
                    // The same control number can appear on tickets from several days. Only the
                    // first one dated today by the server clock is kept, and a null list counts as
                    // empty.
                    t = (res.Data ?? new List<TicketDto>())
                        .FirstOrDefault(x => x.Fecha.Date == ServerClock.Today);
                }
                // A number or checkbox changed while awaiting makes this result stale.
                if (chkUltimo.Checked != ultimo || txtControl.Text != buscado) return;

                // The date is checked again because the last-sale path does not filter by day, so
                // a last sale from an earlier day counts as no ticket.
                if (t == null || t.Fecha.Date != ServerClock.Today)
                {
                    _ticket = null;
                    btnAnular.Enabled = false;
                    detalle.Limpiar("No hay ticket disponible para anular");
                    Ui.Aviso(this, "No hay ticket disponible para anular.", "Anular ticket");
                    return;
                }

                _ticket = t;
                _esUltimo = ultimo;
                detalle.Mostrar(_ticket, _cat);
                // Only Estado 0 enables voiding; any other state is named in a warning.
                btnAnular.Enabled = _ticket.Estado == EstadoTicket.Pendiente;
                if (btnAnular.Enabled)
                {
                    btnAnular.Focus();
                }
                else
                {
                    Ui.Aviso(this, "Este ticket no se puede anular (" + EstadoTicket.Nombre(_ticket.Estado).ToLowerInvariant() + ").",
                        "Anular ticket");
                }
            }
            finally
            {
                btnAccion.Enabled = true;
                Cursor = Cursors.Default;
            }
        }

        private async void btnAnular_Click(object sender, EventArgs e)
        {
            if (_ticket == null) return;

            // Se pide el serial, salvo si el ticket se eligió como el último vendido.
            var serial = _esUltimo ? null : SerialDialog.Pedir(this, "Serial del ticket N° " + _ticket.Control);
            // In serial mode a null serial means the dialog was cancelled, and nothing is sent.
            if (!_esUltimo && serial == null) return; // canceló

            // Both buttons stay off during the request. On success btnAnular is never turned back
            // on, because the ticket now shown is the voided one returned by the server.
            btnAnular.Enabled = false;
            btnAccion.Enabled = false;
            Cursor = Cursors.WaitCursor;
            try
            {
                ApiResult<TicketDto> res = _esUltimo
                    ? await ApiClient.Actual.AnularUltimoTicketAsync(_ticket.Control, _ticket.Fecha)
                    : await ApiClient.Actual.AnularTicketAsync(_ticket.Control, _ticket.Fecha, serial);
                if (res.Ok)
                {
                    _ticket = res.Data;
                    detalle.Mostrar(_ticket, _cat);
                    Ui.Info(this, "El ticket N° " + res.Data.Control + " fue anulado.", "Ticket anulado");
                    return;
                }

                // Dejamos reintentar el serial solo si fue un error del serial.
                btnAnular.Enabled = (res.Code == ErrorCodes.SerialInvalido);
                // Every other code leaves voiding off until a new search. Known codes show the
                // server's message or a fixed text, and unknown ones go to the generic API error
                // display.
                switch (res.Code)
                {
                    case ErrorCodes.TooLate:
                        Ui.Aviso(this, res.Mensaje, "Tiempo excedido");
                        break;
                    case ErrorCodes.SorteoCerrado:
                        Ui.Aviso(this, res.Mensaje, "No se puede anular");
                        break;
                    case ErrorCodes.SerialInvalido:
                        Ui.Error(this, "El serial no corresponde a este ticket.", "Serial inválido");
                        break;
                    case ErrorCodes.IsAnulado:
                        Ui.Aviso(this, res.Mensaje, "Ya anulado");
                        break;
                    case ErrorCodes.IsPagado:
                        Ui.Aviso(this, res.Mensaje, "Ticket pagado");
                        break;
                    case ErrorCodes.NotFound:
                        Ui.Aviso(this, "Ticket no encontrado, verifique los datos.", "No encontrado");
                        break;
                    default:
                        Ui.ErrorApi(this, res, "No se pudo anular el ticket.");
                        break;
                }
            }
            finally
            {
                btnAccion.Enabled = true;
                Cursor = Cursors.Default;
            }
        }

    }
}
