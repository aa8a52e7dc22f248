/*
 * Draws the branded window header, looks up sold tickets by number, and shows the print-preview
 * dialog. CabeceraVentana repaints whenever its form's title changes, and splits a trailing "(…)"
 * part of the title onto a second line. VerTicketForm either searches every day for a ticket
 * number and lets the clerk pick one, or, when opened with both number and date, asks for that
 * exact ticket. The two lookups share one pattern: the button is disabled and a wait cursor shown
 * until the request ends. VistaPreviaForm strips style markers from the ticket text and reports
 * whether the clerk pressed Imprimir.
 */
namespace Apuesta.Taquilla.UI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Threading.Tasks;
using System.Windows.Forms;
using Apuesta.Contracts;
using Apuesta.Taquilla.Infrastructure;
using Apuesta.Taquilla.Domain;
using Apuesta.Taquilla.Printing;

/// <summary>
/// Header panel painted entirely by OnPaint; all sizes go through EstiloModerno.S.
/// </summary>
internal sealed class CabeceraVentana : Panel
{
    private readonly Form _ventana;
    public CabeceraVentana(Form ventana)
    {
        _ventana = ventana;
        // User painting, full redraw on resize and double buffering keep the gradient from
        // smearing or flickering as the window is resized.
        this.SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw
            | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
        // The header draws the form's Text, so any title change must repaint it.
        ventana.TextChanged += delegate { this.Invalidate(); };
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        Graphics g = e.Graphics;
        Rectangle area = this.ClientRectangle;
        // A zero-size client area (minimized or collapsed) is skipped, because LinearGradientBrush
        // rejects an empty rectangle.
        if (area.Width <= 0 || area.Height <= 0) return;
        using (LinearGradientBrush marca = new LinearGradientBrush(area,
            EstiloModerno.MoradoOscuro, EstiloModerno.MoradoClaro, LinearGradientMode.Horizontal))
        {
            // Three-stop blend: dark at the left edge, the middle colour at 60% of the width,
            // light at the right.
            marca.InterpolationColors = new ColorBlend(3)
            {
                Colors = new[] { EstiloModerno.MoradoOscuro, EstiloModerno.Morado, EstiloModerno.MoradoClaro },
                Positions = new[] { 0f, 0.6f, 1f },
            };
            g.FillRectangle(marca, area);
        }
        // Gold strip S(3) high along the bottom edge; the text area computed below stops above it.
        using (SolidBrush linea = new SolidBrush(EstiloModerno.Oro))
            g.FillRectangle(linea, 0, area.Height - EstiloModerno.S(3), area.Width, EstiloModerno.S(3));
        EstiloModerno.Suave(g);
        // Left edge of the text; it moves right past the logo when one is found, otherwise the
        // text starts at S(14).
        int izquierda = EstiloModerno.S(14);
        Image logo = ImageStore.Get(ImageStore.LogoPequeno);
        if (logo != null)
        {
            Rectangle destino = EstiloModerno.Ajustar(logo.Size, new Rectangle(izquierda, EstiloModerno.S(6),
                EstiloModerno.S(50), area.Height - EstiloModerno.S(14)));
            g.DrawImage(logo, destino);
            izquierda = destino.Right + EstiloModerno.S(10);
        }
        // El texto final entre parentesis se muestra como subtitulo en una linea aparte.
        string completo = (_ventana.Text ?? string.Empty).Trim();
        string titulo = completo;
        string subtitulo = null;
        // Requiring sep > 0 means a title that begins with " (" is not split.
        int sep = completo.IndexOf(" (", StringComparison.Ordinal);
        if (sep > 0 && completo.EndsWith(")", StringComparison.Ordinal))
        {
            titulo = completo.Substring(0, sep);
            // The length drops the " (" and the closing ")": "Caja (abc)" has sep 4, so
            // Substring(6, 10 - 4 - 3) gives "abc", shown as "Abc".
            subtitulo = completo.Substring(sep + 2, completo.Length - sep - 3);
            if (subtitulo.Length > 0) subtitulo = char.ToUpper(subtitulo[0]) + subtitulo.Substring(1);
        }
        // The text width never drops below 10 pixels, even when the logo leaves little room.
        int ancho = Math.Max(10, area.Width - izquierda - EstiloModerno.S(12));
        int alto = area.Height - EstiloModerno.S(3);
        // Headers shorter than S(50) use the smaller title size.
        Font fuenteTitulo = EstiloModerno.F(area.Height < EstiloModerno.S(50) ? 11.25f : 12.75f, FontStyle.Bold);
        // An empty subtitle, as in "Caja ()", falls back to a single vertically full title.
        if (string.IsNullOrEmpty(subtitulo))
        {
            EstiloModerno.Texto(g, titulo, fuenteTitulo,
                new Rectangle(izquierda, 0, ancho, alto), Color.White);
            return;
        }
        // With a subtitle, the title takes the top half of the area above the gold strip and the
        // subtitle the rest.
        int mitad = alto / 2;
        EstiloModerno.Texto(g, titulo, fuenteTitulo,
            new Rectangle(izquierda, EstiloModerno.S(2), ancho, mitad), Color.White);
        EstiloModerno.Texto(g, subtitulo, EstiloModerno.F(8.25f, FontStyle.Regular),
            new Rectangle(izquierda, mitad, ancho, alto - mitad - EstiloModerno.S(2)), EstiloModerno.Lila);
    }
}

