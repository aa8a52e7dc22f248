/*
 * Custom-paints the betting counter's shared controls so that menus, cards, input fields and three
 * kinds of button share one look. All sizes, fonts, colours and shapes come from EstiloModerno
 * helpers. MenuModerno and ColoresMenuModerno restyle a ContextMenuStrip through the ToolStrip
 * renderer hooks. Tarjeta and Campo are double-buffered panels; Campo hosts a real TextBox whose
 * Enter and Leave events switch its highlighted frame. The three button controls never take focus.
 * Each keeps a private hover flag set by MouseEnter and MouseLeave and repaints itself on every
 * state change, and the hover look only shows while the control is enabled.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Apuesta.Taquilla.UI
{
    // ==================================================================
    // MenuModerno -- ToolStrip con el aspecto de formulario, en blanco y
    // morado, con la misma piel que los demas widgets (Campo, Tarjeta).
    // ==================================================================
    internal sealed class MenuModerno : ToolStripProfessionalRenderer
    {
        /// <summary>
        /// Passing the colour table to the base class makes any painting the base renderer still
        /// does use the same whites and purples as the overrides below.
        /// </summary>
        public MenuModerno() : base(new ColoresMenuModerno())
        {
            // Square corners match the plain one-pixel rectangle that OnRenderToolStripBorder
            // draws around the strip.
            RoundedEdges = false;
        }

        // Aplica el estilo y deja cada entrada del menu preparada para
        // recibir su icono dibujado en codigo (colores de la identidad).
        public static void Aplicar(ContextMenuStrip menu)
        {
            // Only the items already in menu.Items at this call get the padding, colour and
            // scaling set below; items added later, and sub-items of dropdowns, keep their
            // defaults.
            menu.Renderer = new MenuModerno();
            menu.Font = EstiloModerno.F(10f);
            menu.ShowImageMargin = true;
            menu.ShowCheckMargin = false;
            menu.Padding = new Padding(EstiloModerno.S(4), EstiloModerno.S(6),
                EstiloModerno.S(4), EstiloModerno.S(6));
            // The 18-unit image size is the same side Icono uses for its bitmaps, and ImageScaling
            // None keeps those icons at their drawn size instead of stretching them.
            menu.ImageScalingSize = new Size(EstiloModerno.S(18), EstiloModerno.S(18));
            foreach (ToolStripItem item in menu.Items)
            {
                // Separators are skipped so that their height and look stay under
                // OnRenderSeparator's control.
                if (item is ToolStripSeparator)
                {
                    continue;
                }
                item.Padding = new Padding(EstiloModerno.S(2), EstiloModerno.S(5),
                    EstiloModerno.S(10), EstiloModerno.S(5));
                item.ForeColor = EstiloModerno.ColorTexto;
                item.ImageScaling = ToolStripItemImageScaling.None;
            }
        }

        // Icono en color de la identidad, cuadrado, listo para Image.
        public static Image Icono(string nombre)
        {
            int lado = EstiloModerno.S(18);
            // The returned bitmap belongs to the caller; nothing here keeps a reference to it.
            Bitmap bmp = new Bitmap(lado, lado);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                // Insetting by one pixel on each side leaves room for the 2-pixel stroke so the
                // icon's edges are not cut off by the bitmap border.
                EstiloModerno.Icono(g, nombre, new RectangleF(1, 1, lado - 2, lado - 2),
                    EstiloModerno.MoradoClaro, 2f);
            }
            return bmp;
        }

        protected override void OnRenderToolStripBackground(ToolStripRenderEventArgs e)
        {
            e.Graphics.Clear(Color.White);
        }

        protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
        {
            // The rectangle is one pixel smaller than the strip because DrawRectangle with a
            // one-pixel pen covers Width+1 by Height+1 pixels.
            Rectangle r = new Rectangle(0, 0, e.ToolStrip.Width - 1,
                e.ToolStrip.Height - 1);
            using (Pen borde = new Pen(EstiloModerno.Borde))
            {
                e.Graphics.DrawRectangle(borde, r);
            }
        }

        // Los iconos no tienen franja aparte: el fondo queda blanco entero.
        protected override void OnRenderImageMargin(ToolStripRenderEventArgs e)
        {
        }

        protected override void OnRenderMenuItemBackground(ToolStripItemRenderEventArgs e)
        {
            // Unselected and disabled items get no painting here, so the white cleared by
            // OnRenderToolStripBackground shows through.
            if (!e.Item.Selected || !e.Item.Enabled)
            {
                return;
            }
            EstiloModerno.Suave(e.Graphics);
            // The highlight is inset by S(4) on each side and one pixel top and bottom, so it
            // appears as a rounded pill inside the menu instead of running edge to edge.
            RectangleF r = new RectangleF(EstiloModerno.S(4), 1, e.Item.Width - EstiloModerno.S(8),
                e.Item.Height - 2);
            EstiloModerno.Rellenar(e.Graphics, r, EstiloModerno.S(7), EstiloModerno.MoradoSuave, null);
        }

        protected override void OnRenderItemText(ToolStripItemTextRenderEventArgs e)
        {
            // Los accesos (Ctrl+Alt+L...) se atenuan: son una ayuda, no
            // el titulo de la opcion.
            bool atajo = e.TextFormat.HasFlag(TextFormatFlags.Right)
                || (e.Item is ToolStripMenuItem && e.Text == ((ToolStripMenuItem)e.Item).ShortcutKeyDisplayString);
            // Disabled wins over everything, so a disabled item's shortcut is drawn in the same
            // faded colour as its title.
            if (!e.Item.Enabled)
            {
                e.TextColor = Color.FromArgb(185, 178, 205);
            }
            else if (atajo)
            {
                e.TextColor = EstiloModerno.Gris;
            }
            else
            {
                e.TextColor = e.Item.Selected ? EstiloModerno.Morado : EstiloModerno.ColorTexto;
            }
            // Only the colour is changed; the base renderer still measures and draws the text.
            base.OnRenderItemText(e);
        }

        // Interruptor del menu del icono de la bandeja: disco morado con
        // la marca, como los demas interruptores de la maquetacion.
        protected override void OnRenderItemCheck(ToolStripItemImageRenderEventArgs e)
        {
            // The base method is not called, so the default check box never appears; only this
            // disc and mark are drawn.
            EstiloModerno.Suave(e.Graphics);
            Rectangle r = e.ImageRectangle;
            int d = EstiloModerno.S(18);
            // Centres a d-by-d disc in the image rectangle. For example, a 24-wide rectangle at X
            // 2 with d 18 puts the disc at 2 + 3 = 5.
            RectangleF disco = new RectangleF(r.X + (r.Width - d) / 2f, r.Y + (r.Height - d) / 2f, d, d);
            EstiloModerno.Rellenar(e.Graphics, disco, EstiloModerno.S(5), EstiloModerno.Morado, null);
            // The tick is inset 2 pixels inside the disc and drawn with a 3-pixel stroke so it
            // stays inside the disc's rounded edge.
            EstiloModerno.Icono(e.Graphics, "check", RectangleF.Inflate(disco, -2, -2),
                Color.White, 3f);
        }

        protected override void OnRenderSeparator(ToolStripSeparatorRenderEventArgs e)
        {
            // Replaces the default two-tone separator with a single line at half the item height,
            // kept S(10) away from both ends.
            int y = e.Item.Height / 2;
            using (Pen pen = new Pen(EstiloModerno.Borde))
            {
                e.Graphics.DrawLine(pen,
                    EstiloModerno.S(10), y,
                    e.Item.Width - EstiloModerno.S(10), y);
            }
        }

        protected override void OnRenderArrow(ToolStripArrowRenderEventArgs e)
        {
            // Only the colour of submenu arrows is changed; the base renderer still draws their
            // shape.
            e.ArrowColor = EstiloModerno.Gris;
            base.OnRenderArrow(e);
        }
    }

    // Colores del menu: blancos con contorno morado suave, exactamente
    // la misma piel que las tarjetas y el campo de busqueda.
    internal sealed class ColoresMenuModerno : ProfessionalColorTable
    {
        /// <summary>
        /// White image-margin gradient stops keep any base painting of the icon column invisible
        /// against the white menu body.
        /// </summary>
        public override Color ToolStripDropDownBackground => Color.White;
        public override Color ImageMarginGradientBegin => Color.White;
        public override Color ImageMarginGradientMiddle => Color.White;
        public override Color ImageMarginGradientEnd => Color.White;
        public override Color MenuBorder => EstiloModerno.Borde;
        public override Color MenuItemBorder => EstiloModerno.MoradoSuave;
        public override Color MenuItemSelected => EstiloModerno.MoradoSuave;
        public override Color SeparatorDark => EstiloModerno.Borde;
        public override Color SeparatorLight => Color.White;
    }

    // ==================================================================
    // Tarjeta -- superficie blanca con radio y borde, con titulo e
    // insignia opcionales.
    // ==================================================================
    internal class Tarjeta : Panel
    {
        /// <summary>
        /// Both are read only in OnPaint, and setting them does not repaint the card by itself; the
        /// badge is drawn only when Titulo is also set.
        /// </summary>
        public string Titulo { get; set; }
        public string Insignia { get; set; }

        public Tarjeta()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw
                | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            // BackColor only covers the corners outside the rounded surface, since OnPaint fills
            // the rest.
            BackColor = EstiloModerno.Fondo;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            EstiloModerno.Suave(g);
            // Half-pixel offsets put the anti-aliased border on pixel centres so it comes out
            // sharp, and shrinking by 1.5 keeps the right and bottom edges inside the control.
            RectangleF r = new RectangleF(0.5f, 0.5f, Width - 1.5f, Height - 1.5f);
            EstiloModerno.Rellenar(g, r, EstiloModerno.S(14), EstiloModerno.Superficie,
                EstiloModerno.Borde);

            if (!string.IsNullOrEmpty(Titulo))
            {
                int pad = EstiloModerno.S(16);
                int y = EstiloModerno.S(10);
                int alto = EstiloModerno.S(28);
                Font fuente = EstiloModerno.F(11.25f, FontStyle.Bold);
                EstiloModerno.Texto(g, Titulo, fuente,
                    new Rectangle(pad, y, Width - pad * 2, alto), EstiloModerno.ColorTexto, TextFormatFlags.Default);
                if (!string.IsNullOrEmpty(Insignia))
                {
                    Font mini = EstiloModerno.F(8.25f, FontStyle.Bold);
                    // The badge is its text width plus S(16) of side padding and is right-aligned
                    // to the same pad as the title. For example, with Width 300, pad 16 and ancho
                    // 60, it starts at x 224.
                    int ancho = EstiloModerno.Ancho(Insignia, mini) + EstiloModerno.S(16);
                    Rectangle pastilla = new Rectangle(Width - pad - ancho, y + EstiloModerno.S(5), ancho,
                        EstiloModerno.S(19));
                    // A radius of half the height turns the badge into a full pill.
                    EstiloModerno.Rellenar(g, pastilla, pastilla.Height / 2f, EstiloModerno.MoradoSuave,
                        null);
                    EstiloModerno.Texto(g, Insignia, mini, pastilla, EstiloModerno.Morado,
                        TextFormatFlags.HorizontalCenter);
                }
            }
            // Called last so Paint event handlers draw over the card surface.
            base.OnPaint(e);
        }
    }

    // Campo -- marco blanco con acento morado al recibir foco, sobre aire
    // suave, y un TextBox real alojado dentro y acomodado con
    // `Left`/`Width`/`Top`. El marco se redibuja al enfocar y al
    // desenfocar.
    internal class Campo : Panel
    {
        /// <summary>
        /// Stays null until Alojar is called; Acomodar does nothing until then.
        /// </summary>
        public TextBox Caja { get; private set; }
        /// <summary>
        /// True while the hosted box has focus; OnPaint uses it for the fill colour and the stroke
        /// colour and thickness.
        /// </summary>
        public bool Resaltado { get; private set; }
        // Aire a la derecha reservado para un boton propio que se pinte
        // encima (p.ej. el del omnibox buscador).
        public int ReservaDerecha { get; set; }
        // Icono de la izquierda (p.ej. la lupa del campo de busqueda).
        public string Icono { get; set; }

        public Campo()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw
                | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            BackColor = Color.White;
            Cursor = Cursors.IBeam;
        }

        /// <summary>
        /// Reparents the given TextBox into this frame, strips its own border and wires focus
        /// events. Its BackColor is kept equal to the frame fill that OnPaint draws (white when
        /// focused, FondoCampo otherwise), so the box blends into the frame.
        /// </summary>
        public void Alojar(TextBox t)
        {
            Caja = t;
            if (t.Parent != null) t.Parent.Controls.Remove(t);
            t.BorderStyle = BorderStyle.None;
            t.BackColor = EstiloModerno.FondoCampo;
            t.ForeColor = EstiloModerno.ColorTexto;
            Controls.Add(t);
            t.Enter += (o, a) =>
            {
                Resaltado = true;
                t.BackColor = Color.White;
                Invalidate();
            };
            t.Leave += (o, a) =>
            {
                Resaltado = false;
                t.BackColor = EstiloModerno.FondoCampo;
                Invalidate();
            };
            // A click on the frame outside the box moves focus into it, which raises Enter and
            // turns the highlight on.
            Click += (o, a) => t.Focus();
            Acomodar();
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            Acomodar();
        }

        /// <summary>
        /// Setting Icono or ReservaDerecha does not relayout by itself; only Alojar, a resize or a
        /// direct call here moves the box.
        /// </summary>
        public void Acomodar()
        {
            if (Caja == null) return;
            // The box starts after the icon column when there is an icon, or after a small margin
            // when there is none.
            int desde = EstiloModerno.S(string.IsNullOrEmpty(Icono) ? 12 : 34);
            Caja.Left = desde;
            // For example, with desde at 12, a right gap of 10, Width 200 and ReservaDerecha 30,
            // the box is 148 wide; at Width 40 the formula gives -12 and the floor of 10 applies.
            Caja.Width = Math.Max(10, Width - desde - EstiloModerno.S(10) - ReservaDerecha);
            // Centrado vertical dentro del marco.
            Caja.Top = Math.Max(0, (Height - Caja.Height) / 2);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            EstiloModerno.Suave(g);
            // Fondo de aire entre la tarjeta y el campo: un marco blanco
            // pelado sobre superficie blanca desaparecia.
            g.Clear(EstiloModerno.Superficie);
            // The focused frame uses a thicker, lighter purple stroke. The rectangle is inset by
            // half the stroke plus half a pixel so the wider line stays inside the control: at 2
            // it is inset 1.5 and is Width - 3.5 wide.
            float grosor = Resaltado ? 2f : 1.2f;
            RectangleF r = new RectangleF(grosor / 2 + 0.5f, grosor / 2 + 0.5f, Width - grosor - 1.5f,
                Height - grosor - 1.5f);
            EstiloModerno.Rellenar(g, r, EstiloModerno.S(10), Resaltado ? Color.White : EstiloModerno.FondoCampo,
                Resaltado ? EstiloModerno.MoradoClaro : EstiloModerno.Borde, grosor);
            if (!string.IsNullOrEmpty(Icono))
            {
                int lado = EstiloModerno.S(16);
                // The icon is drawn centred vertically at x S(11), inside the S(34) start that
                // Acomodar keeps free for it.
                EstiloModerno.Icono(g, Icono,
                    new RectangleF(EstiloModerno.S(11), (Height - lado) / 2f, lado, lado),
                    EstiloModerno.Gris, 1.8f);
            }
            base.OnPaint(e);
        }
    }

    // ==================================================================
    // BotonModerno -- control propio (no Button) para que el degradado y
    // las esquinas redondeadas funcionen sin pelearse con la ControlStyle
    // nativa. Presentaciones: principal (oro) y secundario/suave (blanco
    // o apenas tintado, con contorno lila).
    // ==================================================================
    internal class BotonModerno : Control
    {
        public EstiloBoton Estilo { get; set; }
        /// <summary>
        /// When set, an icon is drawn before the text, sized from the font height.
        /// </summary>
        public string Icono { get; set; }
        // Tecla (o teclas) de acceso mostrada en una pastilla al lado del
        // texto -- la tecla real debe enrutarse por separado en el
        // formulario; el control no captura teclado.
        public string Tecla { get; set; }
        /// <summary>
        /// True between MouseEnter and MouseLeave; paint ignores it while the control is disabled.
        /// </summary>
        private bool _sobre;
        // El mockup de Opciones usa botones un pelin mas pequenos; el
        // resto conserva el tamaño original. Propiedad (no constante
        // ajena al control) para no "colorear" a todos los botones.
        public float TamanoLetra { get; set; } = 11.25f;
        public Color ColorFondo { get; set; } = Color.White;

        public BotonModerno()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw
                | ControlStyles.SupportsTransparentBackColor
                | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            // Not selectable and out of the tab order, so clicking the button never takes focus
            // from the field being typed in.
            SetStyle(ControlStyles.Selectable, false);
            TabStop = false;
            Cursor = Cursors.Hand;
            BackColor = Color.White;
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            Invalidate();
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);
            Invalidate();
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            _sobre = true;
            Invalidate();
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            _sobre = false;
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            EstiloModerno.Suave(g);
            // Contenedor transparente (p.ej. dentro de una barra en
            // degradado): sin esto el control quedaria recortado a un
            // rectangulo blanco del color del formulario.
            g.Clear(EstiloModerno.Superficie);
            // Same half-pixel inset as Tarjeta, so the rounded outline drawn on the path stays
            // sharp and inside the bounds.
            RectangleF r = new RectangleF(0.5f, 0.5f, Width - 1.5f, Height - 1.5f);
            float radio = EstiloModerno.S(10);
            using (GraphicsPath p = EstiloModerno.Redondeado(r, radio))
            {
                if (Estilo == EstiloBoton.Principal)
                {
                    // Principal uses a vertical gold gradient: lighter on hover, the theme golds
                    // at rest, and a muted pair when disabled, which overrides both.
                    Color c1 = _sobre && Enabled ? Color.FromArgb(247, 196, 74) : EstiloModerno.Oro;
                    Color c2 = _sobre && Enabled ? Color.FromArgb(226, 160, 38) : EstiloModerno.OroOscuro;
                    if (!Enabled)
                    {
                        c1 = Color.FromArgb(236, 226, 200);
                        c2 = Color.FromArgb(222, 210, 180);
                    }
                    using (LinearGradientBrush pincel = new LinearGradientBrush(new RectangleF(0, 0, Width, Height + 1), c1, c2, LinearGradientMode.Vertical))
                    {
                        g.FillPath(pincel, p);
                    }
                }
                else
                {
                    // Secundario/Suave: cara blanca (o apenas tintada)
                    // con contorno lila, aunque pase lo que pase siempre
                    // queda visible contra el aire del formulario. Suave
                    // lleva un tinte lila apenas perceptible.
                    Color cara = Estilo == EstiloBoton.Suave ? Color.FromArgb(247, 244, 253) : Color.White;
                    if (_sobre && Enabled)
                    {
                        cara = EstiloModerno.MoradoSuave;
                    }
                    using (SolidBrush pincel = new SolidBrush(cara))
                    {
                        g.FillPath(pincel, p);
                    }
                    using (Pen pen = new Pen(_sobre && Enabled ? EstiloModerno.MoradoClaro : EstiloModerno.Borde, 1.2f))
                    {
                        g.DrawPath(pen, p);
                    }
                }
            }

            // Text, icon and key badge all share this colour, chosen by style and enabled state.
            Color letrasColor = Estilo == EstiloBoton.Principal
                ? (Enabled ? EstiloModerno.TextoOro : Color.FromArgb(150, 138, 110))
                : (Enabled ? EstiloModerno.Morado : Color.FromArgb(185, 178, 205));

            Font fuente = EstiloModerno.F(TamanoLetra, FontStyle.Bold);
            Font miniFuente = EstiloModerno.F(7.5f, FontStyle.Bold);
            // The icon is a square about 95% of the font's line height, and it is zero when no
            // Icono is set, which removes its gap from the total too.
            int anchoIcono = string.IsNullOrEmpty(Icono) ? 0 : (int)(fuente.GetHeight(g) * 0.95f);
            int holgura = EstiloModerno.S(7);
            int anchoTexto = EstiloModerno.Ancho(Text, fuente);
            int anchoTecla = string.IsNullOrEmpty(Tecla) ? 0 : EstiloModerno.Ancho(Tecla, miniFuente) + EstiloModerno.S(10);
            // Content width is the icon plus gap, the text, and the gap plus badge, counting only
            // the parts that are present. It is measured first so the whole group can be centred.
            int total = (anchoIcono > 0 ? anchoIcono + holgura : 0) + anchoTexto + (anchoTecla > 0 ? holgura + anchoTecla : 0);
            // The usable width leaves a margin of S(8) on each side.
            int util = Width - EstiloModerno.S(16);
            // En botones estrechos con tecla, la pastilla sobraria: se
            // omite antes que apretar el texto ("IMPRIMIR TICKET" y
            // "Ctrl+PrtSc" no caben juntos en el alto de 42px).
            if (total > util && anchoTecla > 0)
            {
                // For example, with util 104 and total 150 including a 40-wide badge and a 7 gap,
                // dropping the badge leaves total 103, which fits.
                total -= holgura + anchoTecla;
                anchoTecla = 0;
            }
            // Centres the group but never starts closer than S(8) to the left edge. For example,
            // with Width 200 and total 100, x is 50.
            int x = Math.Max(EstiloModerno.S(8), (Width - total) / 2);

            if (anchoIcono > 0)
            {
                EstiloModerno.Icono(g, Icono,
                    new RectangleF(x, (Height - anchoIcono) / 2f, anchoIcono, anchoIcono),
                    letrasColor, 2.2f);
                x += anchoIcono + holgura;
            }
            // Room for the text is what remains after x, the right margin and any badge, with a
            // floor of 10.
            int anchoSitio = Math.Max(10, Width - x - EstiloModerno.S(8) - (anchoTecla > 0 ? holgura + anchoTecla : 0));
            // The text rectangle is the measured width plus 2, capped at the room available, so
            // long text is clipped before it reaches the badge.
            EstiloModerno.Texto(g, Text, fuente,
                new Rectangle(x, 0, Math.Min(anchoTexto + 2, anchoSitio), Height),
                letrasColor, TextFormatFlags.Default);
            // The cursor advances by the width actually given to the text, so the badge follows it
            // even when the text was clipped.
            x += Math.Min(anchoTexto, anchoSitio);

            if (anchoTecla > 0)
            {
                x += holgura;
                int alto = EstiloModerno.S(18);
                Rectangle pastilla = new Rectangle(x, (Height - alto) / 2, anchoTecla, alto);
                // On the gold face the badge is translucent white; on the light faces it is a pale
                // solid tint.
                EstiloModerno.Rellenar(g, pastilla, EstiloModerno.S(4),
                    Estilo == EstiloBoton.Principal ? Color.FromArgb(110, 255, 255, 255) : Color.FromArgb(239, 236, 246), null);
                EstiloModerno.Texto(g, Tecla, miniFuente, pastilla, letrasColor, TextFormatFlags.HorizontalCenter);
            }
        }
    }

    // ==================================================================
    // BotonLateral -- botonera vertical del lateral morado.
    // Al pasar el raton se ilumina, no se hunde. El activo se queda fijo.
    // ==================================================================
    internal class BotonLateral : Control
    {
        public string Icono { get; set; }
        /// <summary>
        /// Activo and Destacado are read only in OnPaint, and setting them does not repaint the
        /// button by itself.
        /// </summary>
        public bool Activo { get; set; }
        public bool Destacado { get; set; }
        private bool _sobre;

        public BotonLateral()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw
                | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            // Never takes focus, so clicks do not move the keyboard away from the current form
            // field.
            SetStyle(ControlStyles.Selectable, false);
            TabStop = false;
            Cursor = Cursors.Hand;
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            _sobre = true;
            Invalidate();
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            _sobre = false;
            Invalidate();
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);
            Invalidate();
        }

        // Recorta el fondo de la ventana bajo este boton; si no, el
        // transparente pintaria el color del formulario y cada boton se
        // verian como un rectangulo blanco aparte sobre el lateral morado.
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            if (Parent == null)
            {
                base.OnPaintBackground(e);
                return;
            }
            // The transform is shifted by the button's position so the parent paints its
            // background and its own Paint output at their real coordinates. The clip rectangle is
            // the button's bounds in parent space. Save and Restore keep the shift out of OnPaint.
            GraphicsState previo = e.Graphics.Save();
            e.Graphics.TranslateTransform(-Left, -Top);
            InvokePaintBackground(Parent, new PaintEventArgs(e.Graphics, new Rectangle(Location, Size)));
            InvokePaint(Parent, new PaintEventArgs(e.Graphics, new Rectangle(Location, Size)));
            e.Graphics.Restore(previo);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            EstiloModerno.Suave(g);
            // Active buttons get a slightly stronger white wash with a faint outline; hover alone
            // gets a lighter wash with no outline.
            if (Activo || (_sobre && Enabled))
            {
                RectangleF r = new RectangleF(0.5f, 0.5f, Width - 1.5f, Height - 1.5f);
                EstiloModerno.Rellenar(g, r, EstiloModerno.S(12),
                    Color.FromArgb(Activo ? 38 : 22, 255, 255, 255),
                    Activo ? Color.FromArgb(48, 255, 255, 255) : (Color?)null);
            }
            // Colour precedence is Destacado gold, then Activo white, then lilac; disabled keeps
            // that hue at alpha 120.
            Color color = Destacado ? EstiloModerno.Oro
                : (Activo ? Color.White : EstiloModerno.Lila);
            if (!Enabled)
            {
                color = Color.FromArgb(120, color);
            }
            // The layout is fixed from the top: the icon at S(8) and a text band from S(33) that
            // is S(18) tall, so the button needs to be about S(51) tall to show both.
            int lado = EstiloModerno.S(22);
            EstiloModerno.Icono(g, Icono,
                new RectangleF((Width - lado) / 2f, EstiloModerno.S(8), lado, lado), color, 1.9f);
            EstiloModerno.Texto(g, Text, EstiloModerno.F(7.5f, FontStyle.Bold),
                new Rectangle(0, EstiloModerno.S(33), Width, EstiloModerno.S(18)), color, TextFormatFlags.HorizontalCenter);
        }
    }

    // ==================================================================
    // BotonBarra -- botón de acción de la cabecera moderna: icono + texto
    // blancos con un toque sutil. `Destacado` lo pinta oro (el cobro), y
    // `Redondo` el de las utilidades, sobre un disco translúcido.
    // ==================================================================
    internal class BotonBarra : Control
    {
        public string Icono { get; set; }
        public bool Destacado { get; set; }
        /// <summary>
        /// Adds a small down-pointing chevron after the text and S(14) to AnchoPreferido.
        /// </summary>
        public bool Desplegable { get; set; }
        // Muestra solo el icono aunque haya texto: cuando la barra no
        // cabe entera.
        public bool SoloIcono { get; set; }
        /// <summary>
        /// Overrides Destacado and SoloIcono: the button always draws a translucent disc with a
        /// white icon and no text.
        /// </summary>
        public bool Redondo { get; set; }
        private bool _sobre;

        public BotonBarra()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw
                | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            SetStyle(ControlStyles.Selectable, false);
            TabStop = false;
            Cursor = Cursors.Hand;
        }

        private static Font Letra => EstiloModerno.F(9.75f, FontStyle.Bold);

        /// <summary>
        /// The width mirrors OnPaint's layout: S(12) left pad, an S(18) icon, an S(7) gap, the
        /// text, S(14) for the chevron and S(13) right pad. The parameter lets a caller ask for the
        /// icon-only width before setting SoloIcono. Round, icon-only and textless buttons are a
        /// fixed S(40).
        /// </summary>
        public int AnchoPreferido(bool soloIcono)
        {
            if (Redondo || soloIcono || string.IsNullOrEmpty(Text))
            {
                return EstiloModerno.S(40);
            }
            return EstiloModerno.S(12) + EstiloModerno.S(18) + EstiloModerno.S(7) + EstiloModerno.Ancho(Text, Letra)
                + (Desplegable ? EstiloModerno.S(14) : 0) + EstiloModerno.S(13);
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            _sobre = true;
            Invalidate();
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            _sobre = false;
            Invalidate();
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);
            Invalidate();
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            Invalidate();
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            if (Parent == null)
            {
                base.OnPaintBackground(e);
                return;
            }
            // Paints the header gradient across the parent's whole client area, shifted so the
            // part under this button lines up with what the parent draws, which makes the button
            // look transparent over the header. Unlike BotonLateral, the parent's Paint output is
            // not replayed.
            GraphicsState previo = e.Graphics.Save();
            e.Graphics.TranslateTransform(-Left, -Top);
            EstiloModerno.DegradadoCabecera(e.Graphics, Parent.ClientRectangle);
            e.Graphics.Restore(previo);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            EstiloModerno.Suave(g);
            RectangleF r = new RectangleF(0.5f, 0.5f, Width - 1.5f, Height - 1.5f);
            Color color = Color.FromArgb(233, 224, 255);
            // Face precedence is Redondo, then Destacado, then hover; a plain button at rest draws
            // no face at all.
            if (Redondo)
            {
                using (SolidBrush c = new SolidBrush(Color.FromArgb(_sobre && Enabled ? 60 : 32, 255, 255, 255)))
                {
                    g.FillEllipse(c, r);
                }
                color = Color.White;
            }
            else if (Destacado)
            {
                EstiloModerno.Rellenar(g, r, EstiloModerno.S(10), _sobre && Enabled ? Color.FromArgb(247, 196, 74) : EstiloModerno.Oro, null);
                color = EstiloModerno.TextoOro;
            }
            else if (_sobre && Enabled)
            {
                EstiloModerno.Rellenar(g, r, EstiloModerno.S(10), Color.FromArgb(30, 255, 255, 255), null);
            }
            // Disabled keeps the chosen hue but at alpha 120, which also dims the white and gold
            // variants.
            if (!Enabled)
            {
                color = Color.FromArgb(120, color);
            }

            int lado = EstiloModerno.S(18);
            // Text is skipped for round buttons, when SoloIcono is set, or when Text is empty; the
            // icon is then centred horizontally.
            bool soloIcono = Redondo || SoloIcono || string.IsNullOrEmpty(Text);
            float xIcono = soloIcono ? (Width - lado) / 2f : EstiloModerno.S(12);
            EstiloModerno.Icono(g, Icono, new RectangleF(xIcono, (Height - lado) / 2f, lado, lado), color, Destacado ? 2f : 1.9f);
            if (soloIcono)
            {
                return;
            }
            // The text starts right after the icon and its gap, matching the widths summed in
            // AnchoPreferido.
            int xTexto = (int)xIcono + lado + EstiloModerno.S(7);
            int anchoTexto = EstiloModerno.Ancho(Text, Letra) + 2;
            EstiloModerno.Texto(g, Text, Letra, new Rectangle(xTexto, 0, anchoTexto, Height), color, TextFormatFlags.Default);
            if (Desplegable)
            {
                // The chevron sits S(6) after the text. Its three points form a V whose arms reach
                // h to either side and dip to h/2 below the middle, drawn in the text colour at
                // alpha 170.
                float cx = xTexto + anchoTexto + EstiloModerno.S(6);
                float cy = Height / 2f;
                float h = EstiloModerno.S(3);
                using (Pen pen = new Pen(Color.FromArgb(170, color), 1.6f))
                {
                    g.DrawLines(pen, new[] { new PointF(cx - h, cy - h / 2), new PointF(cx, cy + h / 2), new PointF(cx + h, cy - h / 2) });
                }
            }
        }
    }
}
