/*
 * Keeps per-installation settings as string values under a registry subkey of the current user.
 * The subkey is named from a hash of the executable's folder, so copies in different folders keep
 * separate values. Every property reads and writes through LeerTexto and Escribir, which open the
 * key on each call and swallow registry errors, so a failed read yields the property's default and
 * a failed write is lost without notice. The single instance Actual is built lazily: its
 * constructor computes the key path and then copies matching values from the Software\Source tree
 * once per key. The password is stored as Base64 of DPAPI-protected bytes tied to the current
 * Windows user.
 */
using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;

namespace Apuesta.Taquilla.Infrastructure
{
    /// <summary>
    /// Configuración local de cada taquilla, guardada en el Registro del usuario.
    /// Heredada del original Source.exe (clave Software\Source), pero aislada por
    /// instancia: son aplicaciones independientes, así que varias copias locales no
    /// deben compartir ni pisar sesión, grupo ni impresora. La contraseña se cifra
    /// con DPAPI; el nombre de usuario se guarda en claro solo por compatibilidad del
    /// flujo original (pre-cargar el login).
    /// </summary>
    public sealed class LocalSettings
    {
        // Raíz común que Registry.cs (banca) ya usa para el User-Agent.
        private const string RaizRegistro = @"Software\Apuestas";

        // DPAPI cifra por usuario de Windows + esta constante como entropía adicional.
        private static readonly byte[] Entropia = Encoding.UTF8.GetBytes("Apuestas.Taquilla.v2");

        /// <summary>
        /// Created on first access to Actual; because the constructor runs the migration, that
        /// first access already reads and writes the registry.
        /// </summary>
        private static LocalSettings _actual;
        public static LocalSettings Actual => _actual ?? (_actual = new LocalSettings());

        /// <summary>
        /// Valid values for TamanoLetra; CaracteresPorLetra and ColumnasPorLetra map each of them
        /// to a layout.
        /// </summary>
        public const int LetraPequena = 0;
        public const int LetraNormal = 1;
        public const int LetraGrande = 2;

        /// <summary>Huella corta de la carpeta de instalación, para nombrar la subclave y la
        /// ventana de esta copia. N ejecutables = N sesiones independientes.</summary>
        public string InstanciaId { get; }

        /// <summary>
        /// Full path Software\Apuestas\ followed by the 16 hex characters of InstanciaId, fixed for
        /// the life of the instance.
        /// </summary>
        private readonly string _rutaClave;

        private LocalSettings()
        {
            // A null directory falls back to an empty string, so a hash is still computed.
            var dir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) ?? string.Empty;
            // Lowercased first so the same folder written with different letter case maps to the
            // same subkey.
            InstanciaId = HashCorto(dir.ToLowerInvariant());
            _rutaClave = RaizRegistro + @"\" + InstanciaId;
            // Must run after _rutaClave is set, since the migration reads and writes through
            // LeerTexto and Escribir.
            MigrarConfiguracionAnterior();
        }

        public int? Grupo
        {
            // A missing or non-numeric value gives null; assigning null deletes the value through
            // Escribir.
            get => int.TryParse(LeerTexto("Grupo"), out var g) ? g : (int?)null;
            set => Escribir("Grupo", value?.ToString());
        }

        public string Usuario
        {
            get => LeerTexto("Usuario");
            set => Escribir("Usuario", value);
        }

        public bool RecordarCredenciales
        {
            // Only an explicit "0" turns this off, so a missing value means true.
            get => LeerTexto("Recordar") != "0";
            set => Escribir("Recordar", value ? "1" : "0");
        }

        public string Password
        {
            get
            {
                var cifrada = LeerTexto("PasswordDpapi");
                // No stored value, or an empty one, means no saved password.
                if (string.IsNullOrEmpty(cifrada)) return null;
                try
                {
                    // Unprotect throws when the data was protected under another Windows user or
                    // the Base64 is malformed; the catch below turns that into null.
                    var bytes = ProtectedData.Unprotect(Convert.FromBase64String(cifrada), Entropia, DataProtectionScope.CurrentUser);
                    return Encoding.UTF8.GetString(bytes);
                }
                catch (Exception) { return null; } // clave antigua o de otro perfil: pedir login
            }
            set
            {
                // Null or empty deletes the stored value instead of encrypting an empty string.
                if (string.IsNullOrEmpty(value)) { Escribir("PasswordDpapi", null); return; }
                var cifrada = ProtectedData.Protect(Encoding.UTF8.GetBytes(value), Entropia, DataProtectionScope.CurrentUser);
                Escribir("PasswordDpapi", Convert.ToBase64String(cifrada));
            }
        }

        public string Impresora { get => LeerTexto("Impresora"); set => Escribir("Impresora", value); }

