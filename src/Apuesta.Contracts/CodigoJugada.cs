/*
 * Defines the rejection codes for a single bet line, their Spanish texts for the seller, and which
 * codes drop the line entirely.
 */
namespace Apuesta.Contracts;

public static class CodigoJugada
{
    public const string DivisaInvalida = "001";
    public const string DivisaInactiva = "002";
    public const string JuegoInvalido = "003";
    public const string JuegoInactivo = "004";
    public const string SorteoInvalido = "005";
    public const string SorteoInactivo = "006";
    public const string SorteoExpirado = "007";
    public const string SinConfiguracion = "008";
    public const string NumeroInvalido = "009";
    public const string NumeroBloqueado = "010";
    public const string MenorQueMinimo = "011";
    public const string MayorQueMaximo = "012";
    public const string SinCupo = "013";
    public const string CupoLimitado = "014";
    public const string MontoConDecimales = "015";

    /// <summary>
    /// A null or unknown code gives the generic "Jugada inválida" text and does not fail.
    /// </summary>
    public static string Descripcion(string? codigo) => codigo switch
    {
        DivisaInvalida => "Divisa inválida",
        DivisaInactiva => "Divisa inactiva",
        JuegoInvalido => "Juego inválido",
        JuegoInactivo => "Juego inactivo",
        SorteoInvalido => "Sorteo inválido",
        SorteoInactivo => "Sorteo inactivo o suspendido",
        SorteoExpirado => "Sorteo cerrado",
        SinConfiguracion => "Juego no habilitado en la taquilla",
        NumeroInvalido => "Número inválido",
        NumeroBloqueado => "Número bloqueado",
        MenorQueMinimo => "Menor que la apuesta mínima",
        MayorQueMaximo => "Mayor que la apuesta máxima",
        SinCupo => "No hay cupo disponible",
        CupoLimitado => "Excede el cupo disponible",
        MontoConDecimales => "En bolívares el monto debe ser entero, sin decimales",
        _ => "Jugada inválida"
    };

    /// <summary>
    /// Only "012" (above the maximum bet) and "014" (exceeds the available quota) return false.
    /// Every other code returns true, including null and unknown codes.
    /// </summary>
    public static bool EliminaJugada(string? codigo) => codigo != MayorQueMaximo && codigo != CupoLimitado;
}
