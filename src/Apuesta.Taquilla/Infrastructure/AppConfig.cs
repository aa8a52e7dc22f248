/*
 * Reads the terminal's settings from the appSettings section of the application config file, with
 * a default for every key. Each property reads the setting again on every access, and this class
 * keeps no cached values.
 */
using System;
using System.Configuration;

namespace Apuesta.Taquilla.Infrastructure
{
    /// <summary>
    /// Configuración de la taquilla, leída del archivo .config de la aplicación (appSettings).
    /// </summary>
    public static class AppConfig
    {
        /// <summary>Dirección base del API (clave 'ApiBaseUrl'), siempre terminada en '/'.</summary>
        public static string ApiBaseUrl
        {
            get
            {
                var v = Leer("ApiBaseUrl", "https://api.servidor.example/");
                // Appending the slash makes a base such as ".../api" become ".../api/", so
                // relative routes like api/v1/... are added after the last segment rather than
                // replacing it.
                return v.EndsWith("/") ? v : v + "/";
            }
        }

        /// <summary>Tiempo de espera de cada petición, en segundos (mínimo 5; por defecto 30).</summary>
        public static int TimeoutSegundos
        {
            get
            {
                // Values that are not numbers or are below 5 both fall back to 30: "3" gives 30
                // and "45" gives 45.
                return int.TryParse(Leer("TimeoutSegundos", "30"), out var v) && v >= 5 ? v : 30;
            }
        }

        /// <summary>URL del XML de actualización.</summary>
        public static string UpdateXmlUrl => Leer("UpdateXmlUrl", string.Empty);

        /// <summary>URL de los avisos.</summary>
        public static string AvisosUrl => Leer("AvisosUrl", string.Empty);

        /// <summary>Sitio web.</summary>
        public static string SitioWeb => Leer("SitioWeb", string.Empty);

        /// <summary>Nombre del producto.</summary>
        public static string Cintillo => Leer("Cintillo", "Apuestas 2.0");

        /// <summary>
        /// Missing or blank values give the default and other values are trimmed, and a config file
        /// that fails to load also yields the default instead of throwing.
        /// </summary>
        private static string Leer(string clave, string porDefecto)
        {
            try
            {
                var v = ConfigurationManager.AppSettings[clave];
                return string.IsNullOrWhiteSpace(v) ? porDefecto : v.Trim();
            }
            catch (ConfigurationErrorsException)
            {
                return porDefecto;
            }
        }
    }
}