        // Caracteres por línea: 32 = fuente normal, 42 = fuente pequeña (estándar térmica 80 mm).
        public int CaracteresLinea
        {
            get
            {
                // Unparsable values or values outside 24 to 64 fall back to 32; for example "80"
                // reads as 32.
                if (!int.TryParse(LeerTexto("CaracteresLinea"), out var v) || v is < 24 or > 64) return 32;
                return v;
            }
            // The setter stores any number as given; the range is applied only when reading.
            set => Escribir("CaracteresLinea", value.ToString());
        }

        public bool CorteEpson { get => LeerTexto("CorteEpson") == "1"; set => Escribir("CorteEpson", value ? "1" : "0"); }

        /// <summary>Avances de línea al final del ticket (antes del corte). Era returnQty.</summary>
        public int LineasFinal
        {
            get
            {
                // Accepts 0 to 8 feed lines; anything else, such as "12" or a missing value, reads
                // as 2.
                if (!int.TryParse(LeerTexto("LineasFinal"), out var v) || v < 0 || v > 8) return 2;
                return v;
            }
            set => Escribir("LineasFinal", value.ToString());
        }

        /// <summary>Texto centrado impreso en el pie del ticket, entre el total y los avances finales.
        /// Vacío = no se imprime.</summary>
        public string LineaPenultima
        {
            get => LeerTexto("LineaPenultima") ?? string.Empty;
            // Line breaks become spaces so the footer stays on one printed line;
            // "Gracias\r\nVuelva" is stored as "Gracias  Vuelva".
            set => Escribir("LineaPenultima", (value ?? string.Empty).Replace("\r", " ").Replace("\n", " ").Trim());
        }

        /// <summary>Elimina los acentos (á→a, ñ→n) antes de imprimir el ticket, por si la impresora no los
        /// trae cargados. Por defecto sí.</summary>
        public bool QuitarAcentos { get => LeerTexto("QuitarAcentos") != "0"; set => Escribir("QuitarAcentos", value ? "1" : "0"); }

        // Tamaño de la letra del ticket (0 pequeña, 1 normal, 2 grande) y negrita, guardados en el
        // Registro de esta copia. El ancho de línea se deriva del tamaño: 42, 32 y 48 caracteres.
        public int TamanoLetra
        {
            get
            {
                if (!int.TryParse(LeerTexto("TamanoLetra"), out var v)) return LetraNormal;
                // Values above 2 clamp to 2, but negative or missing values become 1 (normal), not
                // 0; for example 5 reads as 2 and -3 reads as 1.
                return v > LetraGrande ? LetraGrande : v < LetraPequena ? LetraNormal : v;
            }
            // The setter clamps to 0..2 before storing.
            set => Escribir("TamanoLetra", Math.Max(LetraPequena, Math.Min(LetraGrande, value)).ToString());
        }

        public bool Negrita { get => LeerTexto("Negrita") == "1"; set => Escribir("Negrita", value ? "1" : "0"); }

        /// <summary>
        /// 0 maps to 42 characters, 2 to 48, and any other value to 32.
        /// </summary>
        public static int CaracteresPorLetra(int tamano) => tamano == LetraPequena ? 42 : tamano == LetraGrande ? 48 : 32;
        /// <summary>
        /// The normal size uses 2 columns; every other size uses 3.
        /// </summary>
        public static int ColumnasPorLetra(int tamano) => tamano == LetraNormal ? 2 : 3;

        /// <summary>Preguntar si imprimir el ticket tras aceptarlo (solo con impresora configurada).</summary>
        public bool VisualizarTicket { get => LeerTexto("VisualizarTicket") == "1"; set => Escribir("VisualizarTicket", value ? "1" : "0"); }

        /// <summary>Prioriza en la lista los sorteos con cierre más próximo.</summary>
        public bool OrdenarPorCierre { get => LeerTexto("OrdenarPorCierre") == "1"; set => Escribir("OrdenarPorCierre", value ? "1" : "0"); }

        /// <summary>Usar el aspecto moderno de taquilla. Queda guardado de forma local.</summary>
        public bool DisenoModerno { get => LeerTexto("DisenoModerno") != "0"; set => Escribir("DisenoModerno", value ? "1" : "0"); }

        /// <summary>Último diseño usado por esta taquilla: 0 aún sin decidir, 1 clásico, 2 moderno.</summary>
        public int UltimoDisenoTaquilla
        {
            // Only 1 or 2 are accepted; anything else, including a missing value, reads as 0.
            get => int.TryParse(LeerTexto("DisenoTaquilla"), out var v) && (v == 1 || v == 2) ? v : 0;
            set => Escribir("DisenoTaquilla", value.ToString());
        }

        public bool UsaDisenoModerno
        {
            get
            {
                var ultimo = UltimoDisenoTaquilla;
                // A decided layout (1 or 2) wins; when still 0 it falls back to DisenoModerno,
                // which is true when its value is missing.
                return ultimo == 2 || (ultimo != 1 && DisenoModerno);
            }
        }

