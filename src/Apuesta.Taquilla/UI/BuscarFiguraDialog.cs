/*
 * Modal picker that lets the clerk find an animal by typing all or part of its name, and returns
 * the chosen number. The static Elegir builds the dialog, shows it and reads the choice; the
 * constructor lays out a header with the query box, an owner-drawn list, and a footer with the
 * count and buttons. Every change to the query reruns Filtrar through BusquedaFiguras, and
 * Lista_DrawItem paints each row. Key handlers send arrow and page keys from the text box to the
 * list, and letters from the list back to the text box, so the clerk can type and choose without
 * moving focus. Usar stores the number and closes the dialog.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Apuesta.Taquilla.Domain;

namespace Apuesta.Taquilla.UI
{
    // Búsqueda de animalitos por nombre: se escribe el nombre (o una parte) y se
    // devuelve el número del elegido.
    public sealed class BuscarFiguraDialog : FormBase
    {
        /// <summary>
        /// Row height, used both as the list's ItemHeight and to size a page for PageUp and
        /// PageDown.
        /// </summary>
        private const int AltoFila = 56;
        /// <summary>
        /// Side of the square thumbnail; the number and name columns are placed after it.
        /// </summary>
        private const int LadoImagen = 50;

        private readonly List<FiguraBuscable> _opciones;
        private readonly TextBox _txt;
        private readonly ListBox _lista;
        private readonly Label _lblCantidad;
        private readonly Button _btnUsar;
        /// <summary>
        /// Number of the chosen animal, set only by Usar and read by Elegir after the dialog closes
        /// with OK.
        /// </summary>
        private string _elegido;

        /// <summary>
        /// The fonts used on every row paint are created once and released in Dispose.
        /// </summary>
        private readonly Font _fuenteNumero = new Font("Arial", 16f, FontStyle.Bold);
        private readonly Font _fuenteNombre = new Font("Arial", 12f, FontStyle.Bold);
        private readonly Font _fuenteDetalle = new Font("Arial", 8.25f);

        private BuscarFiguraDialog(List<FiguraBuscable> opciones, string contexto)
        {
            _opciones = opciones;
            Text = "Buscar animalito por nombre";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            ClientSize = new Size(400, 540);
            Font = new Font("Arial", 9.75f);

            Panel cabecera = new Panel { Dock = DockStyle.Top, Height = 84 };
            Label pregunta = new Label
            {
                Text = "Escriba el nombre del animalito (o una parte):",
                Font = new Font("Arial", 9.75f, FontStyle.Bold),
                Location = new Point(10, 8), Size = new Size(380, 18)
            };
            Label aviso = new Label
            {
                Text = "Animalitos de " + contexto + ".",
                ForeColor = Color.DimGray, Location = new Point(10, 26), Size = new Size(380, 18)
            };
            _txt = new TextBox
            {
                Location = new Point(10, 46), Width = 380,
                Font = new Font("Arial", 14f, FontStyle.Bold)
            };
            cabecera.Controls.Add(pregunta);
            cabecera.Controls.Add(aviso);
            cabecera.Controls.Add(_txt);

            // Owner-drawn rows of fixed height. TabStop is off so focus stays in the text box, and
            // the key handlers below keep the keyboard working from there.
            _lista = new ListBox
            {
                Dock = DockStyle.Fill, DrawMode = DrawMode.OwnerDrawFixed, ItemHeight = AltoFila,
                IntegralHeight = false, BorderStyle = BorderStyle.FixedSingle, TabStop = false
            };
            _lista.DrawItem += Lista_DrawItem;
            _lista.DoubleClick += delegate { Usar(); };
            _lista.KeyPress += Lista_KeyPress;

            Panel pie = new Panel { Dock = DockStyle.Bottom, Height = 46 };
            _lblCantidad = new Label { Location = new Point(10, 8), Size = new Size(170, 30), TextAlign = ContentAlignment.MiddleLeft };
            _btnUsar = new Button { Text = "Usar número", Location = new Point(184, 8), Size = new Size(112, 30) };
            Button btnCancelar = new Button { Text = "Cancelar", Location = new Point(302, 8), Size = new Size(88, 30), DialogResult = DialogResult.Cancel };
            _btnUsar.Click += delegate { Usar(); };
            pie.Controls.Add(_lblCantidad);
            pie.Controls.Add(_btnUsar);
            pie.Controls.Add(btnCancelar);

            // The fill-docked list is added first. Windows Forms docks controls in reverse order,
            // so the header and footer take their edges and the list fills what remains.
            Controls.Add(_lista);
            Controls.Add(pie);
            Controls.Add(cabecera);
            AcceptButton = _btnUsar;
            CancelButton = btnCancelar;

            _txt.TextChanged += delegate { Filtrar(); };
            _txt.KeyDown += Txt_KeyDown;
            Shown += delegate { _txt.Focus(); };
            // This first call runs with empty text, so the list and count are filled before the
            // dialog is shown.
            Filtrar();
        }

        private void Filtrar()
        {
            // Each keystroke rebuilds the list from the full option set; BeginUpdate and EndUpdate
            // stop it from repainting once per added item.
            List<FiguraBuscable> res = BusquedaFiguras.Filtrar(_opciones, _txt.Text);
            _lista.BeginUpdate();
            _lista.Items.Clear();
            _lista.Items.AddRange(res.Cast<object>().ToArray());
            // Selecting the first row lets Enter, through the accept button, use the top match at
            // once.
            if (_lista.Items.Count > 0) _lista.SelectedIndex = 0;
            _lista.EndUpdate();
            // With no results the accept button is disabled, so Enter does nothing.
            _btnUsar.Enabled = res.Count > 0;
            _lblCantidad.ForeColor = res.Count == 0 ? Color.Red : SystemColors.ControlText;
            // The count reads as a total when the key taken from the text is empty, and otherwise
            // as matches. For example, 12 results with no text give "12 animalitos", and 1 result
            // with text gives "1 encontrado".
            _lblCantidad.Text = res.Count == 0
                ? "No hay ninguno con ese nombre"
                : BusquedaFiguras.Clave(_txt.Text).Length == 0
                    ? res.Count + " animalitos"
                    : res.Count == 1 ? "1 encontrado" : res.Count + " encontrados";
        }

        // Las teclas de navegación (flechas y AvPág/RePág) mueven la lista para poder
        // elegir por teclado sin soltar el campo de texto.
        private void Txt_KeyDown(object sender, KeyEventArgs e)
        {
            int total = _lista.Items.Count;
            // With an empty list these keys fall through to the text box unchanged.
            if (total == 0) return;
            // A page is the number of whole rows visible, at least 1; a list 400 pixels high gives
            // 400 / 56 = 7.
            int pagina = Math.Max(1, _lista.ClientSize.Height / AltoFila);
            int salto;
            switch (e.KeyCode)
            {
                case Keys.Down: salto = 1; break;
                case Keys.Up: salto = -1; break;
                case Keys.Next: salto = pagina; break;
                case Keys.Prior: salto = -pagina; break;
                default: return;
            }
            // The new index is clamped to the list. At index 2, PageUp with a page of 7 gives
            // max(0, -5) = 0, and Down on the last row stays there.
            _lista.SelectedIndex = Math.Max(0, Math.Min(total - 1, _lista.SelectedIndex + salto));
            // Suppressing the key stops the text box from also moving its caret.
            e.Handled = e.SuppressKeyPress = true;
        }

        // Una letra estando en la lista se envía al campo de texto, para no obligar a
        // pasar de vuelta al recuadro cada vez que se quiere afinar la búsqueda.
        private void Lista_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Enter and Escape (27) are left unhandled, so they are never typed into the query.
            if (e.KeyChar == '\r' || e.KeyChar == 27) return;
            e.Handled = true;
            // Backspace trims one character and other control characters are dropped. Changing the
            // text reruns Filtrar, which moves the selection back to the first match.
            if (e.KeyChar == '\b')
            {
                if (_txt.TextLength > 0) _txt.Text = _txt.Text.Substring(0, _txt.TextLength - 1);
            }
            else if (!char.IsControl(e.KeyChar))
            {
                _txt.Text += e.KeyChar;
            }
            _txt.Focus();
            // The caret goes to the end, so further typing adds to the query.
            _txt.SelectionStart = _txt.TextLength;
        }

        // Número grande, miniatura y nombre, con una línea de detalle si hay comodín o alias.
        private void Lista_DrawItem(object sender, DrawItemEventArgs e)
        {
            // Paint requests can come with index -1, as when the list is empty, or with an index
            // beyond the items after the list changes.
            if (e.Index < 0 || e.Index >= _lista.Items.Count) return;
            FiguraBuscable f = (FiguraBuscable)_lista.Items[e.Index];
            bool seleccionado = (e.State & DrawItemState.Selected) != 0;
            // Selected rows use the system highlight colours; the others alternate white and light
            // grey by index.
            Color fondo = seleccionado ? SystemColors.Highlight
                : e.Index % 2 == 0 ? Color.White : Color.FromArgb(245, 245, 245);
            Color color = seleccionado ? SystemColors.HighlightText : Color.Black;
            Color colorApagado = seleccionado ? SystemColors.HighlightText : Color.DimGray;
            Rectangle r = e.Bounds;
            using (SolidBrush br = new SolidBrush(fondo)) e.Graphics.FillRectangle(br, r);

            // The thumbnail key joins the kind, the image type's Slug when there is one, and the
            // number, and goes with the image for that kind; a null result leaves the slot blank.
            Image img = f.EsComodin
                ? ImageStore.Miniatura("comodin." + f.Numero, ImageStore.Comodin(f.Numero), LadoImagen)
                : ImageStore.Miniatura("fig." + (f.TipoImagen == null ? f.Numero : f.TipoImagen.Slug + "-" + f.Numero),
                    ImageStore.Figura(f.Numero, f.TipoImagen), LadoImagen);
            if (img != null)
            {
                e.Graphics.DrawImage(img, r.X + 4, r.Y + (r.Height - LadoImagen) / 2, LadoImagen, LadoImagen);
            }

            // For a row at X 0, the thumbnail spans 4 to 54, the number sits in a 48-pixel box
            // from 58 to 106, and the name starts at 114 and ends 4 pixels short of the right
            // edge, never narrower than 10.
            Rectangle nr = new Rectangle(r.X + LadoImagen + 8, r.Y, 48, r.Height);
            TextRenderer.DrawText(e.Graphics, f.Numero, _fuenteNumero, nr, color,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);

            int xn = nr.Right + 8;
            int ancho = Math.Max(10, r.Right - xn - 4);
            List<string> detalle = new List<string>();
            if (f.EsComodin) detalle.Add("Comodín");
            if (f.Alias.Count > 0) detalle.Add("También: " + string.Join(", ", f.Alias));

            if (detalle.Count == 0)
            {
                TextRenderer.DrawText(e.Graphics, f.Nombre, _fuenteNombre, new Rectangle(xn, r.Y, ancho, r.Height),
                    color, TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);
            }
            else
            {
                // With a detail line the row is split at half its height. For a 56-pixel row the
                // name is bottom-aligned in Y+4 to Y+28, and the detail fills Y+31 to Y+53.
                int yn = r.Y + r.Height / 2;
                TextRenderer.DrawText(e.Graphics, f.Nombre, _fuenteNombre, new Rectangle(xn, r.Y + 4, ancho, yn - r.Y - 4),
                    color, TextFormatFlags.Bottom | TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine | TextFormatFlags.NoPadding);
                TextRenderer.DrawText(e.Graphics, string.Join(" · ", detalle), _fuenteDetalle, new Rectangle(xn, yn + 3, ancho, r.Bottom - yn - 6),
                    colorApagado, TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine | TextFormatFlags.NoPadding);
            }
            e.DrawFocusRectangle();
        }

        private void Usar()
        {
            // With no selected row nothing is chosen and the dialog stays open; setting
            // DialogResult closes the modal dialog.
            FiguraBuscable f = _lista.SelectedItem as FiguraBuscable;
            if (f == null) return;
            _elegido = f.Numero;
            DialogResult = DialogResult.OK;
        }

        protected override void Dispose(bool disposing)
        {
            // Only the three row fonts are released here.
            if (disposing)
            {
                _fuenteNumero.Dispose();
                _fuenteNombre.Dispose();
                _fuenteDetalle.Dispose();
            }
            base.Dispose(disposing);
        }

        // Devuelve el número (2 dígitos) o null si canceló.
        public static string Elegir(IWin32Window owner, List<FiguraBuscable> opciones, string contexto)
        {
            // A null or empty option list returns null without showing anything, so callers get
            // the same result as a cancel.
            if (opciones == null || opciones.Count == 0) return null;
            using (BuscarFiguraDialog d = new BuscarFiguraDialog(opciones, contexto))
            {
                // _elegido is read before the using block disposes the dialog.
                return d.ShowDialog(owner) == DialogResult.OK ? d._elegido : null;
            }
        }
    }
}
