/*
 * Wraps a session object and answers catalogue questions from its lists of games, game types,
 * currencies and draws, plus static helpers that format times, amounts and colours for tickets and
 * screens. Most lookups go through TipoNumeracion, which picks a game's numbering type, so bet
 * normalisation, tab grouping, triple checks and figure names all rely on the same type.
 * EsTripleta splits games into draw games and tripletas. JuegosSorteo feeds both Pestanas and
 * SorteosAbiertos, and BuscarSorteo skips tripletas the same way. Every query reads the session
 * lists on each call, with no cached copies.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using Apuesta.Contracts;

namespace Apuesta.Taquilla.Domain
{
    /// <summary>Envoltura sobre la sesión con búsquedas y formatos de los catálogos.</summary>
    public sealed class Catalogo
    {
        /// <summary>
        /// Set once in the constructor and never null afterwards; every lookup below reads its
        /// lists directly.
        /// </summary>
        public SesionDto Sesion { get; }

        public Catalogo(SesionDto sesion)
        {
            // Rejecting null here lets the members below use Sesion without further checks.
            Sesion = sesion ?? throw new ArgumentNullException(nameof(sesion));
        }

        public TaquillaDto Taquilla => Sesion.Taquilla;
        public List<DivisaDto> Divisas => Sesion.Divisas;

        /// <summary>
        /// Both are linear searches by id that return null when nothing matches and the first match
        /// if ids repeat.
        /// </summary>
        public DivisaDto Divisa(int id) => Sesion.Divisas.FirstOrDefault(d => d.Id == id);
        public JuegoDto Juego(int id) => Sesion.Juegos.FirstOrDefault(j => j.Id == id);

        public TipoJuegoDto TipoNumeracion(JuegoDto juego)
        {
            if (juego == null) return null;
            // The numbering type id is tried first. When it matches no type, the game's own type
            // id is tried, so a game with no separate numbering still gets a type. The result is
            // null when neither matches.
            return Sesion.TiposJuego.FirstOrDefault(t => t.Id == juego.TipoNumeracionId)
                ?? Sesion.TiposJuego.FirstOrDefault(t => t.Id == juego.TipoJuegoId);
        }

        public JuegoDivisaConfigDto Config(int juegoId, int divisaId)
        {
            var j = Juego(juegoId);
            // Null when the game is unknown or has no configuration for that currency; both
            // searches take the first match.
            return j?.Configuraciones.FirstOrDefault(c => c.DivisaId == divisaId);
        }

        /// <summary>Tripleta: tiene un juego base o su tipo es tripleta.</summary>
        public static bool EsTripleta(JuegoDto j) =>
            j != null && (j.JuegoBaseId.HasValue || j.TipoSlug == TipoJuegoSlug.Tripleta);

        /// <summary>Letras comodín del juego.</summary>
        public static IEnumerable<NumeroEspecialDto> Especiales(JuegoDto juego) =>
            juego?.Especiales ?? Enumerable.Empty<NumeroEspecialDto>();

        /// <summary>
        /// Exact, case-sensitive match on the special's number; a null game yields an empty
        /// sequence from Especiales, so the result is null.
        /// </summary>
        public static NumeroEspecialDto Especial(JuegoDto juego, string numero) =>
            Especiales(juego).FirstOrDefault(e => e.Numero == numero);

        /// <summary>
        /// Keeps only specials whose number ReglasNumero.EsLetra accepts, so numeric specials never
        /// reach the wildcard letters passed to normalisation.
        /// </summary>
        public static List<string> LetrasComodin(JuegoDto juego) =>
            Especiales(juego).Where(e => ReglasNumero.EsLetra(e.Numero)).Select(e => e.Numero).ToList();

        /// <summary>Todas las letras que admite algún juego.</summary>
        public IEnumerable<string> TodasLasLetras =>
            Sesion.Juegos.SelectMany(LetrasComodin).Distinct();

        /// <summary>
        /// Normaliza un número según el tipo del juego: fijo, terminal o triple.
        /// Devuelve null si el número no es válido para ese tipo.
        /// </summary>
        public string NormalizarNumero(JuegoDto juego, string entrada)
        {
            var tipo = TipoNumeracion(juego);
            // A game whose type can't be resolved can't be normalised, so the entry is rejected
            // outright.
            if (tipo == null) return null;
            // Triple types first try the triple format. If that fails, the entry is retried as an
            // ordinary number only when the game has a terminal multiplier. Example: a triple game
            // with MultiplicadorTerminal set sends an entry the triple rule rejects on to the
            // general rule; without the multiplier the result is null.
            if (tipo.EsTriple)
            {
                var t = ReglasNumero.NormalizarTriple(entrada);
                if (t != null) return t;
                if (juego == null || !juego.MultiplicadorTerminal.HasValue) return null;
            }
            // Used for non-triple types and for the terminal fallback. It passes the type's
            // maximum, zero and double-zero flags and the game's wildcard letters to
            // ReglasNumero.Normalizar.
            return ReglasNumero.Normalizar(entrada, tipo.NumeroMaximo, tipo.PermiteCero,
                tipo.PermiteDobleCero, LetrasComodin(juego));
        }

        /// <summary>
        /// Pestaña en la que se agrupa un juego en el árbol de ventas. Es la
        /// pestaña de su tipo de numeración o, si no la trae, "Sorteos".
        /// </summary>
        public string Pestana(JuegoDto juego)
        {
            string p = TipoNumeracion(juego)?.Pestana;
            // Blank or missing names fall back to "Sorteos". Other names are trimmed, so " Loto "
            // and "Loto" group into the same tab.
            return string.IsNullOrWhiteSpace(p) ? "Sorteos" : p.Trim();
        }

        /// <summary>
        /// Pestañas del árbol de ventas para una divisa, ordenadas por la menor posición de sus
        /// juegos.
        /// </summary>
        public List<string> Pestanas(int divisaId) =>
            JuegosSorteo(divisaId).GroupBy(Pestana)
                .OrderBy(g => g.Min(j => j.Posicion))
                .Select(g => g.Key).ToList();

        /// <summary>El tipo de numeración del juego es de triples.</summary>
        public bool EsTriple(JuegoDto juego) => TipoNumeracion(juego)?.EsTriple ?? false;

        /// <summary>
        /// Nombre de la figura de un número: el del número especial del juego si lo
        /// trae y, si no, el de la numeración del juego o la tabla de figuras.
        /// </summary>
        public string NombreFigura(JuegoDto juego, string numero)
        {
            // A non-empty name on the game's special number wins. Otherwise Figuras.Nombre tries
            // the type's own figure and then the fixed table, returning an empty string when
            // neither has the number.
            string nombreEspecial = Especial(juego, numero)?.Nombre;
            if (!string.IsNullOrEmpty(nombreEspecial)) return nombreEspecial;
            return Figuras.Nombre(numero, TipoNumeracion(juego));
        }

        /// <summary>
        /// Juegos de sorteo con configuración para la divisa, por posición y nombre.
        /// Las tripletas no son un juego de sorteo.
        /// </summary>
        public IEnumerable<JuegoDto> JuegosSorteo(int divisaId) =>
            Sesion.Juegos.Where(j => !EsTripleta(j)
                && j.Configuraciones.Any(c => c.DivisaId == divisaId))
                .OrderBy(j => j.Posicion).ThenBy(j => j.Nombre);

        /// <summary>
        /// Tripletas que esta taquilla puede operar en la divisa, por posición y nombre.
        /// Solo entran las que tienen configuración para esa divisa.
        /// </summary>
        public IEnumerable<JuegoDto> Tripletas(int divisaId) =>
            Sesion.Juegos.Where(j => EsTripleta(j) && j.Configuraciones.Any(c => c.DivisaId == divisaId))
                .OrderBy(j => j.Posicion).ThenBy(j => j.Nombre);

        /// <summary>El catálogo trae alguna tripleta, haya venta o no.</summary>
        public bool HayTripletas => Sesion.Juegos.Any(EsTripleta);

        /// <summary>Sorteos abiertos de los juegos de sorteo de la divisa, por posición del juego,
        /// fecha y nombre.</summary>
        public IEnumerable<SorteoVenta> SorteosAbiertos(int divisaId) =>
            JuegosSorteo(divisaId).SelectMany(j => j.Sorteos.Select(s => new SorteoVenta { Juego = j, Sorteo = s }))
                .Where(sv => sv.EstaAbierto)
                .OrderBy(sv => sv.Juego.Posicion).ThenBy(sv => sv.Sorteo.FechaHora)
                .ThenBy(sv => sv.Sorteo.Nombre ?? string.Empty, StringComparer.Ordinal);

        /// <summary>
        /// Searches only draw games, in session order, and returns the first draw with that id. It
        /// ignores currency and open state, never finds tripleta draws, and returns null when
        /// nothing matches.
        /// </summary>
        public SorteoVenta BuscarSorteo(int sorteoId)
        {
            foreach (var j in Sesion.Juegos.Where(x => !EsTripleta(x)))
            {
                var s = j.Sorteos.FirstOrDefault(x => x.Id == sorteoId);
                if (s != null) return new SorteoVenta { Juego = j, Sorteo = s };
            }
            return null;
        }

        // -------- presentación --------
        static readonly CultureInfo Cultura = CultureInfo.GetCultureInfo("es-ES");

        /// <summary>
        /// La hora del sorteo, de 24 horas, en texto de 12 y sin segundos.
        /// </summary>
        public static string HoraBonita(string hhmm)
        {
            DateTime t;
            // Reads 24-hour text with or without seconds and writes it as 12-hour with AM/PM, so
            // "14:30:00" becomes "2:30 PM". Input that doesn't parse comes back unchanged, and
            // null becomes an empty string.
            return DateTime.TryParseExact(hhmm ?? string.Empty, new[] { "HH:mm", "HH:mm:ss" },
                CultureInfo.InvariantCulture, DateTimeStyles.None, out t)
                ? t.ToString("h:mm tt", CultureInfo.InvariantCulture) : hhmm ?? string.Empty;
        }

        /// <summary>
        /// Fecha y hora del sorteo, en 12 horas. Si el sorteo es de otro día lleva la fecha; si no,
        /// solo la hora.
        /// </summary>
        public static string FechaHoraBonita(DateTime fechaHora, DateTime diaReferencia)
        {
            string hora = fechaHora.ToString("h:mm tt", CultureInfo.InvariantCulture);
            // Only the calendar day is compared. A draw at 23:00 on the reference day shows just
            // the time, while one at 00:30 the next day shows its day and month before "12:30 AM".
            return fechaHora.Date == diaReferencia.Date
                ? hora
                : fechaHora.ToString("dd/MM", CultureInfo.InvariantCulture) + " " + hora;
        }

        /// <summary>La ventana de una tripleta. Si cabe en el día del ticket, sin fechas.</summary>
        public static string VentanaTripleta(TicketJugadaDto j, DateTime fechaTicket)
        {
            DateTime desde = j.FechaSorteo.Date;
            // The window ends on TripletaHastaFecha when it is set, otherwise on the draw date
            // itself.
            DateTime hasta = (j.TripletaHastaFecha ?? j.FechaSorteo).Date;
            // Dates are dropped only when both ends fall on the ticket's day. Otherwise each end
            // shows its own day and month before its time.
            return desde == fechaTicket.Date && hasta == fechaTicket.Date
                ? HoraBonita(j.TripletaDesde) + " a " + HoraBonita(j.TripletaHasta)
                : desde.ToString("dd/MM", CultureInfo.InvariantCulture) + " " + HoraBonita(j.TripletaDesde)
                    + " a " + hasta.ToString("dd/MM", CultureInfo.InvariantCulture) + " " + HoraBonita(j.TripletaHasta);
        }

        public static Color ColorDivisa(DivisaDto d)
        {
            if (d != null && !string.IsNullOrWhiteSpace(d.ColorHex))
            {
                // A parseable ColorHex wins. A malformed value makes FromHtml throw, and the catch
                // lets the code-based colours below apply instead.
                try { return ColorTranslator.FromHtml(d.ColorHex); } catch (Exception) { }
            }
            // With a null currency Codigo is null, so the switch falls through to the default
            // colour.
            switch (d?.Codigo)
            {
                case "VED": return Color.Red;
                case "USD": return Color.Green;
                case "BRL": return Color.SteelBlue;
                case "COP": return Color.Blue;
                default: return Color.DodgerBlue;
            }
        }

        /// <summary>
        /// Always two decimals with es-ES grouping, so 1234.5 prints as "1.234,50".
        /// </summary>
        public static string Monto(decimal m) => m.ToString("#,##0.00", Cultura);
        /// <summary>
        /// A null currency still appends the space, leaving it trailing after the amount.
        /// </summary>
        public static string Monto(decimal m, DivisaDto d) => Monto(m) + " " + (d?.Simbolo ?? string.Empty);

        /// <summary>El bolívar no admite decimales en ningún monto.</summary>
        public static bool EsBolivar(DivisaDto d) => EsBolivar(d?.Codigo, d?.Simbolo);

        /// <summary>Misma regla sobre un código y un símbolo sueltos, para las pantallas que ya no lo traen todo.</summary>
        public static bool EsBolivar(string codigo, string simbolo) => ReglasMoneda.EsBolivar(codigo, simbolo);

        /// <summary>
        /// Only bolívar amounts are checked, and any fraction is allowed for other currencies.
        /// Example: 10.5 in bolívares returns true, while 10.0 returns false because Truncate
        /// leaves it unchanged.
        /// </summary>
        public static bool TieneDecimalesNoPermitidos(decimal monto, DivisaDto d) =>
            EsBolivar(d) && monto != decimal.Truncate(monto);

        /// <summary>
        /// Convierte los montos que escribe la UI. Acepta <c>1.500,50</c>, <c>1,500.50</c> y
        /// <c>1500.50</c> según dónde esté el separador decimal.
        /// </summary>
        public static bool TryParseMonto(string texto, out decimal monto)
        {
            monto = 0m;
            // Blank input fails before any cleaning, with monto already set to zero.
            if (string.IsNullOrWhiteSpace(texto)) return false;

            // Inner spaces are removed too, so "1 500,50" reads like "1500,50".
            string limpio = texto.Trim().Replace(" ", string.Empty);
            int ultimaComa = limpio.LastIndexOf(',');
            int ultimoPunto = limpio.LastIndexOf('.');
            // When both separators appear, the later one is the decimal mark. "1.500,50" drops the
            // dots and turns the comma into a point, while "1,500.50" drops the commas. With only
            // one kind present it is always treated as decimal, so "1,5" becomes 1.5 and "1.500"
            // is read as 1.5.
            if (ultimaComa >= 0 && ultimoPunto >= 0)
                limpio = ultimaComa > ultimoPunto
                    ? limpio.Replace(".", string.Empty).Replace(',', '.')
                    : limpio.Replace(",", string.Empty);
            else
                limpio = limpio.Replace(',', '.');

            // Signs and group separators are not allowed, so any leftover comma, sign or second
            // point fails the parse. A parsed zero is also reported as false.
            return decimal.TryParse(limpio, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out monto)
                && monto > 0m;
        }
    }
}
