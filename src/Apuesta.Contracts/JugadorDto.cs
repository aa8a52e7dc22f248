/*
 * Holds the online player contracts: signup data and login with a player token and profile, and
 * balance movements typed by TipoMovimiento. They also cover a ticket summary list, the profile
 * with totals of credited prizes, a game catalog bound to one currency, and password change.
 */
namespace Apuesta.Contracts;

using System;

// Sesión del jugador en la web: entra con cédula + teléfono + clave contra la
// tabla `jugador`, recibe saldo, manda tickets con sus jugadas. Token propio
// (tabla `jugador_sesion`); el canal de administración no se abre un milímetro.
public sealed class JugadorInfo
{
    public int Id { get; set; }
    public string Cedula { get; set; }
    public string Telefono { get; set; }
    public string Nombre { get; set; }
    /// <summary>
    /// Non-nullable here but optional in RegistroJugador, so the profile always carries a date
    /// value even though signup may omit it.
    /// </summary>
    public DateTime FechaNacimiento { get; set; }
    /// <summary>
    /// Saldo is decimal to keep currency amounts exact.
    /// </summary>
    public decimal Saldo { get; set; }
    public bool Activo { get; set; }
    // Fecha de alta y último acceso: el admin las muestra debajo de los datos del
    // jugador.
    public DateTime CreatedAt { get; set; }
    public DateTime? UltimoAcceso { get; set; }
    // Desde qué taquilla hizo alta (null = alta web).
    public int? TaquillaId { get; set; }
}

public sealed class MovimientoSaldoInfo
{
    public long Id { get; set; }
    public DateTime Fecha { get; set; }
    public string Tipo { get; set; }
    public decimal Monto { get; set; }
    /// <summary>
    /// Tipo holds a TipoMovimiento code. SaldoDespues is the balance once this movement is applied,
    /// so consecutive movements can be checked against each other.
    /// </summary>
    public decimal SaldoDespues { get; set; }
    public long? TicketId { get; set; }
    public int? Control { get; set; }
    public string? Referencia { get; set; }
    public string? Detalle { get; set; }
}

// Resumen de un ticket del jugador para la sección "Mis Jugadas".
public sealed class TicketJugadorInfo
{
    public long Id { get; set; }
    public int Control { get; set; }
    public DateTime CreatedAt { get; set; }
    public decimal Total { get; set; }
    /// <summary>
    /// Estado holds an EstadoTicket value, the same scale used by TicketDto.
    /// </summary>
    public int Estado { get; set; }
    public int CantidadJugadas { get; set; }
    public decimal PremioTotal { get; set; }
    public int JugadasAbiertas { get; set; }
}

// Datos del alta web: todo lo que pide cédula + teléfono + clave.
public sealed class RegistroJugador
{
    public string Cedula { get; set; }
    public string Telefono { get; set; }
    public string Nombre { get; set; }
    /// <summary>
    /// Nullable: the date of birth is optional at signup.
    /// </summary>
    public DateTime? FechaNacimiento { get; set; }
    public string Password { get; set; }
}

public static class TipoMovimiento
{
    /// <summary>
    /// Codes are upper case and Nombre compares them with exact, case-sensitive equality, so
    /// "carga" is shown unchanged. CARGA is the only code displayed under a different word,
    /// "Depósito".
    /// </summary>
    public const string Carga = "CARGA";
    public const string Apuesta = "APUESTA";
    public const string Premio = "PREMIO";
    public const string Devolucion = "DEVOLUCION";
    public const string Retiro = "RETIRO";
    public const string Ajuste = "AJUSTE";

    // Nombre del movimiento tal como lo ve el jugador; un tipo desconocido sale tal cual.
    public static string Nombre(string tipo) => tipo switch
    {
        Carga => "Depósito",
        Apuesta => "Apuesta",
        Premio => "Premio",
        Devolucion => "Devolución",
        Retiro => "Retiro",
        Ajuste => "Ajuste",
        _ => tipo
    };
}

public sealed class LoginJugadorRequest
{
    public string Cedula { get; set; }
    public string Password { get; set; }
}

public sealed class SesionJugadorResponse
{
    public string Token { get; set; }
    public DateTime ExpiraAt { get; set; }
    /// <summary>
    /// With `null!`, Jugador starts null even though the type says otherwise.
    /// </summary>
    public JugadorInfo Jugador { get; set; } = null!;
}

// Respuesta de /jugador/yo: datos + el barrido de premios (para "Cobrado").
public sealed class YoJugadorResponse
{
    public JugadorInfo Jugador { get; set; } = null!;
    /// <summary>
    /// Count and sum of the prizes credited by the sweep that this response reports.
    /// </summary>
    public int PremiosAcreditados { get; set; }
    public decimal MontoAcreditado { get; set; }
}

// Catálogo de juegos para el jugador web: los mismos juegos activos de la taquilla,
// en la divisa indicada, sin datos privados.
public sealed class CatalogoJugadorResponse
{
    public SesionDto Sesion { get; set; } = null!;
    public int DivisaId { get; set; }
    /// <summary>
    /// Symbol of the DivisaId currency, the kind of value ReglasMoneda.EsBolivar accepts as its
    /// symbol argument.
    /// </summary>
    public string Simbolo { get; set; }
}

public sealed class CambiarPasswordJugadorRequest
{
    public string Actual { get; set; }
    public string Nueva { get; set; }
}
