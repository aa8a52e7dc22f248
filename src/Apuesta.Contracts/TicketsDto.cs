/*
 * Holds the ticket sale and action contracts. A sale request carries bet lines in one currency,
 * flags about adjustments and repeats, and a retry key. The response returns the stored ticket,
 * per-line adjustments and the next control number. Later actions address a ticket by control
 * number, date and optional serial.
 */
namespace Apuesta.Contracts;

using System;
using System.Collections.Generic;

public class CrearTicketRequest
{
    public List<JugadaRequest> Jugadas { get; set; } = new();
    public int DivisaId { get; set; }
    public bool AceptarAjustes { get; set; }
    public bool PermitirRepetido { get; set; }
    // Idempotencia: el cliente genera un GUID por intento de venta; si la
    // respuesta se pierde y reintenta con la misma clave, el servidor devuelve el
    // ticket ya creado en vez de crear uno duplicado.
    public Guid IdempotencyKey { get; set; }
}

public class JugadaRequest
{
    public int JuegoId { get; set; }
    public int? SorteoId { get; set; }
    public string Numero { get; set; }
    /// <summary>
    /// For bolívar currencies (see ReglasMoneda.EsBolivar), code MontoConDecimales states that the
    /// amount must be a whole number.
    /// </summary>
    public decimal Monto { get; set; }
}

public class AjusteJugadaDto
{
    public int Indice { get; set; }
    /// <summary>
    /// Codigo holds a CodigoJugada value; Indice identifies which bet line the adjustment concerns.
    /// </summary>
    public string Codigo { get; set; }
    public string Mensaje { get; set; }
    public decimal MontoSolicitado { get; set; }
    /// <summary>
    /// CodigoJugada.EliminaJugada tells whether Codigo drops the line or keeps it. Only codes 012
    /// and 014 keep it.
    /// </summary>
    public decimal MontoAceptado { get; set; }
}

public class CrearTicketResponse
{
    public TicketDto Ticket { get; set; } = null!;
    public List<AjusteJugadaDto> Ajustes { get; set; } = new();
    public int SiguienteControl { get; set; }
}

public class TicketDto
{
    public long Id { get; set; }
    public int Control { get; set; }
    public DateTime Fecha { get; set; }
    public string Serial { get; set; }
    public int DivisaId { get; set; }
    public decimal Total { get; set; }
    /// <summary>
    /// Estado holds an EstadoTicket value, such as -1 for voided or 2 for paid.
    /// </summary>
    public int Estado { get; set; }
    public int CantidadJugadas { get; set; }
    public int CantidadGanadoras { get; set; }
    public decimal PremioTotal { get; set; }
    public int JugadasAbiertas { get; set; }
    public DateTime CreatedAt { get; set; }
    public DateTime? AnuladoAt { get; set; }
    public DateTime? PagadoAt { get; set; }
    public List<TicketJugadaDto> Jugadas { get; set; } = new();
}

public class TicketJugadaDto
{
    public int Indice { get; set; }
    public int JuegoId { get; set; }
    public string Juego { get; set; }
    public string TipoSlug { get; set; }
    public int? SorteoId { get; set; }
    public string? SorteoNombre { get; set; }
    public string? SorteoHora { get; set; }
    public DateTime FechaSorteo { get; set; }
    /// <summary>
    /// Tripleta lines hold the canonical "ab,cd,ef" form produced by
    /// ReglasNumero.NormalizarTripleta.
    /// </summary>
    public string Numero { get; set; }
    public decimal Monto { get; set; }
    public decimal Multiplicador { get; set; }
    /// <summary>
    /// Per-line state, using the same EstadoTicket values as the ticket.
    /// </summary>
    public int Estado { get; set; }
    public decimal Premio { get; set; }
    public bool Aproximacion { get; set; }

    // Trazabilidad de la TRIPLETA: de qué número a qué número van los resultados que la
    // cubren y cuántos sorteos la sostienen. Null fuera de la tripleta.
    public string? TripletaDesde { get; set; }
    public string? TripletaHasta { get; set; }
    public DateTime? TripletaHastaFecha { get; set; }
    /// <summary>
    /// Being an int, TripletaSorteos cannot be null and defaults to 0 when not set.
    /// </summary>
    public int TripletaSorteos { get; set; }
}

public class TicketAccionRequest
{
    public int Control { get; set; }
    public DateTime Fecha { get; set; }
    /// <summary>
    /// Serial is optional; Control and Fecha always travel together.
    /// </summary>
    public string? Serial { get; set; }
}