/// <summary>Consulta un ticket por su número (control) y muestra su detalle.</summary>
public class VerTicketForm : FormBase
{
    /// <summary>
    /// Passed on to the detail view and the picker dialog.
    /// </summary>
    private readonly Catalogo _cat;
    /// <summary>
    /// When set, Form_Shown fills the box and runs a lookup at once; with _fechaInicial it is the
    /// exact lookup.
    /// </summary>
    private readonly int? _controlInicial;
    private readonly DateTime? _fechaInicial;

    private IContainer components;
    private Panel pnlBusqueda;
    private Button btnAccion;
    private Label lblAyuda;
    private TextBox txtControl;
    private Label lblControl;
    private TicketDetalleView detalle;

    public VerTicketForm(Catalogo cat, int? control = null, DateTime? fecha = null)
    {
        InitializeComponent();
        _cat = cat;
        _controlInicial = control;
        _fechaInicial = fecha;
        Ui.SoloDigitos(txtControl);
        // Shows "-" until a ticket is loaded.
        detalle.Limpiar("-");
    }

    /// <summary>
    /// Runs after the form is visible, so any error dialogs from the lookup have an owner on
    /// screen.
    /// </summary>
    private async void Form_Shown(object sender, EventArgs e)
    {
        if (_controlInicial.HasValue)
        {
            txtControl.Text = _controlInicial.Value.ToString();
            if (_fechaInicial.HasValue) await MostrarExacto(_controlInicial.Value, _fechaInicial.Value.Date);
            else await Buscar();
        }
        else txtControl.Focus();
    }

    private async void btnAccion_Click(object sender, EventArgs e) => await Buscar();

    /// <summary>
    /// Muestra todos los tickets con ese número vendidos por el usuario, de cualquier día: el control
    /// se repite cada día.
    /// </summary>
    private async Task Buscar()
    {
        // A failed parse leaves 0, so empty input is rejected by the next line; MaxLength 9 keeps
        // any typed number below int.MaxValue.
        _ = int.TryParse(txtControl.Text, out int control);
        if (control <= 0) { txtControl.Focus(); return; }

        // The finally block re-enables the button, restores the cursor and selects the number for
        // the next entry on every exit path, including the early returns.
        btnAccion.Enabled = false;
        this.Cursor = Cursors.WaitCursor;
        try
        {
            ApiResult<List<TicketDto>> respuesta = await ApiClient.Actual.BuscarTicketsAsync(control);
            if (!respuesta.Ok) { Ui.ErrorApi(this, respuesta); return; }

            // A null list from a successful call is treated as no results.
            var tickets = respuesta.Data ?? new List<TicketDto>();
            if (tickets.Count == 0)
            {
                detalle.Limpiar("No encontrado");
                Ui.Aviso(this, "No se encontró un ticket N° " + control + " vendido por usted.", "No encontrado");
                return;
            }

            // The chosen ticket is shown; a null choice leaves the detail view as it was.
            var elegido = ElegirTicketDialog.Elegir(this, tickets, _cat,
                "Hay varios tickets N° " + control + " (de distintos días). Elija el que quiere ver:");
            if (elegido != null) detalle.Mostrar(elegido, _cat);
        }
        finally
        {
            btnAccion.Enabled = true;
            this.Cursor = Cursors.Default;
            txtControl.SelectAll();
            txtControl.Focus();
        }
    }

