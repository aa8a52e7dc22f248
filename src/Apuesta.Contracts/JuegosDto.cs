/*
 * Holds the catalog shapes for games. A game type fixes the playable number range and zero rules.
 * Each sellable game is an instance of a type, with its payout multiplier and per-currency limits
 * and commission. It also carries the day's draws and the special numbers that the source writes
 * in words.
 */
namespace Apuesta.Contracts;

using System;
using System.Collections.Generic;

// Un tipo de juego (catálogo): define el rango de números. La figura es opcional y solo aplica
// donde MuestraFigura es true. Las figuras las elige el lector en cada sorteo (ResultadoDto.Figura);
// ya no son una lista fija del tipo.
public class TipoJuegoDto
{
    public int Id { get; set; }
    public string Slug { get; set; }
    public string Nombre { get; set; }
    /// <summary>
    /// These three values are what ReglasNumero.Normalizar takes. With NumeroMaximo 36 the valid
    /// entries are 01 to 36, plus "0" and "00" only when their flag allows them.
    /// </summary>
    public int NumeroMaximo { get; set; }
    public bool PermiteCero { get; set; }
    public bool PermiteDobleCero { get; set; }
    public bool MuestraFigura { get; set; }
    public bool EsTripleta { get; set; }
    /// <summary>
    /// When true, ReglasNumero.Normalizar(entrada, tipo) accepts any three-digit number before
    /// applying the two-digit rule.
    /// </summary>
    public bool EsTriple { get; set; }
    public string? Pestana { get; set; }
    // Solo informativo (la imagen la elige el lector/resultados por tipo de sorteo). Se conserva
    // en el contrato para no romper lectores desactualizados; ya no se muestra en la taquilla.
    public List<FiguraTipoDto> Figuras { get; set; } = new();
}

public class FiguraTipoDto
{
    /// <summary>
    /// Kept as a string so that "0" and "00" stay distinct canonical forms.
    /// </summary>
    public string Numero { get; set; }
    public string Nombre { get; set; }
}

// Un juego de la taquilla (instancia operable de un tipo).
public class JuegoDto
{
    public int Id { get; set; }
    public string Nombre { get; set; }
    public string Slug { get; set; }
    public int TipoJuegoId { get; set; }
    public string TipoSlug { get; set; }
    public int Posicion { get; set; }
    public decimal Multiplicador { get; set; }
    // Como se paga en el punto de venta. Nulo (lo habitual) = el de arriba.
    public decimal? MultiplicadorTerminal { get; set; }
    public int MinutosCierre { get; set; }
    public int? JuegoBaseId { get; set; }
    // Si está, el juego acepta la TRIPLETA de sus juegos hijos, que llegan en `Sorteos` igual
    // que los de sus fuentes.
    public int? SorteosTripleta { get; set; }
    // 1 = un número por fuente; 2 = los dos extremos de la palabra del sorteo del producto, que sale
    // troceada. Lo mira el lector para saber cuántos números manda por cada sorteo.
    public int TipoNumeracionId { get; set; }
    public List<JuegoDivisaConfigDto> Configuraciones { get; set; } = new();
    public List<SorteoDto> Sorteos { get; set; } = new();
    // Los "números" que la fuente escribe en su idioma y no en cifras, y que acaban igual que los
    // normales (Lotto Activo: GIRAR A LA IZQUIERDA = 29). El lector solo arma por coincidencia
    // EXACTA.
    public List<NumeroEspecialDto> Especiales { get; set; } = new();
}

// Número especial de un juego (catálogo `juego_numero`): la cifra que carga el lector y su nombre
// como lo escribe la fuente.
public class NumeroEspecialDto
{
    /// <summary>
    /// String for the same reason: the canonical forms "0", "00" and "07" must not collapse into
    /// integers.
    /// </summary>
    public string Numero { get; set; }
    public string Nombre { get; set; }
    public decimal Multiplicador { get; set; }
}

public class JuegoDivisaConfigDto
{
    /// <summary>
    /// DivisaId refers to DivisaDto.Id. Bet bounds and commission are therefore set separately for
    /// each currency.
    /// </summary>
    public int DivisaId { get; set; }
    public decimal MinApuesta { get; set; }
    public decimal MaxApuesta { get; set; }
    public decimal ComisionPct { get; set; }
}

public class SorteoDto
{
    public int Id { get; set; }
    public int JuegoId { get; set; }
    public string Hora { get; set; }
    public string Nombre { get; set; }
    public DateTime FechaHora { get; set; }
    public DateTime CierraAt { get; set; }
    public bool Abierto { get; set; }
    public string? Resultado { get; set; }
}
