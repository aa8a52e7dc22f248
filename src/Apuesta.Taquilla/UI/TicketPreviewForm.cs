/*
 * A modal preview of a ticket's text, with copy and print actions. The constructor normalises the
 * text once and builds a read-only monospaced box plus a two-row button panel. `Mostrar` runs the
 * dialog and reports whether printing was confirmed. `ImprimirAsync` optionally shows that
 * preview, then calls `PrinterService.Imprimir` on a thread-pool thread and returns its result.
 * `Copiar`, used by the button and Ctrl+C, retries the clipboard because another process can hold
 * it.
 */
using System;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using Apuesta.Taquilla.Printing;

namespace Apuesta.Taquilla.UI
{
    /// <summary>
    /// @brief Preview del ticket antes de imprimir, con tipografía monoespaciada (mismo
    ///        alineamiento que el papel) y botón para copiar al portapapeles.
    /// </summary>
    public sealed class TicketPreviewForm : FormBase
    {
        private const string Ayuda = "Enter: imprimir  ·  Ctrl+C: copiar  ·  Esc: cerrar";

        private readonly string _texto;
        private readonly Label _lblCopiado;

        private TicketPreviewForm(string texto, string titulo)
        {
            // Null text becomes empty. Line endings are first reduced to LF so existing CRLF pairs
            // are not doubled, then every LF becomes CRLF, which the multiline `TextBox` needs to
            // break lines. For example, "a\r\nb\nc" becomes "a\r\nb\r\nc". The copied text is this
            // normalised form.
            _texto = (TicketBuilder.SinMarcas(texto) ?? string.Empty)
                .Replace("\r\n", "\n").Replace("\n", "\r\n");

            Text = titulo;
            FormBorderStyle = FormBorderStyle.Sizable;   // redimensionable, notas largas
            MaximizeBox = false;
            Font = new Font("Arial", 9.75f);
            // The width is 9 pixels per character of `PrinterService.Ancho` plus 60, with a floor
            // of 380. For example, 32 gives 348, so 380 is used, and 48 gives 492.
            int ancho = Math.Max(380, PrinterService.Ancho * 9 + 60);  // ticket + scroll vertical
            ClientSize = new Size(ancho, 600);
            MinimumSize = new Size(360, 360);

            var txt = new TextBox
            {
                Multiline = true,
                ReadOnly = true,
                WordWrap = false,
                ScrollBars = ScrollBars.Both,
                Dock = DockStyle.Fill,
                BackColor = Color.White,
                Font = new Font("Consolas", 10.5f),   // monoespaciada: el ticket queda en columnas
                Text = _texto,
            };

            // With padding 4+6, the 86-pixel height leaves 76: 28 go to the help/status row and
            // the remaining 48 to the button row.
            var pnl = new TableLayoutPanel
            {
                Dock = DockStyle.Bottom,
                Height = 86,
                ColumnCount = 3,
                RowCount = 2,
                Padding = new Padding(6, 4, 6, 6),
            };
            for (int i = 0; i < 3; i++)
                pnl.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.33f));
            pnl.RowStyles.Add(new RowStyle(SizeType.Absolute, 28));
            pnl.RowStyles.Add(new RowStyle(SizeType.Percent, 100));

            _lblCopiado = new Label
            {
                Dock = DockStyle.Fill,
                TextAlign = ContentAlignment.MiddleCenter,
                ForeColor = Color.DimGray,
                AutoEllipsis = true,
                Text = Ayuda,
            };
            pnl.Controls.Add(_lblCopiado, 0, 0);
            pnl.SetColumnSpan(_lblCopiado, 3);

            var btnCopiar = new Button { Text = "Copiar", Dock = DockStyle.Fill, Margin = new Padding(4) };
            // Because each button carries a `DialogResult`, clicking it closes the modal dialog
            // with that result. Copiar has none, so it leaves the dialog open.
            var btnCerrar = new Button
            {
                Text = "Cerrar",
                Dock = DockStyle.Fill,
                Margin = new Padding(4),
                DialogResult = DialogResult.Cancel,
            };
            var btnImprimir = new Button
            {
                Text = "Imprimir",
                Dock = DockStyle.Fill,
                Margin = new Padding(4),
                DialogResult = DialogResult.OK,
            };
            btnImprimir.Font = new Font(Font, FontStyle.Bold);

