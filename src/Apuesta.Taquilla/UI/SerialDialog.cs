/*
 * Modal dialog that returns a ticket serial only when exactly Largo digits were entered, or null
 * on cancel; Pedir creates, shows and disposes it.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Apuesta.Taquilla.Infrastructure;

namespace Apuesta.Taquilla.UI
{
    /// <summary>Pide el serial de 6 dígitos de un ticket ya vendido.</summary>
    public partial class SerialDialog : FormBase
    {
        public const int Largo = 6;

        public string Serial { get { return txtSerial.Text.Trim(); } }

        public SerialDialog()
        {
            InitializeComponent();
            Ui.SoloDigitos(txtSerial);
        }

        /// <summary>Muestra el diálogo y devuelve el serial, o null si se cancela.</summary>
        public static string Pedir(IWin32Window owner, string titulo = null)
        {
            using (var dlg = new SerialDialog())
            {
                if (!string.IsNullOrEmpty(titulo))
                {
                    dlg.lblTitulo.Text = titulo;
                }
                // Serial is read before the dialog is disposed; any other result, such as Cancel
                // or closing the window, gives null.
                return dlg.ShowDialog(owner) == DialogResult.OK ? dlg.Serial : null;
            }
        }

        private void txtSerial_TextChanged(object sender, EventArgs e)
        {
            // Pasted text is stripped of non-digits, so "12-34 56" becomes "123456"; the
            // assignment raises this handler again, which then finds only digits.
            if (Regex.IsMatch(txtSerial.Text, "[^0-9]"))
            {
                txtSerial.Text = Regex.Replace(txtSerial.Text, "[^0-9]", "");
            }
            btnAceptar.Enabled = txtSerial.TextLength == Largo;
        }

        private void btnAceptar_Click(object sender, EventArgs e)
        {
            // Without exactly Largo digits the dialog stays open, even if this handler is reached.
            if (txtSerial.TextLength != Largo)
            {
                return;
            }
            DialogResult = DialogResult.OK;
        }
    }
}
