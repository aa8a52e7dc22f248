using System.Drawing;
using System.Windows.Forms;

namespace Apuesta.Taquilla.UI
{
    public partial class SerialDialog
    {
        private System.ComponentModel.IContainer components;

        private Label lblTitulo;
        private TextBox txtSerial;
        private Button btnAceptar;
        private Button btnCancelar;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            lblTitulo = new Label();
            txtSerial = new TextBox();
            btnAceptar = new Button();
            btnCancelar = new Button();
            SuspendLayout();
            //
            // lblTitulo
            //
            lblTitulo.BackColor = Color.DodgerBlue;
            lblTitulo.Dock = DockStyle.Top;
            lblTitulo.Font = new Font("Arial", 10F, FontStyle.Bold);
            lblTitulo.ForeColor = Color.White;
            lblTitulo.Name = "lblTitulo";
            lblTitulo.Size = new Size(264, 28);
            lblTitulo.TabIndex = 0;
            lblTitulo.Text = "Serial del ticket (6 dígitos)";
            lblTitulo.TextAlign = ContentAlignment.MiddleCenter;
            //
            // txtSerial
            //
            txtSerial.Font = new Font("Consolas", 18F, FontStyle.Bold);
            txtSerial.Location = new Point(16, 44);
            txtSerial.MaxLength = 6;
            txtSerial.Name = "txtSerial";
            txtSerial.Size = new Size(232, 36);
            txtSerial.TabIndex = 0;
            txtSerial.TextAlign = HorizontalAlignment.Center;
            txtSerial.TextChanged += txtSerial_TextChanged;
            //
            // btnAceptar
            //
            btnAceptar.Enabled = false;
            btnAceptar.Location = new Point(146, 96);
            btnAceptar.Name = "btnAceptar";
            btnAceptar.Size = new Size(102, 32);
            btnAceptar.TabIndex = 1;
            btnAceptar.Text = "Aceptar";
            btnAceptar.UseVisualStyleBackColor = true;
            btnAceptar.Click += btnAceptar_Click;
            //
            // btnCancelar
            //
            btnCancelar.DialogResult = DialogResult.Cancel;
            btnCancelar.Location = new Point(16, 96);
            btnCancelar.Name = "btnCancelar";
            btnCancelar.Size = new Size(102, 32);
            btnCancelar.TabIndex = 2;
            btnCancelar.Text = "Cancelar";
            btnCancelar.UseVisualStyleBackColor = true;
            //
            // SerialDialog
            //
            AcceptButton = btnAceptar;
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = btnCancelar;
            ClientSize = new Size(264, 144);
            Controls.Add(btnCancelar);
            Controls.Add(btnAceptar);
            Controls.Add(txtSerial);
            Controls.Add(lblTitulo);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            Name = "SerialDialog";
            Text = "Serial del ticket";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
