/*
 * Chooses a printer and prints ticket text on it, returning an error message instead of throwing.
 * The printer is the one set in LocalSettings, else a server suggestion that is installed, else
 * the system default. Each job then takes one of two paths. Virtual printers, found by name or by
 * a file-type port from a WMI query, get the marker-free text drawn on one page in Courier New.
 * PDF and XPS output is saved to a folder under the user's documents. All other printers receive a
 * byte stream of commands and text encoded in code page 1252, written to the spooler by
 * RawPrinter.
 */
namespace Apuesta.Taquilla.Printing;

using System;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Management;
using System.Runtime.InteropServices;
using Apuesta.Taquilla.Infrastructure;
using Apuesta.Taquilla.Domain;

/// <summary>
/// Impresión del ticket en texto plano hacia impresoras térmicas.
/// Las impresoras virtuales se imprimen gráficamente.
/// </summary>
public static class PrinterService
{
    /// <summary>Ancho del ticket en caracteres con la letra actual.</summary>
    public static int Ancho => LocalSettings.CaracteresPorLetra(LocalSettings.Actual.TamanoLetra);

    /// <summary>Columnas por jugada con la letra actual.</summary>
    public static int ColumnasJugadas => LocalSettings.ColumnasPorLetra(LocalSettings.Actual.TamanoLetra);

    private const string Esc = "\x1B";
    private const string Gs = "\x1D";

    /// <summary>Comando para el tamaño de letra elegido.</summary>
    private static string ComandoLetra(int tamano)
    {
        // Any size other than 0 or 2 uses the default command; PuntosLetra follows the same three
        // cases for graphic printing.
        switch (tamano)
        {
            case LocalSettings.LetraPequena: return Esc + "M" + '\x01';        // FONT B
            case LocalSettings.LetraGrande: return Esc + "!" + '\x10';        // Doble alto
            default: return Esc + "!" + '\x00';       // FONT A normal
        }
    }

    /// <summary>Tamaño de la letra en puntos para la impresión gráfica (Courier New).</summary>
    private static float PuntosLetra(int tamano)
    {
        switch (tamano)
        {
            case LocalSettings.LetraPequena: return 7f;
            case LocalSettings.LetraGrande: return 11f;
            default: return 9f;
        }
    }

    /// <summary>
    /// The width is read from the settings at each call, so a size change affects only builders
    /// created afterwards.
    /// </summary>
    public static TicketBuilder NuevoTicket() => new TicketBuilder(Ancho);

    /// <summary>Impresora a usar. Sin impresora configurada, la del servidor; sin ella, la del sistema.</summary>
    public static string ImpresoraActual(string sugeridaServidor = null)
    {
        string configurada = LocalSettings.Actual.Impresora;
        // A configured printer is returned even if it is no longer installed; only the server
        // suggestion is checked with Existe.
        if (!string.IsNullOrWhiteSpace(configurada)) return configurada;
        if (!string.IsNullOrWhiteSpace(sugeridaServidor) && Existe(sugeridaServidor)) return sugeridaServidor;
        // Null here makes Imprimir return the "no printer" message.
        try { return new PrinterSettings().PrinterName; } catch (Exception) { return null; }
    }

    public static bool Existe(string impresora)
    {
        // Case-insensitive match against installed printers; any failure while listing them counts
        // as not installed.
        try { return PrinterSettings.InstalledPrinters.Cast<string>().Any(p => string.Equals(p, impresora, StringComparison.OrdinalIgnoreCase)); }
        catch (Exception) { return false; }
    }

