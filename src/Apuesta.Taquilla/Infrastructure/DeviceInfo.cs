/*
 * Gathers the identity the terminal sends at login and in each request header: a device id, a MAC
 * address, a local IPv4 address and the OS caption. Detection runs once under a lock, on the first
 * read of Actual, and the result is kept for the life of the process. Every probe runs through
 * Seguro, so a failing WMI, registry or network query gives null and a fallback value instead of
 * an exception. The device id is the system disk's serial, else the MachineGuid with a WIN-
 * prefix, else the machine name with a PC- prefix, each passed through Normalizar.
 */
using System;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;
using System.Text;

namespace Apuesta.Taquilla.Infrastructure
{
    // Identidad del equipo enviada en el login: DeviceId, MAC, IP local y sistema operativo.
    public sealed class DeviceInfo
    {
        private static DeviceInfo? _actual;
        private static readonly object Lock = new object();

        public string DeviceId { get; private set; }
        public string MacAddress { get; private set; }
        public string IpLocal { get; private set; }
        public string OsInfo { get; private set; }

        public static DeviceInfo Actual
        {
            // The lock makes concurrent first callers share a single detection result.
            get { lock (Lock) return _actual ??= Detectar(); }
        }

        private static DeviceInfo Detectar()
        {
            // DeviceId: serial del disco del sistema.
            // Si WMI no lo da (entornos endurecidos), caen al MachineGuid y, en último caso, al nombre del equipo.
            var discoSistema = Normalizar(Seguro(SerialDiscoSistema));
            string deviceId;
            if (discoSistema != null)
                deviceId = discoSistema;
            else
            {
                var machineGuid = Normalizar(Seguro(MachineGuid));
                // For example, with no disk serial and no MachineGuid, a machine named "caja-01"
                // gives "PC-CAJA-01", and a name with no valid characters gives "PC-DESCONOCIDO".
                deviceId = machineGuid != null ? "WIN-" + machineGuid : "PC-" + (Normalizar(Environment.MachineName) ?? "DESCONOCIDO");
            }

            return new DeviceInfo
            {
                DeviceId = deviceId,
                MacAddress = Seguro(Mac) ?? string.Empty,
                IpLocal = Seguro(Ip) ?? "127.0.0.1",
                OsInfo = Seguro(SistemaOperativo) ?? Environment.OSVersion.ToString()
            };
        }

        // Conserva únicamente caracteres seguros para el DeviceId (A-Z 0-9 '-' '_' '.'), en mayúsculas y con tope de longitud.
        // Así el valor no depende de códigos/acentos según la configuración del equipo y cabe siempre en la columna del servidor.
        // Devuelve null si no queda nada útil (cadena nula, vacía o sin caracteres válidos).
        private static string? Normalizar(string? texto)
        {
            // Example: " ab-12 /x" is trimmed and uppercased to "AB-12 /X", and dropping the space
            // and '/' leaves "AB-12X".
            if (string.IsNullOrWhiteSpace(texto)) return null;

            var sb = new StringBuilder(texto!.Length);
            foreach (var c in texto.Trim().ToUpperInvariant())
            {
                if ((c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '-' || c == '_' || c == '.')
                    sb.Append(c);
            }
            var resultado = sb.ToString();
            if (resultado.Length == 0) return null;
            // The result is cut to its first 128 characters.
            return resultado.Length > 128 ? resultado.Substring(0, 128) : resultado;
        }

        /// <summary>
        /// Any exception from the probe becomes null, so one failing source never stops detection.
        /// </summary>
        private static string? Seguro(Func<string?> f)
        {
            try { return f(); }
            catch (Exception) { return null; }
        }

        private static string? SerialDiscoSistema()
        {
            // If the query returns several rows, the last one's Name is kept.
            string? nombreCapital = null;
            using (var s = new ManagementObjectSearcher("SELECT Name FROM Win32_OperatingSystem"))
            using (var coleccion = s.Get())
                foreach (ManagementObject mo in coleccion)
                    nombreCapital = Convert.ToString(mo.Properties["Name"].Value);

            // Índice del disco del sistema a partir de 'HarddiskN' en el nombre del sistema operativo (0 si no aparece).
            var indice = 0;
            if (!string.IsNullOrEmpty(nombreCapital))
            {
                var i = nombreCapital.IndexOf("Harddisk", StringComparison.OrdinalIgnoreCase);
                // Reads only the one character right after "Harddisk", 8 being that word's length,
                // so a name containing "Harddisk1" gives index 1.
                if (i >= 0 && i + 8 < nombreCapital.Length && int.TryParse(nombreCapital.Substring(i + 8, 1), out var d))
                    indice = d;
            }

            using (var s = new ManagementObjectSearcher("SELECT SerialNumber FROM Win32_DiskDrive WHERE Index = " + indice))
            using (var coleccion = s.Get())
                foreach (ManagementObject mo in coleccion)
                {
                    // Returns the first drive at that index whose trimmed serial is non-empty.
                    var serie = Convert.ToString(mo.Properties["SerialNumber"].Value)?.Trim();
                    if (!string.IsNullOrEmpty(serie))
                        return serie;
                }

            return null;
        }

        private static string? MachineGuid()
        {
            // The 64-bit registry view reads the same value whether the process runs as 32-bit or
            // 64-bit, and a missing key gives null.
            using (var baseKey = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry64))
            using (var key = baseKey.OpenSubKey(@"SOFTWARE\Microsoft\Cryptography"))
                return key?.GetValue("MachineGuid") as string;
        }

        private static string? Mac()
        {
            // Among active non-loopback adapters, Ethernet and Wi-Fi sort first, and ties keep
            // enumeration order; the MAC comes back as hex digits without separators.
            return NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.OperationalStatus == OperationalStatus.Up
                            && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .OrderBy(n => n.NetworkInterfaceType == NetworkInterfaceType.Ethernet
                           || n.NetworkInterfaceType == NetworkInterfaceType.Wireless80211 ? 0 : 1)
                .FirstOrDefault()?.GetPhysicalAddress().ToString();
        }

        private static string? Ip()
        {
            // Returns the first IPv4 address of an active non-loopback adapter whose description
            // does not mention virtual or vmware. There is no type preference here, so this
            // adapter may differ from the one Mac picks.
            foreach (var n in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (n.OperationalStatus != OperationalStatus.Up || n.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                    continue;
                var desc = n.Description ?? string.Empty;
                if (desc.IndexOf("virtual", StringComparison.OrdinalIgnoreCase) >= 0
                    || desc.IndexOf("vmware", StringComparison.OrdinalIgnoreCase) >= 0)
                    continue;

                foreach (var ua in n.GetIPProperties().UnicastAddresses)
                {
                    if (ua.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                        return ua.Address.ToString();
                }
            }
            return null;
        }

        private static string? SistemaOperativo()
        {
            // Returns the trimmed Caption of the first operating-system row, or null when WMI
            // returns none.
            using (var s = new ManagementObjectSearcher("SELECT Caption FROM Win32_OperatingSystem"))
            using (var coleccion = s.Get())
                foreach (ManagementObject mo in coleccion)
                    return Convert.ToString(mo.Properties["Caption"].Value)?.Trim();
            return null;
        }
    }
}
