/*
 * Accumulates receipt text in one buffer, where each call appends newline-terminated lines sized
 * to Ancho and returns the builder so calls can chain. Free-text methods wrap their input through
 * Partir, while Extremos, DosColumnas and Columnas truncate to fit instead. Texto can be read at
 * any point.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Apuesta.Taquilla.Domain;

namespace Apuesta.Taquilla.Printing
{
    public sealed class TicketBuilder
    {
        /// <summary>
        /// These markers wrap a whole line, are left out of width and centring math, and are
        /// removed by SinMarcas for plain output.
        /// </summary>
        public const char InicioNegrita = '\u0002';
        public const char FinNegrita = '\u0003';

        private readonly StringBuilder _sb = new StringBuilder();
        public int Ancho { get; }

        public TicketBuilder(int ancho)
        {
            // The width is floored at 24, so new TicketBuilder(10) lays out 24 columns.
            Ancho = Math.Max(24, ancho);
        }

        public TicketBuilder Linea(char c = '-') { _sb.AppendLine(new string(c, Ancho)); return this; }
        public TicketBuilder Vacia() { _sb.AppendLine(); return this; }

        public TicketBuilder Izquierda(string texto)
        {
            foreach (var l in Partir(texto)) _sb.AppendLine(l);
            return this;
        }

        public TicketBuilder Derecha(string texto)
        {
            foreach (var l in Partir(texto)) _sb.AppendLine(l.PadLeft(Ancho));
            return this;
        }

        public static string SinMarcas(string texto)
        {
            if (string.IsNullOrEmpty(texto)) return texto;
            return texto.Replace(InicioNegrita.ToString(), string.Empty)
                        .Replace(FinNegrita.ToString(), string.Empty);
        }

        public TicketBuilder IzquierdaNegrita(string texto)
        {
            foreach (var l in Partir(texto)) _sb.AppendLine(InicioNegrita + l + FinNegrita);
            return this;
        }

        public TicketBuilder CentroNegrita(string texto)
        {
            foreach (var l in Partir(texto))
            {
                // Integer division puts the odd leftover on the right, which is never padded. With
                // Ancho 32 and 7 characters, pad is 12.
                int pad = (Ancho - l.Length) / 2;
                _sb.AppendLine(new string(' ', Math.Max(0, pad)) + InicioNegrita + l + FinNegrita);
            }
            return this;
        }

        public TicketBuilder Centro(string texto)
        {
            foreach (var l in Partir(texto))
            {
                int pad = (Ancho - l.Length) / 2;
                _sb.AppendLine(new string(' ', Math.Max(0, pad)) + l);
            }
            return this;
        }

        public TicketBuilder Extremos(string izquierda, string derecha)
        {
            izquierda = izquierda ?? string.Empty;
            derecha = derecha ?? string.Empty;

            // The right text takes priority. The left text is cut so at least one space separates
            // them. With Ancho 24 and a 10-character right side, the left side keeps 13
            // characters.
            if (derecha.Length > Ancho) derecha = derecha.Substring(0, Ancho);
            int maxIzq = Math.Max(0, Ancho - derecha.Length - 1);
            if (izquierda.Length > maxIzq) izquierda = izquierda.Substring(0, maxIzq);

            int espacios = Ancho - izquierda.Length - derecha.Length;
            _sb.AppendLine(izquierda + new string(' ', Math.Max(1, espacios)) + derecha);
            return this;
        }

        public TicketBuilder Total(string etiqueta, decimal monto, string simbolo)
        {
            // Catalogo.Monto formats the amount, and the symbol is appended with no space between
            // them.
            return Extremos(etiqueta, Catalogo.Monto(monto) + (simbolo ?? string.Empty));
        }

        public TicketBuilder DosColumnas(string izquierda, string derecha)
        {
            // With Ancho 25, col is 12. izquierda keeps 11 characters padded to 12, derecha gets 13,
            // and TrimEnd drops the padding when derecha is empty.
            int col = Ancho / 2;
            izquierda = izquierda ?? string.Empty; derecha = derecha ?? string.Empty;
            if (izquierda.Length > col - 1) izquierda = izquierda.Substring(0, col - 1);
            if (derecha.Length > Ancho - col) derecha = derecha.Substring(0, Ancho - col);
            _sb.AppendLine((izquierda.PadRight(col) + derecha).TrimEnd());
            return this;
        }

        public TicketBuilder Columnas(IList<string> items, int columnas)
        {
            columnas = Math.Max(1, columnas);
            int col = Ancho / columnas;
            for (int i = 0; i < items.Count; i += columnas)
            {
                StringBuilder fila = new StringBuilder();
                for (int c = 0; c < columnas && i + c < items.Count; c++)
                {
                    string valor = items[i + c] ?? string.Empty;
                    // The last column takes the remainder. With Ancho 30 and 4 columns, col is 7,
                    // so earlier cells hold 6 characters plus a gap and the last holds 9. A null
                    // entry prints as empty.
                    int ancho = c == columnas - 1 ? Ancho - col * c : col - 1;
                    if (valor.Length > ancho) valor = valor.Substring(0, ancho);
                    fila.Append(c == columnas - 1 ? valor : valor.PadRight(col));
                }
                _sb.AppendLine(fila.ToString().TrimEnd());
            }
            return this;
        }

        public string Texto => _sb.ToString();
        public override string ToString() => Texto;

        private IEnumerable<string> Partir(string texto)
        {
            texto = texto ?? string.Empty;
            // Null or empty text still yields one empty line, so callers emit a blank row.
            if (texto.Length == 0) { yield return string.Empty; yield break; }
            // Lines are cut every Ancho characters, even in the middle of a word.
            for (int i = 0; i < texto.Length; i += Ancho)
                yield return texto.Substring(i, Math.Min(Ancho, texto.Length - i));
        }
    }
}
