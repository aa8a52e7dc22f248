/*
 * Reports remaining betting quota per game and per number in one currency, stamped with server
 * time, alongside each game's configured base quota.
 */
namespace Apuesta.Contracts;

using System;
using System.Collections.Generic;

public class CuposTaquillaDto
{
    public int DivisaId { get; set; }
    public DateTime ServerTime { get; set; }
    public List<CupoJuegoDto> Juegos { get; set; } = new();
}

public class CupoJuegoDto
{
    public int JuegoId { get; set; }
    // Cupo con el que se configuró el juego; null = sin límite.
    public decimal? Base { get; set; }
    public List<CupoNumeroDto> Numeros { get; set; } = new();
}

public class CupoNumeroDto
{
    // Null = número que aplica a todo el día (corridos de terminal).
    public int? SorteoId { get; set; }
    public string Numero { get; set; }
    /// <summary>
    /// The amount still sellable on this number. Codes SinCupo and CupoLimitado describe running
    /// out of it.
    /// </summary>
    public decimal Disponible { get; set; }
}