        public bool LoginModerno
        {
            get
            {
                var ultimo = UltimoDisenoTaquilla;
                // Same rule, but it reads the raw value and needs an explicit "1", so with nothing
                // stored the login is classic while UsaDisenoModerno reports modern.
                return ultimo == 2 || (ultimo != 1 && LeerTexto("DisenoModerno") == "1");
            }
        }

        /// <summary>Mostrar primero los resultados más recientes.</summary>
        public bool ResultadosRecientesPrimero { get => LeerTexto("ResultadosRecientes") == "1"; set => Escribir("ResultadosRecientes", value ? "1" : "0"); }

        /// <summary>Última versión cuyo aviso se mostró, para avisar solo una vez por versión.</summary>
        public string UltimoAviso { get => LeerTexto("UltimoAviso"); set => Escribir("UltimoAviso", value); }

        private string LeerTexto(string nombre)
        {
            try
            {
                // Opened read-only on each call; a missing subkey makes k null and the result
                // null.
                using var k = Registry.CurrentUser.OpenSubKey(_rutaClave, writable: false);
                return k?.GetValue(nombre) as string;
            }
            catch (Exception) { return null; }
        }

        private void Escribir(string nombre, string valor)
        {
            try
            {
                // CreateSubKey creates the whole path when it does not exist yet.
                using var k = Registry.CurrentUser.CreateSubKey(_rutaClave, writable: true);
                if (k == null) return;
                // Null deletes the value, and a missing value is not an error.
                if (valor == null) k.DeleteValue(nombre, throwOnMissingValue: false);
                else k.SetValue(nombre, valor, RegistryValueKind.String);
            }
            catch (Exception) { /* Registro no escribible: la app no se corta por esto */ }
        }

        /// <summary>
        /// Primera ejecución tras renombrar el proyecto a Apuestas: rescata la configuración del
        /// original Source.exe para no obligar a la operadora a reconfigurarlo todo (usuario,
        /// impresora, anchura). Búsqueda tolerante: cualquier subclave de Software\Source con
        /// valor "userName" es la sesión de esta instalación.
        /// </summary>
        private void MigrarConfiguracionAnterior()
        {
            // The "Migrado" marker makes the copy run only once per subkey.
            if (LeerTexto("Migrado") == "1") return;
            try
            {
                using var raizAnterior = Registry.CurrentUser.OpenSubKey(@"Software\Source", writable: false);
                RegistryKey origen = raizAnterior;
                // Reads from whatever origen points to at call time; Convert.ToString turns a
                // missing value into an empty string, which the checks below skip.
                string Valor(string n) => Convert.ToString(origen.GetValue(n));
                // When the Software\Source root has no userName, the first subkey that has one is
                // taken as the source instead.
                if (raizAnterior != null && raizAnterior.GetValue("userName") == null)
                {
                    foreach (var sub in raizAnterior.GetSubKeyNames())
                    {
                        var k = raizAnterior.OpenSubKey(sub, writable: false);
                        if (k != null && k.GetValue("userName") != null) { origen = k; break; }
                        // Subkeys without userName are disposed at once; the matching one stays
                        // open until it has been read.
                        k?.Dispose();
                    }
                }
                if (origen != null)
                {
                    if (!string.IsNullOrEmpty(Valor("Grupo"))) Escribir("Grupo", Valor("Grupo"));
                    if (!string.IsNullOrEmpty(Valor("userName"))) Escribir("Usuario", Valor("userName"));
                    if (!string.IsNullOrEmpty(Valor("printer"))) Escribir("Impresora", Valor("printer"));
                    if (!string.IsNullOrEmpty(Valor("printerLines"))) Escribir("CaracteresLinea", Valor("printerLines"));
                    if (!string.IsNullOrEmpty(Valor("returnQty"))) Escribir("LineasFinal", Valor("returnQty"));
                    if (!string.IsNullOrEmpty(Valor("epsonCorte")))
                        Escribir("CorteEpson", string.Equals(Valor("epsonCorte"), bool.TrueString, StringComparison.OrdinalIgnoreCase) ? "1" : "0");
                    // The root is disposed by its using declaration, so only a different subkey
                    // needs disposing here.
                    if (!ReferenceEquals(origen, raizAnterior)) origen.Dispose();
                }
            }
            catch (Exception) { /* sin herencia: la app arranca con valores por defecto */ }
            // Written even when nothing was found or the copy threw, so the migration is never
            // retried.
            Escribir("Migrado", "1");
        }

        private static string HashCorto(string texto)
        {
            using var sha = SHA256.Create();
            var hash = sha.ComputeHash(Encoding.UTF8.GetBytes(texto));
            var sb = new StringBuilder();
            // Keeps the first 8 bytes of the SHA-256 digest as 16 lowercase hex characters.
            for (int i = 0; i < 8; i++) sb.Append(hash[i].ToString("x2"));
            return sb.ToString();
        }
    }
}
