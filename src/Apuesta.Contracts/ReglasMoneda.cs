/*
 * Decides whether a currency is the bolívar from its code or its symbol, ignoring case and
 * surrounding spaces.
 */
namespace Apuesta.Contracts;

public static class ReglasMoneda
{
    public static bool EsBolivar(string? codigo, string? simbolo)
    {
        var codigoNormalizado = (codigo ?? string.Empty).Trim().ToUpperInvariant();
        // Trailing dots are removed, so "Bs." and "bs" both match "BS".
        var simboloNormalizado = (simbolo ?? string.Empty).Trim().TrimEnd('.').ToUpperInvariant();
        return codigoNormalizado == "VED" || codigoNormalizado == "VES" || codigoNormalizado == "VEF" || codigoNormalizado == "BS" || simboloNormalizado == "BS";
    }
}
