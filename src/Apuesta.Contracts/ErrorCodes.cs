/*
 * Holds string error codes grouped by operation: general failures, login and session, sale,
 * payout, cancellation and result entry. Every value is a const, so it is copied into each calling
 * assembly at compile time, and changing one means rebuilding both client and server to keep them
 * agreeing.
 */
namespace Apuesta.Contracts;

public static class ErrorCodes
{
    // Generales
    public const string ValidationError = "VALIDATION_ERROR";
    public const string NotFound = "NOT_FOUND";
    public const string Unauthorized = "UNAUTHORIZED";
    public const string InternalError = "INTERNAL_ERROR";

    // Login / sesión
    public const string InvalidCredentials = "INVALID_CREDENTIALS";
    public const string PcUnauthorized = "PC_UNAUTHORIZED";
    public const string Blocked = "BLOCKED";
    public const string UserLocked = "USER_LOCKED";
    public const string IpBlocked = "IP_BLOCKED";
    public const string TooManyRequests = "TOO_MANY_REQUESTS";
    public const string VersionNotSupported = "VERSION_NOT_SUPPORTED";
    public const string SessionExpired = "SESSION_EXPIRED";

    // Venta
    public const string TicketRepetido = "TICKET_REPETIDO";
    public const string VentaConAjustes = "VENTA_CON_AJUSTES";
    public const string VentaSinJugadas = "VENTA_SIN_JUGADAS";
    public const string DivisaInvalida = "DIVISA_INVALIDA";
    public const string SerialInvalido = "SERIAL_INVALIDO";
    /// <summary>
    /// Unlike its neighbours, this value is English while the name is Spanish, so compare against
    /// the constant and never against a string built from the name.
    /// </summary>
    public const string SerialBloqueado = "SERIAL_BLOCKED";

    // Pagar
    public const string IsNotWinner = "IS_NOT_WINNER";
    public const string HasOpenJugadas = "HAS_OPEN_JUGADAS";
    public const string IsAnulado = "IS_ANULADO";
    public const string IsPagado = "IS_PAGADO";
    public const string TooLate = "TOO_LATE";

    // Anular
    public const string SorteoCerrado = "SORTEO_CERRADO";
    public const string PremioCaducado = "PREMIO_CADUCADO";

    // Resultados
    public const string ResultadoExiste = "RESULTADO_EXISTE";
    public const string ResultadoConPagos = "RESULTADO_CON_PAGOS";
}
