/*
 * Maps ticket and bet-line state integers to display names and their Spanish plurals.
 */
namespace Apuesta.Contracts;

using System;

public static class EstadoTicket
{
    public const int Anulado = -1;
    public const int Pendiente = 0;
    /// <summary>
    /// Vendido and Pendiente share the value 0, so Nombre has a single arm for 0 and both show as
    /// "Pendiente".
    /// </summary>
    public const int Vendido = 0;
    public const int Ganador = 1;
    /// <summary>Los que todavía se pueden pagar.</summary>
    public const int Activo = Ganador;
    public const int Pagado = 2;
    public const int Perdedor = 3;

    public static string Nombre(int estado) => estado switch
    {
        Anulado => "Anulado",
        Vendido => "Pendiente",
        Ganador => "Ganador",
        Pagado => "Pagado",
        Perdedor => "Perdedor",
        _ => "Desconocido"
    };

    public static string Plural(int estado)
    {
        var nombre = Nombre(estado);
        // Names ending in "r" take "es": "Ganador" becomes "Ganadores", while "Pagado" becomes
        // "Pagados".
        return nombre.EndsWith("r", StringComparison.Ordinal) ? nombre + "es" : nombre + "s";
    }
}
