/*
 * Holds the request and response shapes for point-of-sale login. Credentials and device data go
 * in. A token comes back with a session snapshot: server and operating dates, the point's
 * settings, and the currencies, game types and games it can sell.
 */
namespace Apuesta.Contracts;

using System;
using System.Collections.Generic;

public class ApiError
{
    public string Code { get; set; }
    public string Message { get; set; }
    /// <summary>
    /// Optional per-line corrections that travel with an error; may be null when there are none.
    /// </summary>
    public List<AjusteJugadaDto>? Ajustes { get; set; }
}

public class LoginRequest
{
    public int Grupo { get; set; }
    public string Usuario { get; set; }
    public string Password { get; set; }
    /// <summary>
    /// DeviceId is a plain string while the network and version fields are nullable. OsInfo is the
    /// kind of text Plataformas.Normalizar searches for "Android".
    /// </summary>
    public string DeviceId { get; set; }
    public string? MacAddress { get; set; }
    public string? IpLocal { get; set; }
    public string? OsInfo { get; set; }
    public string? AppVersion { get; set; }
}

public class ImpresoraRequest
{
    public string Impresora { get; set; }
}

public class LoginResponse
{
    public string Token { get; set; }
    public DateTime ExpiraAt { get; set; }
    /// <summary>
    /// The `null!` initializer leaves the property null despite its non-nullable type, so a payload
    /// that omits it yields null to the reader.
    /// </summary>
    public SesionDto Sesion { get; set; } = null!;
}

public class SesionDto
{
    public DateTime ServerTime { get; set; }
    public DateTime FechaOperacion { get; set; }
    /// <summary>
    /// Same `null!` pattern: Taquilla is null if the session payload lacks it.
    /// </summary>
    public TaquillaDto Taquilla { get; set; } = null!;
    public string? Cintillo { get; set; }
    public int CintilloResultadosMinutos { get; set; }
    public List<DivisaDto> Divisas { get; set; } = new();
    public List<TipoJuegoDto> TiposJuego { get; set; } = new();
    public List<JuegoDto> Juegos { get; set; } = new();
}

public class TaquillaDto
{
    public int Id { get; set; }
    public string Nombre { get; set; }
    public string Grupo { get; set; }
    public int GrupoCodigo { get; set; }
    public string Comercializadora { get; set; }
    public string Usuario { get; set; }
    public string? UsuarioNombre { get; set; }
    public int SiguienteControl { get; set; }
    public string? NombreImpresora { get; set; }
    public int MinutosAnulacion { get; set; }
    public string? Mensaje { get; set; }
    public string? PieTicket { get; set; }
    public int? Diseno { get; set; }
}

// Diseño de ticket permitido al cliente de la taquilla.
public static class DisenoCliente
{
    public const int Ambos = 0;
    public const int SoloClasico = 1;
    public const int SoloModerno = 2;

    /// <summary>
    /// Only 1 and 2 get their own text. Any other value, 0 included, is shown as both designs
    /// allowed.
    /// </summary>
    public static string Nombre(int diseno) => diseno switch
    {
        SoloModerno => "Solo diseño moderno",
        SoloClasico => "Solo diseño clásico",
        _ => "Clásico y moderno (el vendedor elige)"
    };
}

public class DivisaDto
{
    public int Id { get; set; }
    public string Codigo { get; set; }
    public string Nombre { get; set; }
    public string NombreCorto { get; set; }
    public string Simbolo { get; set; }
    public string ColorHex { get; set; }
}
