/*
 * Turns a platform value into "windows" or "android". An exact header value wins; otherwise the OS
 * description decides, and anything that does not mention Android falls back to Windows.
 */
namespace Apuesta.Contracts;

using System;

public static class Plataformas
{
    public const string Windows = "windows";
    public const string Android = "android";

    public static string Normalizar(string? encabezado, string? osInfo = null)
    {
        // Example: " Android " becomes "android", while "ios" is not accepted here and falls
        // through to the OS check.
        var valor = (encabezado ?? string.Empty).Trim().ToLowerInvariant();
        if (valor == Android || valor == Windows)
        {
            return valor;
        }

        var os = osInfo ?? string.Empty;
        return os.IndexOf("Android", StringComparison.OrdinalIgnoreCase) >= 0 ? Android : Windows;
    }
}
