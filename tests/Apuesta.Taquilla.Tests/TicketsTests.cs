/*
 * Each test prepares state directly: sales and voids go through ApiClient, while clock jumps and
 * results go through the admin endpoints. It then opens one screen in a Pantalla, drives it by
 * control name and checks warning captions, labels, grid rows and, at times, the ticket status on
 * the server afterwards. The server clock only moves forward and is shared by all tests. Draws are
 * therefore chosen relative to ServerClock.Now, never at fixed times, and every jump is followed
 * by a new login inside Reloj. The harness answers the serial and ticket-chooser dialogs from
 * Serial and Dia, which the tests set per screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Windows.Forms;
using Apuesta.Contracts;
using Apuesta.Taquilla.Domain;
using Apuesta.Taquilla.Infrastructure;
using Apuesta.Taquilla.Printing;
using Apuesta.Taquilla.UI;
using Xunit;

namespace Apuesta.Taquilla.Tests
{
    /// <summary>
    /// The ticket jobs (tripleta, pay, void, repeat, reports, results, ticker) run through their
    /// screens against the server stand-in, whose clock is moved forward so that draws close,
    /// results come out and days pass.
    /// </summary>
    [Collection("Servidor")]
    public class TicketsTests
    {
        private const int Animalitos = 1, Granja = 3, Bs = 1;
        /// <summary>
        /// Used only for admin calls. The trailing slash in the base address makes relative paths
        /// such as "admin/reloj" and "resultados" resolve under api/v1/.
        /// </summary>
        private static readonly HttpClient Http = new HttpClient { BaseAddress = new Uri("http://127.0.0.1:" + ServidorFixture.Puerto + "/api/v1/") };
        private readonly ServidorFixture _srv;

        public TicketsTests(ServidorFixture srv) { _srv = srv; }

        private static void Admin(string ruta, string json = null)
        {
            // A null json sends the POST with no body; otherwise the body is UTF-8 JSON.
            var req = new HttpRequestMessage(HttpMethod.Post, ruta) { Content = json == null ? null : new StringContent(json, Encoding.UTF8, "application/json") };
            req.Headers.Add(ApiHeaders.AdminKey, ServidorFixture.ClaveAdmin);
            var r = Http.SendAsync(req).Result;
            // A failing status fails the test with the response body as its message.
            Assert.True(r.IsSuccessStatusCode, r.Content.ReadAsStringAsync().Result);
        }

        /// <summary>Moves the stand-in's clock forward, then logs in again so the session outlives the jump.</summary>
        private static void Reloj(double minutos)
        {
            // The endpoint takes whole minutes, so the value is rounded up with a floor of 1. For
            // example 0.3 becomes 1, 2.1 becomes 3, and a negative amount still moves the clock
            // one minute.
            Admin("admin/reloj?minutos=" + Math.Max(1, (int)Math.Ceiling(minutos)));
            Assert.True(ApiClient.Actual.LoginAsync(ServidorFixture.Grupo, ServidorFixture.Usuario, ServidorFixture.Clave).Result.Ok);
        }

        /// <summary>Lets the draws take place (the clock goes a minute past the last) and records their numbers.</summary>
        private static void Sortear(params (SorteoDto Sorteo, string Numero)[] resultados)
        {
            // E.g. the latest draw at 10:00 with the clock at 9:42 gives 18 + 1 = 19 minutes.
            Reloj((resultados.Max(r => r.Sorteo.FechaHora) - ServerClock.Now).TotalMinutes + 1);
            foreach (var (s, n) in resultados)
                Admin("resultados", $"{{\"sorteoId\":{s.Id},\"fecha\":\"{s.FechaHora:yyyy-MM-dd}\",\"numero\":\"{n}\"}}");
        }

        /// <summary>
        /// Reads a fresh catalogue each time, so the first item reflects the current server clock.
        /// </summary>
        private IEnumerable<SorteoDto> Abiertos(int juegoId) =>
            _srv.Catalogo().SorteosAbiertos(Bs).Where(s => s.Juego.Id == juegoId).Select(s => s.Sorteo);

        private static TicketDto Vender(SorteoDto s, int juegoId, params string[] numeros)
        {
            // Each number becomes one 10-unit line on the same draw. A new Guid per call keeps
            // repeated calls from being taken as the same request.
            var r = ApiClient.Actual.CrearTicketAsync(new CrearTicketRequest
            {
                DivisaId = Bs, AceptarAjustes = true, PermitirRepetido = true, IdempotencyKey = Guid.NewGuid(),
                Jugadas = numeros.Select(n => new JugadaRequest { JuegoId = juegoId, SorteoId = s.Id, Numero = n, Monto = 10 }).ToList()
            }).Result;
            Assert.True(r.Ok, r.Mensaje);
            return r.Data.Ticket;
        }

        private static ApiResult<TicketDto> Anular(TicketDto t) => ApiClient.Actual.AnularTicketAsync(t.Control, t.Fecha, t.Serial).Result;
        /// <summary>
        /// Always differs from the ticket's serial: "000000" maps to "111111" and anything else to
        /// "000000".
        /// </summary>
        private static string OtroSerial(TicketDto t) => t.Serial == "000000" ? "111111" : "000000";

        [Fact]
        public void UnaTripletaSeVendeDesdeSuPantalla()
        {
            var cat = _srv.Catalogo();
            // Single requires exactly one tripleta in this currency, which is also why the screen
            // comes with it checked.
            JuegoDto tripleta = cat.Tripletas(Bs).Single();
            using (var p = new Pantalla(new TripletaForm(cat, cat.Divisa(Bs))))
            {
                // The lone tripleta comes checked, so the numbers go straight in.
                p.Esperar(() => p.Ver<CheckedListBox>("lstJuegos").CheckedItems.Count == 1);
                p.Escribir("txtFig1", "05");
                p.Escribir("txtFig2", "12");
                p.Escribir("txtFig3", "30");
                p.Escribir("txtMonto", "20");
                var grid = p.Ver<DataGridView>("grid");
                p.Clic("btnAgregar", () => grid.Rows.Count == 1);
                var f = (TripletaForm)p.Form;
                // The sale has finished when the ticket is set, the grid is emptied and Sell is
                // enabled again.
                p.Clic("btnVender", () => f.UltimoTicket != null && grid.Rows.Count == 0 && p.Ver<Button>("btnVender").Enabled);

                TicketJugadaDto linea = Assert.Single(f.UltimoTicket.Jugadas);
                // A tripleta line has no single draw; its numbers are joined by commas and it
                // covers all of the game's draws.
                Assert.Equal((tripleta.Id, (int?)null, "05,12,30", 20m, tripleta.Sorteos.Count), (linea.JuegoId, linea.SorteoId, linea.Numero, linea.Monto, linea.TripletaSorteos));
                Assert.Contains("05, 12, 30", TicketFormatter.Venta(f.UltimoTicket, cat));
            }
        }

        [Fact]
        public void UnGanadorSePagaConSuSerialYConOtroSerialSePuedeReintentar()
        {
            SorteoDto s = Abiertos(Animalitos).First();
            TicketDto gana = Vender(s, Animalitos, "34");
            Sortear((s, "34"));
            // The wrong serial makes the first payment attempt fail. Dia lets the chooser pick the
            // ticket if one appears.
            using (var p = new Pantalla(new PagarTicketForm(_srv.Catalogo())) { Dia = gana.Fecha, Serial = OtroSerial(gana) })
            {
                var pagar = p.Ver<Button>("btnPagar");
                p.Escribir("txtControl", gana.Control.ToString());
                p.Clic("btnAccion", () => pagar.Enabled);
                Assert.Equal("Ticket N° " + gana.Control + " - GANADOR", p.Detalle);

                // A wrong serial must leave Pay enabled for another try.
                p.Clic("btnPagar", () => p.Avisos.Count == 1 && pagar.Enabled);
                Assert.Equal("Apuestas - Serial inválido", p.Avisos[0]);

                // The number edited while a payment is pending: its error leaves Pay off.
                p.Vigilar();
                pagar.PerformClick();
                // Prefixing 9 changes the number while the payment started just before is still
                // pending.
                p.Escribir("txtControl", "9" + gana.Control);
                p.Esperar(() => p.Avisos.Count == 2);
                // Allows up to 500 ms for a handler exception to reach Fallos before asserting
                // there is none.
                Pantallas.Bombear(() => p.Fallos.Count > 0, 500);
                Assert.Empty(p.Fallos);
                Assert.False(pagar.Enabled);
                p.Escribir("txtControl", gana.Control.ToString());
                p.Clic("btnAccion", () => pagar.Enabled);

                // The serial dialog now receives the right serial.
                p.Serial = gana.Serial;
                p.Clic("btnPagar", () => p.Avisos.Count == 3);
                Assert.Equal("Apuestas - Pago realizado", p.Avisos[2]);
                Assert.Equal("Ticket N° " + gana.Control + " - PAGADO", p.Detalle);
                Assert.False(pagar.Enabled);
            }
            // Confirms on the server that the ticket was actually paid.
            Assert.Equal(EstadoTicket.Pagado, ApiClient.Actual.ConsultarTicketAsync(gana.Control, gana.Fecha).Result.Data.Estado);
        }

        [Fact]
        public void ConElMismoNumeroEnDosDiasSeEligeElTicketYElPerdedorNoSePaga()
        {
            SorteoDto s = Abiertos(Animalitos).First();
            TicketDto ayer = Vender(s, Animalitos, "36");
            // Drawing 35 against a ticket on 36 makes yesterday's ticket a loser.
            Sortear((s, "35"));
            // Moves the clock to one minute past the next midnight.
            Reloj((ServerClock.Today.AddDays(1) - ServerClock.Now).TotalMinutes + 1);
            SorteoDto hoy = Abiertos(Animalitos).First();
            TicketDto otro;
            // Keeps selling on the new day until the control number reaches yesterday's. The
            // assertion then requires an exact match, so two tickets share one control number on
            // different dates.
            do otro = Vender(hoy, Animalitos, "36"); while (otro.Control < ayer.Control);
            Assert.Equal(ayer.Control, otro.Control);

            // No Serial is set because a loser should never reach payment; Dia makes the chooser
            // pick yesterday's ticket.
            using (var p = new Pantalla(new PagarTicketForm(_srv.Catalogo())) { Dia = ayer.Fecha })
            {
                p.Escribir("txtControl", ayer.Control.ToString());
                p.Clic("btnAccion", () => p.Detalle.EndsWith("PERDEDOR"));
                // Elegibles is the chooser's row count, so both days' tickets were offered.
                Assert.True(p.Elegibles >= 2);
                Assert.StartsWith("Vendido el " + ayer.Fecha.ToString("dd/MM/yyyy"), p.Ver<Label>("lblVendido").Text);
                Assert.False(p.Ver<Button>("btnPagar").Enabled);
            }
        }

        [Fact]
        public void SeAnulaConSerialElUltimoSinSerialYPasadoElPlazoNo()
        {
            // The draw is chosen to close more than ten minutes later. The six-minute jump below
            // therefore leaves it open, and the later refusal concerns the time since the sale,
            // not a closed draw.
            SorteoDto s = Abiertos(Animalitos).First(x => x.CierraAt > ServerClock.Now.AddMinutes(10));
            TicketDto conSerial = Vender(s, Animalitos, "21"), ultimo = Vender(s, Animalitos, "22");
            using (var p = new Pantalla(new AnularTicketForm(_srv.Catalogo())) { Serial = conSerial.Serial })
            {
                var anular = p.Ver<Button>("btnAnular");
                p.Escribir("txtControl", conSerial.Control.ToString());
                p.Clic("btnAccion", () => anular.Enabled);
                p.Clic("btnAnular", () => p.Avisos.Count == 1);
                Assert.Equal("Ticket N° " + conSerial.Control + " - ANULADO", p.Detalle);

                // With chkUltimo the screen finds the last ticket itself, and the void is expected
                // to go through without a serial.
                p.Serial = null;
                p.Ver<CheckBox>("chkUltimo").Checked = true;
                p.Esperar(() => anular.Enabled);
                Assert.Equal("Ticket N° " + ultimo.Control + " - PENDIENTE", p.Detalle);
                p.Clic("btnAnular", () => p.Avisos.Count == 2);
                Assert.Equal("Ticket N° " + ultimo.Control + " - ANULADO", p.Detalle);
                Assert.Equal(new[] { "Apuestas - Ticket anulado", "Apuestas - Ticket anulado" }, p.Avisos);
            }

            TicketDto tarde = Vender(s, Animalitos, "23");
            Reloj(6);
            using (var p = new Pantalla(new AnularTicketForm(_srv.Catalogo())) { Serial = tarde.Serial })
            {
                p.Escribir("txtControl", tarde.Control.ToString());
                p.Clic("btnAccion", () => p.Ver<Button>("btnAnular").Enabled);
                // Waits for the warning and for Search to be enabled again.
                p.Clic("btnAnular", () => p.Avisos.Count == 1 && p.Ver<Button>("btnAccion").Enabled);
                Assert.Equal("Apuestas - Tiempo excedido", p.Avisos[0]);
                Assert.False(p.Ver<Button>("btnAnular").Enabled);
            }
            // The refused void must leave the ticket pending on the server.
            Assert.Equal(EstadoTicket.Pendiente, ApiClient.Actual.ConsultarTicketAsync(tarde.Control, tarde.Fecha).Result.Data.Estado);
        }

        [Fact]
        public void RepetirTomaLasJugadasDelTicketParaElProximoSorteoDeSuJuego()
        {
            TicketDto t = Vender(Abiertos(Animalitos).First(), Animalitos, "10", "15");
            var cat = _srv.Catalogo();
            // Dia picks this ticket if the chooser appears.
            using (var p = new Pantalla(new RepetirTicketForm(cat, cat.Divisa(Bs))) { Dia = t.Fecha })
            {
                p.Escribir("txtControl", t.Control.ToString());
                p.Clic("btnBuscar", () => p.Ver<Button>("btnCargar").Enabled);
                p.Clic("btnCargar", () => p.Form.DialogResult == DialogResult.OK);

                var f = (RepetirTicketForm)p.Form;
                Assert.Equal(new[] { "10", "15" }, f.Jugadas.Select(j => j.Numero));
                Assert.All(f.Jugadas, j => Assert.Equal((Animalitos, 10m), (j.JuegoId, j.Monto)));
                // The only destination must be the game's first open draw in this catalogue.
                Assert.Equal(cat.SorteosAbiertos(Bs).First(x => x.Juego.Id == Animalitos).Sorteo.Id, Assert.Single(f.SorteosDestino).Sorteo.Id);
            }
        }

        [Fact]
        public void ElReporteDeVentasSumaLosJuegosYDescuentaLaParticipacion()
        {
            Vender(Abiertos(Animalitos).First(), Animalitos, "03");
            var cat = _srv.Catalogo();
            // Read directly from the server to compute the figures the grid should show.
            ReporteVentasDto rep = ApiClient.Actual.ReporteVentasAsync(Bs, ServerClock.Today, ServerClock.Today).Result.Data;
            using (var p = new Pantalla(new ReporteVentasForm(cat, cat.Divisa(Bs))))
            {
                var grid = p.Ver<DataGridView>("grid");
                // The grid holds one row per item plus three more. With 2 items, rows 0–1 are the
                // games, row 2 is the total, and row 4 holds the net figure in column 6.
                p.Esperar(() => grid.Rows.Count == rep.Items.Count + 3 && p.Ver<Button>("btnBuscar").Enabled);
                string[] Fila(int i) => grid.Rows[i].Cells.Cast<DataGridViewCell>().Select(c => (string)c.Value).ToArray();
                Assert.Equal(new[] { "Animalitos Centro", Catalogo.Monto(rep.Items[0].Venta) }, Fila(0).Take(2));
                Assert.Equal(new[] { "TOTAL Bs", Catalogo.Monto(rep.Items.Sum(i => i.Venta)) }, Fila(rep.Items.Count).Take(2));
                Assert.Equal(Catalogo.Monto(rep.Items.Sum(i => i.Total) - rep.Participacion), Fila(rep.Items.Count + 2)[6]);

                // A currency picked while a search runs is loaded when it ends.
                ReporteVentasDto usd = ApiClient.Actual.ReporteVentasAsync(2, ServerClock.Today, ServerClock.Today).Result.Data;
                p.Ver<Button>("btnBuscar").PerformClick();
                p.Ver<ComboBox>("cboDivisa").SelectedIndex = cat.Divisas.FindIndex(d => d.Id == 2);
                p.Esperar(() => p.Ver<Button>("btnBuscar").Enabled);
                Assert.Equal(new[] { "TOTAL $", Catalogo.Monto(usd.Items.Sum(i => i.Venta)) }, Fila(usd.Items.Count).Take(2));
            }
            string impreso = TicketFormatter.ResumenVentas(rep, cat.Divisa(Bs), false, cat, ServerClock.Now);
            // The dots are escaped for the regex, and " +" accepts one or more spaces before the
            // amount.
            Assert.Matches("TOT. VENTAS: +" + Catalogo.Monto(rep.Items.Sum(i => i.Venta)).Replace(".", "\\."), impreso);
        }

        [Fact]
        public void ElReporteDeTicketsPintaCadaEstadoYAbreElDetalle()
        {
            // The draw must still be open long enough for the void to be accepted.
            SorteoDto s = Abiertos(Animalitos).First(x => x.CierraAt > ServerClock.Now.AddMinutes(1));
            TicketDto pendiente = Vender(s, Animalitos, "17", "18"), anulado = Vender(s, Animalitos, "19");
            Assert.True(Anular(anulado).Ok);
            var cat = _srv.Catalogo();
            using (var p = new Pantalla(new ReporteTicketsForm(cat, cat.Divisa(Bs))))
            {
                var grid = p.Ver<DataGridView>("grid");
                // Returns null until the ticket's row is loaded; rows are matched through the
                // report item kept in Tag.
                DataGridViewRow Fila(TicketDto t) => grid.Rows.Cast<DataGridViewRow>().SingleOrDefault(r => ((ReporteTicketItemDto)r.Tag).Control == t.Control);
                p.Esperar(() => Fila(anulado) != null && p.Ver<Button>("btnBuscar").Enabled);
                Assert.Equal("Pendiente", Fila(pendiente).Cells["colEstado"].Value);
                Assert.Equal(TicketDetalleView.ColorEstado(EstadoTicket.Pendiente), Fila(pendiente).DefaultCellStyle.BackColor);
                Assert.Equal(TicketDetalleView.ColorEstado(EstadoTicket.Anulado), Fila(anulado).DefaultCellStyle.BackColor);

                // A status picked while a search runs is loaded when it ends.
                p.Ver<Button>("btnBuscar").PerformClick();
                // The status filter changes while the search runs; afterwards every row must be
                // Anulado.
                p.Ver<ComboBox>("cboEstado").SelectedIndex = 5;
                p.Esperar(() => p.Ver<Button>("btnBuscar").Enabled);
                Assert.NotNull(Fila(anulado));
                Assert.All(grid.Rows.Cast<DataGridViewRow>(), r => Assert.Equal("Anulado", r.Cells["colEstado"].Value));

                // The printed listing states the range that was loaded, not one typed since.
                string hoy = ServerClock.Today.ToString("dd/MM/yyyy"), vista = null;
                // Changes the from-date after loading but before printing; the preview must still
                // show today–today.
                p.Ver<DateTimePicker>("dtpDesde").Value = ServerClock.Today.AddDays(-1);
                // Reads the preview's text and cancels it, so nothing is printed.
                p.Contestar(d => { vista = d.Controls.Find("txtTexto", true)[0].Text; d.DialogResult = DialogResult.Cancel; });
                p.Ver<Button>("btnImprimir").PerformClick();
                p.Respondido();
                Assert.Contains("Periodo: " + hoy + " - " + hoy, vista);
            }
            using (var p = new Pantalla(new VerTicketForm(cat, pendiente.Control, pendiente.Fecha)))
            {
                p.Esperar(() => p.Detalle == "Ticket N° " + pendiente.Control + " - PENDIENTE");
                // The pending ticket was sold with two numbers, so its detail shows two lines.
                Assert.Equal(2, p.Ver<DataGridView>("grid").Rows.Count);
            }
        }

        [Fact]
        public void LosResultadosSeVenPorDiaYPorJuego()
        {
            SorteoDto animal = Abiertos(Animalitos).First();
            // Picks the Granja draw fifteen minutes after the Animalitos one, so a single Sortear
            // settles both.
            SorteoDto granja = Abiertos(Granja).First(g => g.FechaHora == animal.FechaHora.AddMinutes(15));
            Sortear((animal, "29"), (granja, "B"));
            using (var p = new Pantalla(new ResultadosForm(_srv.Catalogo())))
            {
                var grid = p.Ver<DataGridView>("grid");
                string[][] Filas() => grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells.Cast<DataGridViewCell>().Select(c => (string)c.Value).ToArray()).ToArray();
                // A row reads game, formatted hour, number and the result's name.
                string[] filaGranja = { "Granja Comodín", Catalogo.HoraBonita(granja.Hora), "B", "Comodín B" };
                p.Esperar(() => Filas().Any(f => f.SequenceEqual(filaGranja)) && p.Ver<Button>("btnBuscar").Enabled);
                Assert.Contains(new[] { "Animalitos Centro", Catalogo.HoraBonita(animal.Hora), "29", "Elefante" }, Filas());

                var juegos = p.Ver<ComboBox>("cboJuego");
                // Filters by game name; the wait below then requires every row to belong to that
                // game.
                juegos.SelectedIndex = juegos.Items.Cast<object>().ToList().FindIndex(o => o.ToString() == "Granja Comodín");
                p.Esperar(() => Filas().All(f => f[0] == "Granja Comodín") && p.Ver<Button>("btnBuscar").Enabled);
                Assert.Contains(filaGranja, Filas());
            }
        }

        [Fact]
        public void ElCintilloMuestraLosResultadosRecientesAunqueSeanDelDiaAnterior()
        {
            // 22:50 today, or tomorrow if the clock is already past it.
            DateTime antes = ServerClock.Today.AddHours(22).AddMinutes(50);
            Reloj(((antes > ServerClock.Now ? antes : antes.AddDays(1)) - ServerClock.Now).TotalMinutes);
            // Takes the first open draw and the one an hour later, so the two results fall on
            // either side of midnight.
            SorteoDto once = Abiertos(Animalitos).First(), doce = Abiertos(Animalitos).First(s => s.FechaHora == once.FechaHora.AddHours(1));
            Sortear((once, "31"), (doce, "32"));
            using (var p = new Pantalla(new MainForm(_srv.Catalogo())))
            {
                Func<string> texto = () => Pantallas.Campo<string>(p.Form, "_textoResultados") ?? string.Empty;
                // The latest result, just after midnight, leads the ticker, and the previous day's
                // result is still listed.
                p.Esperar(() => texto().StartsWith("★ RESULTADOS: ANIMALITOS CENTRO 12:00 AM 32 ARDILLA"));
                Assert.Contains("ANIMALITOS CENTRO 11:00 PM 31 LAPA", texto());
            }
        }

        [Fact]
        public void AnularSoloDejaReintentarUnSerialEquivocado()
        {
            SorteoDto s = Abiertos(Animalitos).First(x => x.CierraAt > ServerClock.Now.AddMinutes(1));
            // Leaves at most about three minutes before closing, since Reloj rounds up. E.g. 10.4
            // minutes away gives a 7.4, then 8-minute jump, leaving 2.4.
            if (s.CierraAt > ServerClock.Now.AddMinutes(3)) Reloj((s.CierraAt - ServerClock.Now).TotalMinutes - 3);
            TicketDto t = Vender(s, Animalitos, "25");
            using (var p = new Pantalla(new AnularTicketForm(_srv.Catalogo())) { Serial = OtroSerial(t) })
            {
                var anular = p.Ver<Button>("btnAnular");
                p.Escribir("txtControl", t.Control.ToString());
                p.Clic("btnAccion", () => anular.Enabled);
                p.Clic("btnAnular", () => p.Avisos.Count == 1 && anular.Enabled);
                Assert.Equal("Apuestas - Serial inválido", p.Avisos[0]);

                // The draw closes within the five minutes after the sale.
                Reloj((s.CierraAt - ServerClock.Now).TotalMinutes + 0.1);
                p.Serial = t.Serial;
                p.Clic("btnAnular", () => p.Avisos.Count == 2 && p.Ver<Button>("btnAccion").Enabled);
                Assert.Equal("Apuestas - No se puede anular", p.Avisos[1]);
                Assert.False(anular.Enabled);
            }
        }
    }
}