    /// <summary>Imprime el texto; retorna null si todo salió bien o el mensaje de error.</summary>
    public static string Imprimir(string texto, string tipoDocumento = "ticket", string impresora = null)
    {
        impresora = impresora ?? ImpresoraActual();
        if (string.IsNullOrWhiteSpace(impresora)) return "No hay ninguna impresora configurada. Configure una en Opciones > Impresora.";

        try
        {
            // The graphic path ignores the bold, accent, feed-line and cut settings and uses only
            // the letter size.
            if (EsVirtual(impresora))
            {
                ImprimirGrafico(impresora, TicketBuilder.SinMarcas(texto), tipoDocumento);
                return null;
            }
            LocalSettings ajustes = LocalSettings.Actual;
            StringBuilder ticket = new StringBuilder();
            ticket.Append(Esc + "@");
            // The font command is sent after the first command and before any text, so it applies
            // to the whole ticket.
            ticket.Append(ComandoLetra(ajustes.TamanoLetra));
            // Los marcadores de estilo se convierten en comandos de la impresora: negrita real.
            string conEstilo = ajustes.Negrita
                ? texto.Replace(TicketBuilder.InicioNegrita.ToString(), Esc + "E\x01").Replace(TicketBuilder.FinNegrita.ToString(), Esc + "E\x00")
                : TicketBuilder.SinMarcas(texto);
            ticket.Append(ajustes.QuitarAcentos ? Figuras.SinAcentos(conEstilo) : conEstilo);
            // Feed lines before the cut: LineasFinal clamped at zero plus 3 for CorteEpson or 1
            // otherwise, so LineasFinal 4 gives 7 line feeds with CorteEpson and 5 without.
            ticket.Append(new string('\n', Math.Max(0, ajustes.LineasFinal) + (ajustes.CorteEpson ? 3 : 1)));
            ticket.Append(ajustes.CorteEpson ? Gs + "V0" : Esc + "m");

            // Página de códigos 1252 para los acentos del español.
            byte[] datos = Encoding.GetEncoding(1252).GetBytes(ticket.ToString().Replace("\r\n", "\n"));
            if (!RawPrinter.Enviar(impresora, datos, "Apuestas - " + tipoDocumento))
                return "No se pudo imprimir en \"" + impresora + "\" (error " + Marshal.GetLastWin32Error() + "). Verifique que esté encendida y conectada.";
            return null;
        }
        catch (Exception ex)
        {
            return "Error al imprimir: " + ex.Message;
        }
    }

