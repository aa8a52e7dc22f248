/*
 * Finds one of the cashier's earlier tickets by control number and prepares its draw-based plays
 * to be sold again in the currency passed in. The destination list is filled once, at
 * construction, with the open draws of that currency. A search lists the ticket's plays and fills
 * Jugadas with one entry per game and number. It then pre-checks one open draw for each original
 * game. Clicking load copies the checked draws into SorteosDestino and closes with OK, leaving
 * Jugadas and SorteosDestino as the form's result.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Apuesta.Contracts;
using Apuesta.Taquilla.Domain;
using Apuesta.Taquilla.Infrastructure;

namespace Apuesta.Taquilla.UI
{
    public class RepetirTicketForm : FormBase
    {
        private readonly Catalogo _cat;
        /// <summary>
        /// Selling currency: tickets sold in another currency are refused, and all amounts on
        /// screen are formatted with it.
        /// </summary>
        private readonly DivisaDto _divisa;

        /// <summary>Jugadas encontradas en el ticket original.</summary>
        public List<JugadaRepetir> Jugadas { get; } = new List<JugadaRepetir>();

        /// <summary>Sorteos abiertos donde se van a cargar.</summary>
        public List<SorteoVenta> SorteosDestino { get; } = new List<SorteoVenta>();

        public RepetirTicketForm(Catalogo cat, DivisaDto divisa)
        {
            InitializeComponent();
            _cat = cat;
            _divisa = divisa;
            Ui.SoloDigitos(txtControl);

            // The title carries the currency code, so the cashier sees which currency the plays
            // will be sold in.
            Text = "Repetir ticket - venta en " + divisa.Codigo;
            // Solo se repite a sorteos abiertos de esta moneda.
            foreach (var s in cat.SorteosAbiertos(divisa.Id)) lstDestino.Items.Add(s, false);
        }

        private void RepetirTicketForm_Shown(object sender, EventArgs e)
        {
            txtControl.Focus();
        }

        private async void btnBuscar_Click(object sender, EventArgs e)
        {
            // Same validation as in the payment screen: invalid or non-positive numbers only
            // refocus the box.
            if (!int.TryParse(txtControl.Text, out int control) || control <= 0)
            {
                txtControl.Focus();
                return;
            }

            btnBuscar.Enabled = false;
            Cursor = Cursors.WaitCursor;
            try
            {
                // Previous results are cleared before the lookup, so a failed or cancelled search
                // leaves Jugadas empty, Load disabled and Enter on Search instead of holding stale
                // plays.
                lvJugadas.Items.Clear();
                Jugadas.Clear();
                btnCargar.Enabled = false;
                AcceptButton = btnBuscar;

                var r = await ApiClient.Actual.BuscarTicketsAsync(control);
                if (!r.Ok)
                {
                    Ui.ErrorApi(this, r);
                    return;
                }

                var todos = r.Data ?? new List<TicketDto>();
                if (todos.Count == 0)
                {
                    Ui.Aviso(this, "No se encontró un ticket N° " + control + " vendido por usted.", "No encontrado");
                    return;
                }

                // Se prefieren los tickets de la moneda de venta actual.
                var deLaDivisa = todos.FindAll(t => t.DivisaId == _divisa.Id);
                // Unlike payment, Elegir is called even for a single candidate. It receives only
                // tickets in the selling currency when any exist, else all of them, so a currency
                // mismatch can still be reported.
                var seleccion = ElegirTicketDialog.Elegir(this, deLaDivisa.Count > 0 ? deLaDivisa : todos, _cat,
                                   "Hay varios tickets N° " + control + " (de distintos días). Elija el que va a repetir:");
                if (seleccion == null) return;
                // Reached only when no ticket matched the currency. The cashier is told the
                // ticket's currency, or a generic phrase when the catalog doesn't know it, and no
                // plays are loaded.
                if (seleccion.DivisaId != _divisa.Id)
                {
                    var divTicket = _cat.Divisa(seleccion.DivisaId);
                    Ui.Aviso(this, "El ticket fue vendido en " + (divTicket?.Codigo ?? "otra moneda") +
                                   ". Cambie a esa moneda en la pantalla de venta para repetirlo.", "Moneda distinta");
                    return;
                }

                // Solo se repiten jugadas con sorteo; las tripletas no se repiten.
                var jugadasRepetibles = seleccion.Jugadas
                    .Where(j => j.SorteoId.HasValue)
                    .OrderBy(j => j.Indice)
                    .ToList();

                // The list view shows every repeatable play in index order, duplicates included.
                // Each row shows the original draw name (or the game when the name is blank) and
                // its hour.
                foreach (var j in jugadasRepetibles)
                {
                    var item = new ListViewItem(j.Numero);
                    item.SubItems.Add((string.IsNullOrWhiteSpace(j.SorteoNombre) ? j.Juego : j.SorteoNombre)
                                      + " " + Catalogo.HoraBonita(j.SorteoHora));
                    item.SubItems.Add(Catalogo.Monto(j.Monto, _divisa));
                    lvJugadas.Items.Add(item);
                }

                // Una fila por número y juego original (el monto se toma de la primera).
                foreach (var g in jugadasRepetibles.GroupBy(j => new { j.JuegoId, j.Numero }))
                {
                    // Example: number 07 played for 10 in two draws of the same game gives two
                    // list rows but one JugadaRepetir with Monto 10. Had the second play been 20,
                    // the first by Indice order would still decide the amount.
                    Jugadas.Add(new JugadaRepetir
                    {
                        JuegoId = g.Key.JuegoId,
                        Numero = g.Key.Numero,
                        Monto = g.First().Monto
                    });
                }

                // Marcar como destino los sorteos que existen ahora en la venta.
                var juegosOriginales = new HashSet<int>(jugadasRepetibles.Select(j => j.JuegoId));
                // All checks are reset first so marks from an earlier search don't linger.
                for (int i = 0; i < lstDestino.Items.Count; i++)
                    lstDestino.SetItemChecked(i, false);
                // For each original game, only the first open draw of that game in list order is
                // checked. A game with no open draw in this currency gets no check, but its plays
                // remain in Jugadas.
                foreach (var juegoId in juegosOriginales)
                {
                    for (int i = 0; i < lstDestino.Items.Count; i++)
                    {
                        if (((SorteoVenta)lstDestino.Items[i]).Juego.Id == juegoId)
                        {
                            lstDestino.SetItemChecked(i, true);
                            break;
                        }
                    }
                }

                // Plays without a draw were already left out above; this only tells the cashier
                // why they are missing.
                if (seleccion.Jugadas.Any(j => !j.SorteoId.HasValue))
                    Ui.Info(this, "Las tripletas del ticket no se repiten desde esta pantalla.", "Información");

                // Load is enabled only when a repeatable play exists, and then it replaces Search
                // as the Enter key target.
                btnCargar.Enabled = Jugadas.Count > 0;
                if (btnCargar.Enabled) AcceptButton = btnCargar;
            }
            finally
            {
                btnBuscar.Enabled = true;
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Destinations are read from the checked items at click time, so manual changes to the
        /// pre-checks are kept. With none checked, the form stays open.
        /// </summary>
        private void btnCargar_Click(object sender, EventArgs e)
        {
            SorteosDestino.Clear();
            SorteosDestino.AddRange(lstDestino.CheckedItems.Cast<SorteoVenta>());
            if (SorteosDestino.Count == 0)
            {
                Ui.Aviso(this, "Marque al menos un sorteo donde cargar las jugadas.", "Atención");
                return;
            }
            // Setting DialogResult to OK ends the form's modal loop; this form itself sells
            // nothing.
            DialogResult = DialogResult.OK;
        }

        /// <summary>Una jugada del ticket original, única por número y juego.</summary>
        public sealed class JugadaRepetir
        {
            public int JuegoId { get; set; }
            public string Numero { get; set; }
            public decimal Monto { get; set; }
        }

        #region Diseño

        private System.ComponentModel.IContainer components = null;
        private Panel pnlBusqueda;
        private Button btnBuscar;
        private Label lblAyuda;
        private TextBox txtControl;
        private Label lblControl;
        private TableLayoutPanel tlpCuerpo;
        private Label lblJugadas;
        private Label lblDestino;
        private ListView lvJugadas;
        private ColumnHeader colNumero;
        private ColumnHeader colOrigen;
        private ColumnHeader colMonto;
        private CheckedListBox lstDestino;
        private Panel pnlBotones;
        private Button btnCargar;
        private Button btnCancelar;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Cancel carries DialogResult.Cancel and is the CancelButton, so Esc or a click closes the
        /// form without a result. Search is the Enter target until a successful search makes Load
        /// the target.
        /// </summary>
        private void InitializeComponent()
        {
            this.pnlBusqueda = new Panel();
            this.btnBuscar = new Button();
            this.lblAyuda = new Label();
            this.txtControl = new TextBox();
            this.lblControl = new Label();
            this.tlpCuerpo = new TableLayoutPanel();
            this.lblJugadas = new Label();
            this.lblDestino = new Label();
            this.lvJugadas = new ListView();
            this.colNumero = new ColumnHeader();
            this.colOrigen = new ColumnHeader();
            this.colMonto = new ColumnHeader();
            this.lstDestino = new CheckedListBox();
            this.pnlBotones = new Panel();
            this.btnCargar = new Button();
            this.btnCancelar = new Button();
            this.pnlBusqueda.SuspendLayout();
            this.tlpCuerpo.SuspendLayout();
            this.pnlBotones.SuspendLayout();
            this.SuspendLayout();

            this.pnlBusqueda.BackColor = Color.White;
            this.pnlBusqueda.Controls.Add(this.btnBuscar);
            this.pnlBusqueda.Controls.Add(this.lblAyuda);
            this.pnlBusqueda.Controls.Add(this.txtControl);
            this.pnlBusqueda.Controls.Add(this.lblControl);
            this.pnlBusqueda.Dock = DockStyle.Top;
            this.pnlBusqueda.Name = "pnlBusqueda";
            this.pnlBusqueda.Size = new Size(684, 66);
            this.pnlBusqueda.TabIndex = 0;

            this.lblControl.AutoSize = true;
            this.lblControl.Location = new Point(12, 8);
            this.lblControl.Name = "lblControl";
            this.lblControl.Text = "Ticket N°";

            this.txtControl.Font = new Font("Arial", 14F, FontStyle.Bold);
            this.txtControl.Location = new Point(12, 26);
            this.txtControl.MaxLength = 9;
            this.txtControl.Name = "txtControl";
            this.txtControl.Size = new Size(130, 29);
            this.txtControl.TabIndex = 0;
            this.txtControl.TextAlign = HorizontalAlignment.Center;

            this.lblAyuda.AutoSize = true;
            this.lblAyuda.ForeColor = Color.Gray;
            this.lblAyuda.Location = new Point(290, 34);
            this.lblAyuda.Name = "lblAyuda";
            this.lblAyuda.Text = "Se buscan sus tickets de cualquier día";

            this.btnBuscar.Font = new Font("Arial", 10F, FontStyle.Bold);
            this.btnBuscar.Location = new Point(156, 24);
            this.btnBuscar.Name = "btnBuscar";
            this.btnBuscar.Size = new Size(120, 33);
            this.btnBuscar.TabIndex = 1;
            this.btnBuscar.Text = "Buscar";
            this.btnBuscar.UseVisualStyleBackColor = true;
            this.btnBuscar.Click += new EventHandler(this.btnBuscar_Click);

            this.tlpCuerpo.ColumnCount = 2;
            this.tlpCuerpo.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 55F));
            this.tlpCuerpo.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 45F));
            this.tlpCuerpo.Controls.Add(this.lblJugadas, 0, 0);
            this.tlpCuerpo.Controls.Add(this.lblDestino, 1, 0);
            this.tlpCuerpo.Controls.Add(this.lvJugadas, 0, 1);
            this.tlpCuerpo.Controls.Add(this.lstDestino, 1, 1);
            this.tlpCuerpo.Dock = DockStyle.Fill;
            this.tlpCuerpo.Name = "tlpCuerpo";
            this.tlpCuerpo.RowCount = 2;
            this.tlpCuerpo.RowStyles.Add(new RowStyle(SizeType.Absolute, 24F));
            this.tlpCuerpo.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tlpCuerpo.TabIndex = 1;

            this.lblJugadas.Dock = DockStyle.Fill;
            this.lblJugadas.Font = new Font("Arial", 9.75F, FontStyle.Bold);
            this.lblJugadas.Name = "lblJugadas";
            this.lblJugadas.Text = "Jugadas del ticket";
            this.lblJugadas.TextAlign = ContentAlignment.MiddleLeft;

            this.lblDestino.Dock = DockStyle.Fill;
            this.lblDestino.Font = new Font("Arial", 9.75F, FontStyle.Bold);
            this.lblDestino.Name = "lblDestino";
            this.lblDestino.Text = "Cargar en los sorteos";
            this.lblDestino.TextAlign = ContentAlignment.MiddleLeft;

            this.lvJugadas.Columns.AddRange(new ColumnHeader[] { this.colNumero, this.colOrigen, this.colMonto });
            this.lvJugadas.Dock = DockStyle.Fill;
            this.lvJugadas.FullRowSelect = true;
            this.lvJugadas.GridLines = true;
            this.lvJugadas.Name = "lvJugadas";
            this.lvJugadas.TabIndex = 0;
            this.lvJugadas.UseCompatibleStateImageBehavior = false;
            this.lvJugadas.View = View.Details;
            this.colNumero.Text = "Número";
            this.colNumero.Width = 70;
            this.colOrigen.Text = "Sorteo original";
            this.colOrigen.Width = 170;
            this.colMonto.Text = "Monto";
            this.colMonto.TextAlign = HorizontalAlignment.Right;
            this.colMonto.Width = 100;

            this.lstDestino.CheckOnClick = true;
            this.lstDestino.Dock = DockStyle.Fill;
            this.lstDestino.FormattingEnabled = true;
            this.lstDestino.IntegralHeight = false;
            this.lstDestino.Name = "lstDestino";
            this.lstDestino.TabIndex = 1;

            this.pnlBotones.Controls.Add(this.btnCargar);
            this.pnlBotones.Controls.Add(this.btnCancelar);
            this.pnlBotones.Dock = DockStyle.Bottom;
            this.pnlBotones.Name = "pnlBotones";
            this.pnlBotones.Size = new Size(684, 50);
            this.pnlBotones.TabIndex = 2;

            this.btnCargar.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnCargar.Enabled = false;
            this.btnCargar.Font = new Font("Arial", 10F, FontStyle.Bold);
            this.btnCargar.Location = new Point(522, 9);
            this.btnCargar.Name = "btnCargar";
            this.btnCargar.Size = new Size(150, 32);
            this.btnCargar.TabIndex = 0;
            this.btnCargar.Text = "Cargar jugadas";
            this.btnCargar.UseVisualStyleBackColor = true;
            this.btnCargar.Click += new EventHandler(this.btnCargar_Click);

            this.btnCancelar.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnCancelar.DialogResult = DialogResult.Cancel;
            this.btnCancelar.Location = new Point(410, 9);
            this.btnCancelar.Name = "btnCancelar";
            this.btnCancelar.Size = new Size(106, 32);
            this.btnCancelar.TabIndex = 1;
            this.btnCancelar.Text = "Cancelar";
            this.btnCancelar.UseVisualStyleBackColor = true;

            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AcceptButton = this.btnBuscar;
            this.CancelButton = this.btnCancelar;
            this.ClientSize = new Size(684, 461);
            this.Controls.Add(this.tlpCuerpo);
            this.Controls.Add(this.pnlBotones);
            this.Controls.Add(this.pnlBusqueda);
            this.MinimumSize = new Size(600, 380);
            this.Name = "RepetirTicketForm";
            this.Text = "Repetir ticket";
            this.Shown += new EventHandler(this.RepetirTicketForm_Shown);
            this.pnlBusqueda.ResumeLayout(false);
            this.pnlBusqueda.PerformLayout();
            this.tlpCuerpo.ResumeLayout(false);
            this.pnlBotones.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
