/*
 * Holds the contracts for the automatic result reader. The reader fetches the day's scheduled
 * draws and posts each number it reads with figure, source and bonus flag. It gets back whether
 * the result was new, repeated or corrected, and it reports its own status, version and the page
 * it read.
 */
namespace Apuesta.Contracts;

using System;
using System.Collections.Generic;

// ----------------------------------------------------------------- lector --

// Día de sorteos del lector bucket: cada sorteo AGENDADO de un juego PLANO de la
// fuente, con su producto y cuántos minutos faltan para cerrarlo. Un sorteo abierto
// y sin resultado es el único en el que el lector actúa.
public class AgendaLectorDto
{
    public DateTime Fecha { get; set; }
    public List<SorteoLectorDto> Sorteos { get; set; } = new();
}

public class SorteoLectorDto
{
    public int SorteoId { get; set; }
    public int JuegoId { get; set; }
    public string Juego { get; set; }
    public string Fuente { get; set; }

    // El producto que describe el número en la fuente (TripleU, Sparky, ...).
    public string? Producto { get; set; }
    public string Hora { get; set; }
    public int MinutosEspera { get; set; }

    // True cuando el sorteo no tiene resultado y no está suspendido: el único en el
    // que el lector debe actuar.
    public bool Pendiente { get; set; }
}

public class ResultadoLeidoRequest
{
    public int SorteoId { get; set; }
    public DateTime Fecha { get; set; }
    public string Numero { get; set; }
    /// <summary>
    /// Figura is a non-nullable string here, while ResultadoDto.Figura is nullable.
    /// </summary>
    public string Figura { get; set; }
    public string Fuente { get; set; }
    /// <summary>
    /// Same meaning as RegistrarResultadoRequest.ConBono: whether the result carries the bonus.
    /// </summary>
    public bool ConBono { get; set; }
}

public class ResultadoLeidoResponse
{
    // nuevo / repetido / corregido, y el mensaje para el operador.
    public string Estado { get; set; }
    public string Mensaje { get; set; }
}

// Estado del lector bucket: qué página sigue y su estado de lectura.
public class EstadoLectorRequest
{
    public string Fuente { get; set; }
    /// <summary>
    /// Ok and Mensaje describe the outcome of the reader's last pass.
    /// </summary>
    public bool Ok { get; set; }
    public string Mensaje { get; set; }
    public string Version { get; set; }

    // Qué página leyó.
    public string Url { get; set; }
    public bool SoloDireccion { get; set; }
}
