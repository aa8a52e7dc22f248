/*
 * Maps bet numbers to animal figure names through a fixed table, and a game type's own figure list
 * can override the table. Lookups run from number to name (Nombre), from name back to the table
 * number (NumeroDeSiempre), and from name to a short uppercase tag (Abreviar). All name
 * comparisons and abbreviations pass through SinAcentos, which strips diacritics, so accented and
 * plain spellings match and print alike.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Apuesta.Contracts;

namespace Apuesta.Taquilla.Domain
{
    /// <summary>Las figuras del juego de los animales.</summary>
    public static class Figuras
    {
        /// <summary>
        /// Keys are exact strings: "0", "00", and "01" to "99" with a leading zero, so "1" or "001"
        /// find nothing. Both the number-to-name and name-to-number searches read this one table.
        /// </summary>
        static readonly Dictionary<string, string> Nombres = new Dictionary<string, string>
        {
            { "0", "Delfín" }, { "00", "Ballena" }, { "01", "Carnero" }, { "02", "Toro" },
            { "03", "Ciempiés" }, { "04", "Alacrán" }, { "05", "León" }, { "06", "Rana" },
            { "07", "Perico" }, { "08", "Ratón" }, { "09", "Águila" }, { "10", "Tigre" },
            { "11", "Gato" }, { "12", "Caballo" }, { "13", "Mono" }, { "14", "Paloma" },
            { "15", "Zorro" }, { "16", "Oso" }, { "17", "Pavo" }, { "18", "Burro" },
            { "19", "Chivo" }, { "20", "Cochino" }, { "21", "Gallo" }, { "22", "Camello" },
            { "23", "Cebra" }, { "24", "Iguana" }, { "25", "Gallina" }, { "26", "Vaca" },
            { "27", "Perro" }, { "28", "Zamuro" }, { "29", "Elefante" }, { "30", "Caimán" },
            { "31", "Lapa" }, { "32", "Ardilla" }, { "33", "Pescado" }, { "34", "Venado" },
            { "35", "Jirafa" }, { "36", "Culebra" }, { "37", "Tortuga" }, { "38", "Búfalo" },
            { "39", "Lechuza" }, { "40", "Avispa" }, { "41", "Canguro" }, { "42", "Tucán" },
            { "43", "Mariposa" }, { "44", "Chigüire" }, { "45", "Garza" }, { "46", "Puma" },
            { "47", "Pavo Real" }, { "48", "Puercoespín" }, { "49", "Pereza" }, { "50", "Canario" },
            { "51", "Pelícano" }, { "52", "Pulpo" }, { "53", "Caracol" }, { "54", "Grillo" },
            { "55", "Oso Hormiguero" }, { "56", "Tiburón" }, { "57", "Pato" }, { "58", "Hormiga" },
            { "59", "Pantera" }, { "60", "Camaleón" }, { "61", "Panda" }, { "62", "Cachicamo" },
            { "63", "Cangrejo" }, { "64", "Gavilán" }, { "65", "Araña" }, { "66", "Lobo" },
            { "67", "Avestruz" }, { "68", "Jaguar" }, { "69", "Conejo" }, { "70", "Bisonte" },
            { "71", "Guacamaya" }, { "72", "Gorila" }, { "73", "Hipopótamo" }, { "74", "Turpial" },
            { "75", "Guácharo" }, { "76", "Rinoceronte" }, { "77", "Pingüino" }, { "78", "Antílope" },
            { "79", "Calamar" }, { "80", "Murciélago" }, { "81", "Cuervo" }, { "82", "Cucaracha" },
            { "83", "Búho" }, { "84", "Camarón" }, { "85", "Hámster" }, { "86", "Buey" },
            { "87", "Cabra" }, { "88", "Erizo de Mar" }, { "89", "Anguila" }, { "90", "Hurón" },
            { "91", "Morrocoy" }, { "92", "Cisne" }, { "93", "Gaviota" }, { "94", "Paují" },
            { "95", "Escarabajo" }, { "96", "Caballito de Mar" }, { "97", "Loro" },
            { "98", "Cocodrilo" }, { "99", "Guacharito" }
        };

        public static string Nombre(string numero)
        {
            string n;
            // Null or unknown numbers give an empty string, never null, so callers can print the
            // result directly.
            return numero != null && Nombres.TryGetValue(numero, out n) ? n : string.Empty;
        }

        /// <summary>
        /// Nombre de la figura de un número: la figura propia de la numeración cuando la trae y,
        /// si no, la tabla fija.
        /// </summary>
        public static string Nombre(string numero, TipoJuegoDto tipo)
        {
            // Propia skips type figures whose name is blank, so the fixed table is used in that
            // case. If the table also lacks the number, the result is empty.
            string propia = Propia(numero, tipo)?.Nombre;
            return string.IsNullOrWhiteSpace(propia) ? Nombre(numero) : propia;
        }

        /// <summary>
        /// El número de la tabla que corresponde a un nombre de figura. Se comparan sin tildes ni
        /// mayúsculas, para que "Vaca " y "VACA" o "Águila" y "AGUILA" sean el mismo.
        /// </summary>
        public static string NumeroDeSiempre(string nombre)
        {
            // A linear scan returns the first key whose accent-free uppercase name equals the
            // trimmed input. For example, " águila" becomes "AGUILA" and matches "09". Null means
            // no match.
            if (string.IsNullOrWhiteSpace(nombre)) return null;
            string buscado = SinAcentos(nombre.Trim()).ToUpperInvariant();
            foreach (var par in Nombres)
                if (SinAcentos(par.Value).ToUpperInvariant() == buscado) return par.Key;
            return null;
        }

        /// <summary>Si la numeración trae nombre propio para el número.</summary>
        public static bool EsPropia(string numero, TipoJuegoDto tipo) => Propia(numero, tipo) != null;

        static FiguraTipoDto Propia(string numero, TipoJuegoDto tipo)
        {
            // A type figure counts only when its number matches exactly and its name is not blank;
            // null entries in the list are skipped.
            if (numero == null || tipo?.Figuras == null) return null;
            return tipo.Figuras.FirstOrDefault(f => f != null && f.Numero == numero
                && !string.IsNullOrWhiteSpace(f.Nombre));
        }

        /// <summary>
        /// Abreviatura de una figura: el nombre sin tildes, en mayúsculas y cortado a los primeros
        /// caracteres. Así SANTA CLARA queda SANT y ÁGUILA queda AGUI.
        /// </summary>
        public static string Abreviado(string numero, int largo = 4) => Abreviar(Nombre(numero), largo);
        public static string Abreviar(string nombre, int largo = 4)
        {
            // Null becomes empty, and names no longer than the limit come back whole. Example:
            // "Oso Hormiguero" with the default of 4 gives "OSO ", keeping the space.
            string n = SinAcentos(nombre ?? string.Empty).ToUpperInvariant();
            return n.Length <= largo ? n : n.Substring(0, largo);
        }

        public static string SinAcentos(string texto)
        {
            // Null and empty input are returned as they are.
            if (string.IsNullOrEmpty(texto)) return texto;
            var sb = new StringBuilder();
            // FormD splits each accented letter into a base letter plus a combining mark. Dropping
            // the marks and recomposing with FormC turns "Chigüire" into "Chiguire" and "Caimán"
            // into "Caiman".
            foreach (char c in texto.Normalize(NormalizationForm.FormD))
                if (char.GetUnicodeCategory(c) != System.Globalization.UnicodeCategory.NonSpacingMark)
                    sb.Append(c);
            return sb.ToString().Normalize(NormalizationForm.FormC);
        }
    }
}
