/*
 * Holds report and result contracts: sales and commission totals per game for a period and one
 * currency, with a participation share, and a per-ticket listing. It also covers published draw
 * results, the request to record or correct a result, and the counts of winning lines, tickets and
 * prize money that recording produced.
 */
namespace Apuesta.Contracts;

using System;
using System.Collections.Generic;

public class ReporteVentasDto
{
    /// <summary>
    /// Desde and Hasta bound the reported period. DivisaId is the single currency that every amount
    /// in Items is expressed in.
    /// </summary>
    public DateTime Desde { get; set; }
    public DateTime Hasta { get; set; }
    public int DivisaId { get; set; }
    public decimal ParticipacionPct { get; set; }
    /// <summary>
    /// ParticipacionPct and ParticipacionEnPerdidas are inputs; Participacion is the resulting
    /// amount.
    /// </summary>
    public bool ParticipacionEnPerdidas { get; set; }
    public decimal Participacion { get; set; }
    public List<ReporteVentaItemDto> Items { get; set; } = new();
}

public class ReporteVentaItemDto
{
    public int JuegoId { get; set; }
    public string Juego { get; set; }
    public decimal Venta { get; set; }
    public decimal ComisionPct { get; set; }
    public decimal Comision { get; set; }
    public decimal Premio { get; set; }
    public decimal Pagado { get; set; }
    public decimal Total { get; set; }
}

public class ReporteTicketItemDto
{
    public int Control { get; set; }
    public DateTime Fecha { get; set; }
    public DateTime CreatedAt { get; set; }
    /// <summary>
    /// Holds an EstadoTicket value; PagadoAt and AnuladoAt are null unless the ticket reached that
    /// state.
    /// </summary>
    public int Estado { get; set; }
    public decimal Total { get; set; }
    public decimal Premio { get; set; }
    public DateTime? PagadoAt { get; set; }
    public DateTime? AnuladoAt { get; set; }
}

public class ResultadoDto
{
    public int JuegoId { get; set; }
    public string Juego { get; set; }
    public int SorteoId { get; set; }
    public string? SorteoNombre { get; set; }
    public string? Hora { get; set; }
    public DateTime Fecha { get; set; }

    /// <summary>
    /// Numero is a string so that canonical forms such as "00" or a three-digit triple survive
    /// unchanged.
    /// </summary>
    public string Numero { get; set; }
    // Para un juego de figura, la figura la elige el lector (no el tipo). Solo informativo.
    public string? Figura { get; set; }

    // Solo tripletas: dónde cae el bono. Null en el resto de los juegos.
    public string? Bono { get; set; }
}

public class RegistrarResultadoRequest
{
    public int SorteoId { get; set; }
    public DateTime Fecha { get; set; }
    public string Numero { get; set; }
    public bool Corregir { get; set; }
    /// <summary>
    /// ConBono pairs with ResultadoDto.Bono, which is only set for tripletas.
    /// </summary>
    public bool ConBono { get; set; }
    // Quién lo cargó. Lo pone el admin; el lector no lo manda y el servidor usa su usuario de
    // operador. Se guarda en `resultado.registrado_por` y sale en el detalle de cada ganador.
    public string? RegistradoPor { get; set; }
}

public class RegistrarResultadoResponse
{
    public int JugadasGanadoras { get; set; }
    public int TripletasGanadoras { get; set; }
    public int TicketsAfectados { get; set; }
    public decimal PremioTotal { get; set; }
    /// <summary>
    /// TicketsPagadosConservados counts tickets already paid that the recording left as they were.
    /// </summary>
    public int TicketsPagadosConservados { get; set; }
}
