/*
 * Shows the bet lines the server adjusted or removed when a ticket was sent. Each adjustment points
 * through its Indice at the line as it was sent, and is listed with that line's draw and number, the
 * amount asked, the amount accepted (or "Eliminada") and the reason for the code. In Preguntar mode
 * the seller either sells with the adjustments (Mostrar returns true) or cancels; in Eliminadas mode
 * the form only informs and has a single button.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Apuesta.Contracts;
using Apuesta.Taquilla.Domain;

namespace Apuesta.Taquilla.UI
{
    public class AjustesForm : FormBase
    {
        public enum Modo { Preguntar, Eliminadas }

        private AjustesForm(List<AjusteJugadaDto> ajustes, IList<JugadaVenta> enviadas, DivisaDto divisa, Modo modo)
        {
            bool preguntar = modo == Modo.Preguntar;
            Text = preguntar ? "Venta con ajustes" : "Jugadas eliminadas";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            ClientSize = new Size(700, 340);
            Font = Ui.Fuente;

            Label titulo = new Label
            {
                Text = preguntar ? "Algunas jugadas no se pueden vender como se pidieron"
                                 : "No se vendió el ticket: ninguna jugada pudo venderse",
                BackColor = Ui.Azul, ForeColor = Color.White, Font = new Font("Arial", 10f, FontStyle.Bold),
                Dock = DockStyle.Top, Height = 28, TextAlign = ContentAlignment.MiddleCenter
            };

            ListView lista = new ListView
            {
                Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, GridLines = true,
                HeaderStyle = ColumnHeaderStyle.Nonclickable, MultiSelect = false, HideSelection = true
            };
            lista.Columns.Add("Jugada", 170);
            lista.Columns.Add("Número", 70);
            lista.Columns.Add("Pedido", 95, HorizontalAlignment.Right);
            lista.Columns.Add("Aceptado", 95, HorizontalAlignment.Right);
            lista.Columns.Add("Motivo", 240);

            foreach (AjusteJugadaDto a in ajustes)
            {
                // An index outside the sent list still shows its amounts and reason; the caller
                // skips it when applying the adjustments.
                JugadaVenta j = enviadas != null && a.Indice >= 0 && a.Indice < enviadas.Count ? enviadas[a.Indice] : null;
                // The server's message, when it adds something, follows the code's own text.
                string motivo = CodigoJugada.Descripcion(a.Codigo);
                if (!string.IsNullOrWhiteSpace(a.Mensaje) && !string.Equals(a.Mensaje.Trim(), motivo, StringComparison.OrdinalIgnoreCase))
                    motivo += " - " + a.Mensaje.Trim();
                ListViewItem item = new ListViewItem(j?.Descripcion ?? "Jugada " + (a.Indice + 1));
                item.SubItems.Add(j?.Numero ?? "-");
                item.SubItems.Add(Catalogo.Monto(a.MontoSolicitado, divisa));
                // A zero accepted amount removes the line, as VentaFlujo.AplicarAjustes does.
                item.SubItems.Add(a.MontoAceptado <= 0 ? "Eliminada" : Catalogo.Monto(a.MontoAceptado, divisa));
                item.SubItems.Add(motivo);
                item.ToolTipText = motivo;
                lista.Items.Add(item);
            }
            lista.ShowItemToolTips = true;
            // Once the final layout (and the modern restyle) is in place the last column takes the
            // remaining width; under Mono this also brings back the headers that the restyle's
            // re-parenting hides.
            Load += delegate { lista.AutoResizeColumn(lista.Columns.Count - 1, ColumnHeaderAutoResizeStyle.HeaderSize); };

            Panel pie = new Panel { Dock = DockStyle.Bottom, Height = 58 };
            Label pregunta = new Label
            {
                Text = preguntar ? "¿Vender el ticket con estos ajustes?\nSi cancela, no se vende y la lista queda ajustada."
                                 : "Las jugadas eliminadas se quitan de la lista.",
                Location = new Point(10, 6), Size = new Size(preguntar ? 390 : 560, 46), TextAlign = ContentAlignment.MiddleLeft
            };
            pie.Controls.Add(pregunta);

            Button btnAceptar = new Button
            {
                Text = preguntar ? "Vender con ajustes" : "Aceptar", DialogResult = DialogResult.OK,
                Font = new Font("Arial", 10f, FontStyle.Bold), UseVisualStyleBackColor = true,
                Size = new Size(preguntar ? 176 : 110, 34), Location = new Point(preguntar ? 512 : 578, 12)
            };
            pie.Controls.Add(btnAceptar);
            AcceptButton = btnAceptar;
            if (preguntar)
            {
                Button btnCancelar = new Button
                {
                    Text = "Cancelar", DialogResult = DialogResult.Cancel, UseVisualStyleBackColor = true,
                    Size = new Size(100, 34), Location = new Point(406, 12)
                };
                pie.Controls.Add(btnCancelar);
                CancelButton = btnCancelar;
            }

            // The fill-docked list goes first so the header and footer take their edges.
            Controls.Add(lista);
            Controls.Add(pie);
            Controls.Add(titulo);
        }

        /// <summary>
        /// Muestra los ajustes. Devuelve true solo en modo Preguntar y si el vendedor acepta vender con
        /// ellos; en modo Eliminadas solo informa y devuelve false.
        /// </summary>
        public static bool Mostrar(IWin32Window owner, List<AjusteJugadaDto> ajustes, IList<JugadaVenta> enviadas,
            DivisaDto divisa, Modo modo)
        {
            using (AjustesForm f = new AjustesForm(ajustes ?? new List<AjusteJugadaDto>(), enviadas, divisa, modo))
            {
                // Cancel, Escape or closing the window counts as a refusal.
                return f.ShowDialog(owner) == DialogResult.OK && modo == Modo.Preguntar;
            }
        }
    }
}