    /// <summary>Las impresoras virtuales (PDF, XPS, OneNote, Fax o con puerto de archivo) se tratan gráficamente.</summary>
    private static bool EsVirtual(string impresora)
    {
        // Name checks come first so common virtual printers need no WMI query.
        if (impresora.IndexOf("PDF", StringComparison.OrdinalIgnoreCase) >= 0) return true;
        if (impresora.IndexOf("XPS", StringComparison.OrdinalIgnoreCase) >= 0) return true;
        if (impresora.IndexOf("OneNote", StringComparison.OrdinalIgnoreCase) >= 0) return true;
        if (impresora.IndexOf("Fax", StringComparison.OrdinalIgnoreCase) >= 0) return true;
        // Impresoras virtuales que piden un archivo de salida.
        string puerto = Puerto(impresora);
        // An empty port (printer not found or query failed) counts as a physical printer.
        return string.Equals(puerto, "PORTPROMPT:", StringComparison.OrdinalIgnoreCase)
            || string.Equals(puerto, "FILE:", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>Puerto de la impresora según Windows.</summary>
    private static string Puerto(string impresora)
    {
        try
        {
            // Backslashes and single quotes are escaped for the quoted WQL string, since network
            // printer names contain backslashes.
            string nombre = impresora.Replace("\\", "\\\\").Replace("'", "\\'");
            // Returns the PortName of the first matching printer; any exception or no match gives
            // the empty string.
            using (var buscador = new ManagementObjectSearcher("SELECT PortName FROM Win32_Printer WHERE Name = '" + nombre + "'"))
            using (ManagementObjectCollection resultados = buscador.Get())
                foreach (ManagementBaseObject resultado in resultados)
                    return Convert.ToString(resultado["PortName"]);
        }
        catch (Exception)
        {
        }
        return string.Empty;
    }

    private static void ImprimirGrafico(string impresora, string texto, string tipoDocumento)
    {
        using (PrintDocument documento = new PrintDocument())
        {
            documento.PrinterSettings.PrinterName = impresora;
            documento.DocumentName = "Apuestas - " + tipoDocumento;
            if (impresora.IndexOf("PDF", StringComparison.OrdinalIgnoreCase) >= 0 || impresora.IndexOf("XPS", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                // PDF and XPS printers write straight to a file named after the document type and
                // the time to the second, in "Tickets Apuestas" under the user's documents folder,
                // without asking for a path.
                string carpeta = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Tickets Apuestas");
                Directory.CreateDirectory(carpeta);
                string extension = impresora.IndexOf("PDF", StringComparison.OrdinalIgnoreCase) >= 0 ? ".pdf" : ".oxps";
                documento.PrinterSettings.PrintToFile = true;
                documento.PrinterSettings.PrintFileName = Path.Combine(carpeta, tipoDocumento + "_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + extension);
            }
            // The whole text is drawn at the top-left margin of a single page, with the point size
            // from the current letter setting.
            documento.PrintPage += (s, e) =>
            {
                using (Font fuente = new Font("Courier New", PuntosLetra(LocalSettings.Actual.TamanoLetra)))
                    e.Graphics.DrawString(texto, fuente, Brushes.Black, e.MarginBounds.Left, e.MarginBounds.Top);
                e.HasMorePages = false;
            };
            documento.Print();
        }
    }
}

/// <summary>Envía bytes crudos a una impresora de Windows (sin driver).</summary>
internal static class RawPrinter
{
    [DllImport("winspool.drv", EntryPoint = "OpenPrinterW", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
    private static extern bool OpenPrinter(string szPrinter, out IntPtr hPrinter, IntPtr pd);

    // The closing calls keep no error of their own, so Imprimir reports the failed call's.
    [DllImport("winspool.drv", EntryPoint = "ClosePrinter", ExactSpelling = true)]
    private static extern bool ClosePrinter(IntPtr hPrinter);

    [DllImport("winspool.drv", EntryPoint = "StartDocPrinterW", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
    private static extern bool StartDocPrinter(IntPtr hPrinter, int level, [In] DOCINFO di);

    [DllImport("winspool.drv", EntryPoint = "EndDocPrinter", ExactSpelling = true)]
    private static extern bool EndDocPrinter(IntPtr hPrinter);

    [DllImport("winspool.drv", EntryPoint = "StartPagePrinter", SetLastError = true, ExactSpelling = true)]
    private static extern bool StartPagePrinter(IntPtr hPrinter);

    [DllImport("winspool.drv", EntryPoint = "EndPagePrinter", ExactSpelling = true)]
    private static extern bool EndPagePrinter(IntPtr hPrinter);

    [DllImport("winspool.drv", EntryPoint = "WritePrinter", SetLastError = true, ExactSpelling = true)]
    private static extern bool WritePrinter(IntPtr hPrinter, IntPtr pBytes, int dwCount, out int dwWritten);

    /// <summary>
    /// Sequential Unicode layout matching the level-1 document info that StartDocPrinter is given;
    /// a null pOutputFile sends the job to the printer's own port.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    private class DOCINFO
    {
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pDocName;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pOutputFile;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pDataType;
    }

    /// <summary>true si todos los bytes se escribieron en la cola de impresión.</summary>
    public static bool Enviar(string impresora, byte[] datos, string nombreDocumento)
    {
        IntPtr manejador;
        // If the printer cannot be opened, nothing is allocated and false is returned.
        if (!OpenPrinter(impresora.Normalize(), out manejador, IntPtr.Zero))
            return false;

        bool exito = false;
        // WritePrinter takes a pointer, so the bytes are copied into unmanaged memory, which the
        // finally block frees together with the printer handle.
        IntPtr memoria = Marshal.AllocCoTaskMem(datos.Length);
        try
        {
            Marshal.Copy(datos, 0, memoria, datos.Length);
            // The "RAW" data type makes the spooler pass the bytes to the printer unchanged.
            DOCINFO documento = new DOCINFO { pDocName = nombreDocumento, pDataType = "RAW" };
            if (StartDocPrinter(manejador, 1, documento))
            {
                if (StartPagePrinter(manejador))
                {
                    int escritos;
                    // Success also requires every byte to be written; a partial write returns
                    // false.
                    exito = WritePrinter(manejador, memoria, datos.Length, out escritos) && escritos == datos.Length;
                    // Each End call runs only when its matching Start call succeeded.
                    EndPagePrinter(manejador);
                }
                EndDocPrinter(manejador);
            }
        }
        finally
        {
            Marshal.FreeCoTaskMem(memoria);
            ClosePrinter(manejador);
        }
        return exito;
    }
}
