/*
 * Loads the installed printers and the values from LocalSettings.Actual into the controls when the
 * form loads, and copies them back into that same settings object in Guardar. Both the Save button
 * and the test-print button call Guardar first, so a test always uses what is on screen. The
 * font-size choice fixes the characters per line, and cboCaracteres is disabled and only mirrors
 * that choice. The test ticket is built with PrinterService and printed on a worker thread so the
 * window stays responsive.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Threading.Tasks;
using System.Windows.Forms;
using Apuesta.Taquilla.Infrastructure;
using Apuesta.Taquilla.Printing;

namespace Apuesta.Taquilla.UI
{
    public class ImpresoraForm : FormBase
    {
        private IContainer components;
        private GroupBox grpImpresora;
        private Button btnPredeterminada;
        private ComboBox cboImpresora;
        private Label lblActual;
        private GroupBox grpFormato;
        private CheckBox chkAcentos;
        private Label lblLetra;
        private ComboBox cboLetra;
        private CheckBox chkVisualizar;
        private CheckBox chkNegrita;
        private Label lblPenultima;
        private TextBox txtPenultima;
        private NumericUpDown numLineas;
        private Label lblLineas;
        private CheckBox chkCorte;
        private ComboBox cboCaracteres;
        private Label lblCaracteres;
        private Button btnPrueba;
        private Button btnGuardar;
        private Label lblGuardado;
        /// <summary>
        /// Captured once when the form is constructed; Guardar writes into this same instance
        /// rather than a copy held by the form.
        /// </summary>
        private readonly LocalSettings _cfg = LocalSettings.Actual;

        public ImpresoraForm()
        {
            InitializeComponent();
        }

        private void ImpresoraForm_Load(object sender, EventArgs e)
        {
            try
            {
                // If listing the printers throws Win32Exception, the combo is disabled and left
                // empty, so Guardar keeps the stored printer unchanged.
                foreach (string nombre in PrinterSettings.InstalledPrinters) cboImpresora.Items.Add(nombre);
            }
            catch (Win32Exception ex)
            {
                Ui.Error(this, "No se pudo acceder al servicio de impresión de Windows. Verifique que el servicio 'Cola de impresión' esté iniciado.\n\n" + ex.Message, "Impresoras");
                cboImpresora.Enabled = false;
            }
            string actual = _cfg.Impresora;
            lblActual.Text = "Actual: " + (string.IsNullOrEmpty(actual) ? "(predeterminada de Windows: " + PrinterService.ImpresoraActual(null) + ")" : actual);
            // A saved printer is preselected only if it is still installed; otherwise the combo
            // stays empty and the stored name survives a save.
            if (!string.IsNullOrEmpty(actual) && cboImpresora.Items.Contains(actual)) cboImpresora.SelectedItem = actual;

            cboCaracteres.Enabled = false;     // se calcula a partir del tamaño de letra
            // Clamps to the control's range of 0 to 8, because setting Value outside it throws; a
            // stored 12 becomes 8 and -1 becomes 0.
            numLineas.Value = Math.Max(numLineas.Minimum, Math.Min(numLineas.Maximum, _cfg.LineasFinal));
            chkCorte.Checked = _cfg.CorteEpson;
            chkAcentos.Checked = _cfg.QuitarAcentos;
            // Setting the index raises cboLetra_SelectedIndexChanged, which fills the read-only
            // character-count box.
            cboLetra.SelectedIndex = _cfg.TamanoLetra;
            chkVisualizar.Checked = _cfg.VisualizarTicket;
            chkNegrita.Checked = _cfg.Negrita;
            txtPenultima.Text = _cfg.LineaPenultima;

            var ayuda = new ToolTip();
            ayuda.SetToolTip(cboLetra, "Pequeña: 42 caracteres y 3 columnas de jugadas (fuente B). Normal: 32 caracteres y 2 columnas. Grande (doble alto): 48 caracteres y 3 columnas.");
            ayuda.SetToolTip(cboCaracteres, "Lo fija el tamaño de letra.");
            ayuda.SetToolTip(chkVisualizar, "Al imprimir un ticket se muestra primero en pantalla, con botones para copiarlo al portapapeles o imprimirlo.");
        }

        private void btnPredeterminada_Click(object sender, EventArgs e)
        {
            if (!Ui.Confirmar(this, "¿Dejar de usar una impresora fija? Se imprimirá en la impresora predeterminada de Windows.", "Confirmación")) return;
            // Clearing the selection matters: with SelectedItem null, a later Guardar does not put
            // a fixed printer back.
            _cfg.Impresora = null; cboImpresora.SelectedIndex = -1;
            lblActual.Text = "Actual: (predeterminada de Windows: " + PrinterService.ImpresoraActual(null) + ")";
        }

        private void Guardar()
        {
            if (cboImpresora.SelectedItem != null) _cfg.Impresora = cboImpresora.SelectedItem.ToString();
            if (cboLetra.SelectedIndex >= 0)
            {
                // The line width always comes from the font index, never from cboCaracteres, which
                // only displays it.
                _cfg.CaracteresLinea = LocalSettings.CaracteresPorLetra(cboLetra.SelectedIndex);
            }
            _cfg.LineasFinal = (int)numLineas.Value;
            _cfg.CorteEpson = chkCorte.Checked;
            _cfg.QuitarAcentos = chkAcentos.Checked;
            if (cboLetra.SelectedIndex >= 0) _cfg.TamanoLetra = cboLetra.SelectedIndex;
            _cfg.VisualizarTicket = chkVisualizar.Checked;
            _cfg.Negrita = chkNegrita.Checked;
            _cfg.LineaPenultima = txtPenultima.Text;
            lblActual.Text = "Actual: " + (_cfg.Impresora ?? "(predeterminada de Windows)");
        }

        private void cboLetra_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cboLetra.SelectedIndex < 0) return;
            // If the computed count is not one of the preset items (32, 42, 48), it is appended so
            // it can still be shown.
            string valor = LocalSettings.CaracteresPorLetra(cboLetra.SelectedIndex).ToString();
            int idx = cboCaracteres.Items.IndexOf(valor);
            if (idx < 0) idx = cboCaracteres.Items.Add(valor);
            cboCaracteres.SelectedIndex = idx;
        }

        private async void btnGuardar_Click(object sender, EventArgs e)
        {
            Guardar();
            lblGuardado.Visible = true;
            // The await resumes on the UI thread, and the form may have been closed during the
            // delay. Hence the IsDisposed check before touching the label.
            await Task.Delay(1200);
            if (!IsDisposed) lblGuardado.Visible = false;
        }

        private async void btnPrueba_Click(object sender, EventArgs e)
        {
            // Saving first means the ticket is built after the on-screen settings are stored in
            // _cfg.
            Guardar();
            var t = PrinterService.NuevoTicket();
            t.Centro("APUESTAS");
            t.Centro("PRUEBA DE IMPRESION");
            t.Linea('=');
            t.Izquierda("Impresora: " + PrinterService.ImpresoraActual(null));
            t.Izquierda("Ancho: " + t.Ancho + " caracteres");
            t.Izquierda("Letra: " + cboLetra.Text);
            t.Izquierda("Columnas de jugadas: " + PrinterService.ColumnasJugadas);
            t.CentroNegrita("GUACHARO ACTIVO 10:00 AM");
            t.Columnas(new[] { "05-LEONx10", "10-TIGRx5", "36-CULEx20", "00-BALLx1", "75-GUACx2" }, PrinterService.ColumnasJugadas);
            t.Extremos("Izquierda", "Derecha");
            t.Total("TOTAL:", 1234.5m, "Bs");
            t.Linea('-');
            // A 49-digit ruler, one character wider than the widest setting. It shows on paper how
            // an over-long line comes out.
            t.Izquierda("0123456789012345678901234567890123456789012345678");
            btnPrueba.Enabled = false;
            // Printing runs off the UI thread, and the button stays disabled meanwhile to prevent
            // overlapping tests. A non-null result is the error text to show.
            string error = await Task.Run(() => PrinterService.Imprimir(t.Texto, "prueba", null));
            btnPrueba.Enabled = true;
            if (error != null) Ui.Error(this, error, "Impresión");
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null) components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. The only handlers wired here are Load, the three button clicks and the
        /// font-size index change.
        /// </summary>
        private void InitializeComponent()
        {
            this.grpImpresora = new System.Windows.Forms.GroupBox();
            this.btnPredeterminada = new System.Windows.Forms.Button();
            this.cboImpresora = new System.Windows.Forms.ComboBox();
            this.lblActual = new System.Windows.Forms.Label();
            this.grpFormato = new System.Windows.Forms.GroupBox();
            this.chkAcentos = new System.Windows.Forms.CheckBox();
            this.lblLetra = new System.Windows.Forms.Label();
            this.cboLetra = new System.Windows.Forms.ComboBox();
            this.chkVisualizar = new System.Windows.Forms.CheckBox();
            this.chkNegrita = new System.Windows.Forms.CheckBox();
            this.numLineas = new System.Windows.Forms.NumericUpDown();
            this.lblPenultima = new System.Windows.Forms.Label();
            this.txtPenultima = new System.Windows.Forms.TextBox();
            this.lblLineas = new System.Windows.Forms.Label();
            this.chkCorte = new System.Windows.Forms.CheckBox();
            this.cboCaracteres = new System.Windows.Forms.ComboBox();
            this.lblCaracteres = new System.Windows.Forms.Label();
            this.btnPrueba = new System.Windows.Forms.Button();
            this.btnGuardar = new System.Windows.Forms.Button();
            this.lblGuardado = new System.Windows.Forms.Label();
            this.grpImpresora.SuspendLayout();
            this.grpFormato.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numLineas)).BeginInit();
            this.SuspendLayout();
            // grpImpresora
            this.grpImpresora.Controls.Add(this.btnPredeterminada);
            this.grpImpresora.Controls.Add(this.cboImpresora);
            this.grpImpresora.Controls.Add(this.lblActual);
            this.grpImpresora.Location = new System.Drawing.Point(12, 12);
            this.grpImpresora.Name = "grpImpresora";
            this.grpImpresora.Size = new System.Drawing.Size(400, 100);
            this.grpImpresora.TabIndex = 0;
            this.grpImpresora.TabStop = false;
            this.grpImpresora.Text = "Impresora de tickets";
            // lblActual
            this.lblActual.Location = new System.Drawing.Point(12, 22);
            this.lblActual.Name = "lblActual";
            this.lblActual.Size = new System.Drawing.Size(376, 18);
            this.lblActual.Text = "Actual:";
            // cboImpresora
            this.cboImpresora.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboImpresora.Location = new System.Drawing.Point(12, 44);
            this.cboImpresora.Name = "cboImpresora";
            this.cboImpresora.Size = new System.Drawing.Size(376, 21);
            this.cboImpresora.TabIndex = 0;
            // btnPredeterminada
            this.btnPredeterminada.Location = new System.Drawing.Point(12, 70);
            this.btnPredeterminada.Name = "btnPredeterminada";
            this.btnPredeterminada.Size = new System.Drawing.Size(220, 24);
            this.btnPredeterminada.TabIndex = 1;
            this.btnPredeterminada.Text = "Usar la predeterminada de Windows";
            this.btnPredeterminada.UseVisualStyleBackColor = true;
            this.btnPredeterminada.Click += new System.EventHandler(this.btnPredeterminada_Click);
            // grpFormato
            this.grpFormato.Controls.Add(this.lblPenultima);
            this.grpFormato.Controls.Add(this.txtPenultima);
            this.grpFormato.Controls.Add(this.chkNegrita);
            this.grpFormato.Controls.Add(this.chkVisualizar);
            this.grpFormato.Controls.Add(this.cboLetra);
            this.grpFormato.Controls.Add(this.lblLetra);
            this.grpFormato.Controls.Add(this.chkAcentos);
            this.grpFormato.Controls.Add(this.numLineas);
            this.grpFormato.Controls.Add(this.lblLineas);
            this.grpFormato.Controls.Add(this.chkCorte);
            this.grpFormato.Controls.Add(this.cboCaracteres);
            this.grpFormato.Controls.Add(this.lblCaracteres);
            this.grpFormato.Location = new System.Drawing.Point(12, 120);
            this.grpFormato.Name = "grpFormato";
            this.grpFormato.Size = new System.Drawing.Size(400, 262);
            this.grpFormato.TabIndex = 1;
            this.grpFormato.TabStop = false;
            this.grpFormato.Text = "Formato";
            // lblCaracteres
            this.lblCaracteres.AutoSize = true;
            this.lblCaracteres.Location = new System.Drawing.Point(12, 26);
            this.lblCaracteres.Name = "lblCaracteres";
            this.lblCaracteres.Text = "Caracteres por línea";
            // cboCaracteres
            this.cboCaracteres.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboCaracteres.Items.AddRange(new object[] { "32", "42", "48" });
            this.cboCaracteres.Location = new System.Drawing.Point(140, 22);
            this.cboCaracteres.Name = "cboCaracteres";
            this.cboCaracteres.Size = new System.Drawing.Size(70, 21);
            this.cboCaracteres.TabIndex = 0;
            // lblLineas
            this.lblLineas.AutoSize = true;
            this.lblLineas.Location = new System.Drawing.Point(222, 26);
            this.lblLineas.Name = "lblLineas";
            this.lblLineas.Text = "Líneas al final";
            // numLineas
            this.numLineas.Location = new System.Drawing.Point(314, 22);
            this.numLineas.Maximum = new decimal(new int[] { 8, 0, 0, 0 });
            this.numLineas.Name = "numLineas";
            this.numLineas.Size = new System.Drawing.Size(60, 20);
            this.numLineas.TabIndex = 1;
            // chkCorte
            this.chkCorte.AutoSize = true;
            this.chkCorte.Location = new System.Drawing.Point(14, 58);
            this.chkCorte.Name = "chkCorte";
            this.chkCorte.TabIndex = 2;
            this.chkCorte.Text = "Corte de papel Epson / compatible (GS V)";
            this.chkCorte.UseVisualStyleBackColor = true;
            // chkAcentos
            this.chkAcentos.AutoSize = true;
            this.chkAcentos.Location = new System.Drawing.Point(14, 86);
            this.chkAcentos.Name = "chkAcentos";
            this.chkAcentos.TabIndex = 3;
            this.chkAcentos.Text = "Imprimir sin acentos (recomendado en térmicas)";
            this.chkAcentos.UseVisualStyleBackColor = true;
            // lblLetra
            this.lblLetra.AutoSize = true;
            this.lblLetra.Location = new System.Drawing.Point(12, 118);
            this.lblLetra.Name = "lblLetra";
            this.lblLetra.Text = "Tamaño de letra";
            // cboLetra
            this.cboLetra.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboLetra.Items.AddRange(new object[] { "Pequeña", "Normal", "Grande (doble alto)" });
            this.cboLetra.SelectedIndexChanged += new System.EventHandler(this.cboLetra_SelectedIndexChanged);
            this.cboLetra.Location = new System.Drawing.Point(140, 114);
            this.cboLetra.Name = "cboLetra";
            this.cboLetra.Size = new System.Drawing.Size(234, 21);
            this.cboLetra.TabIndex = 4;
            // chkVisualizar
            this.chkVisualizar.AutoSize = true;
            this.chkVisualizar.Location = new System.Drawing.Point(14, 150);
            this.chkVisualizar.Name = "chkVisualizar";
            this.chkVisualizar.TabIndex = 5;
            this.chkVisualizar.Text = "Visualizar Ticket Creado (vista previa con botón Copiar)";
            this.chkVisualizar.UseVisualStyleBackColor = true;
            // chkNegrita
            this.chkNegrita.AutoSize = true;
            this.chkNegrita.Location = new System.Drawing.Point(14, 178);
            this.chkNegrita.Name = "chkNegrita";
            this.chkNegrita.TabIndex = 6;
            this.chkNegrita.Text = "Imprimir en negrita los nombres de los sorteos";
            this.chkNegrita.UseVisualStyleBackColor = true;
            // lblPenultima
            this.lblPenultima.AutoSize = true;
            this.lblPenultima.Location = new System.Drawing.Point(12, 210);
            this.lblPenultima.Name = "lblPenultima";
            this.lblPenultima.Text = "Penúltima línea del ticket (vacía = no se imprime)";
            // txtPenultima
            this.txtPenultima.Location = new System.Drawing.Point(14, 228);
            this.txtPenultima.MaxLength = 60;
            this.txtPenultima.Name = "txtPenultima";
            this.txtPenultima.Size = new System.Drawing.Size(372, 20);
            this.txtPenultima.TabIndex = 7;
            // btnPrueba
            this.btnPrueba.Location = new System.Drawing.Point(12, 394);
            this.btnPrueba.Name = "btnPrueba";
            this.btnPrueba.Size = new System.Drawing.Size(130, 32);
            this.btnPrueba.TabIndex = 2;
            this.btnPrueba.Text = "Imprimir prueba";
            this.btnPrueba.UseVisualStyleBackColor = true;
            this.btnPrueba.Click += new System.EventHandler(this.btnPrueba_Click);
            // lblGuardado
            this.lblGuardado.AutoSize = true;
            this.lblGuardado.ForeColor = System.Drawing.Color.SeaGreen;
            this.lblGuardado.Location = new System.Drawing.Point(160, 404);
            this.lblGuardado.Name = "lblGuardado";
            this.lblGuardado.Text = "¡Guardado!";
            this.lblGuardado.Visible = false;
            // btnGuardar
            this.btnGuardar.Location = new System.Drawing.Point(282, 394);
            this.btnGuardar.Name = "btnGuardar";
            this.btnGuardar.Size = new System.Drawing.Size(130, 32);
            this.btnGuardar.TabIndex = 3;
            this.btnGuardar.Text = "Guardar";
            this.btnGuardar.UseVisualStyleBackColor = true;
            this.btnGuardar.Click += new System.EventHandler(this.btnGuardar_Click);
            // ImpresoraForm
            this.AcceptButton = this.btnGuardar;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(424, 438);
            this.Controls.Add(this.lblGuardado);
            this.Controls.Add(this.btnGuardar);
            this.Controls.Add(this.btnPrueba);
            this.Controls.Add(this.grpFormato);
            this.Controls.Add(this.grpImpresora);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "ImpresoraForm";
            this.Text = "Configuración de impresora";
            this.Load += new System.EventHandler(this.ImpresoraForm_Load);
            this.grpImpresora.ResumeLayout(false);
            this.grpFormato.ResumeLayout(false);
            this.grpFormato.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numLineas)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
