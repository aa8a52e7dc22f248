/*
 * Drives the printer settings screen, the raw printing service and ticket formatting. Each test
 * reads back the bytes written as .prn files into a per-test temp folder, which WINSPOOL_STUB_DIR
 * points to. The constructor snapshots the LocalSettings values it may touch, the static
 * LineaPenultima delegate and the environment variable, and Dispose puts all of them back and
 * deletes the folder. The "Servidor" collection shares ServidorFixture, which supplies the
 * catalogue and a live server for the ticket sale.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Apuesta.Contracts;
using Apuesta.Taquilla.Infrastructure;
using Apuesta.Taquilla.Printing;
using Apuesta.Taquilla.UI;
using Xunit;

namespace Apuesta.Taquilla.Tests
{
    /// <summary>
    /// Prints to the printer stand-in (stubs/winspool, CUPS queue "Termica"), which writes each
    /// document to a fresh folder named by WINSPOOL_STUB_DIR. The settings changed here are put back
    /// afterwards, since LocalSettings lives in the user's registry.
    /// </summary>
    [Collection("Servidor")]
    public sealed class ImpresionTests : IDisposable
    {
        private const string Impresora = "Termica";
        private readonly ServidorFixture _srv;
        /// <summary>
        /// A new GUID-named folder per test instance means that files from other tests or earlier
        /// runs are never counted.
        /// </summary>
        private readonly string _carpeta = Path.Combine(Path.GetTempPath(), "winspool-" + Guid.NewGuid().ToString("N"));
        private readonly string _carpetaAntes = Environment.GetEnvironmentVariable("WINSPOOL_STUB_DIR");
        /// <summary>
        /// The ticket test replaces this static delegate, so the value saved here is what Dispose
        /// restores.
        /// </summary>
        private readonly Func<string> _penultimaAntes = TicketFormatter.LineaPenultima;
        private readonly LocalSettings _cfg = LocalSettings.Actual;
        /// <summary>
        /// The field order must match both the constructor and the deconstruction in Dispose.
        /// </summary>
        private readonly (string, bool, bool, int, bool, int, bool, string) _ajustesAntes;

        public ImpresionTests(ServidorFixture srv)
        {
            _srv = srv;
            _ajustesAntes = (_cfg.Impresora, _cfg.Negrita, _cfg.QuitarAcentos, _cfg.LineasFinal, _cfg.CorteEpson, _cfg.TamanoLetra, _cfg.VisualizarTicket, _cfg.LineaPenultima);
            Environment.SetEnvironmentVariable("WINSPOOL_STUB_DIR", _carpeta);
        }

        public void Dispose()
        {
            (_cfg.Impresora, _cfg.Negrita, _cfg.QuitarAcentos, _cfg.LineasFinal, _cfg.CorteEpson, _cfg.TamanoLetra, _cfg.VisualizarTicket, _cfg.LineaPenultima) = _ajustesAntes;
            TicketFormatter.LineaPenultima = _penultimaAntes;
            Environment.SetEnvironmentVariable("WINSPOOL_STUB_DIR", _carpetaAntes);
            if (Directory.Exists(_carpeta)) Directory.Delete(_carpeta, true);
        }

        /// <summary>
        /// Requires exactly one .prn file, named printer.Apuestas_-_document.0001.prn, and returns
        /// its bytes. Zero files or a second print fails the assertion.
        /// </summary>
        private byte[] Impreso(string documento)
        {
            string[] archivos = Directory.Exists(_carpeta) ? Directory.GetFiles(_carpeta, "*.prn") : new string[0];
            Assert.Equal(new[] { Impresora + ".Apuestas_-_" + documento + ".0001.prn" }, archivos.Select(Path.GetFileName));
            return File.ReadAllBytes(archivos[0]);
        }

        /// <summary>
        /// Each row gives the settings to apply and the byte prefix, the letter-size text and the
        /// ending expected in the printed test page. The rows show that line count, cut and letter
        /// size change these.
        /// </summary>
        [Theory]
        [InlineData(true, true, 4, true, 0, "\u001B@\u001BM\u0001", "Letra: Pequena", "\n\n\n\n\n\n\u001DV0")]
        [InlineData(false, false, 0, false, 2, "\u001B@\u001B!\u0010", "Letra: Grande (doble alto)", "\n\n\u001Bm")]
        public void LaPantallaDeImpresoraGuardaLosAjustesYLaPruebaSaleConEllos(bool negrita, bool sinAcentos, int lineas, bool corte, int letra, string inicio, string texto, string fin)
        {
            using (var p = new Pantalla(new ImpresoraForm()))
            {
                p.Ver<ComboBox>("cboImpresora").SelectedItem = Impresora;
                p.Ver<CheckBox>("chkNegrita").Checked = negrita;
                p.Ver<CheckBox>("chkAcentos").Checked = sinAcentos;
                p.Ver<NumericUpDown>("numLineas").Value = lineas;
                p.Ver<CheckBox>("chkCorte").Checked = corte;
                p.Ver<ComboBox>("cboLetra").SelectedIndex = letra;
                p.Escribir("txtPenultima", "Hasta luego");
                // The click waits until one file has appeared and the test button is enabled
                // again, so printing has finished before the assertions run.
                p.Clic("btnPrueba", () => Directory.Exists(_carpeta) && Directory.GetFiles(_carpeta).Length == 1 && p.Ver<Button>("btnPrueba").Enabled);
                Assert.Empty(p.Avisos);
            }

            // The values are checked after the form is disposed, so they must already be stored in
            // LocalSettings.
            Assert.Equal((Impresora, negrita, sinAcentos, lineas, corte, letra, "Hasta luego"), (_cfg.Impresora, _cfg.Negrita, _cfg.QuitarAcentos, _cfg.LineasFinal, _cfg.CorteEpson, _cfg.TamanoLetra, _cfg.LineaPenultima));
            string impreso = Encoding.GetEncoding(1252).GetString(Impreso("prueba"));
            Assert.StartsWith(inicio, impreso);
            Assert.Contains(texto + "\n", impreso);
            // The bold sequence must be present exactly when Negrita was checked.
            Assert.Equal(negrita, impreso.Contains("\u001BE\u0001"));
            Assert.EndsWith(fin, impreso);
        }

        [Fact]
        public void ImprimirEnUnaImpresoraQueNoExisteDevuelveElErrorSinImprimir()
        {
            // The name is passed straight to PrinterService, bypassing the form, and the error
            // text comes back as the return value.
            string error = PrinterService.Imprimir("x\n", "prueba", "NoInstalada");

            Assert.Contains("\"NoInstalada\" (error 1801)", error);
            Assert.False(Directory.Exists(_carpeta) && Directory.GetFiles(_carpeta).Length > 0);
        }

        [Fact]
        public void ElTicketDeUnaVentaLlevaLaPenultimaLineaYSeImprime()
        {
            var cat = _srv.Catalogo();
            var sorteo = cat.SorteosAbiertos(1).First(s => s.Juego.Id == 1);
            // A new IdempotencyKey and PermitirRepetido let the same sale repeat across runs.
            // AceptarAjustes takes any adjustment the server proposes instead of failing.
            var venta = ApiClient.Actual.CrearTicketAsync(new CrearTicketRequest
            {
                DivisaId = 1, AceptarAjustes = true, PermitirRepetido = true, IdempotencyKey = Guid.NewGuid(),
                Jugadas = { new JugadaRequest { JuegoId = 1, SorteoId = sorteo.Id, Numero = "09", Monto = 10 } }
            }).Result;
            Assert.True(venta.Ok, venta.Mensaje);
            TicketDto ticket = venta.Data.Ticket;
            // As Program.Main wires it.
            TicketFormatter.LineaPenultima = () => LocalSettings.Actual.LineaPenultima;
            // The small letter's 42 columns keep the footer on one line.
            (_cfg.VisualizarTicket, _cfg.TamanoLetra) = (false, LocalSettings.LetraPequena);

            // A whitespace-only value adds no line, so the total sits just above the footer.
            _cfg.LineaPenultima = "  ";
            string[] sinPenultima = TicketFormatter.Venta(ticket, cat).Replace("\r", "").TrimEnd('\n').Split('\n');
            Assert.StartsWith("(1 Jug) TOTAL:", sinPenultima[sinPenultima.Length - 2]);

            // With text, the ticket ends with the total, then this line, then the taquilla's
            // PieTicket.
            _cfg.LineaPenultima = "Gracias, vuelva pronto";
            string texto = TicketFormatter.Venta(ticket, cat).Replace("\r", "");
            string[] lineas = texto.TrimEnd('\n').Split('\n');
            Assert.Contains("09-AGUIx10", lineas);
            Assert.StartsWith("(1 Jug) TOTAL:", lineas[lineas.Length - 3]);
            Assert.Equal("Gracias, vuelva pronto", lineas[lineas.Length - 2].Trim());
            Assert.Equal(cat.Taquilla.PieTicket, lineas[lineas.Length - 1].Trim());

            // A null result means the print succeeded; the null first argument is passed as is.
            Assert.Null(TicketPreviewForm.ImprimirAsync(null, texto, "ticket", Impresora, "Ticket").Result);

            string impreso = Encoding.GetEncoding(1252).GetString(Impreso("ticket"));
            Assert.StartsWith("\u001B@", impreso);
            Assert.Contains("Numero:" + ticket.Control, impreso);
            Assert.Contains("Gracias, vuelva pronto\n", impreso);
        }
    }
}
