/*
 * Game-type identifiers kept as exact strings.
 */
namespace Apuesta.Contracts;

public static class TipoJuegoSlug
{
    public const string RuletaAmericana = "Ruleta-Americana";
    public const string Guacharo = "Guacharo";
    public const string Terminales = "Terminales";
    /// <summary>
    /// Casing varies across these values, here and in Tripleta, so case-sensitive lookups must
    /// match each literal exactly.
    /// </summary>
    public const string Gatazo = "gatazo";
    public const string Guacharito = "Guacharito";
    public const string Tripleta = "tripleta";
    public const string Chaima = "Chaima";
}
