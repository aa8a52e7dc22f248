using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Apuesta.Taquilla.UI
{
    public partial class ResultadosForm
    {
        private System.ComponentModel.IContainer components;

        private Panel pnlFiltros;
        private Button btnBuscar;
        private ComboBox cboJuego;
        private Label lblJuego;
        private DateTimePicker dtpFecha;
        private Label lblFecha;
        private DataGridView grid;
        private DataGridViewTextBoxColumn colJuego;
        private DataGridViewTextBoxColumn colHora;
        private DataGridViewTextBoxColumn colNumero;
        private DataGridViewTextBoxColumn colFigura;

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
            pnlFiltros = new Panel();
            btnBuscar = new Button();
            cboJuego = new ComboBox();
            lblJuego = new Label();
            dtpFecha = new DateTimePicker();
            lblFecha = new Label();
            grid = new DataGridView();
            colJuego = new DataGridViewTextBoxColumn();
            colHora = new DataGridViewTextBoxColumn();
            colNumero = new DataGridViewTextBoxColumn();
            colFigura = new DataGridViewTextBoxColumn();
            pnlFiltros.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)grid).BeginInit();
            SuspendLayout();
            //
            // pnlFiltros
            //
            pnlFiltros.BackColor = Color.White;
            pnlFiltros.Controls.Add(btnBuscar);
            pnlFiltros.Controls.Add(cboJuego);
            pnlFiltros.Controls.Add(lblJuego);
            pnlFiltros.Controls.Add(dtpFecha);
            pnlFiltros.Controls.Add(lblFecha);
            pnlFiltros.Dock = DockStyle.Top;
            pnlFiltros.Name = "pnlFiltros";
            pnlFiltros.Size = new Size(504, 64);
            pnlFiltros.TabIndex = 0;
            //
            // lblFecha
            //
            lblFecha.AutoSize = true;
            lblFecha.Location = new Point(12, 8);
            lblFecha.Name = "lblFecha";
            lblFecha.Text = "Fecha";
            //
            // dtpFecha
            //
            dtpFecha.Format = DateTimePickerFormat.Short;
            dtpFecha.Location = new Point(12, 28);
            dtpFecha.Name = "dtpFecha";
            dtpFecha.Size = new Size(105, 20);
            dtpFecha.TabIndex = 0;
            //
            // lblJuego
            //
            lblJuego.AutoSize = true;
            lblJuego.Location = new Point(128, 8);
            lblJuego.Name = "lblJuego";
            lblJuego.Text = "Juego";
            //
            // cboJuego
            //
            cboJuego.DropDownStyle = ComboBoxStyle.DropDownList;
            cboJuego.Location = new Point(128, 27);
            cboJuego.Name = "cboJuego";
            cboJuego.Size = new Size(200, 21);
            cboJuego.TabIndex = 1;
            //
            // btnBuscar
            //
            btnBuscar.Location = new Point(340, 22);
            btnBuscar.Name = "btnBuscar";
            btnBuscar.Size = new Size(100, 30);
            btnBuscar.TabIndex = 2;
            btnBuscar.Text = "Buscar";
            btnBuscar.UseVisualStyleBackColor = true;
            btnBuscar.Click += btnBuscar_Click;
            //
            // grid
            //
            grid.AllowUserToAddRows = false;
            grid.AllowUserToDeleteRows = false;
            grid.AllowUserToResizeRows = false;
            grid.AlternatingRowsDefaultCellStyle.BackColor = Color.Beige;
            grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            grid.BackgroundColor = Color.White;
            grid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            grid.Columns.AddRange(new DataGridViewColumn[] { colJuego, colHora, colNumero, colFigura });
            grid.Dock = DockStyle.Fill;
            grid.Font = new Font("Arial", 10F);
            grid.Name = "grid";
            grid.ReadOnly = true;
            grid.RowHeadersVisible = false;
            grid.RowsDefaultCellStyle.BackColor = Color.Bisque;
            grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            grid.TabIndex = 1;
            //
            // colJuego
            //
            colJuego.FillWeight = 40F;
            colJuego.HeaderText = "Juego";
            colJuego.Name = "colJuego";
            //
            // colHora
            //
            colHora.FillWeight = 20F;
            colHora.HeaderText = "Hora";
            colHora.Name = "colHora";
            //
            // colNumero
            //
            colNumero.FillWeight = 15F;
            colNumero.HeaderText = "Número";
            colNumero.Name = "colNumero";
            //
            // colFigura
            //
            colFigura.FillWeight = 25F;
            colFigura.HeaderText = "Figura";
            colFigura.Name = "colFigura";
            //
            // ResultadosForm
            //
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(504, 481);
            Controls.Add(grid);
            Controls.Add(pnlFiltros);
            MinimumSize = new Size(480, 360);
            Name = "ResultadosForm";
            Text = "Resultados";
            Shown += ResultadosForm_Shown;
            pnlFiltros.ResumeLayout(false);
            pnlFiltros.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)grid).EndInit();
            ResumeLayout(false);
        }
    }
}
