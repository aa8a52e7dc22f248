using System.ComponentModel; 
namespace Apuesta.Taquilla.UI
{
    partial class AnularTicketForm
    {
        private IContainer components = null;
        private System.Windows.Forms.Panel pnlBusqueda; private System.Windows.Forms.Button btnAccion; private System.Windows.Forms.Button btnAnular;
        private System.Windows.Forms.TextBox txtControl; private System.Windows.Forms.Label lblControl; private TicketDetalleView detalle;
        private System.Windows.Forms.CheckBox chkUltimo;

        /// <summary>Limpiar los recursos que se estén usando.</summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Código generado por el Diseñador de Windows Forms

        /// <summary>
        /// Método necesario para admitir el Diseñador. No se puede modificar
        /// el contenido de este método con el editor de código.
        /// </summary>
        private void InitializeComponent()
        {
        this.pnlBusqueda = new System.Windows.Forms.Panel();
        this.chkUltimo = new System.Windows.Forms.CheckBox();
        this.btnAnular = new System.Windows.Forms.Button();
        this.btnAccion = new System.Windows.Forms.Button();
        this.txtControl = new System.Windows.Forms.TextBox();
        this.lblControl = new System.Windows.Forms.Label();
        this.detalle = new Apuesta.Taquilla.UI.TicketDetalleView();
        this.pnlBusqueda.SuspendLayout();
        this.SuspendLayout();
        //
        // pnlBusqueda
        //
        this.pnlBusqueda.BackColor = System.Drawing.Color.White;
        this.pnlBusqueda.Controls.Add(this.chkUltimo);
        this.pnlBusqueda.Controls.Add(this.btnAnular);
        this.pnlBusqueda.Controls.Add(this.btnAccion);
        this.pnlBusqueda.Controls.Add(this.txtControl);
        this.pnlBusqueda.Controls.Add(this.lblControl);
        this.pnlBusqueda.Dock = System.Windows.Forms.DockStyle.Top;
        this.pnlBusqueda.Name = "pnlBusqueda";
        this.pnlBusqueda.Size = new System.Drawing.Size(560, 92);
        this.pnlBusqueda.TabIndex = 0;
        //
        // lblControl
        //
        this.lblControl.AutoSize = true;
        this.lblControl.Location = new System.Drawing.Point(12, 8);
        this.lblControl.Name = "lblControl";
        this.lblControl.TabIndex = 0;
        this.lblControl.Text = "Ticket N°";
        //
        // txtControl
        //
        this.txtControl.Font = new System.Drawing.Font("Arial", 14F, System.Drawing.FontStyle.Bold);
        this.txtControl.Location = new System.Drawing.Point(12, 26);
        this.txtControl.MaxLength = 9;
        this.txtControl.Name = "txtControl";
        this.txtControl.Size = new System.Drawing.Size(150, 29);
        this.txtControl.TabIndex = 0;
        this.txtControl.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
        //
        // btnAccion
        //
        this.btnAccion.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Bold);
        this.btnAccion.Location = new System.Drawing.Point(176, 24);
        this.btnAccion.Name = "btnAccion";
        this.btnAccion.Size = new System.Drawing.Size(120, 33);
        this.btnAccion.TabIndex = 1;
        this.btnAccion.Text = "Buscar";
        this.btnAccion.UseVisualStyleBackColor = true;
        this.btnAccion.Click += new System.EventHandler(this.btnAccion_Click);
        //
        // btnAnular
        //
        this.btnAnular.Enabled = false;
        this.btnAnular.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Bold);
        this.btnAnular.Location = new System.Drawing.Point(302, 24);
        this.btnAnular.Name = "btnAnular";
        this.btnAnular.Size = new System.Drawing.Size(120, 33);
        this.btnAnular.TabIndex = 2;
        this.btnAnular.Text = "Anular";
        this.btnAnular.UseVisualStyleBackColor = false;
        this.btnAnular.Click += new System.EventHandler(this.btnAnular_Click);
        //
        // chkUltimo
        //
        this.chkUltimo.AutoSize = true;
        this.chkUltimo.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold);
        this.chkUltimo.Location = new System.Drawing.Point(14, 64);
        this.chkUltimo.Name = "chkUltimo";
        this.chkUltimo.TabIndex = 3;
        this.chkUltimo.Text = "Ver el último ticket que vendí (se anula sin pedir serial)";
        this.chkUltimo.UseVisualStyleBackColor = true;
        this.chkUltimo.CheckedChanged += new System.EventHandler(this.chkUltimo_CheckedChanged);
        //
        // detalle
        //
        this.detalle.Dock = System.Windows.Forms.DockStyle.Fill;
        this.detalle.Name = "detalle";
        this.detalle.TabIndex = 1;
        //
        // AnularTicketForm
        //
        this.AcceptButton = this.btnAccion;
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(560, 460);
        this.Controls.Add(this.detalle);
        this.Controls.Add(this.pnlBusqueda);
        this.MinimumSize = new System.Drawing.Size(560, 400);
        this.Name = "AnularTicketForm";
        this.Shown += new System.EventHandler(this.Form_Shown);
            this.Text = "Anular ticket";
            this.pnlBusqueda.ResumeLayout(false);
            this.pnlBusqueda.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

    }
}