            btnCopiar.Click += (s, e) => Copiar();
            pnl.Controls.Add(btnCopiar, 0, 1);
            pnl.Controls.Add(btnCerrar, 1, 1);
            pnl.Controls.Add(btnImprimir, 2, 1);

            var tips = new ToolTip();
            tips.SetToolTip(btnCopiar, "Copia el ticket al portapapeles (Ctrl+C)");
            tips.SetToolTip(btnImprimir, "Imprime el ticket (Enter)");
            tips.SetToolTip(btnCerrar, "Cierra sin imprimir (Esc)");

            // `pnl` is added last, so it docks to the bottom first and the text box fills the
            // rest.
            Controls.Add(txt);
            Controls.Add(pnl);
            // Enter triggers Imprimir and Esc triggers Cerrar from anywhere in the form.
            AcceptButton = btnImprimir;
            CancelButton = btnCerrar;

            Shown += (s, e) =>
            {
                txt.Select(0, 0);   // sin selección inicial ni scroll
                btnImprimir.Focus();
            };
        }

        // Ctrl+C: copia el ticket aunque el foco no esté en el campo de texto.
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Returning true marks Ctrl+C as handled, so the whole ticket is copied rather than
            // just a selection in the box.
            if (keyData == (Keys.C | Keys.Control))
            {
                Copiar();
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// `async void` lets a failed attempt wait without blocking the UI thread. Up to three
        /// attempts are made 150 ms apart. After the third failure there is one more wait, about
        /// 450 ms in all, before the red message.
        /// </summary>
        private async void Copiar()
        {
            // El portapapeles puede estar bloqueado por otra app: reintenta 3 veces
            // antes de informarlo, en vez de fallar al 1er intento.
            for (int intento = 0; intento < 3; intento++)
            {
                try
                {
                    // `Clipboard.SetText` throws `ExternalException` when the clipboard cannot be
                    // opened, which is the only failure retried.
                    Clipboard.SetText(_texto);
                    _lblCopiado.ForeColor = Color.DarkGreen;
                    _lblCopiado.Font = new Font(Font, FontStyle.Bold);
                    _lblCopiado.Text = "¡Ticket copiado al portapapeles!";
                    return;
                }
                catch (System.Runtime.InteropServices.ExternalException)
                {
                    await Task.Delay(150);
                }
            }

            _lblCopiado.ForeColor = Color.Red;
            _lblCopiado.Font = new Font(Font, FontStyle.Bold);
            _lblCopiado.Text = "No se pudo copiar; intente de nuevo.";
        }

        /// <returns>true si el usuario confirmó la impresión; false si canceló.</returns>
        public static bool Mostrar(IWin32Window owner, string texto, string titulo)
        {
            // A form shown with `ShowDialog` is not disposed on close, so `using` releases it.
            // Closing with the title-bar X also returns Cancel, giving false.
            using (var f = new TicketPreviewForm(texto, titulo))
            {
                return f.ShowDialog(owner) == DialogResult.OK;
            }
        }

        /// <summary>
        /// @brief Muestra el preview (si el usuario lo tiene habilitado en Configuración) y, si
        ///        se confirma, imprime en un hilo de fondo.
        /// </summary>
        /// <returns>El resultado de la impresión, o <c>null</c> si el usuario canceló el preview.</returns>
        public static async Task<string> ImprimirAsync(IWin32Window owner, string texto,
            string tipoDocumento, string impresora, string titulo)
        {
            // When the preview setting is off, printing starts straight away with no confirmation.
            // A cancelled preview returns null and nothing is printed.
            if (Infrastructure.LocalSettings.Actual.VisualizarTicket
                && !Mostrar(owner, texto, titulo))
                return null;

            // The original `texto` is printed, not the normalised preview text. Printing runs off
            // the UI thread, and the caller resumes when `PrinterService.Imprimir` returns its
            // string.
            return await Task.Run(() => PrinterService.Imprimir(texto, tipoDocumento, impresora));
        }
    }
}
