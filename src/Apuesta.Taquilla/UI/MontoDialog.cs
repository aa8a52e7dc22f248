/*
 * Asks for a new amount for the selected plays. It refuses text that fails TryParseMonto and, when
 * the symbol is a bolívar one, any amount with decimals. Pedir builds, shows and disposes the
 * dialog, so callers only see the decimal or null.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Apuesta.Taquilla.UI
{
    public class MontoDialog : FormBase
    {
        private System.ComponentModel.IContainer components = null;

        private Label lblSeleccionados;
        private Label lblMonto;
        private TextBox txtMonto;
        private Button btnAceptar;
        private Button btnCancelar;

        private bool _soloEnteros;

        public decimal Monto { get; private set; }

        public MontoDialog()
        {
            InitializeComponent();
            Ui.SoloMonto(this.txtMonto);
        }

        public static decimal? Pedir(IWin32Window owner, int seleccionados, string simbolo)
        {
            using (var d = new MontoDialog())
            {
                d.lblSeleccionados.Text = "** " + seleccionados + " seleccionado(s) **";
                d.lblMonto.Text = "Nuevo monto (" + simbolo + ")";
                // En bolívares el monto es un número entero (sin decimales).
                d._soloEnteros = Domain.Catalogo.EsBolivar(null, simbolo);
                // Cancel, Escape or closing the window returns null. Monto is read only after the
                // dialog closes with OK.
                if (d.ShowDialog(owner) != DialogResult.OK) return null;
                return d.Monto;
            }
        }

        private void btnAceptar_Click(object sender, EventArgs e)
        {
            decimal v;
            if (!Domain.Catalogo.TryParseMonto(this.txtMonto.Text, out v))
            { Ui.Aviso(this, "Ingrese un monto válido.", "Atención"); this.txtMonto.Focus(); return; }

            // 12.5 differs from its truncation 12 and is refused; 12.00 equals 12 and passes.
            if (_soloEnteros && v != decimal.Truncate(v))
            { Ui.Aviso(this, "En bolívares (Bs) el monto debe ser un número entero, sin decimales.", "Atención"); this.txtMonto.Focus(); return; }

            Monto = v;
            // Setting DialogResult closes the modal dialog. On invalid input the method returns
            // before this, so the dialog stays open with focus on the field.
            this.DialogResult = DialogResult.OK;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null) { components.Dispose(); }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.lblSeleccionados = new System.Windows.Forms.Label();
            this.lblMonto = new System.Windows.Forms.Label();
            this.txtMonto = new System.Windows.Forms.TextBox();
            this.btnAceptar = new System.Windows.Forms.Button();
            this.btnCancelar = new System.Windows.Forms.Button();

            this.SuspendLayout();

            // 
            // lblSeleccionados
            // 
            this.lblSeleccionados.BackColor = System.Drawing.Color.DodgerBlue;
            this.lblSeleccionados.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblSeleccionados.Font = new System.Drawing.Font("Arial", 10, System.Drawing.FontStyle.Bold);
            this.lblSeleccionados.ForeColor = System.Drawing.Color.White;
            this.lblSeleccionados.Name = "lblSeleccionados";
            this.lblSeleccionados.Size = new System.Drawing.Size(264, 28);
            this.lblSeleccionados.TabIndex = 0;
            this.lblSeleccionados.Text = "** 0 seleccionados **";
            this.lblSeleccionados.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblMonto
            // 
            this.lblMonto.AutoSize = true;
            this.lblMonto.Font = new System.Drawing.Font("Arial", 10, System.Drawing.FontStyle.Bold);
            this.lblMonto.Location = new System.Drawing.Point(16, 44);
            this.lblMonto.Name = "lblMonto";
            this.lblMonto.TabIndex = 1;
            this.lblMonto.Text = "Nuevo monto";
            // 
            // txtMonto
            // 
            this.txtMonto.Font = new System.Drawing.Font("Arial", 16, System.Drawing.FontStyle.Bold);
            this.txtMonto.Location = new System.Drawing.Point(16, 66);
            this.txtMonto.MaxLength = 12;
            this.txtMonto.Name = "txtMonto";
            this.txtMonto.Size = new System.Drawing.Size(232, 32);
            this.txtMonto.TabIndex = 0;
            this.txtMonto.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // btnAceptar
            // 
            this.btnAceptar.Location = new System.Drawing.Point(146, 112);
            this.btnAceptar.Name = "btnAceptar";
            this.btnAceptar.Size = new System.Drawing.Size(102, 32);
            this.btnAceptar.TabIndex = 1;
            this.btnAceptar.Text = "Aceptar";
            this.btnAceptar.UseVisualStyleBackColor = true;
            this.btnAceptar.Click += new System.EventHandler(this.btnAceptar_Click);
            // 
            // btnCancelar
            // 
            this.btnCancelar.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancelar.Location = new System.Drawing.Point(16, 112);
            this.btnCancelar.Name = "btnCancelar";
            this.btnCancelar.Size = new System.Drawing.Size(102, 32);
            this.btnCancelar.TabIndex = 2;
            this.btnCancelar.Text = "Cancelar";
            this.btnCancelar.UseVisualStyleBackColor = true;
            // 
            // MontoDialog
            // 
            this.AcceptButton = this.btnAceptar;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancelar;
            this.ClientSize = new System.Drawing.Size(264, 160);
            this.Controls.Add(this.btnCancelar);
            this.Controls.Add(this.btnAceptar);
            this.Controls.Add(this.txtMonto);
            this.Controls.Add(this.lblMonto);
            this.Controls.Add(this.lblSeleccionados);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "MontoDialog";
            this.Text = "Cambiar monto";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
