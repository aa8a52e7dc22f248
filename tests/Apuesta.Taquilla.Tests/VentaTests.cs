/*
 * Tests the sales screen and the VentaFlujo sale flow against the shared server fixture. The
 * constructor saves three LocalSettings flags and turns preview and sort-by-close off. It also
 * points WINSPOOL_STUB_DIR at a fresh temp folder where printed tickets land as files, and Dispose
 * puts all of it back. Screen tests open a Pantalla through Principal and call private handlers or
 * read private fields through Campo and Llamar, using Esperar to wait for asynchronous work. Flow
 * tests call VentaFlujo's static methods directly, with Dialogos answering each dialog in turn and
 * returning the captions; Pedido and Jugadas build the request and the matching lists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Apuesta.Contracts;
using Apuesta.Taquilla.Domain;
using Apuesta.Taquilla.Infrastructure;
using Apuesta.Taquilla.UI;
using Xunit;
using static Apuesta.Taquilla.Tests.Pantallas;

namespace Apuesta.Taquilla.Tests
{
    /// <summary>
    /// The sales jobs against the server stand-in: the main screen (driven through its own handlers,
    /// in both designs where they differ), then the rules and error paths of VentaFlujo. Dialogs
    /// are answered by the Pantalla harness as they open. The design,
    /// sort and preview settings changed here are put back afterwards (they live in the registry).
    /// </summary>
    [Collection("Servidor")]
    public sealed class VentaTests : IDisposable
    {
        /// <summary>
        /// Shared by every class in the "Servidor" collection, which xUnit runs one test at a time,
        /// so the registry settings changed here are not raced by another test.
        /// </summary>
        private readonly ServidorFixture _srv;
        /// <summary>
        /// A single shared settings object, so every change made in these tests outlives the test
        /// unless Dispose writes it back.
        /// </summary>
        private readonly LocalSettings _cfg = LocalSettings.Actual;
        /// <summary>
        /// Holds DisenoModerno, OrderarPorCierre and VisualizarTicket in that order. The
        /// deconstruction in Dispose must use the same order.
        /// </summary>
        private readonly (bool, bool, bool) _antes;
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own folder. File counts
        /// such as the Single check in the F12 test then see only that test's prints.
        /// </summary>
        private readonly string _carpeta = Path.Combine(Path.GetTempPath(), "winspool-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// May be null. Passing null back to SetEnvironmentVariable removes the variable rather
        /// than leaving this test's folder in place.
        /// </summary>
        private readonly string _carpetaAntes = Environment.GetEnvironmentVariable("WINSPOOL_STUB_DIR");

        public VentaTests(ServidorFixture srv)
        {
            _srv = srv;
            // Taken before any flag is changed, so Dispose restores what was there before the
            // test, not the values forced below.
            _antes = (_cfg.DisenoModerno, _cfg.OrdenarPorCierre, _cfg.VisualizarTicket);
            _cfg.VisualizarTicket = false;
            // The filter test first checks the list in game-position order and then that one click
            // turns this on, so it must start false.
            _cfg.OrdenarPorCierre = false;
            // Set before any screen is opened. The F12 test counts the "*_ticket.*" files that
            // appear in this folder.
            Environment.SetEnvironmentVariable("WINSPOOL_STUB_DIR", _carpeta);
        }

        public void Dispose()
        {
            (_cfg.DisenoModerno, _cfg.OrdenarPorCierre, _cfg.VisualizarTicket) = _antes;
            Environment.SetEnvironmentVariable("WINSPOOL_STUB_DIR", _carpetaAntes);
            // The folder only exists if something was printed, hence the check; the recursive
            // delete removes any ticket files inside.
            if (Directory.Exists(_carpeta)) Directory.Delete(_carpeta, true);
        }

        // ---------- the program's own screen ----------

        [Fact]
        public void EnterAgregaCadaFormaDeNumeroYRechazaDecimalesEnBolivares()
        {
            // The bool chooses the design. False gives the classic screen, and the theories below
            // pair it with the non-modern branch.
            using (var p = Principal(_srv, false))
            {
                var animal = Elegir(p, 1);
                // Both draws stay ticked, so each Agregar below fans out to every selected draw
                // that accepts the number.
                var granja = Elegir(p, 3);
                Agregar(p, "05", "100");
                Agregar(p, "0", "50");
                Agregar(p, "00", "50");
                // The letter "a" is stored upper-case as "A", as the next assertions show.
                Agregar(p, "a", "30");
                var jugadas = Campo<List<JugadaVenta>>(p.Form, "_jugadas");
                // Each number goes to the selected draws whose game takes it: 0 and 00 are no Granja
                // animals, and the letter is a Granja wildcard only.
                Assert.Equal(new[] { "0", "00", "05" }, jugadas.Where(j => j.SorteoId == animal.Id).Select(j => j.Numero));
                Assert.Equal(new[] { "05", "A" }, jugadas.Where(j => j.SorteoId == granja.Id).Select(j => j.Numero));

                // Pestana switches the tab and asserts that _pestana changed. The draw chosen next
                // belongs to game 2.
                Pestana(p, "Triples y Terminales");
                var triple = Elegir(p, 2);
                Agregar(p, "123", "10");
                // "5*" expands to the ten numbers 50 through 59.
                Agregar(p, "5*", "10");
                // After F6, "456" is added as all six orderings of its digits, while "123", added
                // before, stays a single play.
                Tecla(p.Form, Keys.F6);
                Agregar(p, "456", "10");
                // Both sides are sorted, so only the set of numbers is checked, not the order they
                // were added in.
                Assert.Equal(new[] { "123", "456", "465", "50", "51", "52", "53", "54", "55", "56", "57", "58", "59", "546", "564", "645", "654" }.OrderBy(n => n),
                    jugadas.Where(j => j.SorteoId == triple.Id).Select(j => j.Numero).OrderBy(n => n));

                int antes = jugadas.Count;
                // The default currency does not take decimals. Instead of adding a play, 10.5
                // raises exactly one notice.
                Agregar(p, "77", "10.5");
                p.Esperar(() => p.Avisos.Count == 1);
                Assert.Equal(antes, jugadas.Count);
            }
        }

        [Fact]
        public void EditarCambiaElMontoSuprQuitaYF2Limpia()
        {
            // True opens the modern design.
            using (var p = Principal(_srv, true))
            {
                Elegir(p, 1);
                Agregar(p, "07", "100");
                Agregar(p, "08", "100");
                var jugadas = Campo<List<JugadaVenta>>(p.Form, "_jugadas");
                var lv = Campo<ListView>(p.Form, "lvJugadas");

                lv.Items[0].Selected = true;
                // Two answers are queued. The first types 9000 into the edit dialog's first text
                // box and accepts it, and the second answers Si to the dialog that follows.
                p.Contestar(d => { Controles(d).OfType<TextBox>().First().Text = "9000"; d.AcceptButton.PerformClick(); }, Pantalla.Si);
                Llamar(p.Form, "Editar_Click", p.Form, EventArgs.Empty);
                p.Respondido();
                Assert.Equal(5000m, jugadas.Single(j => j.Numero == "07").Monto);   // capped to the maximum

                lv.Items[1].Selected = true;
                // The handler is called directly with a Delete key. Removing the selected second
                // row leaves only "07".
                Llamar(p.Form, "lvJugadas_KeyDown", lv, new KeyEventArgs(Keys.Delete));
                Assert.Equal("07", jugadas.Single().Numero);

                // Only the first F2 is answered No, which keeps the list. The second F2 empties
                // it.
                p.Contestar(Pantalla.No);
                Tecla(p.Form, Keys.F2);
                Assert.Single(jugadas);
                Tecla(p.Form, Keys.F2);
                p.Respondido();
                Assert.Empty(jugadas);
            }
        }

        [Fact]
        public void F12VendeEImprimeElTicketYReimprimirloDaLosMismosBytes()
        {
            using (var p = Principal(_srv, false))
            {
                var f = p.Form;
                var sorteo = Elegir(p, 1);
                Agregar(p, "11", "20");
                Tecla(f, Keys.F12);
                // The sale runs asynchronously, so the test waits for both the stored ticket and
                // the end of the _vendiendo flag before asserting.
                p.Esperar(() => Campo<TicketDto>(f, "_ultimoTicket") != null && !Campo<bool>(f, "_vendiendo"));

                var ticket = Campo<TicketDto>(f, "_ultimoTicket");
                Assert.Equal(new[] { "Apuestas - Impresión" }, p.Avisos);
                Assert.Equal((sorteo.Id, "11"), (ticket.Jugadas.Single().SorteoId, ticket.Jugadas.Single().Numero));
                // The server must find the sold ticket by its control value, matched on its
                // serial.
                Assert.Contains(ApiClient.Actual.BuscarTicketsAsync(ticket.Control).Result.Data, t => t.Serial == ticket.Serial);
                Assert.Empty(Campo<List<JugadaVenta>>(f, "_jugadas"));
                // One sale gives exactly one ticket file in this test's folder.
                Assert.Single(Directory.GetFiles(_carpeta, "*_ticket.*"));

                Llamar(f, "mnuReimprimir_Click", f, EventArgs.Empty);
                p.Esperar(() => Directory.GetFiles(_carpeta, "*_ticket.*").Length == 2);
                Assert.Equal(new[] { "Apuestas - Impresión", "Apuestas - Confirmación" }, p.Avisos);
                var impresos = Directory.GetFiles(_carpeta, "*_ticket.*").Select(File.ReadAllBytes).ToList();
                Assert.Equal(impresos[0], impresos[1]);
            }
        }

        [Fact]
        public void LaGrillaDeFigurasAgregaVariosAnimalitosConUnSoloMonto()
        {
            using (var p = Principal(_srv, true))
            {
                var sorteo = Elegir(p, 1);
                var grilla = Campo<Control>(p.Form, "grillaM");
                // The grid exposes its figures only through a property, read here by reflection.
                var figuras = (IReadOnlyList<FiguraBuscable>)grilla.GetType().GetProperty("Figuras").GetValue(grilla);
                // Three figures are chosen before any amount is typed. One AgregarJugada then adds
                // one play per figure, in the order they were chosen.
                foreach (string n in new[] { "0", "13", "36" }) Llamar(p.Form, "ElegirFiguraM", figuras.First(x => x.Numero == n));
                Campo<TextBox>(p.Form, "txtMonto").Text = "40";
                Llamar(p.Form, "AgregarJugada");

                var jugadas = Campo<List<JugadaVenta>>(p.Form, "_jugadas");
                Assert.Equal(new[] { "0", "13", "36" }, jugadas.Select(j => j.Numero));
                Assert.All(jugadas, j => { Assert.Equal(40m, j.Monto); Assert.Equal(sorteo.Id, j.SorteoId); });
                // The chosen figures are cleared once the plays are added.
                Assert.Empty(Campo<List<string>>(p.Form, "_elegidasM"));
            }
        }

        [Fact]
        public void LosMontosRapidosSiguenLaMonedaYEscribenElMonto()
        {
            using (var p = Principal(_srv, true))
            {
                var rapidos = Campo<List<BotonModerno>>(p.Form, "_rapidosM");
                // In the starting currency the buttons carry 50, 100, 200 and 500 as decimal Tags.
                Assert.Equal(new object[] { 50m, 100m, 200m, 500m }, rapidos.Select(b => b.Tag));
                Campo<TextBox>(p.Form, "txtNumero").Text = "05";
                // rapidos[2] carries 200, which is written into the amount box as "200".
                Llamar(p.Form, "UsarMontoRapidoM", rapidos[2]);
                Assert.Equal("200", Campo<TextBox>(p.Form, "txtMonto").Text);

                Segmento(p, "segDivisasM", 1);
                // After switching currency the buttons carry 1, 2 and 5, and the fourth has a null
                // Tag.
                Assert.Equal(new object[] { 1m, 2m, 5m, null }, rapidos.Select(b => b.Tag));
            }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ElFiltroYElOrdenPorCierreCambianLaListaDeSorteos(bool moderno)
        {
            using (var p = Principal(_srv, moderno))
            {
                var lista = Campo<CheckedListBox>(p.Form, "lstSorteos");
                // A local function, so every call reads the list again after it has been refilled.
                List<SorteoVenta> Vista() => lista.Items.Cast<SorteoVenta>().ToList();
                // The list is compared with itself sorted by game position. OrderBy is stable, so
                // ties keep their order and only a real reorder fails.
                Assert.Equal(Vista().OrderBy(s => s.Juego.Posicion).Select(s => s.Juego.Id), Vista().Select(s => s.Juego.Id));

                if (moderno) Segmento(p, "segFiltroM", 0);
                else Campo<ToolStripMenuItem>(p.Form, "mnuOrdenCierre").PerformClick();
                Assert.True(_cfg.OrdenarPorCierre);
                Assert.Equal(Vista().OrderBy(s => s.Sorteo.CierraAt).Select(s => s.Id), Vista().Select(s => s.Id));
                // Reordering by closing time must not drop game 3's draws.
                Assert.Contains(Vista(), s => s.Juego.Id == 3);

                if (!moderno) return;   // the text filter lives in the modern draw panel only
                Campo<TextBox>(p.Form, "txtBuscarSorteoM").Text = "granja";
                // Without this check, Assert.All would pass on an empty list.
                Assert.NotEmpty(Vista());
                Assert.All(Vista(), s => Assert.Equal(3, s.Juego.Id));
            }
        }

        [Fact]
        public void F5TraeLosCuposYElNumeroEscritoMuestraLoQueQuedaMenosLaLista()
        {
            using (var p = Principal(_srv, true))
            {
                var sorteo = Elegir(p, 1);
                // Sold through the API and not through the screen, so the screen's quotas only
                // show it after F5.
                Assert.True(ApiClient.Actual.CrearTicketAsync(Pedido(sorteo, "33", 700m)).Result.Ok);
                Tecla(p.Form, Keys.F5);
                // The refresh is finished once the busy panel is hidden again.
                p.Esperar(() => !Campo<Panel>(p.Form, "pnlImprimiendo").Visible);
                var cupos = ApiClient.Actual.CuposAsync(1).Result.Data;
                decimal libre = cupos.Juegos.Single(j => j.JuegoId == 1).Numeros.Single(n => n.SorteoId == sorteo.Id && n.Numero == "33").Disponible;
                // The quota is at most 20000 less the 700 just sold. Using "<=" allows for other
                // sales of the same number.
                Assert.True(libre <= 20000m - 700m);

                Agregar(p, "33", "100");
                Campo<TextBox>(p.Form, "txtNumero").Text = "33";
                // The label subtracts the 100 already in the list. For example, if the quota is
                // 19300, the label shows 19200 formatted in the current currency.
                Assert.Equal("Cupo: " + Catalogo.Monto(libre - 100m, Campo<DivisaDto>(p.Form, "_divisa")), Campo<Label>(p.Form, "lblCupo").Text);
            }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void CambiarDeMonedaBorraLaListaYLosSorteosMarcadosYCambiarDePestanaCambiaLosSorteos(bool moderno)
        {
            using (var p = Principal(_srv, moderno))
            {
                // Each design has its own currency selector.
                string divisas = moderno ? "segDivisasM" : "segDivisasR";
                var sorteo = Elegir(p, 1);
                Agregar(p, "05", "100");
                // Changing currency with a play in the list asks first. Answering No keeps VES and
                // the play.
                p.Contestar(Pantalla.No);
                Segmento(p, divisas, 1);
                p.Respondido();
                Assert.Equal("VES", Campo<DivisaDto>(p.Form, "_divisa").Codigo);
                Assert.Single(Campo<List<JugadaVenta>>(p.Form, "_jugadas"));

                p.Contestar(Pantalla.Si);
                Segmento(p, divisas, 1);
                p.Respondido();
                Assert.Equal("USD", Campo<DivisaDto>(p.Form, "_divisa").Codigo);
                Assert.Empty(Campo<List<JugadaVenta>>(p.Form, "_jugadas"));
                Assert.Equal("Monto $", Campo<Label>(p.Form, "lblMonto").Text);
                // The draw ticked in bolívares is no longer ticked, so one click selects it again.
                Assert.Empty(Campo<CheckedListBox>(p.Form, "lstSorteos").CheckedItems);
                // Elegir waits for the selected list to grow by one, so this passes only if the
                // draw was really unticked.
                Assert.Equal(sorteo.Id, Elegir(p, 1).Id);

                Pestana(p, "Triples y Terminales");
                Assert.All(Campo<CheckedListBox>(p.Form, "lstSorteos").Items.Cast<SorteoVenta>(), s => Assert.Equal(2, s.Juego.Id));
            }
        }

        [Fact]
        public void F3BuscaElAnimalitoPorNombreYLoEscribe()
        {
            using (var p = Principal(_srv, false))
            {
                Elegir(p, 1);
                // A partial name is typed into the search dialog opened by F3. Accepting it writes
                // the animal's number into the number box.
                p.Contestar(d => { Controles(d).OfType<TextBox>().First().Text = "tigr"; d.AcceptButton.PerformClick(); });
                Tecla(p.Form, Keys.F3);
                p.Respondido();
                Assert.Equal("10", Campo<TextBox>(p.Form, "txtNumero").Text);
            }
        }

        // ---------- VentaFlujo: the answers to each error code ----------

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void SobreElMaximoPideAjustesYSeVendeConElAceptadoOSeAjustaLaLista(bool acepta)
        {
            var sorteo = Sorteo(1);
            // Pedido gives the second play the number "21" and 15. The two cases use different
            // first numbers, so the first number of one case never shares a quota with the other.
            var req = Pedido(sorteo, acepta ? "21" : "22", 6000m, 15m);
            var (enviadas, lista) = Jugadas(sorteo, req);
            List<AjusteJugadaDto> aplicados = null;
            CrearTicketResponse r = null;
            var dialogos = Dialogos(async () =>
                r = await VentaFlujo.EnviarAsync(null, req, enviadas, Divisa(), (a, b) => { }, a => aplicados = a, () => Task.CompletedTask), acepta ? Pantalla.Ok : Pantalla.Cancelar);

            Assert.Equal(new[] { "Venta con ajustes" }, dialogos);
            // The dialog's answer is written into the request. Ok sends again with AceptarAjustes
            // set, and the capped 5000 is sold.
            Assert.Equal(acepta, req.AceptarAjustes);
            if (acepta)
            {
                Assert.Null(aplicados);
                Assert.Equal(new[] { 5000m, 15m }, r.Ticket.Jugadas.Select(j => j.Monto));
                return;
            }
            Assert.Null(r);
            Assert.Equal(CodigoJugada.MayorQueMaximo, aplicados.Single().Codigo);
            // On Cancel no ticket is created, and the reported MayorQueMaximo adjustment lowers
            // the cashier's copy to 5000.
            VentaFlujo.AplicarAjustes(aplicados, enviadas, lista);
            Assert.Equal(new[] { 5000m, 15m }, lista.Select(j => j.Monto));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void SinJugadasVendiblesInformaQuitaLasJugadasYRefrescaLaSesion(bool conJugadas)
        {
            var sorteo = Sorteo(1);
            var req = Pedido(sorteo, "99", 10m);   // 99 is no animal
            // With no plays, the flow reports a different caption and gives no adjustments.
            if (!conJugadas) req.Jugadas.Clear();
            var (enviadas, lista) = Jugadas(sorteo, req);
            List<AjusteJugadaDto> aplicados = null;
            int refrescos = 0;
            CrearTicketResponse r = null;
            var dialogos = Dialogos(async () =>
                r = await VentaFlujo.EnviarAsync(null, req, enviadas, Divisa(), (a, b) => { }, a => aplicados = a, () => { refrescos++; return Task.CompletedTask; }), Pantalla.Ok);

            Assert.Null(r);
            // In both cases the session is refreshed exactly once and no ticket is returned.
            Assert.Equal(1, refrescos);
            Assert.Equal(new[] { conJugadas ? "Jugadas eliminadas" : "Apuestas - Atención" }, dialogos);
            if (!conJugadas) { Assert.Null(aplicados); return; }
            VentaFlujo.AplicarAjustes(aplicados, enviadas, lista);
            // Every play was unsellable, so applying the adjustments empties the list.
            Assert.Empty(lista);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void UnTicketIgualAlAnteriorSeVendeSoloSiSeConfirma(bool confirma)
        {
            var sorteo = Sorteo(1);
            // The same plays are sold once first, so the request below matches that earlier sale.
            Assert.True(ApiClient.Actual.CrearTicketAsync(Pedido(sorteo, "31", 10m, 20m)).Result.Ok);
            var req = Pedido(sorteo, "31", 10m, 20m);
            // With repeats disallowed, the server reports the match. Si sets the flag and sells,
            // while No returns null.
            req.PermitirRepetido = false;
            var (enviadas, _) = Jugadas(sorteo, req);
            CrearTicketResponse r = null;
            var dialogos = Dialogos(async () =>
                r = await VentaFlujo.EnviarAsync(null, req, enviadas, Divisa(), (a, b) => { }, a => { }, () => Task.CompletedTask), confirma ? Pantalla.Si : Pantalla.No);

            Assert.Equal(new[] { "Apuestas - Ticket repetido" }, dialogos);
            Assert.Equal(confirma, r != null);
            Assert.Equal(confirma, req.PermitirRepetido);
        }

        [Fact]
        public void UnaMonedaQueLaTaquillaNoTieneDaErrorYRefrescaLaSesion()
        {
            var req = Pedido(Sorteo(1), "30", 10m);
            // Id 99 is not among the session's currencies. The plays list is empty because no
            // adjustment is expected.
            req.DivisaId = 99;
            int refrescos = 0;
            CrearTicketResponse r = null;
            var dialogos = Dialogos(async () =>
                r = await VentaFlujo.EnviarAsync(null, req, new List<JugadaVenta>(), Divisa(), (a, b) => { }, a => { }, () => { refrescos++; return Task.CompletedTask; }), Pantalla.Ok);

            Assert.Null(r);
            Assert.Equal(1, refrescos);
            Assert.Equal(new[] { "Apuestas - Moneda inválida" }, dialogos);
        }

        [Fact]
        public void AplicarAjustesQuitaLasEliminadasYBajaLasDemasSegunElIndiceEnviado()
        {
            var enviadas = new[] { 10m, 20m, 30m }.Select(m => new JugadaVenta { Numero = m.ToString(), Monto = m }).ToList();
            var lista = enviadas.ToList();
            // Null adjustments leave the list unchanged.
            VentaFlujo.AplicarAjustes(null, enviadas, lista);
            Assert.Equal(3, lista.Count);

            lista.RemoveAt(1);   // the cashier's list no longer matches the sent one
            // Indices refer to positions in enviadas, not in lista. Index 0 with 0 accepted
            // removes that play, index 2 is lowered to 25, and index 7 is out of range and skipped
            // without an error.
            VentaFlujo.AplicarAjustes(new List<AjusteJugadaDto>
            {
                new AjusteJugadaDto { Indice = 0, MontoAceptado = 0m },
                new AjusteJugadaDto { Indice = 2, MontoAceptado = 25m },
                new AjusteJugadaDto { Indice = 7, MontoAceptado = 0m },
            }, enviadas, lista);
            // The remaining item is the same object that was sent, so the adjustment changed it in
            // place.
            Assert.Same(enviadas[2], lista.Single());
            Assert.Equal(25m, lista.Single().Monto);
        }

        [Fact]
        public void ElTotalEnDolaresNoAdmiteCentavosYLasDemasMonedasSi()
        {
            // The lower-case code "usd" is still treated as dollars, as the rejection below shows.
            var usd = new DivisaDto { Id = 2, Codigo = "usd", Simbolo = "$" };
            List<JugadaVenta> Montos(params decimal[] m) => m.Select(x => new JugadaVenta { Monto = x }).ToList();
            bool? conCentavos = null;
            // 1.25 + 2 gives 3.25, which has cents, so the check fails and opens one dialog.
            var dialogos = Dialogos(() => { conCentavos = VentaFlujo.TotalValido(null, Montos(1.25m, 2m), usd); return Task.CompletedTask; }, Pantalla.Ok);

            Assert.False(conCentavos);
            Assert.Equal(new[] { "Apuestas - Total con centavos" }, dialogos);
            // 1.5 + 2.5 is a whole 4, so cents in single plays are allowed.
            Assert.True(VentaFlujo.TotalValido(null, Montos(1.5m, 2.5m), usd));
            Assert.True(VentaFlujo.TotalValido(null, Montos(1.5m), Divisa()));
            // With no currency the total is accepted.
            Assert.True(VentaFlujo.TotalValido(null, Montos(1.5m), null));
        }

        // ---------- helpers ----------

        private DivisaDto Divisa() => _srv.Sesion.Divisas.Single(d => d.Id == 1);

        /// <summary>The last draw of a game still open for a while (the first ones belong to the other tests).</summary>
        private SorteoVenta Sorteo(int juegoId) =>
            _srv.Catalogo().SorteosAbiertos(1).Last(s => s.Juego.Id == juegoId && s.Sorteo.CierraAt > ServerClock.Now.AddMinutes(3));

        /// <summary>
        /// The first amount takes the given number and each later amount takes 20 plus its index.
        /// For example, Pedido(s, "31", 10, 20) gives 31 at 10 and 21 at 20. Each call gets a fresh
        /// IdempotencyKey.
        /// </summary>
        private static CrearTicketRequest Pedido(SorteoVenta s, string numero, params decimal[] montos) => new CrearTicketRequest
        {
            DivisaId = 1, IdempotencyKey = Guid.NewGuid(), PermitirRepetido = true,
            Jugadas = montos.Select((m, i) => new JugadaRequest { JuegoId = s.Juego.Id, SorteoId = s.Id, Numero = i == 0 ? numero : (20 + i).ToString(), Monto = m }).ToList()
        };

        /// <summary>
        /// enviadas follows req.Jugadas in order, so adjustment indices line up with it. The second
        /// list is a separate list holding the same objects and stands for the cashier's list.
        /// </summary>
        private static (List<JugadaVenta>, List<JugadaVenta>) Jugadas(SorteoVenta s, CrearTicketRequest req)
        {
            var enviadas = req.Jugadas.Select(j => new JugadaVenta { Sorteo = s, Juego = s.Juego, Numero = j.Numero, Monto = j.Monto }).ToList();
            return (enviadas, enviadas.ToList());
        }

        /// <summary>Runs a VentaFlujo call with the dialogs it opens answered in order; returns their captions.</summary>
        private static List<string> Dialogos(Func<Task> llamada, params Action<Form>[] respuestas)
        {
            // The harness gets no screen and answers each dialog with the next response in order.
            using (var p = new Pantalla(null, respuestas))
            {
                Task t = llamada();
                p.Esperar(() => t.IsCompleted);
                // Rethrows any exception from the call once it is done.
                t.GetAwaiter().GetResult();
                // Every queued answer must have been used, so a dialog that never opened fails the
                // test.
                Assert.Empty(p.Respuestas);
                return p.Avisos;
            }
        }

        /// <summary>Clicks the last draw of a game still open for a while in the design's draw list; returns it once selected.</summary>
        private static SorteoVenta Elegir(Pantalla p, int juegoId)
        {
            var lista = Campo<CheckedListBox>(p.Form, "lstSorteos");
            var sel = Campo<ListBox>(p.Form, "lstSeleccionados");
            int antes = sel.Items.Count;
            // Uses Last with a three-minute margin on the server clock, so the draw does not close
            // during the test.
            var s = lista.Items.Cast<SorteoVenta>().Last(x => x.Juego.Id == juegoId && x.Sorteo.CierraAt > ServerClock.Now.AddMinutes(3));
            int i = lista.Items.IndexOf(s);
            // The modern design toggles through its own handler. The classic one flips the check
            // box.
            if (Campo<bool>(p.Form, "_moderno")) Llamar(p.Form, "AlternarSorteoM", s);
            else lista.SetItemChecked(i, !lista.GetItemChecked(i));
            p.Esperar(() => sel.Items.Count == antes + 1);
            return s;
        }

        /// <summary>Types the number and the amount and presses Enter in the amount box.</summary>
        private static void Agregar(Pantalla p, string numero, string monto)
        {
            Campo<TextBox>(p.Form, "txtNumero").Text = numero;
            Campo<TextBox>(p.Form, "txtMonto").Text = monto;
            // The amount box's key handler is called with Return as if the key were pressed.
            Llamar(p.Form, "txtMonto_KeyDown", p.Form, new KeyEventArgs(Keys.Return));
        }

        /// <summary>Clicks a segment of the design's currency, tab or filter selector.</summary>
        private static void Segmento(Pantalla p, string nombre, int i)
        {
            var seg = Campo<Control>(p.Form, nombre);
            seg.Refresh();
            // Refresh runs before _zonas is read. The click lands two pixels inside the chosen
            // segment's top-left corner.
            var zona = Campo<List<System.Drawing.Rectangle>>(seg, "_zonas")[i];
            Llamar(seg, "OnMouseClick", new MouseEventArgs(MouseButtons.Left, 1, zona.X + 2, zona.Y + 2, 0));
            // The condition is always false, so this simply pumps up to the 50 limit and lets
            // queued UI work finish.
            Bombear(() => false, 50);
        }

        private static void Pestana(Pantalla p, string pestana)
        {
            string nombre = Campo<bool>(p.Form, "_moderno") ? "segTiposM" : "segTiposR";
            var seg = Campo<Control>(p.Form, nombre);
            var items = (IReadOnlyList<string>)seg.GetType().GetProperty("Items").GetValue(seg);
            // If the label is missing, IndexOf returns -1 and reading the zone at -1 throws.
            Segmento(p, nombre, items.ToList().IndexOf(pestana));
            Assert.Equal(pestana, Campo<string>(p.Form, "_pestana"));
        }
    }
}