    /// <summary>Muestra un ticket ya identificado con su número y fecha exactos.</summary>
    private async Task MostrarExacto(int control, DateTime fecha)
    {
        btnAccion.Enabled = false;
        this.Cursor = Cursors.WaitCursor;
        try
        {
            ApiResult<TicketDto> respuesta = await ApiClient.Actual.ConsultarTicketAsync(control, fecha);
            if (respuesta.Ok) { detalle.Mostrar(respuesta.Data, _cat); return; }
            // A NOT_FOUND code is shown only in the detail view; any other failure gets the API
            // error dialog.
            if (respuesta.Code == ErrorCodes.NotFound) { detalle.Limpiar("No encontrado"); return; }
            Ui.ErrorApi(this, respuesta);
        }
        finally
        {
            btnAccion.Enabled = true;
            this.Cursor = Cursors.Default;
            txtControl.SelectAll();
            txtControl.Focus();
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null) components.Dispose();
        base.Dispose(disposing);
    }

    /// <summary>
    /// Enter triggers Buscar through AcceptButton, and detalle is added before pnlBusqueda so the
    /// Top-docked panel is laid out first and detalle fills the remaining space.
    /// </summary>
    private void InitializeComponent()
    {
        pnlBusqueda = new Panel();
        btnAccion = new Button();
        lblAyuda = new Label();
        txtControl = new TextBox();
        lblControl = new Label();
        detalle = new TicketDetalleView();
        pnlBusqueda.SuspendLayout();
        this.SuspendLayout();

        // pnlBusqueda
        pnlBusqueda.BackColor = Color.White;
        pnlBusqueda.Controls.Add(btnAccion);
        pnlBusqueda.Controls.Add(lblAyuda);
        pnlBusqueda.Controls.Add(txtControl);
        pnlBusqueda.Controls.Add(lblControl);
        pnlBusqueda.Dock = DockStyle.Top;
        pnlBusqueda.Name = "pnlBusqueda";
        pnlBusqueda.Size = new Size(560, 66);
        pnlBusqueda.TabIndex = 0;

        // lblControl
        lblControl.AutoSize = true;
        lblControl.Location = new Point(12, 8);
        lblControl.Name = "lblControl";
        lblControl.TabIndex = 0;
        lblControl.Text = "Ticket N°";

        // txtControl
        txtControl.Font = new Font("Arial", 14f, FontStyle.Bold);
        txtControl.Location = new Point(12, 26);
        txtControl.MaxLength = 9;
        txtControl.Name = "txtControl";
        txtControl.Size = new Size(130, 29);
        txtControl.TabIndex = 0;
        txtControl.TextAlign = HorizontalAlignment.Center;

        // lblAyuda
        lblAyuda.AutoSize = true;
        lblAyuda.ForeColor = Color.Gray;
        lblAyuda.Location = new Point(290, 34);
        lblAyuda.Name = "lblAyuda";
        lblAyuda.TabIndex = 2;
        lblAyuda.Text = "Se buscan sus tickets de cualquier día";

        // btnAccion
        btnAccion.Font = new Font("Arial", 10f, FontStyle.Bold);
        btnAccion.Location = new Point(156, 24);
        btnAccion.Name = "btnAccion";
        btnAccion.Size = new Size(120, 33);
        btnAccion.TabIndex = 1;
        btnAccion.Text = "Buscar";
        btnAccion.UseVisualStyleBackColor = true;
        btnAccion.Click += btnAccion_Click;

        // detalle
        detalle.Dock = DockStyle.Fill;
        detalle.Name = "detalle";
        detalle.TabIndex = 1;

        // VerTicketForm
        this.AcceptButton = btnAccion;
        this.AutoScaleDimensions = new SizeF(6f, 13f);
        this.AutoScaleMode = AutoScaleMode.Font;
        this.ClientSize = new Size(560, 460);
        this.Controls.Add(detalle);
        this.Controls.Add(pnlBusqueda);
        this.MinimumSize = new Size(560, 400);
        this.Name = "VerTicketForm";
        this.Text = "Ver ticket";
        this.Shown += Form_Shown;
        pnlBusqueda.ResumeLayout(false);
        pnlBusqueda.PerformLayout();
        this.ResumeLayout(false);
    }
}

