/*
 * Hand-drawn Windows Forms controls plus one shared image cache they draw from. Each control lays
 * itself out from its current size and keeps the rectangles it uses for both painting and
 * hit-testing. A click raises an event and leaves the state to the owner: Segmentado does not move
 * its own selection, and the draw list does not toggle its own checkboxes. ListaSorteosModerna
 * needs EndUpdate after Items changes, because row positions are precomputed. ImageStore loads
 * embedded resources by name into one case-insensitive dictionary guarded by a lock, and stores
 * misses there as null.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Apuesta.Contracts;
using Apuesta.Taquilla.Domain;
using Apuesta.Taquilla.Infrastructure;

namespace Apuesta.Taquilla.UI
{
    /// <summary>Interruptor segmentado dibujado a mano que ocupa todo el ancho que se le de; el
    /// espacio sobrante se reparte por igual entre las etiquetas.</summary>
    internal class Segmentado : Control
	{
		private readonly List<string> _items = new List<string>();
		/// <summary>
		/// Rebuilt on every paint and read by OnMouseClick, so a click before the first paint hits
		/// no segment.
		/// </summary>
		private readonly List<Rectangle> _zonas = new List<Rectangle>();

		/// <summary>
		/// Fill colour for the selected segment, by index; when null, the selected segment uses
		/// Morado.
		/// </summary>
		public Func<int, Color> ColorDe { get; set; }
		/// <summary>
		/// -1 highlights no segment; setting this property directly does not repaint, but Poner
		/// does.
		/// </summary>
		public int Seleccionado { get; set; } = -1;
        /// <summary>
        /// Raised only for a click on a segment other than the selected one; the owner must call
        /// Poner to actually move the highlight.
        /// </summary>
        public event Action<int> Elegido;
		public float TamanoLetra { get; set; } = 9.75f;

		public Segmentado()
		{
			// Layout depends on Width, so the control repaints on resize and is double buffered to
			// avoid flicker.
			SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw
				| ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
			// Not selectable and out of the tab order, so clicking it never takes focus from the
			// form.
			SetStyle(ControlStyles.Selectable, false);
			TabStop = false;
			Cursor = Cursors.Hand;
			BackColor = EstiloModerno.Fondo;
		}

		public IReadOnlyList<string> Items => _items;

        /// <summary>
        /// Returns true only when the label sequence differs; it repaints when either labels or
        /// selection changed. Example: same labels, selection 0 to 1 gives a repaint and returns
        /// false.
        /// </summary>
        public bool Poner(IEnumerable<string> items, int seleccionado)
		{
			// Materialised once so the enumerable is read a single time for both the comparison
			// and the copy.
			var nuevas = items.ToList();
			bool cambio = !nuevas.SequenceEqual(_items);
			if (cambio)
			{
				_items.Clear();
				_items.AddRange(nuevas);
			}
			if (cambio || seleccionado != Seleccionado)
			{
				Seleccionado = seleccionado;
				Invalidate();
			}
			return cambio;
		}

        // El mismo relleno y los mismos margenes en todo: asi el texto queda del mismo tamano donde
		// sea que le toque caber.
		private int Relleno => EstiloModerno.S(4);
		private int Margen => EstiloModerno.S(15);

        /// <summary>El ancho que pide como minimo: su texto con su margen, todo en su letra normal.</summary>
		public int AnchoPreferido
		{
			get
			{
				// If S returned its argument, labels 40 and 60 wide would give 2*4 + (40+30) +
				// (60+30) + 1*2 = 170.
				var f = EstiloModerno.F(TamanoLetra, FontStyle.Bold);
				return 2 * Relleno
					+ _items.Sum(t => EstiloModerno.Ancho(t, f) + 2 * Margen)
					+ Math.Max(0, _items.Count - 1) * EstiloModerno.S(2);
			}
		}

        protected override void OnPaint(PaintEventArgs e)
		{
			var g = e.Graphics;
			EstiloModerno.Suave(g);
			g.Clear(BackColor);

			// Half-pixel inset so the 1-pixel border falls on whole pixels and is not clipped at
			// the right and bottom.
			var borde = new RectangleF(0.5f, 0.5f, Width - 1.5f, Height - 1.5f);
			EstiloModerno.Rellenar(g, borde, EstiloModerno.S(11), Color.White, EstiloModerno.Borde, 1f);

			// Zones are cleared before the empty check so old zones never answer clicks once the
			// labels are gone.
			_zonas.Clear();
			if (_items.Count == 0) return;

            // Letra pareja en todo el control; el espacio que sobra se reparte entre las etiquetas.
			var f = EstiloModerno.F(TamanoLetra, FontStyle.Bold);
			int usado = AnchoPreferido;
			// Surplus width is split evenly and never goes negative. Example: Width 230 and
			// preferred 170 with 2 labels gives 30 extra each; when narrower, segments keep their
			// natural width and overflow to the right.
			float extra = Math.Max(0f, (float)(Width - usado) / _items.Count);
			float x = Relleno;
			for (int i = 0; i < _items.Count; i++)
			{
				float ancho = EstiloModerno.Ancho(_items[i], f) + 2 * Margen + extra;
				var r = new Rectangle((int)x, Relleno, (int)ancho, Height - 2 * Relleno);
				_zonas.Add(r);

				bool sel = i == Seleccionado;
				if (sel)
				{
					var color = ColorDe?.Invoke(i) ?? EstiloModerno.Morado;
					EstiloModerno.Rellenar(g, r, EstiloModerno.S(8), color, null, 1f);
				}
				EstiloModerno.Texto(g, _items[i], f, r,
					sel ? Color.White : EstiloModerno.Gris, TextFormatFlags.HorizontalCenter);
				// The step includes the same S(2) gap that AnchoPreferido counts between labels.
				x += ancho + EstiloModerno.S(2);
			}
		}

        protected override void OnMouseClick(MouseEventArgs e)
		{
			base.OnMouseClick(e);
			if (!Enabled) return;
			for (int i = 0; i < _zonas.Count; i++)
			{
				if (_zonas[i].Contains(e.Location))
				{
					// Clicking the segment that is already selected returns without raising
					// Elegido.
					if (i != Seleccionado) Elegido?.Invoke(i);
					return;
				}
			}
		}
	}
    /// <summary>
    /// Header row in ListaSorteosModerna.Items; it is drawn as a small uppercase label and is not
    /// clickable.
    /// </summary>
    internal sealed class EncabezadoSorteo
	{
		public string Nombre { get; set; }
		public override string ToString() => Nombre;
	}

    /// <summary>Lista de sorteos dibujada a mano: filas de grupo en una fuente pequena en mayusculas
    /// y sorteos con su casilla de marcado y el tiempo que falta para el cierre.</summary>
    internal class ListaSorteosModerna : Control
	{
		/// <summary>
		/// Docked on the right and shown only while the content is taller than the control.
		/// </summary>
		private readonly VScrollBar _barra = new VScrollBar();
		/// <summary>
		/// Top y of each item in content coordinates, parallel to Items; only Recalcular fills it.
		/// </summary>
		private readonly List<int> _arriba = new List<int>();
		private int _altoTotal;
		/// <summary>
		/// Current scroll offset in pixels, kept equal to _barra.Value through its ValueChanged
		/// handler.
		/// </summary>
		private int _desplazamiento;

        /// <summary>
        /// Holds EncabezadoSorteo and SorteoVenta items; items of any other type take a draw-row
        /// height but are not drawn.
        /// </summary>
        public List<object> Items { get; } = new List<object>();
		public Func<SorteoVenta, bool> EstaMarcado { get; set; }
		public Func<SorteoVenta, string> TextoDe { get; set; }
        /// <summary>
        /// Raised with the clicked draw; the checked look comes only from EstaMarcado at paint
        /// time, so the owner must update its state and repaint.
        /// </summary>
        public event Action<SorteoVenta> Alternar;

		public ListaSorteosModerna()
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw
				| ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
			SetStyle(ControlStyles.Selectable, false);
			TabStop = false;
			Cursor = Cursors.Hand;
			Font = EstiloModerno.F(10f);
			BackColor = Color.White;
			_barra.Dock = DockStyle.Right;
			_barra.Visible = false;
			_barra.Cursor = Cursors.Default;
			// Writing _barra.Value is the single path for scrolling: it updates the offset and
			// repaints.
			_barra.ValueChanged += (o, a) => { _desplazamiento = _barra.Value; Invalidate(); };
			Controls.Add(_barra);
		}

		/// <summary>
		/// Header rows are shorter (28) than draw rows (36), both scaled by S.
		/// </summary>
		private static int AltoDe(object item) => item is EncabezadoSorteo ? EstiloModerno.S(28) : EstiloModerno.S(36);

		public void BeginUpdate() { }
		/// <summary>
		/// Must be called after Items is edited; until then _arriba describes the old list, and
		/// painting and hit-testing loop only over the shorter of the two.
		/// </summary>
		public void EndUpdate()
		{
			Recalcular();
			Invalidate();
		}

		public int TopIndex
		{
			// First item whose bottom lies below the scroll offset. Example: offset 30 with a
			// header (0 to 28) then a draw (28 to 64) gives index 1; an empty list gives 0.
			get
			{
				for (int i = 0; i < _arriba.Count && i < Items.Count; i++)
				{
					if (_arriba[i] + AltoDe(Items[i]) > _desplazamiento) return i;
				}
				return 0;
			}
			set { }
		}

		/// <summary>
		/// Running sum of row heights. Example: header, draw, draw gives tops 0, 28, 64 and a total
		/// of 100 before scaling.
		/// </summary>
		private void Recalcular()
		{
			_arriba.Clear();
			int y = 0;
			foreach (var it in Items)
			{
				_arriba.Add(y);
				y += AltoDe(it);
			}
			_altoTotal = y;
			AjustarBarra();
		}

		private void AjustarBarra()
		{
			int alto = ClientSize.Height;
			// When the content fits, or the control has no height yet, the offset is reset to 0
			// and the bar is hidden.
			if (alto <= 0 || _altoTotal <= alto)
			{
				_desplazamiento = 0;
				if (_barra.Visible) _barra.Visible = false;
				return;
			}
			int max = _altoTotal - alto;
			int valor = Math.Max(0, Math.Min(_desplazamiento, max));
			_barra.Minimum = 0;
			// A WinForms scrollbar's highest reachable Value is Maximum - LargeChange + 1, here
			// total minus height. Example: total 500 and height 200 allow 0 to 300, matching max.
			_barra.Maximum = _altoTotal - 1;
			_barra.LargeChange = Math.Max(1, alto);
			_barra.SmallChange = EstiloModerno.S(36);
			// Lowering Maximum may already have pulled Value (and through ValueChanged the offset)
			// down to Maximum, past max; assigning the clamped value raises ValueChanged, which
			// sets the offset and repaints.
			if (_barra.Value != valor) _barra.Value = valor;
			if (!_barra.Visible) _barra.Visible = true;
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			// Visible height changes with size, so the bar's range and visibility must be
			// recomputed.
			AjustarBarra();
			Invalidate();
		}

		/// <summary>
		/// Rows stop short of the scrollbar while it is visible; the width never drops below 10.
		/// </summary>
		private int AnchoUtil => Math.Max(10, ClientSize.Width - (_barra.Visible ? _barra.Width : 0));

		/// <summary>
		/// Converts to client coordinates by subtracting the scroll offset; an out-of-range index
		/// gives Rectangle.Empty.
		/// </summary>
		public Rectangle GetItemRectangle(int i)
		{
			if (i < 0 || i >= _arriba.Count || i >= Items.Count) return Rectangle.Empty;
			return new Rectangle(0, _arriba[i] - _desplazamiento, AnchoUtil, AltoDe(Items[i]));
		}

		private int IndiceEn(Point p)
		{
			for (int i = 0; i < Items.Count && i < _arriba.Count; i++)
				if (GetItemRectangle(i).Contains(p)) return i;
			return -1;
		}

		/// <summary>
		/// Text for the time left and whether it is urgent. Examples: 5 min 7 s gives "05:07"
		/// (urgent), 45 min gives "45m", 2 h 5 min gives "2h 05m". Past closing gives "cerrado"
		/// with urgente true, because the negative minutes are under 10.
		/// </summary>
		public static string Falta(SorteoVenta s, out bool urgente)
		{
			var d = s.Sorteo.CierraAt - ServerClock.Now;
			urgente = d.TotalMinutes < 10;
			if (d <= TimeSpan.Zero) return "cerrado";
			if (d.TotalMinutes < 10) return ((int)d.TotalMinutes).ToString("00") + ":" + d.Seconds.ToString("00");
			if (d.TotalMinutes < 60) return (int)d.TotalMinutes + "m";
			return (int)d.TotalHours + "h " + d.Minutes.ToString("00") + "m";
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			var g = e.Graphics;
			using (var b = new SolidBrush(BackColor)) g.FillRectangle(b, ClientRectangle);
			int alto = ClientSize.Height;
			for (int i = 0; i < Items.Count && i < _arriba.Count; i++)
			{
				var r = GetItemRectangle(i);
				if (r.Bottom < 0) continue;
				// Row tops only grow, so the first row starting below the visible area ends the
				// loop.
				if (r.Top > alto) break;
				if (!e.ClipRectangle.IntersectsWith(r)) continue;
				Dibujar(g, i, r);
			}
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			base.OnMouseWheel(e);
			if (!_barra.Visible) return;
			int max = Math.Max(0, _altoTotal - ClientSize.Height);
			// One notch (Delta 120) moves two draw rows. Example: offset 200, notch up gives 200 -
			// 72 = 128 before scaling, clamped to 0 through the max offset.
			int nuevo = Math.Max(0, Math.Min(max, _desplazamiento - (e.Delta / 120) * EstiloModerno.S(36) * 2));
			// Goes through the scrollbar so the ValueChanged handler updates the offset and
			// repaints.
			if (nuevo != _desplazamiento) _barra.Value = nuevo;
		}

		private void Dibujar(Graphics g, int indice, Rectangle b)
		{
			// The row background is filled first so a partial repaint clears whatever was drawn
			// there before.
			using (var fondo = new SolidBrush(BackColor)) g.FillRectangle(fondo, b);
			EstiloModerno.Suave(g);
			var item = Items[indice];

			if (item is EncabezadoSorteo eg)
			{
				// A null header name draws as empty text.
				EstiloModerno.Texto(g, (eg.Nombre ?? string.Empty).ToUpperInvariant(),
					EstiloModerno.F(7.5f, FontStyle.Bold),
					new Rectangle(b.X + EstiloModerno.S(8), b.Y + EstiloModerno.S(6), b.Width - EstiloModerno.S(16), b.Height - EstiloModerno.S(6)),
					EstiloModerno.Gris, TextFormatFlags.Default);
				return;
			}
			var s = item as SorteoVenta;
			if (s == null) return;

			// A checked row gets a lavender rounded background and a purple box with a white
			// check; an unchecked row gets a white box with a 2-pixel lilac border.
			bool marcado = EstaMarcado != null && EstaMarcado(s);
			var caja = new RectangleF(b.X + 2, b.Y + 2, b.Width - 4, b.Height - 4);
			if (marcado)
			{
				EstiloModerno.Rellenar(g, caja, EstiloModerno.S(9), EstiloModerno.MoradoSuave, null, 1f);
			}

			int casilla = EstiloModerno.S(18);
			var check = new RectangleF(b.X + EstiloModerno.S(10), b.Y + (b.Height - casilla) / 2f, casilla, casilla);
			if (marcado)
			{
				EstiloModerno.Rellenar(g, check, EstiloModerno.S(5), EstiloModerno.Morado, null, 1f);
				EstiloModerno.Icono(g, "check", RectangleF.Inflate(check, -2, -2), Color.White, 3f);
			}
			else
			{
				EstiloModerno.Rellenar(g, RectangleF.Inflate(check, -1, -1), EstiloModerno.S(5),
					Color.White, Color.FromArgb(207, 199, 227), 2f);
			}

			bool urgente;
			string falta = Falta(s, out urgente);
			var fFalta = EstiloModerno.F(8.25f, urgente ? FontStyle.Bold : FontStyle.Regular);
			// When urgent, 16 pixels are added for the clock icon at the left of the time area,
			// while the text stays right-aligned.
			int anchoFalta = EstiloModerno.Ancho(falta, fFalta) + (urgente ? EstiloModerno.S(16) : 0);
			int derecha = b.Right - EstiloModerno.S(10);
			var color = urgente ? EstiloModerno.Naranja : EstiloModerno.Gris;
			if (urgente)
			{
				int lado = EstiloModerno.S(12);
				EstiloModerno.Icono(g, "reloj", new RectangleF(derecha - anchoFalta, b.Y + (b.Height - lado) / 2f, lado, lado), color, 2.4f);
			}
			EstiloModerno.Texto(g, falta, fFalta,
				new Rectangle(derecha - anchoFalta, b.Y, anchoFalta, b.Height), color, TextFormatFlags.Right);

			// The label fills the space between the checkbox and the time area, minus a 6-pixel
			// gap, and is never narrower than 10.
			int izquierda = (int)check.Right + EstiloModerno.S(10);
			string texto = TextoDe != null ? TextoDe(s) : s.Display;
			EstiloModerno.Texto(g, texto, EstiloModerno.F(10f, marcado ? FontStyle.Bold : FontStyle.Regular),
				new Rectangle(izquierda, b.Y, Math.Max(10, derecha - anchoFalta - EstiloModerno.S(6) - izquierda), b.Height),
				EstiloModerno.ColorTexto, TextFormatFlags.Default);
		}

		protected override void OnMouseClick(MouseEventArgs e)
		{
			base.OnMouseClick(e);
			// Only left clicks on draw rows raise Alternar; header rows are ignored.
			if (!Enabled || e.Button != MouseButtons.Left) return;
			int i = IndiceEn(e.Location);
			if (i < 0) return;
			var s = Items[i] as SorteoVenta;
			if (s != null) Alternar?.Invoke(s);
		}
	}

    /// <summary>El buscador de figuras dibujado a mano: resalta las coincidencias de la busqueda,
    /// la figura actual y las que ya se eligieron.</summary>
    internal class GrillaFiguras : Control
	{
		/// <summary>
		/// Null means no search is active and every tile counts as a match; otherwise tiles not in
		/// the set are faded.
		/// </summary>
		public HashSet<string> Coincidencias { get; set; }
		/// <summary>
		/// Compared through EsActual, which also accepts a zero-padded form.
		/// </summary>
		public string Actual { get; set; }
		/// <summary>
		/// Drawn only when the grid has no figures.
		/// </summary>
		public string Mensaje { get; set; }
        public Func<FiguraBuscable, Image> Imagen { get; set; }
		public event Action<FiguraBuscable> Elegida;

		private static int AltoTile => EstiloModerno.S(74);
		private static int Hueco => EstiloModerno.S(6);
		/// <summary>Lo mas estrecho que se deja un dibujito; el resto del ancho se reparte entre las
		/// columnas para que la grilla quede pareja sin importar cuanto ancho le toque.</summary>
		private static int AnchoMinimo => EstiloModerno.S(64);

        private List<FiguraBuscable> _figuras = new List<FiguraBuscable>();
		/// <summary>
		/// Index of the hovered tile, -1 when none; reset whenever the figure list is replaced.
		/// </summary>
		private int _sobre = -1;

        /// <summary>Los numeros de las figuras que el jugador ya eligio en su apuesta — se marcan con
        /// un aro dorado para que se vean apenas se abre una linea.</summary>
        public HashSet<string> Elegidas { get; set; } = new HashSet<string>();

        public GrillaFiguras()
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw
				| ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
			SetStyle(ControlStyles.Selectable, false);
			TabStop = false;
			BackColor = Color.White;
			Cursor = Cursors.Hand;
		}

		public IReadOnlyList<FiguraBuscable> Figuras => _figuras;

        /// <returns>Si en realidad cambio algo.</returns>
        public bool Poner(List<FiguraBuscable> figuras)
		{
			// The caller's list is kept as is, not copied, and null becomes an empty list.
			figuras = figuras ?? new List<FiguraBuscable>();
			// Pairwise comparison on Numero, Nombre and TipoImagen.Id; an identical list returns
			// false without repainting.
			if (figuras.Count == _figuras.Count
				&& figuras.Zip(_figuras, (a, b) => a.Numero == b.Numero && a.Nombre == b.Nombre && a.TipoImagen?.Id == b.TipoImagen?.Id).All(x => x))
			{
				return false;
			}
			_figuras = figuras;
			_sobre = -1;
			Invalidate();
			return true;
		}

		public bool EsActual(FiguraBuscable f)
		{
			string a = Actual;
			// An exact match, or a single digit 1 to 9 against its zero-padded form. Example: "7"
			// matches "07", while "0" matches only "0".
			return !string.IsNullOrEmpty(a) && (f.Numero == a || (a.Length == 1 && a[0] >= '1' && a[0] <= '9' && f.Numero == "0" + a));
		}

		// Hay tantas columnas como quepan sin bajar de AnchoMinimo, y el ancho sobrante se reparte
		// entre ellas: asi las columnas siempre abarcan todo lo que hay.
		private int Columnas(int ancho) => Math.Max(1, (ancho + Hueco) / (AnchoMinimo + Hueco));

		public int AltoNecesario(int ancho)
		{
			// With no figures, the height leaves room for Mensaje.
			if (_figuras.Count == 0) return EstiloModerno.S(90);
			// Example with S returning its argument: width 300 gives (300+6)/(64+6) = 4 columns;
			// 10 figures make 3 rows, so 3*(74+6) = 240.
			int cols = Columnas(ancho);
			int filas = (_figuras.Count + cols - 1) / cols;
			return filas * (AltoTile + Hueco);
		}

		public Rectangle Tile(int i)
		{
			// Uses the control's Width, so the layout agrees with AltoNecesario only if that was
			// given the same width.
			int cols = Columnas(Width);
			// Example: Width 300 with 4 columns gives (300-18)/4 = 70.5; tile 5 is column 1, row
			// 1, at x 76, y 80, 70 wide.
			float ancho = (float)(Width - Hueco * (cols - 1)) / cols;
			int c = i % cols;
			int r = i / cols;
			return new Rectangle((int)(c * (ancho + Hueco)), r * (AltoTile + Hueco), (int)ancho, AltoTile);
		}

		private int Indice(Point p)
		{
			for (int i = 0; i < _figuras.Count; i++)
				if (Tile(i).Contains(p)) return i;
			return -1;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			var g = e.Graphics;
			g.Clear(BackColor);
			EstiloModerno.Suave(g);

			if (_figuras.Count == 0)
			{
				// Sin decorados: el mensaje va plano sobre el fondo, dibujado a mano en OnPaint.
                if (!string.IsNullOrEmpty(Mensaje))
				{
					TextRenderer.DrawText(g, Mensaje, EstiloModerno.F(9.75f), new Rectangle(EstiloModerno.S(10), 0, Width - EstiloModerno.S(20), Height),
						EstiloModerno.Gris, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak);
				}
				return;
			}

			var fNumero = EstiloModerno.F(8.25f, FontStyle.Bold);
			var fNombre = EstiloModerno.F(7f);
			for (int i = 0; i < _figuras.Count; i++)
			{
				var r = Tile(i);
				// Tiles outside the invalidated area are skipped, so hover repaints touch only the
				// two affected tiles.
				if (!e.ClipRectangle.IntersectsWith(r)) continue;
				var f = _figuras[i];
				bool actual = EsActual(f);
				bool coincide = Coincidencias == null || Coincidencias.Contains(f.Numero);
				bool sobre = i == _sobre;
				// Si ademas se eligio en la apuesta, manda ese aro: es lo que importa ver.
				bool elegida = Elegidas != null && Elegidas.Contains(f.Numero);

				// Background priority: chosen, then current, then hovered, then white.
				var fondo = elegida ? Color.FromArgb(255, 241, 204) : actual ? Color.FromArgb(255, 248, 230) : sobre ? EstiloModerno.MoradoSuave : Color.White;
				// Gold ring for a chosen or current figure; light purple for a search match or
				// hover; otherwise the plain border.
				var aro = elegida || actual ? EstiloModerno.Oro : (Coincidencias != null && coincide ? EstiloModerno.MoradoClaro : (sobre ? EstiloModerno.MoradoClaro : EstiloModerno.Borde));
				float grosorAro = elegida ? 2.5f : (actual || Coincidencias != null && coincide ? 2f : 1f);
				EstiloModerno.Rellenar(g, new RectangleF(r.X + 1, r.Y + 1, r.Width - 2, r.Height - 2),
					EstiloModerno.S(9), fondo, aro, grosorAro);

				// Non-matching figures draw their image at 30% and their text in muted colours.
				float tintaImg = coincide ? 1f : 0.3f;
				var img = Imagen == null ? null : Imagen(f);
				int tamImg = EstiloModerno.S(38);
				if (img != null)
				{
					EstiloModerno.ImagenTenue(g, img, EstiloModerno.Ajustar(img.Size, new Rectangle(r.X + (r.Width - tamImg) / 2, r.Y + EstiloModerno.S(4), tamImg, tamImg)), tintaImg);
				}

				var tinta = coincide ? EstiloModerno.Morado : Color.FromArgb(190, 180, 215);
				var tintaNombre = coincide ? EstiloModerno.Gris : Color.FromArgb(205, 200, 218);
				EstiloModerno.Texto(g, f.Numero, fNumero,
					new Rectangle(r.X, r.Y + EstiloModerno.S(43), r.Width, EstiloModerno.S(15)), tinta, TextFormatFlags.HorizontalCenter);
				EstiloModerno.Texto(g, f.Nombre, fNombre,
					new Rectangle(r.X + 2, r.Y + EstiloModerno.S(57), r.Width - 4, EstiloModerno.S(14)), tintaNombre, TextFormatFlags.HorizontalCenter);

				// Chulito dorado en la esquina: marca que ESTA figura ya esta en la apuesta.
				if (elegida)
				{
					int d = EstiloModerno.S(17);
					var bulto = new RectangleF(r.Right - d - EstiloModerno.S(3), r.Y + EstiloModerno.S(3), d, d);
					using (var relleno = new SolidBrush(EstiloModerno.OroOscuro)) g.FillEllipse(relleno, bulto);
					EstiloModerno.Icono(g, "check", RectangleF.Inflate(bulto, -3, -3), Color.White, 3.2f);
				}
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			int i = Indice(e.Location);
			if (i == _sobre) return;
			// The old tile is invalidated only while its index is still inside the list.
			if (_sobre >= 0 && _sobre < _figuras.Count) Invalidate(Tile(_sobre));
			_sobre = i;
			if (i >= 0) Invalidate(Tile(i));
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			if (_sobre >= 0 && _sobre < _figuras.Count) Invalidate(Tile(_sobre));
			_sobre = -1;
		}

		protected override void OnMouseClick(MouseEventArgs e)
		{
			base.OnMouseClick(e);
			if (!Enabled || e.Button != MouseButtons.Left) return;
			int i = Indice(e.Location);
			// Only left clicks on a tile raise Elegida; gaps between tiles hit nothing.
			if (i >= 0) Elegida?.Invoke(_figuras[i]);
		}
	}

    public static class ImageStore
	{
		public const string Moneda = "Apuesta_Moneda_Color";
		public const string LogoGrande = "Apuesta_Full_Color1";
		public const string LogoPequeno = "Apuesta_small_Ng";
		public const string Usuario = "icons8_user_64";
		public const string Clave = "icons8_password_641";
		public const string Imprimir = "apuesta_print1";
		public const string Papelera = "apuesta_trash";
		public const string QuitarFila = "apuesta_remove_row";
		public const string Lapiz = "apuesta_edit_pencil";
		public const string Buscar = "apuesta_search";
		public const string Impresora = "Computer_Hardware_Print_icon";
		public const string ComodinA = "comodin-a";
		public const string ComodinB = "comodin-b";

        /// <summary>
        /// One dictionary holds plain names, "fig." figures and "mini." thumbnails, and stores
        /// misses as null; every access takes the lock.
        /// </summary>
        private static readonly Dictionary<string, Image> Cache = new Dictionary<string, Image>(StringComparer.OrdinalIgnoreCase);
        private static readonly Assembly Ensamblado = typeof(ImageStore).Assembly;

        /// <summary>
        /// Kept only once an icon is found; a null result is not stored, so a later call tries
        /// again.
        /// </summary>
        private static Icon _icono;

        /// <summary>El icono de la aplicacion: se lee del recurso app.ico y, si no se puede, se toma
        /// el icono asociado al ejecutable.</summary>
        public static Icon IconoAplicacion()
		{
			// Tries the embedded "app.ico" first, then the icon tied to the executable, and
			// returns null if both throw.
			if (_icono != null) return _icono;
			try
			{
				using (var s = Assembly.GetExecutingAssembly().GetManifestResourceStream("app.ico"))
				{
					if (s != null) return _icono = new Icon(s);
				}
			}
			catch (Exception) { }
			try
			{
				return _icono = Icon.ExtractAssociatedIcon(System.Windows.Forms.Application.ExecutablePath);
			}
			catch (Exception) { return null; }
		}

		public static Image Get(string nombre)
		{
			if (string.IsNullOrEmpty(nombre)) return null;
			lock (Cache)
			{
				Image img;
				if (Cache.TryGetValue(nombre, out img)) return img;
				// Looks up the embedded resource "img.<nombre>.png", then ".jpg".
				img = Cargar(nombre, ".png") ?? Cargar(nombre, ".jpg");
				Cache[nombre] = img; // si no esta, queda anotado como null y no se vuelve a buscar
				return img;
			}
		}

		private static Image Cargar(string nombre, string extension)
		{
			using (var s = Ensamblado.GetManifestResourceStream("img." + nombre + extension))
			{
				if (s == null) return null;
				// GDI+ needs the stream to stay open for the image's lifetime, so the bytes are
				// copied into a memory stream that outlives the resource stream disposed by using.
				var mem = new MemoryStream();
				s.CopyTo(mem);
				mem.Position = 0;
				return Image.FromStream(mem);
			}
		}

		/// <summary>La figura comun de un numero (recurso fig.&lt;numero&gt;.png); si no existe, la
		/// moneda generica.</summary>
		public static Image Figura(string numero, int numeroMaximo = 99)
		{
			if (string.IsNullOrEmpty(numero)) return Get(Moneda);
			// Looked up as "fig.<numero>.png", without the "img." prefix; a missing figure is
			// stored as null and answered with the coin.
			string nombre = "fig." + numero;
			lock (Cache)
			{
				Image img;
				if (!Cache.TryGetValue(nombre, out img))
				{
					img = CargarRecurso(nombre + ".png");
					Cache[nombre] = img;
				}
				if (img != null) return img;
			}
			return Get(Moneda);
		}

        /// <summary>La imagen de una figura propia de un tipo de juego: fig.&lt;slug del tipo&gt;-&lt;numero&gt;.png.
        /// Si no hay imagen para ese numero, se muestra la del numero comun equivalente — y si ni
        /// eso, la moneda generica.</summary>
        public static Image Figura(string numero, TipoJuegoDto tipo)
		{
			if (string.IsNullOrEmpty(numero)) return Get(Moneda);
			// Numbers that Figuras.EsPropia does not mark as belonging to this game type use the
			// common figure.
			if (tipo == null || !Figuras.EsPropia(numero, tipo)) return Figura(numero);

			// The slug is trimmed and lowercased. Example: slug " Abc " and number "12" look up
			// "fig.abc-12.png".
			var slug = (tipo.Slug ?? string.Empty).Trim().ToLowerInvariant();
			string recurso = "fig." + slug + "-" + numero;
			string comun;
			lock (Cache)
			{
				Image img;
				if (!Cache.TryGetValue(recurso, out img))
				{
					img = CargarRecurso(recurso + ".png");
					Cache[recurso] = img;
				}
				if (img != null) return img;
			}
			// Without an own image, the number is mapped to a common one; a null mapping gives the
			// coin.
			comun = Figuras.NumeroDeSiempre(Figuras.Nombre(numero, tipo));
			return comun == null ? Get(Moneda) : Figura(comun);
		}

        private static Image CargarRecurso(string recurso)
		{
			using (var s = Ensamblado.GetManifestResourceStream(recurso))
			{
				if (s == null) return null;
				var mem = new MemoryStream();
				s.CopyTo(mem);
				mem.Position = 0;
				return Image.FromStream(mem);
			}
		}

		/// <summary>La imagen de un comodin por su letra (comodin-a, comodin-b).</summary>
		public static Image Comodin(string letra)
		{
			// Example: "B" loads "comodin-b"; a missing image gives the coin.
			if (string.IsNullOrEmpty(letra)) return Get(Moneda);
			return Get("comodin-" + letra.ToLowerInvariant()) ?? Get(Moneda);
		}

        /// <summary>Miniatura cuadrada ya reducida (interpolacion bicubica), cacheada: reescalar
        /// dibujitos al mismo tamano por cada fila de un listado largo se nota.</summary>
        public static Image Miniatura(string clave, Image origen, int lado)
		{
			if (origen == null || lado <= 0) return null;
			// The key depends only on clave and lado, so one clave must always stand for the same
			// picture; the cached bitmap is shared by every caller.
			string claveMiniatura = "mini." + lado + "." + clave;
			lock (Cache)
			{
				Image yaHecha;
				if (Cache.TryGetValue(claveMiniatura, out yaHecha) && yaHecha != null) return yaHecha;
				var bm = new Bitmap(lado, lado);
				using (var g = Graphics.FromImage(bm))
				{
					g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
					g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
					g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
					// Fits inside the square and centres it. Example: an 80x40 source at lado 40
					// gives f 0.5 and draws 40x20 at (0, 10).
					float f = Math.Min((float)lado / origen.Width, (float)lado / origen.Height);
					int w = Math.Max(1, (int)Math.Round(origen.Width * f));
					int h = Math.Max(1, (int)Math.Round(origen.Height * f));
					g.DrawImage(origen, (lado - w) / 2, (lado - h) / 2, w, h);
				}
				Cache[claveMiniatura] = bm;
				return bm;
			}
		}
	}
}
