/*
 * Builds a searchable list of betting figures from a set of games and ranks it against typed text.
 * Opciones merges each game's numbered figures and letter wildcards into one entry per number,
 * keeps extra names as aliases, and sorts the entries with ReglasNumero.Orden. Filtrar scores each
 * entry with Rango on keys from Clave, which drop accents, case and punctuation, keeps only
 * matches, and puts the best rank first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Apuesta.Contracts;

namespace Apuesta.Taquilla.Domain
{
    public sealed class FiguraBuscable
    {
        public string Numero { get; set; }
        public string Nombre { get; set; }
        public bool EsComodin { get; set; }
        public TipoJuegoDto TipoImagen { get; set; }
        /// <summary>
        /// Filled only by AgregarAlias, which skips entries equal by key to the name or to an
        /// existing alias.
        /// </summary>
        public List<string> Alias { get; } = new List<string>();

        public override string ToString() => Numero + " " + Nombre;
    }

    public static class BusquedaFiguras
    {
        public static List<FiguraBuscable> Opciones(IEnumerable<JuegoDto> juegos, Func<JuegoDto, TipoJuegoDto> tipoDe)
        {
            var porNumero = new Dictionary<string, FiguraBuscable>(StringComparer.Ordinal);
            foreach (var juego in juegos ?? Enumerable.Empty<JuegoDto>())
            {
                // Null games, and games whose tipoDe returns null, are skipped.
                var tipo = juego == null ? null : tipoDe(juego);
                if (tipo == null) continue;
                var especiales = juego.Especiales ?? new List<NumeroEspecialDto>();

                // Only types that show figures and are not triple contribute numbers; the special
                // with the same number supplies an alias, and the image type is set only when
                // Figuras.EsPropia holds.
                if (tipo.MuestraFigura && !tipo.EsTriple)
                    foreach (var numero in Numeros(tipo))
                        Agregar(porNumero, numero, Figuras.Nombre(numero, tipo), especiales.FirstOrDefault(e => e.Numero == numero)?.Nombre, false, Figuras.EsPropia(numero, tipo) ? tipo : null);

                // Specials whose number is a letter become wildcards; a blank name becomes
                // "Comodín" followed by the letter.
                foreach (var comodin in especiales.Where(x => ReglasNumero.EsLetra(x.Numero)))
                    Agregar(porNumero, comodin.Numero, string.IsNullOrWhiteSpace(comodin.Nombre) ? "Comodín " + comodin.Numero : comodin.Nombre, null, true);
            }
            return porNumero.Values.OrderBy(f => ReglasNumero.Orden(f.Numero)).ToList();
        }

        private static IEnumerable<string> Numeros(TipoJuegoDto t)
        {
            if (t.PermiteCero) yield return "0";
            if (t.PermiteDobleCero) yield return "00";
            // Numbers are two-digit and capped at 99; NumeroMaximo 36 yields "01" to "36" after
            // any "0" and "00".
            for (int i = 1; i <= Math.Min(t.NumeroMaximo, 99); i++) yield return i.ToString("00");
        }

        private static void Agregar(Dictionary<string, FiguraBuscable> porNumero, string numero, string nombre, string alias, bool comodin, TipoJuegoDto tipoImagen = null)
        {
            // A blank name is replaced by the alias, and an entry with neither is dropped.
            if (string.IsNullOrWhiteSpace(nombre)) { nombre = alias; alias = null; }
            if (string.IsNullOrWhiteSpace(nombre)) return;
            // The first game to add a number sets its name, wildcard flag and image type; names
            // from later games become aliases.
            if (!porNumero.TryGetValue(numero, out var figura))
            {
                figura = new FiguraBuscable { Numero = numero, Nombre = nombre.Trim(), EsComodin = comodin, TipoImagen = tipoImagen };
                porNumero[numero] = figura;
            }
            else
            {
                AgregarAlias(figura, nombre);
            }
            AgregarAlias(figura, alias);
        }

        private static void AgregarAlias(FiguraBuscable f, string alias)
        {
            if (string.IsNullOrWhiteSpace(alias)) return;
            var clave = Clave(alias);
            if (clave.Length == 0 || clave == Clave(f.Nombre) || f.Alias.Any(a => Clave(a) == clave)) return;
            f.Alias.Add(alias.Trim());
        }

        public static List<FiguraBuscable> Filtrar(IEnumerable<FiguraBuscable> opciones, string texto)
        {
            var lista = (opciones ?? Enumerable.Empty<FiguraBuscable>()).ToList();
            var q = Clave(texto);
            // Empty text, or text with no letters or digits, returns every option unfiltered.
            if (q.Length == 0) return lista;
            return lista
                .Select(f => new { Figura = f, Rango = Rango(f, q) })
                .Where(x => x.Rango >= 0)
                .OrderBy(x => x.Rango)
                .ThenBy(x => ReglasNumero.Orden(x.Figura.Numero))
                .Select(x => x.Figura)
                .ToList();
        }

        private static int Rango(FiguraBuscable f, string q)
        {
            // Rank 0 is an exact number match, and a single digit 1 to 9 also matches its
            // two-digit form: "7" finds "07".
            if (q == f.Numero || (q.Length == 1 && q[0] >= '1' && q[0] <= '9' && f.Numero == "0" + q)) return 0;
            int mejor = -1;
            foreach (var nombre in new[] { f.Nombre }.Concat(f.Alias))
            {
                var r = RangoNombre(nombre, q);
                // The lowest rank over the name and all aliases is kept, and -1 means no match.
                if (r >= 0 && (mejor < 0 || r < mejor)) mejor = r;
            }
            return mejor;
        }

        private static int RangoNombre(string nombre, string q)
        {
            var claveCompleta = Clave(nombre);
            if (claveCompleta.Length == 0) return -1;
            // Rank 1 when the whole key starts with the query, 2 when a word starts with it, 3
            // when it appears anywhere; for "LEON" the query "EO" gives 3.
            if (claveCompleta.StartsWith(q, StringComparison.Ordinal)) return 1;
            foreach (var palabra in Figuras.SinAcentos(nombre).Split(new[] { ' ', '-', '.', ',', '/' }, StringSplitOptions.RemoveEmptyEntries))
                if (Clave(palabra).StartsWith(q, StringComparison.Ordinal)) return 2;
            return claveCompleta.IndexOf(q, StringComparison.Ordinal) >= 0 ? 3 : -1;
        }

        public static string Clave(string texto)
        {
            if (string.IsNullOrEmpty(texto)) return string.Empty;
            var sb = new StringBuilder(texto.Length);
            // Keeps only letters and digits after removing accents and uppercasing; "Gallo-Rojo"
            // becomes "GALLOROJO".
            foreach (var ch in Figuras.SinAcentos(texto).ToUpperInvariant())
                if (char.IsLetterOrDigit(ch)) sb.Append(ch);
            return sb.ToString();
        }
    }
}