/// <summary>Vista previa del ticket.</summary>
public class VistaPreviaForm : FormBase
{
    private IContainer components;
    private TextBox txtTexto;
    private Panel pnlBotones;
    private Button btnImprimir;
    private Button btnCancelar;

    public VistaPreviaForm() { InitializeComponent(); }

    /// <summary>Retorna true si se confirma la impresion.</summary>
    public static bool Confirmar(IWin32Window owner, string texto, string titulo)
    {
        using (VistaPreviaForm f = new VistaPreviaForm())
        {
            f.Text = titulo;
            // Markers are stripped for display, and every line ending becomes "\r\n" so the
            // multiline TextBox breaks lines; converting "\r\n" to "\n" first keeps existing pairs
            // from becoming "\r\r\n".
            string normalizado = (TicketBuilder.SinMarcas(texto) ?? string.Empty).Replace("\r\n", "\n").Replace("\n", "\r\n");
            f.txtTexto.Text = normalizado;
            // Puts the caret at the start with no text selected.
            f.txtTexto.Select(0, 0);
            // Only the Imprimir button returns OK; Cancelar, Escape or closing the window give
            // false.
            return f.ShowDialog(owner) == DialogResult.OK;
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null) components.Dispose();
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        txtTexto = new TextBox();
        pnlBotones = new Panel();
        btnImprimir = new Button();
        btnCancelar = new Button();
        pnlBotones.SuspendLayout();
        this.SuspendLayout();

        // txtTexto
        txtTexto.BackColor = Color.White;
        txtTexto.Dock = DockStyle.Fill;
        txtTexto.Font = new Font("Consolas", 10f);
        txtTexto.Location = new Point(0, 0);
        txtTexto.Multiline = true;
        txtTexto.Name = "txtTexto";
        txtTexto.ReadOnly = true;
        txtTexto.ScrollBars = ScrollBars.Vertical;
        txtTexto.Size = new Size(372, 348);
        txtTexto.TabIndex = 1;
        txtTexto.TabStop = false;

        // pnlBotones
        pnlBotones.Controls.Add(btnImprimir);
        pnlBotones.Controls.Add(btnCancelar);
        pnlBotones.Dock = DockStyle.Bottom;
        pnlBotones.Location = new Point(0, 348);
        pnlBotones.Name = "pnlBotones";
        pnlBotones.Size = new Size(372, 50);
        pnlBotones.TabIndex = 0;

        // btnImprimir
        btnImprimir.Anchor = AnchorStyles.Top | AnchorStyles.Right;
        btnImprimir.DialogResult = DialogResult.OK;
        btnImprimir.Location = new Point(224, 8);
        btnImprimir.Name = "btnImprimir";
        btnImprimir.Size = new Size(106, 32);
        btnImprimir.TabIndex = 0;
        btnImprimir.Text = "Imprimir";
        btnImprimir.UseVisualStyleBackColor = true;

        // btnCancelar
        btnCancelar.Anchor = AnchorStyles.Top | AnchorStyles.Right;
        btnCancelar.DialogResult = DialogResult.Cancel;
        btnCancelar.Location = new Point(112, 8);
        btnCancelar.Name = "btnCancelar";
        btnCancelar.Size = new Size(106, 32);
        btnCancelar.TabIndex = 1;
        btnCancelar.Text = "Cancelar";
        btnCancelar.UseVisualStyleBackColor = true;

        // VistaPreviaForm
        this.AcceptButton = btnImprimir;
        this.AutoScaleDimensions = new SizeF(6f, 13f);
        this.AutoScaleMode = AutoScaleMode.Font;
        this.CancelButton = btnCancelar;
        this.ClientSize = new Size(372, 398);
        this.Controls.Add(txtTexto);
        this.Controls.Add(pnlBotones);
        this.Name = "VistaPreviaForm";
        this.Text = "Vista previa";
        pnlBotones.ResumeLayout(false);
        this.ResumeLayout(false);
        this.PerformLayout();
    }
}
