/*
 * Lets the clerk pick one of several tickets that share a control number (the number repeats every
 * day). Elegir returns the chosen ticket, or null on cancel; a single candidate is returned at once
 * and an empty or null list gives null, both without showing anything. Each row shows the ticket's
 * day, its state and its total in the ticket's own currency.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Apuesta.Contracts;
using Apuesta.Taquilla.Domain;

namespace Apuesta.Taquilla.UI
{
    public sealed class ElegirTicketDialog : FormBase
    {
        private readonly ListView _lista;
        /// <summary>Set only by Usar and read by Elegir after the dialog closes with OK.</summary>
        private TicketDto _elegido;

        private ElegirTicketDialog(List<TicketDto> tickets, Catalogo cat, string mensaje)
        {
            Text = "Elegir ticket";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            ClientSize = new Size(460, 300);
            Font = Ui.Fuente;

            Label lblMensaje = new Label
            {
                Text = mensaje, Font = Ui.FuenteNegrita, Dock = DockStyle.Top, Height = 48,
                Padding = new Padding(8, 0, 8, 0), TextAlign = ContentAlignment.MiddleLeft
            };

            _lista = new ListView
            {
                Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, GridLines = true,
                HeaderStyle = ColumnHeaderStyle.Nonclickable, MultiSelect = false, HideSelection = false
            };
            _lista.Columns.Add("Fecha", 110);
            _lista.Columns.Add("Estado", 120);
            _lista.Columns.Add("Total", 190, HorizontalAlignment.Right);
            // Most recent day first, so the first row (selected below) is the latest ticket.
            foreach (TicketDto t in tickets.OrderByDescending(x => x.Fecha))
            {
                ListViewItem item = new ListViewItem(t.Fecha.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture)) { Tag = t };
                item.SubItems.Add(EstadoTicket.Nombre(t.Estado));
                item.SubItems.Add(Catalogo.Monto(t.Total, cat.Divisa(t.DivisaId)));
                _lista.Items.Add(item);
            }
            _lista.Items[0].Selected = true;
            _lista.Items[0].Focused = true;
            _lista.DoubleClick += delegate { Usar(); };
            // Once the final layout (and the modern restyle) is in place the last column takes the
            // remaining width; under Mono this also brings back the headers that the restyle's
            // re-parenting hides.
            Load += delegate { _lista.AutoResizeColumn(_lista.Columns.Count - 1, ColumnHeaderAutoResizeStyle.HeaderSize); };

            Panel pie = new Panel { Dock = DockStyle.Bottom, Height = 50 };
            Button btnAceptar = new Button
            {
                Text = "Aceptar", Font = new Font("Arial", 10f, FontStyle.Bold), UseVisualStyleBackColor = true,
                Location = new Point(338, 9), Size = new Size(110, 32)
            };
            Button btnCancelar = new Button
            {
                Text = "Cancelar", DialogResult = DialogResult.Cancel, UseVisualStyleBackColor = true,
                Location = new Point(222, 9), Size = new Size(110, 32)
            };
            btnAceptar.Click += delegate { Usar(); };
            pie.Controls.Add(btnAceptar);
            pie.Controls.Add(btnCancelar);

            // The fill-docked list goes first so the message and footer take their edges.
            Controls.Add(_lista);
            Controls.Add(pie);
            Controls.Add(lblMensaje);
            AcceptButton = btnAceptar;
            CancelButton = btnCancelar;
            Shown += delegate { _lista.Focus(); };
        }

        private void Usar()
        {
            // With no selected row the dialog stays open.
            if (_lista.SelectedItems.Count == 0) return;
            _elegido = (TicketDto)_lista.SelectedItems[0].Tag;
            DialogResult = DialogResult.OK;
        }

        /// <summary>Devuelve el ticket elegido, o null si se cancela o no hay ninguno.</summary>
        public static TicketDto Elegir(IWin32Window owner, List<TicketDto> tickets, Catalogo cat, string mensaje)
        {
            if (tickets == null || tickets.Count == 0) return null;
            // A single candidate needs no choice, so it is returned without showing the dialog.
            if (tickets.Count == 1) return tickets[0];
            using (ElegirTicketDialog d = new ElegirTicketDialog(tickets, cat, mensaje))
            {
                return d.ShowDialog(owner) == DialogResult.OK ? d._elegido : null;
            }
        }
    }
}
