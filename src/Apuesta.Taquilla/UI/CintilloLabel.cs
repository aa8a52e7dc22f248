/*
 * Holds the scrolling ticker of the main window's footer. It is a Label that paints its own text:
 * the announcement runs from right to left in a loop, copy after copy, so the strip is never empty,
 * and the characters flagged true (the results) are drawn in gold. Mostrar replaces the text at
 * once; Cambiar queues it for the next copy, so the text on screen keeps moving as it was.
 * AutoSize stays off because the form sets the width to the footer's. Run widths are measured
 * lazily, and again once the font changes, so the text may be set before the handle exists.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Apuesta.Taquilla.UI
{
    /// <summary>Cintillo (marquesina) del pie con partes en color.</summary>
    internal class CintilloLabel : Label
    {
        private const TextFormatFlags Linea = TextFormatFlags.SingleLine | TextFormatFlags.NoPadding
            | TextFormatFlags.NoPrefix | TextFormatFlags.VerticalCenter;
        private static readonly Color ColorMarcado = EstiloModerno.Oro;

        /// <summary>Texto en pantalla y el que entra en la copia siguiente (null: se repite el actual).</summary>
        private Tramos _actual = new Tramos(string.Empty, null);
        private Tramos _siguiente;
        /// <summary>Píxeles del texto actual que ya salieron por la izquierda.</summary>
        private int _desplazamiento;

        public CintilloLabel()
        {
            DoubleBuffered = true;
            base.AutoSize = false;
        }

        // El ancho lo fija el formulario (el del pie); con AutoSize el Label lo volvería al del texto.
        public override bool AutoSize
        {
            get { return false; }
            set { base.AutoSize = false; }
        }

        /// <summary>Pone el texto ya, desde el principio.</summary>
        public void Mostrar(string texto, bool[] marcas)
        {
            _actual = new Tramos(texto, marcas);
            _siguiente = null;
            _desplazamiento = 0;
            Invalidate();
        }

        /// <summary>Pone el texto a partir de la copia siguiente, sin saltos en lo que se ve. Un
        /// texto igual al que corre no cambia nada.</summary>
        public void Cambiar(string texto, bool[] marcas)
        {
            var nuevo = new Tramos(texto, marcas);
            if (nuevo.Igual(_siguiente ?? _actual)) return;
            _siguiente = nuevo.Igual(_actual) ? null : nuevo;
            Invalidate();
        }

        /// <summary>Corre el texto hacia la izquierda los píxeles dados.</summary>
        public void Avanzar(int pasos)
        {
            int ancho = _actual.Ancho(Font);
            if (ancho <= 0) return;
            _desplazamiento += pasos;
            while (_desplazamiento >= ancho)
            {
                // La primera copia salió entera: la que venía detrás pasa a ser la actual.
                _desplazamiento -= ancho;
                if (_siguiente != null)
                {
                    _actual = _siguiente;
                    _siguiente = null;
                    ancho = _actual.Ancho(Font);
                    if (ancho <= 0) break;
                }
            }
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // El fondo ya lo pinta OnPaintBackground con BackColor.
            int x = _actual.Dibujar(e.Graphics, Font, -_desplazamiento, Height, ForeColor);
            Tramos detras = _siguiente ?? _actual;
            while (x < Width && detras.Ancho(Font) > 0)
                x = detras.Dibujar(e.Graphics, Font, x, Height, ForeColor);
        }

        /// <summary>Un texto partido en tramos del mismo color, con sus anchos medidos.</summary>
        private sealed class Tramos
        {
            private readonly string _texto;
            private readonly bool[] _marcas;
            private readonly List<KeyValuePair<string, bool>> _partes = new List<KeyValuePair<string, bool>>();
            private int[] _anchos;
            /// <summary>Fuente de la última medida; otra fuente (Font cambió) obliga a medir de nuevo.</summary>
            private Font _medidaCon;

            public Tramos(string texto, bool[] marcas)
            {
                _texto = texto ?? string.Empty;
                _marcas = marcas ?? new bool[0];
                int desde = 0;
                for (int i = 1; i <= _texto.Length; i++)
                {
                    if (i < _texto.Length && Marcado(i) == Marcado(desde)) continue;
                    _partes.Add(new KeyValuePair<string, bool>(_texto.Substring(desde, i - desde), Marcado(desde)));
                    desde = i;
                }
            }

            // Una marca que falte (arreglo más corto que el texto) cuenta como sin color.
            private bool Marcado(int i) => i < _marcas.Length && _marcas[i];

            public bool Igual(Tramos otro) => otro != null && otro._texto == _texto && otro._marcas.SequenceEqual(_marcas);

            private int[] Medir(Font fuente)
            {
                if (_medidaCon != fuente)
                {
                    // Entre barras, para que cuenten los espacios del final: el TextRenderer de Mono
                    // (GDI+) no los mide y los tramos se encimarían.
                    int barras = Medida("||", fuente);
                    _anchos = _partes.Select(p => Medida("|" + p.Key + "|", fuente) - barras).ToArray();
                    _medidaCon = fuente;
                }
                return _anchos;
            }

            private static int Medida(string texto, Font fuente) =>
                TextRenderer.MeasureText(texto, fuente, new Size(int.MaxValue, int.MaxValue), Linea).Width;

            public int Ancho(Font fuente) => Medir(fuente).Sum();

            /// <summary>Dibuja una copia empezando en x y devuelve dónde termina.</summary>
            public int Dibujar(Graphics g, Font fuente, int x, int alto, Color color)
            {
                int[] anchos = Medir(fuente);
                for (int i = 0; i < _partes.Count; i++)
                {
                    // Lo que ya salió por la izquierda no se dibuja.
                    if (x + anchos[i] > 0)
                        TextRenderer.DrawText(g, _partes[i].Key, fuente, new Rectangle(x, 0, anchos[i] + 1, alto),
                            _partes[i].Value ? ColorMarcado : color, Linea);
                    x += anchos[i];
                }
                return x;
            }
        }
    }
}
