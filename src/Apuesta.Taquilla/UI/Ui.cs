/*
 * Implements the shared UI layer of the sales windows. Ui wraps message boxes, filters typed keys
 * for digit and amount boxes, runs async work under a wait cursor and holds shared colors and
 * fonts. FormBase is the base for child dialogs: it closes on Escape and, on load, hands itself to
 * VentanaModerna when the modern design setting is on. VentanaModerna moves the form's controls
 * into a panel under a header band, restyles them recursively and marks the form through its Tag,
 * which FormBase later checks to route Enter to the accept button. VentaFlujo sends a ticket in a
 * retry loop, asks the seller how to resolve adjustments, repeated tickets, bad currency or
 * network failures, and feeds adjustments back to the local play list through a callback.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Apuesta.Contracts;
using Apuesta.Taquilla.Domain;
using Apuesta.Taquilla.Infrastructure;

namespace Apuesta.Taquilla.UI
{
    /// <summary>Textos, iconos y utilidades de mensajes comunes.</summary>
    public static class Ui
    {
        /// <summary>
        /// Prefixed to every dialog title below, so Error(owner, m) shows the caption "Apuestas -
        /// Error".
        /// </summary>
        public const string Titulo = "Apuestas";

        public static void Error(IWin32Window owner, string mensaje, string titulo = "Error")
        {
            MessageBox.Show(owner, mensaje, Titulo + " - " + titulo, MessageBoxButtons.OK, MessageBoxIcon.Error);
            Reenfocar(owner);
        }

        public static void Aviso(IWin32Window owner, string mensaje, string titulo = "Atención")
        {
            MessageBox.Show(owner, mensaje, Titulo + " - " + titulo, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            Reenfocar(owner);
        }

        public static void Info(IWin32Window owner, string mensaje, string titulo = "Información")
        {
            MessageBox.Show(owner, mensaje, Titulo + " - " + titulo, MessageBoxButtons.OK, MessageBoxIcon.Information);
            Reenfocar(owner);
        }

        /// <summary>
        /// Returns true only when the user picks Yes; any other result counts as a refusal.
        /// </summary>
        public static bool Confirmar(IWin32Window owner, string mensaje, string titulo = "Confirmación")
        {
            bool si = MessageBox.Show(owner, mensaje, Titulo + " - " + titulo, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
            Reenfocar(owner);
            return si;
        }

        /// <summary>
        /// Under Mono a closed message box leaves its owner with no focused control, so typing and
        /// the shortcut keys go nowhere until a click; the owner's active control gets it back.
        /// </summary>
        internal static void Reenfocar(IWin32Window owner) => (owner as ContainerControl)?.ActiveControl?.Focus();

        /// <summary>Muestra un <see cref="ApiResult{T}"/> fallido con el ícono adecuado (omite sesión vencida / bloqueo, manejados aparte).</summary>
        public static void ErrorApi<T>(IWin32Window owner, ApiResult<T> r, string accion = null)
        {
            // A null result shows nothing.
            if (r == null) return;
            string titulo = "Error";
            string texto = r.Mensaje;
            switch (r.Code)
            {
                // These three codes return before any dialog is shown, so callers that route every
                // failure here get no message for them.
                case "SESSION_EXPIRED":
                case "BLOCKED":
                case "PC_UNAUTHORIZED":
                    return;
                case ErrorCodes.NotFound:
                    titulo = "No encontrado";
                    break;
                case ErrorCodes.VersionNotSupported:
                    titulo = "Actualización requerida";
                    break;
                default:
                    // Codes not listed get their title from ErrorDeRed, so an unknown code caused
                    // by the network reads "Sin conexión".
                    titulo = r.ErrorDeRed ? "Sin conexión" : "Error";
                    break;
            }
            // The action goes first, separated by a blank line: accion "No se pudo realizar la
            // venta." with message M shows that sentence, an empty line, then M.
            if (!string.IsNullOrEmpty(accion)) texto = accion + "\n\n" + texto;
            // Network failures use the warning icon and every other shown failure the error icon,
            // whatever title was chosen above.
            if (r.ErrorDeRed) Aviso(owner, texto, titulo);
            else Error(owner, texto, titulo);
        }

        /// <summary>Permite que un control de texto sólo acepte dígitos.</summary>
        public static void SoloDigitos(TextBox txt)
        {
            // Filtering works per typed character; control characters such as Backspace pass
            // through untouched.
            txt.KeyPress += (s, e) =>
            {
                if (!char.IsControl(e.KeyChar) && !char.IsDigit(e.KeyChar)) e.Handled = true;
            };
        }

        /// <summary>Permite números con decimales (coma; acepta el punto como alias) y máximo 2 decimales.</summary>
        public static void SoloMonto(TextBox txt)
        {
            txt.KeyPress += (s, e) =>
            {
                // Control characters (Backspace, clipboard shortcuts) are never filtered.
                if (char.IsControl(e.KeyChar)) return;
                // The dot is rewritten before the checks below, so both keys end up as a single
                // comma separator.
                if (e.KeyChar == '.') e.KeyChar = ',';
                if (char.IsDigit(e.KeyChar))
                {
                    // Example: text "12,34" has its comma at 2 and Length minus 2 is 3, so a digit
                    // typed after the comma with no selection is dropped; with "12,3" the
                    // difference is 2 and the digit is accepted. Digits before the comma, or
                    // replacing a selection, always pass.
                    int coma = txt.Text.IndexOf(',');
                    if (coma >= 0 && txt.SelectionStart > coma && txt.Text.Length - coma > 2 && txt.SelectionLength == 0)
                        e.Handled = true;            // ya hay 2 decimales
                    return;
                }
                if (e.KeyChar == ',')
                {
                    if (txt.Text.Contains(",")) { e.Handled = true; return; }   // ya tiene coma
                    // On an empty box the comma becomes "0," with the caret after it; the key is
                    // marked handled because the text was already written.
                    if (txt.TextLength == 0) { txt.Text = "0,"; txt.SelectionStart = 2; e.Handled = true; }
                    return;
                }
                // Letters, signs, spaces and any other symbol are rejected.
                e.Handled = true;
            };
        }

        public static void TooltipSimple(Control c, string titulo, string texto)
        {
            // Each call creates a new ToolTip component for the control; ShowAlways lets it appear
            // even when the form is not the active window.
            var t = new ToolTip { ToolTipTitle = titulo, InitialDelay = 400, ShowAlways = true };
            t.SetToolTip(c, texto);
        }

        /// <summary>Ejecuta una operación asíncrona mostrando cursor de espera.</summary>
        public static async Task Ocupado(Form form, Func<Task> trabajo)
        {
            // Cursor and Enabled are captured at entry and restored in finally, so they come back
            // even if trabajo throws; the exception still reaches the caller. Enabled is reset to
            // its entry value, so work that disables the form leaves it enabled again.
            Cursor previo = form.Cursor;
            bool habilitado = form.Enabled;
            form.Cursor = Cursors.WaitCursor;
            // UseWaitCursor also shows the wait cursor over child controls, not only the form
            // surface.
            form.UseWaitCursor = true;
            try { await trabajo(); }
            finally
            {
                form.UseWaitCursor = false;
                form.Cursor = previo;
                form.Enabled = habilitado;
            }
        }

        /// <summary>
        /// DodgerBlue and WhiteSmoke are among the colors VentanaModerna.MapearFondo replaces, so
        /// forms painted with these get the modern palette.
        /// </summary>
        public static readonly Color Azul = Color.DodgerBlue;
        public static readonly Color FondoClaro = Color.WhiteSmoke;
        /// <summary>
        /// These Font objects are static and shared by every form that uses them for the life of
        /// the process.
        /// </summary>
        public static readonly Font Fuente = new Font("Segoe UI", 9.75f);
        public static readonly Font FuenteNegrita = new Font("Segoe UI", 9.75f, FontStyle.Bold);
        public static readonly Font FuenteGrande = new Font("Arial", 12f, FontStyle.Bold);
        public static readonly Font FuenteMuyGrande = new Font("Arial", 20f, FontStyle.Bold);
    }

    /// <summary>Base para formularios que se abren sobre la ventana principal.</summary>
    public class FormBase : Form
    {
        public FormBase()
        {
            // KeyPreview makes the form's key events run before those of the focused control.
            KeyPreview = true;
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            MinimizeBox = false;
            // The default icon stays when ImageStore returns none.
            Icon icono = ImageStore.IconoAplicacion();
            if (icono != null) Icon = icono;
        }

        /// <summary>
        /// Derived dialogs set this to false to keep Escape from closing them.
        /// </summary>
        protected bool CerrarConEscape { get; set; } = true;

        // Con el rediseño moderno activo (LocalSettings.UsaDisenoModerno), mueve los controles bajo una
        // cabecera y aplica los colores/tipografías del estilo moderno.
        protected override void OnLoad(EventArgs e)
        {
            // Restyling happens only at run time, outside the designer, and only when the local
            // setting asks for it.
            if (!DesignMode && LicenseManager.UsageMode != LicenseUsageMode.Designtime
                && LocalSettings.Actual.UsaDisenoModerno)
            {
                // Runs before base.OnLoad, so Load handlers of derived forms already see their
                // controls inside the moved panel. Any exception is swallowed so the form still
                // opens; Tag is set near the end of Aplicar, so a failure before that leaves
                // EsModerna false.
                try { VentanaModerna.Aplicar(this); }
                catch (Exception) { /* si falla, la ventana queda como antes */ }
            }
            base.OnLoad(e);
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            // Con el diseño moderno, el Enter cae en el control que tenga el foco.
            // Si no es un botón, usamos el botón Aceptar del formulario.
            if (keyData == Keys.Return && VentanaModerna.EsModerna(this))
            {
                Button aceptar = AcceptButton as Button;
                Control activo = ActiveControl;
                while (activo is ContainerControl cc && cc.ActiveControl != null) activo = cc.ActiveControl;
                // Buttons, multiline text boxes and open combo lists keep their own Enter behavior
                // and are not redirected.
                bool tieneEnterPropio = activo is IButtonControl
                    || (activo is TextBoxBase tb && tb.Multiline)
                    || (activo is ComboBox cb && cb.DroppedDown);
                if (aceptar != null && aceptar.Enabled && !tieneEnterPropio)
                {
                    // Returning true marks the key as handled so the base class does not process
                    // Enter a second time.
                    VentanaModerna.ClicAceptar(aceptar);
                    return true;
                }
            }
            // Forms without the modern mark get standard dialog-key handling, including the usual
            // AcceptButton behavior.
            return base.ProcessDialogKey(keyData);
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // ProcessCmdKey runs before dialog-key processing, so when CerrarConEscape is true
            // Escape closes through Close and the CancelButton's Click handler does not run;
            // FormClosing handlers can still cancel.
            if (keyData == Keys.Escape && CerrarConEscape)
            {
                Close();
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }
    }

    /// <summary>
    /// Flujo compartido de la ventana de venta: valida el total con divisa, envía el ticket y resuelve los
    /// casos de contingencia (venta con jugadas ajustadas o eliminadas, ticket repetido, divisa inválida).
    /// </summary>
    internal static class VentaFlujo
    {
        /// <summary>Los tickets en dólares se venden por montos enteros: el total no admite centavos.</summary>
        public static bool TotalValido(IWin32Window owner, IEnumerable<JugadaVenta> jugadas, DivisaDto divisa)
        {
            // A null currency or any code other than USD (case-insensitive) is not restricted.
            if (divisa == null || !string.Equals(divisa.Codigo, "USD", StringComparison.OrdinalIgnoreCase)) return true;
            decimal total = 0m;
            // Example: 10.50 + 4.50 = 15.00 equals its truncation and passes; 10.25 + 5 = 15.25
            // does not, so the warning appears and false is returned. No plays give a total of 0,
            // which passes.
            foreach (JugadaVenta j in jugadas) total += j.Monto;
            if (total == Math.Truncate(total)) return true;
            Ui.Aviso(owner, "En dólares el total del ticket debe ser un monto entero.\n\n"
                + "Total: " + Catalogo.Monto(total, divisa) + "\n"
                + "Ajuste las jugadas para que el total no tenga centavos.", "Total con centavos");
            return false;
        }

        /// <summary>
        /// Envía la venta. Si la API devuelve AJUSTES o eliminaciones lo resuelve en el acto (muestra el
        /// formulario de ajustes y reintenta con la decisión del vendedor) y aplica los cambios a las
        /// jugadas locales vía <paramref name="aplicarAjustes"/>.
        /// </summary>
        /// <returns>La venta aceptada, o null si no se vendió.</returns>
        public static async Task<CrearTicketResponse> EnviarAsync(IWin32Window owner, CrearTicketRequest req,
            IList<JugadaVenta> enviadas, DivisaDto divisa,
            Action<bool, string> panel,
            Action<List<AjusteJugadaDto>> aplicarAjustes,
            Func<Task> refrescarSesion)
        {
            // The loop only repeats after a seller decision that allows a retry (accepting
            // adjustments, repeating the ticket, retrying after a network error); every other
            // branch returns.
            while (true)
            {
                // The panel callback switches the processing indicator on around the request and
                // off before any dialog opens.
                panel(true, "Procesando venta...");
                ApiResult<CrearTicketResponse> r = await ApiClient.Actual.CrearTicketAsync(req);
                panel(false, null);

                // Success returns the server's response; null from this method always means the
                // ticket was not sold.
                if (r.Ok) return r.Data;

                switch (r.Code)
                {
                    case ErrorCodes.VentaConAjustes:
                        // In Preguntar mode, true from the adjustments form means the seller
                        // agreed to sell with the reduced amounts.
                        if (AjustesForm.Mostrar(owner, r.Error.Ajustes, enviadas, divisa, AjustesForm.Modo.Preguntar))
                        {
                            // Acepta la venta con monto reducido y reintenta.
                            req.AceptarAjustes = true;
                            // The same request object is mutated and resent, so flags set here
                            // stay on for later passes: after accepting adjustments, a retry for a
                            // repeated ticket still carries AceptarAjustes = true.
                            continue;
                        }
                        // El vendedor no acepta: la venta no se envía y las jugadas locales quedan ajustadas.
                        aplicarAjustes(r.Error.Ajustes);
                        return null;

                    case ErrorCodes.VentaSinJugadas:
                        // With a list of removed plays, the form only informs (its result is
                        // ignored) and the removals are applied locally; without one, the server
                        // message is shown.
                        if (r.Error.Ajustes != null && r.Error.Ajustes.Count > 0)
                        {
                            // Todas las jugadas fueron eliminadas: se informan y se quitan de la lista.
                            AjustesForm.Mostrar(owner, r.Error.Ajustes, enviadas, divisa, AjustesForm.Modo.Eliminadas);
                            aplicarAjustes(r.Error.Ajustes);
                        }
                        else
                            Ui.Aviso(owner, r.Mensaje, "Atención");
                        // Both paths refresh the session before giving up on the sale.
                        await refrescarSesion();
                        return null;

                    case ErrorCodes.TicketRepetido:
                        if (Ui.Confirmar(owner, "¿Confirma que desea vender un ticket igual al anterior?", "Ticket repetido"))
                        {
                            // The resend carries PermitirRepetido so the server accepts the
                            // duplicate.
                            req.PermitirRepetido = true;
                            continue;
                        }
                        return null;

                    case ErrorCodes.DivisaInvalida:
                        Ui.Error(owner, "La moneda seleccionada no está disponible en su taquilla.", "Moneda inválida");
                        // The session is refreshed after the currency error is shown.
                        await refrescarSesion();
                        return null;

                    default:
                        if (r.ErrorDeRed)
                        {
                            // Yes resends the same request unchanged; No abandons the sale.
                            if (Ui.Confirmar(owner, r.Mensaje + "\n\n¿Desea reintentar? (si el ticket ya se vendió, no se duplicará)", "Sin conexión"))
                                continue;
                            return null;
                        }
                        // Remaining failures go through Ui.ErrorApi, which shows nothing for the
                        // session expired, blocked and unauthorized PC codes.
                        Ui.ErrorApi(owner, r, "No se pudo realizar la venta.");
                        return null;
                }
            }
        }

        /// <summary>
        /// Aplica los ajustes informados en la lista de jugadas locales (la venta se envía reconstruida
        /// desde la lista): elimina las que quedan sin monto y reduce el resto al monto aceptado.
        /// </summary>
        public static void AplicarAjustes(List<AjusteJugadaDto> ajustes, IList<JugadaVenta> enviadas,
            ICollection<JugadaVenta> lista)
        {
            // A null list changes nothing.
            if (ajustes == null) return;
            foreach (AjusteJugadaDto a in ajustes)
            {
                // Indice is a position in enviadas, the list as it was sent, not in lista;
                // out-of-range entries are skipped. Because lookups go through enviadas, removals
                // from lista do not shift later indices unless both are the same collection.
                if (a.Indice < 0 || a.Indice >= enviadas.Count) continue;
                JugadaVenta v = enviadas[a.Indice];
                // Example: an entry with Indice 1 and MontoAceptado 0 removes enviadas[1] from
                // lista; one with MontoAceptado 5 sets that play's Monto to 5 in place.
                if (a.MontoAceptado <= 0) lista.Remove(v);
                else v.Monto = a.MontoAceptado;
            }
        }
    }

    /// <summary>
    /// Rediseño visual moderno (paleta morado/dorado) para formularios tipo mini-ventana:
    /// cabecera, colores y tipografías. No altera validaciones ni nombres de controles.
    /// </summary>
    internal static class VentanaModerna
    {
        /// <summary>
        /// Stored in Form.Tag to mark a form as already restyled; EsModerna and Aplicar test for
        /// it.
        /// </summary>
        private const string Marca = "ventana-moderna";
        /// <summary>
        /// Lookups ignore case, so "arial" and "Arial" both match.
        /// </summary>
        private static readonly HashSet<string> FamiliasACambiar = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        { "Arial", "Century Gothic", "Microsoft Sans Serif", "Tahoma", "Verdana", "Calibri" };

        /// <summary>
        /// Compares raw ARGB values because Color equality also compares names, so
        /// SystemColors.Control would not equal an unnamed color with the same value.
        /// </summary>
        private static bool Igual(Color a, Color b) { return a.ToArgb() == b.ToArgb(); }

        /// <summary>Color de fondo del diseño anterior -> color del rediseño. Otros colores se conservan.</summary>
        private static Color MapearFondo(Color c)
        {
            // Old gray and WhiteSmoke backgrounds become the modern background; colors not listed
            // here are returned unchanged.
            if (Igual(c, SystemColors.Control) || Igual(c, Color.WhiteSmoke) || Igual(c, SystemColors.ButtonFace))
                return EstiloModerno.Fondo;
            if (Igual(c, Color.DodgerBlue))          // encabezados de formularios antiguos
                return EstiloModerno.Morado;
            if (Igual(c, SystemColors.Info))          // fondo de información
                return Color.White;
            return c;
        }

        /// <summary>True si el color es el negro/texto del sistema del diseño anterior.</summary>
        private static bool EsTextoNormal(Color c)
        {
            return Igual(c, SystemColors.ControlText) || Igual(c, Color.Black) || Igual(c, SystemColors.WindowText);
        }

        /// <summary>Unifica la tipografía antigua (Arial/Century Gothic/etc.) en Segoe UI, conservando tamaño y estilo.</summary>
        private static void Letra(Control c)
        {
            Font f = c.Font;
            if (f == null || !FamiliasACambiar.Contains(f.FontFamily.Name)) return;
            c.Font = EstiloModerno.F(f.SizeInPoints, f.Style);
        }

        private static void Estilizar(Control padre, Form f)
        {
            // Iterates over a copy of the collection so it stays stable while controls are
            // restyled.
            foreach (Control c in padre.Controls.Cast<Control>().ToList())
            {
                // Font unification applies to every control before the type-specific styling.
                Letra(c);

                // Only the first matching branch runs, and order matters: LinkLabel derives from
                // Label, so it must be tested before the Label branch to get link colors.
                if (c is Button b)
                    Boton(b, f);
                else if (c is DataGridView g)
                    Tabla(g);
                else if (c is LinkLabel link)
                {
                    link.LinkColor = EstiloModerno.Morado;
                    link.ActiveLinkColor = EstiloModerno.MoradoClaro;
                    link.VisitedLinkColor = EstiloModerno.Morado;
                }
                else if (c is Label lb)
                {
                    // The background is written only when the mapping changes it, so labels with
                    // their own color keep it.
                    Color nf = MapearFondo(c.BackColor);
                    if (!Igual(nf, c.BackColor)) c.BackColor = nf;
                    if (EsTextoNormal(c.ForeColor)) c.ForeColor = EstiloModerno.ColorTexto;
                }
                else if (c is TextBox t)
                {
                    if (t.BorderStyle == BorderStyle.Fixed3D) t.BorderStyle = BorderStyle.FixedSingle;
                    // Editable boxes on the default window color, and read-only boxes on the gray
                    // control color, become white.
                    if (Igual(t.BackColor, SystemColors.Window) || (t.ReadOnly && Igual(t.BackColor, SystemColors.Control)))
                        t.BackColor = Color.White;
                    if (EsTextoNormal(t.ForeColor)) t.ForeColor = EstiloModerno.ColorTexto;
                    // Enter en un cuadro de texto = Aceptar.
                    if (!t.Multiline && f.AcceptButton is Button accion)
                    {
                        Form ventana = f;
                        t.KeyDown += (o, a) =>
                        {
                            Button aceptar = ventana.AcceptButton as Button;
                            if (a.KeyCode != Keys.Return || a.Modifiers != Keys.None || aceptar == null || !aceptar.Enabled) return;
                            a.Handled = true;
                            // SuppressKeyPress keeps the Enter character from reaching the box,
                            // which would otherwise beep.
                            a.SuppressKeyPress = true;
                            ClicAceptar(aceptar);
                        };
                    }
                }
                else if (c is ComboBox cb)
                {
                    // Combo boxes get flat style and fixed colors whatever they had before.
                    cb.FlatStyle = FlatStyle.Flat;
                    cb.BackColor = Color.White;
                    cb.ForeColor = EstiloModerno.ColorTexto;
                }
                else if (c is ListView lv)
                {
                    lv.BackColor = MapearFondo(lv.BackColor);
                    if (lv.BorderStyle == BorderStyle.Fixed3D) lv.BorderStyle = BorderStyle.FixedSingle;
                    if (EsTextoNormal(lv.ForeColor)) lv.ForeColor = EstiloModerno.ColorTexto;
                }
                else if (c is ListBox lbc)
                {
                    lbc.BackColor = MapearFondo(lbc.BackColor);
                    if (lbc.BorderStyle == BorderStyle.Fixed3D) lbc.BorderStyle = BorderStyle.FixedSingle;
                    if (EsTextoNormal(lbc.ForeColor)) lbc.ForeColor = EstiloModerno.ColorTexto;
                }
                else if (c is NumericUpDown nud)
                {
                    // NumericUpDown border and text color are set unconditionally.
                    nud.BorderStyle = BorderStyle.FixedSingle;
                    nud.ForeColor = EstiloModerno.ColorTexto;
                }
                else if (c is DateTimePicker dtp)
                {
                    dtp.CalendarTitleBackColor = EstiloModerno.Morado;
                    dtp.CalendarTitleForeColor = Color.White;
                    dtp.CalendarMonthBackground = Color.White;
                    dtp.CalendarTrailingForeColor = EstiloModerno.Gris;
                }
                else if (c is CheckBox || c is RadioButton)
                {
                    if (EsTextoNormal(c.ForeColor)) c.ForeColor = EstiloModerno.ColorTexto;
                }
                else if (c is GroupBox gb)
                {
                    // Children get an explicit text color first because ForeColor is inherited;
                    // without this, setting the group title to purple below would also turn their
                    // text purple.
                    foreach (Control hijo in gb.Controls)
                        if (EsTextoNormal(hijo.ForeColor) && !(hijo is Button)) hijo.ForeColor = EstiloModerno.ColorTexto;
                    Estilizar(gb, f);
                    gb.ForeColor = EstiloModerno.Morado;    // el título de la sección
                    // Skips the generic recursion at the end, since the group's children were
                    // already styled just above.
                    continue;
                }
                else if (c is Panel || c is TableLayoutPanel || c is FlowLayoutPanel
                         || c is UserControl || c is SplitContainer)
                {
                    // Layout containers only get their background mapped; their children are
                    // handled by the recursion below.
                    Color nc = MapearFondo(c.BackColor);
                    if (!Igual(nc, c.BackColor)) c.BackColor = nc;
                }

                // Recursion covers every remaining container; buttons and grids are excluded so
                // their internal child controls are left alone.
                if (c.HasChildren && !(c is Button) && !(c is DataGridView)) Estilizar(c, f);
            }
        }

        /// <summary>True si el formulario usa el rediseño moderno (se aplicó Aplicar sobre él).</summary>
        public static bool EsModerna(Form f) { return Equals(f?.Tag, Marca); }

        /// <summary>Dispara el clic del botón invocando su OnClick; si no es posible, usa PerformClick.</summary>
        public static void ClicAceptar(Button b)
        {
            // Calls the protected OnClick directly, which raises Click and applies the button's
            // DialogResult to the form without PerformClick's check that the button can be
            // selected. If the lookup returns null nothing is clicked; PerformClick is used only
            // when the call itself fails, and an exception from the handler is rethrown as it is.
            try
            {
                var onClick = typeof(Button).GetMethod("OnClick", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic,
                    null, new[] { typeof(EventArgs) }, null);
                onClick?.Invoke(b, new object[] { EventArgs.Empty });
            }
            catch (System.Reflection.TargetInvocationException ex) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw(); }
            catch (Exception) { b.PerformClick(); }
        }

        private static void Boton(Button b, Form f)
        {
            bool esAceptar = f.AcceptButton == b;
            // A button counts as cancel either by being the form's CancelButton or by carrying
            // DialogResult.Cancel.
            bool esCancelar = f.CancelButton == b || b.DialogResult == DialogResult.Cancel;
            // Icon-only buttons (image, blank text) keep their colors and only become flat and
            // borderless.
            bool esIcono = b.Image != null && string.IsNullOrWhiteSpace(b.Text);
            bool heredaFondo = b.Parent != null && Igual(b.BackColor, b.Parent.BackColor);
            // Fondo del diseño anterior (gris/blanco) se reemplaza; un color de fondo personalizado se respeta.
            bool fondoPersonalizado = !b.UseVisualStyleBackColor && !heredaFondo
                && !Igual(b.BackColor, SystemColors.Control) && !Igual(b.BackColor, EstiloModerno.Fondo)
                && !Igual(b.BackColor, Color.White) && b.BackColor.A == 255;

            b.FlatStyle = FlatStyle.Flat;
            b.Cursor = Cursors.Hand;

            if (esIcono)
            {
                b.FlatAppearance.BorderSize = 0;
                b.FlatAppearance.MouseOverBackColor = EstiloModerno.MoradoSuave;
                return;
            }

            Font f0 = b.Font;
            b.Font = EstiloModerno.F(f0.SizeInPoints, f0.Style | FontStyle.Bold);
            b.FlatAppearance.BorderSize = 0;

            Color relleno;
            // Priority is custom color, then cancel, then accept, then the rest, so an accept
            // button with its own color keeps it instead of turning gold.
            if (fondoPersonalizado) { relleno = b.BackColor; b.ForeColor = Color.White; }
            else if (esCancelar) { relleno = Color.White; b.ForeColor = EstiloModerno.Morado; b.FlatAppearance.BorderSize = 1; b.FlatAppearance.BorderColor = EstiloModerno.Borde; }
            else if (esAceptar) { relleno = EstiloModerno.Oro; b.ForeColor = EstiloModerno.TextoOro; }
            else { relleno = EstiloModerno.Morado; b.ForeColor = Color.White; }

            b.UseVisualStyleBackColor = false;
            b.BackColor = relleno;
            // Hover lightens the fill by 25% and press darkens it by 5%; the white cancel button
            // uses fixed soft colors instead.
            b.FlatAppearance.MouseOverBackColor = esCancelar ? EstiloModerno.MoradoSuave : ControlPaint.Light(relleno, 0.25f);
            b.FlatAppearance.MouseDownBackColor = esCancelar ? Color.FromArgb(232, 224, 250) : ControlPaint.Dark(relleno, 0.05f);
        }

        private static void Tabla(DataGridView g)
        {
            // Header visual styles must be off for the header colors set below to be painted.
            g.EnableHeadersVisualStyles = false;
            g.BorderStyle = BorderStyle.None;
            g.BackgroundColor = Color.White;
            g.GridColor = EstiloModerno.Borde;
            g.CellBorderStyle = DataGridViewCellBorderStyle.SingleHorizontal;
            g.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;

            DataGridViewCellStyle hs = g.ColumnHeadersDefaultCellStyle;
            hs.BackColor = EstiloModerno.Morado;
            hs.ForeColor = Color.White;
            hs.SelectionBackColor = EstiloModerno.Morado;
            hs.SelectionForeColor = Color.White;
            hs.Font = EstiloModerno.F(9.75f, FontStyle.Bold);
            hs.Padding = new Padding(EstiloModerno.S(4), 0, EstiloModerno.S(4), 0);
            g.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            // Header height is only raised to the minimum, never lowered.
            g.ColumnHeadersHeight = Math.Max(g.ColumnHeadersHeight, EstiloModerno.S(34));

            DataGridViewCellStyle ds = g.DefaultCellStyle;
            Font fd = ds.Font ?? g.Font;
            if (fd != null && FamiliasACambiar.Contains(fd.FontFamily.Name)) ds.Font = EstiloModerno.F(fd.SizeInPoints, fd.Style);
            // A text color other than empty or the stock black stays; otherwise the modern text
            // color is used.
            if (!EsTextoNormal(ds.ForeColor) && !ds.ForeColor.IsEmpty) { /* color propio: se respeta */ }
            else ds.ForeColor = EstiloModerno.ColorTexto;
            ds.SelectionBackColor = Color.FromArgb(226, 214, 250);
            ds.SelectionForeColor = EstiloModerno.ColorTexto;
            // The rows' default background is overwritten only when it was already set.
            if (!g.RowsDefaultCellStyle.BackColor.IsEmpty) g.RowsDefaultCellStyle.BackColor = Color.White;
            g.AlternatingRowsDefaultCellStyle.BackColor = EstiloModerno.FondoCampo;

            // The template and the rows already present are both raised to the minimum height;
            // taller rows stay as they are.
            g.RowTemplate.Height = Math.Max(g.RowTemplate.Height, EstiloModerno.S(28));
            // Under Mono reading the template's Height creates its style, which every new row would
            // then share (one row's colour would paint them all).
            g.RowTemplate.DefaultCellStyle = null;
            foreach (DataGridViewRow row in g.Rows)
                if (row.Height < EstiloModerno.S(28)) row.Height = EstiloModerno.S(28);

            g.RowHeadersDefaultCellStyle.BackColor = EstiloModerno.Fondo;
            g.RowHeadersDefaultCellStyle.SelectionBackColor = EstiloModerno.MoradoSuave;

            // Columnas con estilo propio: unificar la tipografía heredada.
            foreach (DataGridViewColumn col in g.Columns)
            {
                Font fc = col.DefaultCellStyle.Font;
                if (fc != null && FamiliasACambiar.Contains(fc.FontFamily.Name)) col.DefaultCellStyle.Font = EstiloModerno.F(fc.SizeInPoints, fc.Style);
            }
        }

        /// <summary>Convierte el formulario a un layout moderno: contenido en un panel bajo una
        /// cabecera, con los estilos modernos aplicados a sus controles.</summary>
        public static void Aplicar(Form f)
        {
            // Returning early for a marked form keeps the wrapping and header from being added
            // twice.
            if (f == null || Equals(f.Tag, Marca)) return;

            // Layout is suspended while controls move and resumed in finally, even if restyling
            // throws.
            f.SuspendLayout();
            try
            {
                // Focus and client size are captured before the controls move, since moving them
                // changes both.
                Control focoPrevio = f.ActiveControl;
                Size cliente = f.ClientSize;

                // El reporte de ventas se ensancha hasta 840 px lógicos, escalados según el DPI.
                int extensionAncho = 0;
                // Example: at 144 DPI the scale is 1.5 and the target 1260 px; a 900 px client
                // grows by 360, while a client already 1300 px wide gets an extension of 0.
                if (f is ReporteVentasForm)
                {
                    float escalaDispositivo;
                    using (Graphics g = f.CreateGraphics())
                        escalaDispositivo = g.DpiX / 96f;

                    int anchoObjetivo = (int)Math.Round(840f * escalaDispositivo);
                    extensionAncho = Math.Max(0, anchoObjetivo - cliente.Width);
                    cliente = new Size(cliente.Width + extensionAncho, cliente.Height);
                    f.ClientSize = cliente;
                }

                // Short forms get the smaller header band.
                int header = cliente.Height < EstiloModerno.S(260) ? EstiloModerno.S(46) : EstiloModerno.S(56);

                // Contenido original envuelto en un panel desplazado bajo la cabecera
                var workspace = new Panel
                {
                    Location = Point.Empty,
                    Size = cliente,
                    BackColor = MapearFondo(f.BackColor)
                };
                workspace.SuspendLayout();
                // Copied to a list first because adding a control to the panel removes it from
                // f.Controls, which would break the enumeration.
                foreach (Control ctrl in f.Controls.Cast<Control>().ToList()) workspace.Controls.Add(ctrl);
                workspace.ResumeLayout(false);

                // Los límites de tamaño se amplían con el alto de la cabecera.
                if (!f.MinimumSize.IsEmpty) f.MinimumSize = new Size(f.MinimumSize.Width, f.MinimumSize.Height + header);
                if (!f.MaximumSize.IsEmpty) f.MaximumSize = new Size(f.MaximumSize.Width, f.MaximumSize.Height + header);

                // The client grows by exactly the header height so the original content area keeps
                // its size.
                f.ClientSize = new Size(cliente.Width, cliente.Height + header);
                workspace.Location = new Point(0, header);
                f.Controls.Add(workspace);

                // Added after the panel, so docking lays the band out first along the top and the
                // Fill panel takes the area below it.
                var band = new CabeceraVentana(f) { Dock = DockStyle.Top, Height = header };
                f.Controls.Add(band);

                workspace.Dock = DockStyle.Fill;
                f.BackColor = EstiloModerno.Fondo;

                // Ventanas centradas: se suben (y se corren a la izquierda si se ensancharon) para compensar
                // el tamaño agregado, sin salir del área de trabajo.
                if (f.StartPosition == FormStartPosition.CenterParent || f.StartPosition == FormStartPosition.CenterScreen)
                {
                    // The form moves up by half the header (and left by half the extension),
                    // clamped to the working area of its screen.
                    Rectangle areaTrabajo = Screen.FromControl(f).WorkingArea;
                    f.Top = Math.Max(areaTrabajo.Top, f.Top - header / 2);
                    if (extensionAncho > 0) f.Left = Math.Max(areaTrabajo.Left, f.Left - extensionAncho / 2);
                }

                // Styling starts at the panel, so the header band itself is never passed through
                // Estilizar.
                Estilizar(workspace, f);
                // The mark is written only when Tag was null; a form with a Tag already set is not
                // marked, so EsModerna stays false and FormBase's Enter handling does not apply to
                // it.
                f.Tag = f.Tag ?? Marca;

                // The earlier focus returns unless that control was disposed or is a button other
                // than the accept button; otherwise focus goes to the first tab stop inside the
                // panel, searched forward without wrapping.
                if (focoPrevio != null && !focoPrevio.IsDisposed && !(focoPrevio is IButtonControl && focoPrevio != f.AcceptButton))
                    f.ActiveControl = focoPrevio;
                else
                {
                    f.ActiveControl = null;
                    f.SelectNextControl(workspace, true, true, true, false);
                }
            }
            finally
            {
                // ResumeLayout(true) forces the pending layout, so docking of the band and panel
                // takes effect immediately.
                f.ResumeLayout(true);
            }
        }
    }
}
