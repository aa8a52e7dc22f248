/*
 * Builds the plain-text body of printed sale tickets, sales summaries and ticket listings, each
 * time starting a builder from PrinterService.NuevoTicket, writing the shop-name header, adding
 * lines and returning its Texto. Venta reads the catalog for game order, currency symbol and
 * figure names. It prints draws that have a SorteoId in one block, and then prints the remaining
 * plays as tripleta groups. ResumenVentas and ListadoTickets compute their totals from the report
 * items they are given. LineaPenultima is shared static state that every later Venta call reads.
 */
using Apuesta.Contracts;
using Apuesta.Taquilla.Domain;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Apuesta.Taquilla.Printing
{
    /// <summary>Redacta el texto de los tickets de venta y de los reportes impresos.</summary>
    public static class TicketFormatter
    {
        /// <summary>
        /// Texto opcional de la penultima linea del ticket de venta; null o vacio = no se muestra.
        /// </summary>
        public static Func<string> LineaPenultima { get; set; }

        /// <summary>
        /// Spanish formatting is used for money amounts and weekday names, while clock times use
        /// the invariant culture so the AM/PM suffix always prints in that form.
        /// </summary>
        private static readonly CultureInfo Es = CultureInfo.GetCultureInfo("es-ES");

        /// <summary>
        /// Prints at most two decimals and drops trailing zeros, grouping in the Spanish style:
        /// 1500.5 gives "1.500,5" and 10 gives "10".
        /// </summary>
        private static string Corto(decimal m) => m.ToString("#,##0.##", Es);

        /// <summary>
        /// Returns the Spanish weekday name, passed through Figuras.SinAcentos and then
        /// upper-cased.
        /// </summary>
        private static string DiaSemana(DateTime d) =>
            Figuras.SinAcentos(d.ToString("dddd", Es)).ToUpperInvariant();

        /// <summary>Linea del membrete: solo el nombre de la taquilla.</summary>
        private static void Encabezado(TicketBuilder t, Catalogo cat)
        {
            t.Centro(cat.Taquilla.Nombre);
        }

        public static string Venta(TicketDto ticket, Catalogo cat)
        {
            string simbolo = cat.Divisa(ticket.DivisaId)?.Simbolo ?? string.Empty;
            TicketBuilder t = PrinterService.NuevoTicket();
            Encabezado(t, cat);
            t.Extremos(DiaSemana(ticket.CreatedAt) + " " + ticket.CreatedAt.ToString("dd/MM/yy"),
                ticket.CreatedAt.ToString("hh:mm:ss tt", CultureInfo.InvariantCulture));
            t.Extremos("Numero:" + ticket.Control, "Serial:" + ticket.Serial);
            t.Linea('=');

            // Draw plays are grouped by draw and game. Games missing from the catalog sort after
            // the others at position 999, and groups are then ordered by draw time and draw name.
            foreach (IGrouping<(int? SorteoId, int JuegoId, string Juego, string SorteoNombre,
                string SorteoHora), TicketJugadaDto> grupo in
                ticket.Jugadas.Where(j => j.SorteoId.HasValue)
                .GroupBy(j => (j.SorteoId, j.JuegoId, j.Juego, j.SorteoNombre, j.SorteoHora))
                .OrderBy(g => cat.Juego(g.Key.JuegoId)?.Posicion ?? 999).ThenBy(g => g.Key.SorteoHora)
                .ThenBy(g => g.Key.SorteoNombre ?? string.Empty, StringComparer.Ordinal))
            {
                // When the draw has no name, the game name becomes the heading.
                string titulo = string.IsNullOrWhiteSpace(grupo.Key.SorteoNombre) ? grupo.Key.Juego
                    : grupo.Key.SorteoNombre;
                t.CentroNegrita(titulo + " " + Catalogo.HoraBonita(grupo.Key.SorteoHora));
                // The first play's TipoSlug stands for the whole group.
                bool figura = MuestraFigura(cat, grupo.First().TipoSlug, grupo.Key.JuegoId);
                JuegoDto juego = cat.Juego(grupo.Key.JuegoId);
                // When figures are shown, or the number counts as a letter, a cell has the form "
                // 5-" plus the abbreviated figure name, followed by "x" and the amount. Without
                // figures, number 5 with amount 10 gives " 5x10".
                List<string> celdas = grupo.OrderBy(j => ReglasNumero.Orden(j.Numero))
                    .Select(j => (figura || ReglasNumero.EsLetra(j.Numero)
                        ? j.Numero.PadLeft(2) + "-" + Figuras.Abreviar(cat.NombreFigura(juego, j.Numero), 4)
                        : j.Numero.PadLeft(2)) + "x" + Corto(j.Monto)).ToList();
                t.Columnas(celdas, PrinterService.ColumnasJugadas);
            }
            // Plays without a SorteoId are grouped by game, draw date and the tripleta's start and
            // end, and each group is printed with its own heading.
            foreach (IGrouping<(int JuegoId, string Juego, DateTime FechaSorteo, string TripletaDesde,
                DateTime? TripletaHastaFecha, string TripletaHasta), TicketJugadaDto> grupo in
                ticket.Jugadas.Where(j => !j.SorteoId.HasValue)
                .GroupBy(j => (j.JuegoId, j.Juego, j.FechaSorteo, j.TripletaDesde, j.TripletaHastaFecha,
                    j.TripletaHasta))
                .OrderBy(g => cat.Juego(g.Key.JuegoId)?.Posicion ?? 999).ThenBy(g => g.Key.FechaSorteo)
                .ThenBy(g => g.Key.TripletaDesde))
            {
                string titulo = (grupo.Key.Juego ?? string.Empty).ToUpperInvariant();
                // The heading always begins with "TRIPLETA", and the prefix is only added when the
                // game name lacks it.
                if (!titulo.StartsWith("TRIPLETA", StringComparison.Ordinal)) titulo = "TRIPLETA " + titulo;
                // When TripletaHasta is null, the start time is also used as the end time.
                string rango = string.IsNullOrEmpty(grupo.Key.TripletaDesde) ? string.Empty
                    : Hora12(grupo.Key.TripletaDesde) + " - " + Hora12(grupo.Key.TripletaHasta
                        ?? grupo.Key.TripletaDesde);
                // The range joins the title on one line only when the total length, including the
                // space, fits within the builder's width. Otherwise the title and the range go on
                // two lines.
                if (rango.Length == 0) t.IzquierdaNegrita(titulo);
                else if (titulo.Length + 1 + rango.Length <= t.Ancho) t.IzquierdaNegrita(titulo + " " + rango);
                else { t.IzquierdaNegrita(titulo); t.IzquierdaNegrita(rango); }
                foreach (TicketJugadaDto j in grupo.OrderBy(x => x.Indice))
                    t.Izquierda(j.Numero.Replace(",", ", ") + "x" + j.Monto.ToString("#,##0.00", Es));
            }

            t.Linea('=');
            t.Total("(" + ticket.CantidadJugadas + " Jug) TOTAL:", ticket.Total, simbolo);
            // The optional line only prints when the delegate is set and returns text that is not
            // blank.
            string penultima = LineaPenultima?.Invoke();
            if (!string.IsNullOrWhiteSpace(penultima)) t.Centro(penultima.Trim());
            string pie = cat.Taquilla.PieTicket;
            if (!string.IsNullOrWhiteSpace(pie)) t.Centro(pie.Trim());
            return t.Texto;
        }

        /// <summary>"14:00:00"/"14:00" -> "02:00 PM".</summary>
        private static string Hora12(string hhmm)
        {
            // Accepts "HH:mm" or "HH:mm:ss". Text that cannot be parsed is returned unchanged, and
            // null becomes an empty string.
            return DateTime.TryParseExact(hhmm ?? string.Empty, new[] { "HH:mm", "HH:mm:ss" },
                CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime dt)
                ? dt.ToString("hh:mm tt", CultureInfo.InvariantCulture) : hhmm ?? string.Empty;
        }

        /// <summary>Indica si el tipo de numeracion del juego muestra figura; sin tipo conocido, si.</summary>
        private static bool MuestraFigura(Catalogo cat, string tipoSlug, int juegoId)
        {
            JuegoDto juego = cat.Juego(juegoId);
            // A game found in the catalog uses its numbering type. Only an unknown game falls back
            // to looking up the session's types by slug.
            TipoJuegoDto tipo = juego != null ? cat.TipoNumeracion(juego)
                : cat.Sesion.TiposJuego.FirstOrDefault(x => x.Slug == tipoSlug);
            return tipo == null || tipo.MuestraFigura;
        }

        /// <summary>Resumen o reporte detallado de ventas por juego.</summary>
        public static string ResumenVentas(ReporteVentasDto r, DivisaDto divisa, bool detallado,
            Catalogo cat, DateTime ahora)
        {
            string simbolo = divisa?.Simbolo ?? string.Empty;
            TicketBuilder t = PrinterService.NuevoTicket();
            Encabezado(t, cat);
            t.Centro(detallado ? "REPORTE DE VENTAS" : "RESUMEN DE VENTAS");
            t.Izquierda("Impreso: " + ahora.ToString("dd/MM/yyyy hh:mm tt", CultureInfo.InvariantCulture));
            t.Izquierda("Periodo: " + r.Desde.ToString("dd/MM/yyyy") + " - " + r.Hasta.ToString("dd/MM/yyyy"));
            // The detailed version adds one per-game section for each amount before the shared
            // totals.
            if (detallado)
            {
                Seccion(t, "VENTAS", r.Items, i => i.Venta, simbolo);
                Seccion(t, "COMISION", r.Items, i => i.Comision, simbolo);
                Seccion(t, "PREMIOS", r.Items, i => i.Premio, simbolo);
                Seccion(t, "PAGADO", r.Items, i => i.Pagado, simbolo);
            }
            decimal totalVentas = r.Items.Sum(i => i.Venta);
            decimal totalComision = r.Items.Sum(i => i.Comision);
            decimal totalPremios = r.Items.Sum(i => i.Premio);
            decimal totalPagado = r.Items.Sum(i => i.Pagado);
            t.Linea('=');
            t.Total("TOT. VENTAS:", totalVentas, simbolo);
            t.Total("TOT. COMISION:", totalComision, simbolo);
            t.Total("TOT. PREMIOS:", totalPremios, simbolo);
            t.Linea('=');
            // Net equals sales minus commission minus prizes: with 1000, 100 and 500 this prints
            // 400.
            t.Total("TOT. NETO:", totalVentas - totalComision - totalPremios, simbolo);
            if (r.ParticipacionPct > 0)
            {
                // The percentage is a fraction, so 0.1 prints as "10%". The participation amount
                // comes from the report itself and is not recalculated here.
                t.Total("PARTICIP. " + (r.ParticipacionPct * 100).ToString("0.##", CultureInfo.InvariantCulture)
                    + "%:", r.Participacion, simbolo);
                t.Linea('=');
                t.Total("NETO FINAL:", totalVentas - totalComision - totalPremios - r.Participacion, simbolo);
            }
            t.Vacia();
            t.Vacia();
            t.Total("TOT. PAGADO:", totalPagado, simbolo);
            // The unpaid amount is never negative: with 500 in prizes and 600 paid it prints 0.
            t.Total("POR PAGAR:", Math.Max(0m, totalPremios - totalPagado), simbolo);
            return t.Texto;
        }

        private static void Seccion(TicketBuilder t, string titulo, List<ReporteVentaItemDto> items,
            Func<ReporteVentaItemDto, decimal> valor, string simbolo)
        {
            t.Linea('-');
            t.Centro("**** " + titulo + " ****");
            foreach (ReporteVentaItemDto i in items)
            {
                // Each game gets one line, holding the value that the selector picks out for that
                // section.
                t.Total(Figuras.SinAcentos(i.Juego).ToUpperInvariant(), valor(i), simbolo);
            }
        }

        /// <summary>Listado de tickets por estado con totales al pie.</summary>
        public static string ListadoTickets(IList<ReporteTicketItemDto> lista, int? estado,
            DivisaDto divisa, Catalogo cat, DateTime desde, DateTime hasta, DateTime ahora)
        {
            string simbolo = divisa?.Simbolo ?? string.Empty;
            TicketBuilder t = PrinterService.NuevoTicket();
            Encabezado(t, cat);
            string titulo = estado.HasValue
                ? EstadoTicket.Plural(estado.Value).ToUpperInvariant() : "TICKETS";
            t.Centro("LISTADO DE " + titulo);
            t.Izquierda("Impreso: " + ahora.ToString("dd/MM/yyyy hh:mm tt", CultureInfo.InvariantCulture));
            t.Izquierda("Periodo: " + desde.ToString("dd/MM/yyyy") + " - " + hasta.ToString("dd/MM/yyyy"));
            t.Linea('-');
            foreach (ReporteTicketItemDto i in lista)
            {
                string nombreEstado = EstadoTicket.Nombre(i.Estado).ToUpperInvariant();
                // The state name is cut to its first four letters to save width on the line.
                string etiqueta = "No." + i.Control + " " + (nombreEstado.Length > 4 ? nombreEstado.Substring(0, 4) : nombreEstado);
                // Prize amounts are marked with asterisks, except on tickets in state -1.
                if (i.Premio > 0 && i.Estado != EstadoTicket.Anulado) etiqueta += " *" + Corto(i.Premio) + "*";
                t.Total(etiqueta, i.Total, simbolo);
            }
            // Tickets in state -1 are left out of every total except T.ANULADOS, which adds up
            // only their sale totals.
            List<ReporteTicketItemDto> validos = lista.Where(i => i.Estado != EstadoTicket.Anulado).ToList();
            t.Linea('=');
            t.Total("T.VENTAS:", validos.Sum(i => i.Total), simbolo);
            t.Total("T.PREMIOS:", validos.Sum(i => i.Premio), simbolo);
            // Prizes in state 2 count as paid, while those in state 1 count as still to be paid.
            t.Total("T.PAGADO:", validos.Where(i => i.Estado == EstadoTicket.Pagado).Sum(i => i.Premio), simbolo);
            t.Total("T.X PAGAR:", validos.Where(i => i.Estado == EstadoTicket.Ganador).Sum(i => i.Premio), simbolo);
            t.Total("T.ANULADOS:", lista.Where(i => i.Estado == EstadoTicket.Anulado).Sum(i => i.Total), simbolo);
            return t.Texto;
        }
    }
}
