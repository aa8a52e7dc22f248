using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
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
    /// The sales jobs against the server stand-in: the main screen in both designs (driven through
    /// its own handlers, on a thread of its own with a message loop), then the rules and error
    /// paths of VentaFlujo. Dialogs are answered from a WinForms timer as they open. The design,
    /// sort and preview settings changed here are put back afterwards (they live in the registry).
    /// </summary>
    [Collection("Servidor")]
    public sealed class VentaTests : IDisposable
    {
        private readonly ServidorFixture _srv;
        private readonly LocalSettings _cfg = LocalSettings.Actual;
        private readonly (bool, bool, bool) _antes;
        private readonly string _carpeta = Path.Combine(Path.GetTempPath(), "winspool-" + Guid.NewGuid().ToString("N"));
        private readonly string _carpetaAntes = Environment.GetEnvironmentVariable("WINSPOOL_STUB_DIR");

        public VentaTests(ServidorFixture srv)
        {
            _srv = srv;
            _antes = (_cfg.DisenoModerno, _cfg.OrdenarPorCierre, _cfg.VisualizarTicket);
            _cfg.VisualizarTicket = false;
            _cfg.OrdenarPorCierre = false;
            Environment.SetEnvironmentVariable("WINSPOOL_STUB_DIR", _carpeta);
        }

        public void Dispose()
        {
            (_cfg.DisenoModerno, _cfg.OrdenarPorCierre, _cfg.VisualizarTicket) = _antes;
            Environment.SetEnvironmentVariable("WINSPOOL_STUB_DIR", _carpetaAntes);
            if (Directory.Exists(_carpeta)) Directory.Delete(_carpeta, true);
        }

        // ---------- the program's own screen ----------

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void EnterAgregaCadaFormaDeNumeroYRechazaDecimalesEnBolivares(bool moderno) => Pantalla(moderno, async f =>
        {
            var animal = await Elegir(f, 1);
            var granja = await Elegir(f, 3);
            Agregar(f, "05", "100");
            Agregar(f, "0", "50");
            Agregar(f, "00", "50");
            Agregar(f, "a", "30");
            var jugadas = Campo<List<JugadaVenta>>(f, "_jugadas");
            // Each number goes to the selected draws whose game takes it: 0 and 00 are no Granja
            // animals, and the letter is a Granja wildcard only.
            Assert.Equal(new[] { "0", "00", "05" }, jugadas.Where(j => j.SorteoId == animal.Id).Select(j => j.Numero));
            Assert.Equal(new[] { "05", "A" }, jugadas.Where(j => j.SorteoId == granja.Id).Select(j => j.Numero));

            await Pestana(f, moderno, "Triples y Terminales");
            var triple = await Elegir(f, 2);
            Agregar(f, "123", "10");
            Agregar(f, "5*", "10");
            Tecla(f, Keys.F6);
            Agregar(f, "456", "10");
            Assert.Equal(new[] { "123", "456", "465", "50", "51", "52", "53", "54", "55", "56", "57", "58", "59", "546", "564", "645", "654" }.OrderBy(n => n),
                jugadas.Where(j => j.SorteoId == triple.Id).Select(j => j.Numero).OrderBy(n => n));

            var avisos = Responder(Ok);
            int antes = jugadas.Count;
            Agregar(f, "77", "10.5");
            await Esperar(() => avisos.Count == 0);
            Assert.Equal(antes, jugadas.Count);
        });

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void EditarCambiaElMontoSuprQuitaYF2Limpia(bool moderno) => Pantalla(moderno, async f =>
        {
            await Elegir(f, 1);
            Agregar(f, "07", "100");
            Agregar(f, "08", "100");
            var jugadas = Campo<List<JugadaVenta>>(f, "_jugadas");
            var lv = Campo<ListView>(f, "lvJugadas");

            lv.Items[0].Selected = true;
            var dialogos = Responder(d => { Controles(d).OfType<TextBox>().First().Text = "9000"; d.AcceptButton.PerformClick(); }, Ok);
            Llamar(f, "Editar_Click", f, EventArgs.Empty);
            await Esperar(() => dialogos.Count == 0);
            Assert.Equal(5000m, jugadas.Single(j => j.Numero == "07").Monto);   // capped to the maximum

            lv.Items[1].Selected = true;
            Llamar(f, "lvJugadas_KeyDown", lv, new KeyEventArgs(Keys.Delete));
            Assert.Equal("07", jugadas.Single().Numero);

            dialogos = Responder(No, Si);
            Tecla(f, Keys.F2);
            Assert.Single(jugadas);
            Tecla(f, Keys.F2);
            await Esperar(() => dialogos.Count == 0);
            Assert.Empty(jugadas);
        });

        [Theory]
        [InlineData(false, "11")]
        [InlineData(true, "12")]
        public void F12VendeLaListaEImprimeElTicket(bool moderno, string numero) => Pantalla(moderno, async f =>
        {
            var sorteo = await Elegir(f, 1);
            Agregar(f, numero, "20");
            var dialogos = Responder(Si);
            Tecla(f, Keys.F12);
            await Esperar(() => Campo<TicketDto>(f, "_ultimoTicket") != null && !Campo<bool>(f, "_vendiendo"));

            var ticket = Campo<TicketDto>(f, "_ultimoTicket");
            Assert.Empty(dialogos);
            Assert.Equal(sorteo.Id, ticket.Jugadas.Single().SorteoId);
            Assert.Equal(numero, ticket.Jugadas.Single().Numero);
            Assert.Contains(ApiClient.Actual.BuscarTicketsAsync(ticket.Control).Result.Data, t => t.Serial == ticket.Serial);
            Assert.Empty(Campo<List<JugadaVenta>>(f, "_jugadas"));
            Assert.Single(Directory.GetFiles(_carpeta, "*_ticket.*"));
        });

        [Fact]
        public void LaGrillaDeFigurasAgregaVariosAnimalitosConUnSoloMonto() => Pantalla(true, async f =>
        {
            var sorteo = await Elegir(f, 1);
            var grilla = Campo<Control>(f, "grillaM");
            var figuras = (IReadOnlyList<FiguraBuscable>)grilla.GetType().GetProperty("Figuras").GetValue(grilla);
            foreach (string n in new[] { "0", "13", "36" }) Llamar(f, "ElegirFiguraM", figuras.First(x => x.Numero == n));
            Campo<TextBox>(f, "txtMonto").Text = "40";
            Llamar(f, "AgregarJugada");

            var jugadas = Campo<List<JugadaVenta>>(f, "_jugadas");
            Assert.Equal(new[] { "0", "13", "36" }, jugadas.Select(j => j.Numero));
            Assert.All(jugadas, j => { Assert.Equal(40m, j.Monto); Assert.Equal(sorteo.Id, j.SorteoId); });
            Assert.Empty(Campo<List<string>>(f, "_elegidasM"));
        });

        [Fact]
        public void LosMontosRapidosSiguenLaMonedaYEscribenElMonto() => Pantalla(true, async f =>
        {
            var rapidos = Campo<List<BotonModerno>>(f, "_rapidosM");
            Assert.Equal(new object[] { 50m, 100m, 200m, 500m }, rapidos.Select(b => b.Tag));
            Campo<TextBox>(f, "txtNumero").Text = "05";
            Llamar(f, "UsarMontoRapidoM", rapidos[2]);
            Assert.Equal("200", Campo<TextBox>(f, "txtMonto").Text);

            await Divisa(f, true, 1);
            Assert.Equal(new object[] { 1m, 2m, 5m, null }, rapidos.Select(b => b.Tag));
        });

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ElFiltroYElOrdenPorCierreCambianLaListaDeSorteos(bool moderno) => Pantalla(moderno, async f =>
        {
            var lista = Campo<CheckedListBox>(f, "lstSorteos");
            List<SorteoVenta> Vista() => lista.Items.Cast<SorteoVenta>().ToList();
            Assert.Equal(Vista().OrderBy(s => s.Juego.Posicion).Select(s => s.Juego.Id), Vista().Select(s => s.Juego.Id));

            if (moderno) await Segmento(f, "segFiltroM", 0);
            else Campo<ToolStripMenuItem>(f, "mnuOrdenCierre").PerformClick();
            Assert.True(_cfg.OrdenarPorCierre);
            Assert.Equal(Vista().OrderBy(s => s.Sorteo.CierraAt).Select(s => s.Id), Vista().Select(s => s.Id));
            Assert.Contains(Vista(), s => s.Juego.Id == 3);

            if (!moderno) return;   // the text filter lives in the modern draw panel only
            Campo<TextBox>(f, "txtBuscarSorteoM").Text = "granja";
            Assert.NotEmpty(Vista());
            Assert.All(Vista(), s => Assert.Equal(3, s.Juego.Id));
        });

        [Fact]
        public void F5TraeLosCuposYElNumeroEscritoMuestraLoQueQuedaMenosLaLista() => Pantalla(true, async f =>
        {
            var sorteo = await Elegir(f, 1);
            Assert.True(ApiClient.Actual.CrearTicketAsync(Pedido(sorteo, "33", 700m)).Result.Ok);
            Tecla(f, Keys.F5);
            await Esperar(() => !Campo<Panel>(f, "pnlImprimiendo").Visible);
            var cupos = ApiClient.Actual.CuposAsync(1).Result.Data;
            decimal libre = cupos.Juegos.Single(j => j.JuegoId == 1).Numeros.Single(n => n.SorteoId == sorteo.Id && n.Numero == "33").Disponible;
            Assert.True(libre <= 20000m - 700m);

            Agregar(f, "33", "100");
            Campo<TextBox>(f, "txtNumero").Text = "33";
            Assert.Equal("Cupo: " + Catalogo.Monto(libre - 100m, Campo<DivisaDto>(f, "_divisa")), Campo<Label>(f, "lblCupo").Text);
        });

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void CambiarDeMonedaBorraLaListaYCambiarDePestanaCambiaLosSorteos(bool moderno) => Pantalla(moderno, async f =>
        {
            await Elegir(f, 1);
            Agregar(f, "05", "100");
            await Divisa(f, moderno, 1, No);
            Assert.Equal("VES", Campo<DivisaDto>(f, "_divisa").Codigo);
            Assert.Single(Campo<List<JugadaVenta>>(f, "_jugadas"));

            await Divisa(f, moderno, 1, Si);
            Assert.Equal("USD", Campo<DivisaDto>(f, "_divisa").Codigo);
            Assert.Empty(Campo<List<JugadaVenta>>(f, "_jugadas"));
            Assert.Equal("Monto $", Campo<Label>(f, "lblMonto").Text);

            await Pestana(f, moderno, "Triples y Terminales");
            Assert.All(Campo<CheckedListBox>(f, "lstSorteos").Items.Cast<SorteoVenta>(), s => Assert.Equal(2, s.Juego.Id));
        });

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void F3BuscaElAnimalitoPorNombreYLoEscribe(bool moderno) => Pantalla(moderno, async f =>
        {
            await Elegir(f, 1);
            var dialogos = Responder(d => { Controles(d).OfType<TextBox>().First().Text = "tigr"; d.AcceptButton.PerformClick(); });
            Tecla(f, Keys.F3);
            await Esperar(() => dialogos.Count == 0);
            Assert.Equal("10", Campo<TextBox>(f, "txtNumero").Text);
        });

        // ---------- VentaFlujo: the answers to each error code ----------

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void SobreElMaximoPideAjustesYSeVendeConElAceptadoOSeAjustaLaLista(bool acepta)
        {
            var sorteo = Sorteo(1);
            var req = Pedido(sorteo, acepta ? "21" : "22", 6000m, 15m);
            var (enviadas, lista) = Jugadas(sorteo, req);
            List<AjusteJugadaDto> aplicados = null;
            CrearTicketResponse r = null;
            var dialogos = EnUi(() => Responder(acepta ? Ok : Cancelar), async () =>
                r = await VentaFlujo.EnviarAsync(null, req, enviadas, Divisa(), (a, b) => { }, a => aplicados = a, () => Task.CompletedTask));

            Assert.Equal(new[] { "Venta con ajustes" }, dialogos);
            Assert.Equal(acepta, req.AceptarAjustes);
            if (acepta)
            {
                Assert.Null(aplicados);
                Assert.Equal(new[] { 5000m, 15m }, r.Ticket.Jugadas.Select(j => j.Monto));
                return;
            }
            Assert.Null(r);
            Assert.Equal(CodigoJugada.MayorQueMaximo, aplicados.Single().Codigo);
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
            if (!conJugadas) req.Jugadas.Clear();
            var (enviadas, lista) = Jugadas(sorteo, req);
            List<AjusteJugadaDto> aplicados = null;
            int refrescos = 0;
            CrearTicketResponse r = null;
            var dialogos = EnUi(() => Responder(Ok), async () =>
                r = await VentaFlujo.EnviarAsync(null, req, enviadas, Divisa(), (a, b) => { }, a => aplicados = a, () => { refrescos++; return Task.CompletedTask; }));

            Assert.Null(r);
            Assert.Equal(1, refrescos);
            Assert.Equal(new[] { conJugadas ? "Jugadas eliminadas" : "Apuestas - Atención" }, dialogos);
            if (!conJugadas) { Assert.Null(aplicados); return; }
            VentaFlujo.AplicarAjustes(aplicados, enviadas, lista);
            Assert.Empty(lista);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void UnTicketIgualAlAnteriorSeVendeSoloSiSeConfirma(bool confirma)
        {
            var sorteo = Sorteo(1);
            Assert.True(ApiClient.Actual.CrearTicketAsync(Pedido(sorteo, "31", 10m, 20m)).Result.Ok);
            var req = Pedido(sorteo, "31", 10m, 20m);
            req.PermitirRepetido = false;
            var (enviadas, _) = Jugadas(sorteo, req);
            CrearTicketResponse r = null;
            var dialogos = EnUi(() => Responder(confirma ? Si : No), async () =>
                r = await VentaFlujo.EnviarAsync(null, req, enviadas, Divisa(), (a, b) => { }, a => { }, () => Task.CompletedTask));

            Assert.Equal(new[] { "Apuestas - Ticket repetido" }, dialogos);
            Assert.Equal(confirma, r != null);
            Assert.Equal(confirma, req.PermitirRepetido);
        }

        [Fact]
        public void UnaMonedaQueLaTaquillaNoTieneDaErrorYRefrescaLaSesion()
        {
            var req = Pedido(Sorteo(1), "30", 10m);
            req.DivisaId = 99;
            int refrescos = 0;
            CrearTicketResponse r = null;
            var dialogos = EnUi(() => Responder(Ok), async () =>
                r = await VentaFlujo.EnviarAsync(null, req, new List<JugadaVenta>(), Divisa(), (a, b) => { }, a => { }, () => { refrescos++; return Task.CompletedTask; }));

            Assert.Null(r);
            Assert.Equal(1, refrescos);
            Assert.Equal(new[] { "Apuestas - Moneda inválida" }, dialogos);
        }

        [Fact]
        public void AplicarAjustesQuitaLasEliminadasYBajaLasDemasSegunElIndiceEnviado()
        {
            var enviadas = new[] { 10m, 20m, 30m }.Select(m => new JugadaVenta { Numero = m.ToString(), Monto = m }).ToList();
            var lista = enviadas.ToList();
            VentaFlujo.AplicarAjustes(null, enviadas, lista);
            Assert.Equal(3, lista.Count);

            lista.RemoveAt(1);   // the cashier's list no longer matches the sent one
            VentaFlujo.AplicarAjustes(new List<AjusteJugadaDto>
            {
                new AjusteJugadaDto { Indice = 0, MontoAceptado = 0m },
                new AjusteJugadaDto { Indice = 2, MontoAceptado = 25m },
                new AjusteJugadaDto { Indice = 7, MontoAceptado = 0m },
            }, enviadas, lista);
            Assert.Same(enviadas[2], lista.Single());
            Assert.Equal(25m, lista.Single().Monto);
        }

        [Fact]
        public void ElTotalEnDolaresNoAdmiteCentavosYLasDemasMonedasSi()
        {
            var usd = new DivisaDto { Id = 2, Codigo = "usd", Simbolo = "$" };
            List<JugadaVenta> Montos(params decimal[] m) => m.Select(x => new JugadaVenta { Monto = x }).ToList();
            bool? conCentavos = null;
            var dialogos = EnUi(() => Responder(Ok), () => { conCentavos = VentaFlujo.TotalValido(null, Montos(1.25m, 2m), usd); return Task.CompletedTask; });

            Assert.False(conCentavos);
            Assert.Equal(new[] { "Apuestas - Total con centavos" }, dialogos);
            Assert.True(VentaFlujo.TotalValido(null, Montos(1.5m, 2.5m), usd));
            Assert.True(VentaFlujo.TotalValido(null, Montos(1.5m), Divisa()));
            Assert.True(VentaFlujo.TotalValido(null, Montos(1.5m), null));
        }

        // ---------- helpers ----------

        private static readonly Action<Form> Si = d => d.DialogResult = DialogResult.Yes;
        private static readonly Action<Form> No = d => d.DialogResult = DialogResult.No;
        private static readonly Action<Form> Ok = d => d.DialogResult = DialogResult.OK;
        private static readonly Action<Form> Cancelar = d => d.DialogResult = DialogResult.Cancel;

        private DivisaDto Divisa() => _srv.Sesion.Divisas.Single(d => d.Id == 1);

        /// <summary>The last draw of a game still open for a while (the first ones belong to the other tests).</summary>
        private SorteoVenta Sorteo(int juegoId) =>
            _srv.Catalogo().SorteosAbiertos(1).Last(s => s.Juego.Id == juegoId && s.Sorteo.CierraAt > ServerClock.Now.AddMinutes(3));

        private static CrearTicketRequest Pedido(SorteoVenta s, string numero, params decimal[] montos) => new CrearTicketRequest
        {
            DivisaId = 1, IdempotencyKey = Guid.NewGuid(), PermitirRepetido = true,
            Jugadas = montos.Select((m, i) => new JugadaRequest { JuegoId = s.Juego.Id, SorteoId = s.Id, Numero = i == 0 ? numero : (20 + i).ToString(), Monto = m }).ToList()
        };

        private static (List<JugadaVenta>, List<JugadaVenta>) Jugadas(SorteoVenta s, CrearTicketRequest req)
        {
            var enviadas = req.Jugadas.Select(j => new JugadaVenta { Sorteo = s, Juego = s.Juego, Numero = j.Numero, Monto = j.Monto }).ToList();
            return (enviadas, enviadas.ToList());
        }

        /// <summary>
        /// Runs the body with a WinForms message loop on the test's thread (under Mono the awaits of
        /// every screen resume on the first thread that used WinForms, so the tests keep to one),
        /// answering the dialogs that <paramref name="respuestas"/> arms; returns their titles.
        /// </summary>
        private static List<string> EnUi(Func<Queue<Action<Form>>> respuestas, Func<Task> cuerpo)
        {
            var contexto = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            // A dialog nobody answers is closed after a while, so the test fails instead of hanging.
            string colgado = null;
            var guardia = new System.Windows.Forms.Timer { Interval = 20000 };
            guardia.Tick += (o, a) =>
            {
                foreach (Form d in Application.OpenForms.Cast<Form>().Where(x => x.Modal).ToList()) { colgado = d.Text; d.DialogResult = DialogResult.Cancel; }
            };
            try
            {
                var cola = respuestas();
                var vistos = _vistos;
                guardia.Start();
                Task t = cuerpo();
                Bombear(() => t.IsCompleted, 60000);
                Assert.Null(colgado);
                Assert.True(t.IsCompleted);
                t.GetAwaiter().GetResult();
                Assert.Empty(cola);
                return vistos;
            }
            finally
            {
                guardia.Dispose();
                // Answers left over from a failed test must not reach the next test's dialogs.
                foreach (var r in Respondedores) r.Dispose();
                Respondedores.Clear();
                SynchronizationContext.SetSynchronizationContext(contexto);
            }
        }

        [ThreadStatic] private static List<string> _vistos;
        private static readonly List<System.Windows.Forms.Timer> Respondedores = new List<System.Windows.Forms.Timer>();

        /// <summary>
        /// Answers the next modal dialogs in order, from a WinForms timer that finds each one in
        /// Application.OpenForms; the titles seen are kept for the test. The queue empties as they are answered.
        /// </summary>
        private static Queue<Action<Form>> Responder(params Action<Form>[] pasos)
        {
            var cola = new Queue<Action<Form>>(pasos);
            var vistos = _vistos = new List<string>();
            Form anterior = null;
            var t = new System.Windows.Forms.Timer { Interval = 50 };
            Respondedores.Add(t);
            t.Tick += (o, a) =>
            {
                Form d = Application.OpenForms.Cast<Form>().LastOrDefault(x => x.Modal && x.Visible);
                if (d == null || d == anterior || cola.Count == 0) return;
                anterior = d;
                vistos.Add(d.Text);
                cola.Dequeue()(d);
                if (cola.Count == 0) t.Stop();
            };
            t.Start();
            return cola;
        }

        /// <summary>Opens the main screen in one design, runs the job on it and closes it.</summary>
        private void Pantalla(bool moderno, Func<MainForm, Task> trabajo)
        {
            _cfg.DisenoModerno = moderno;
            var cat = _srv.Catalogo();
            EnUi(() => new Queue<Action<Form>>(), async () =>
            {
                using (var f = new MainForm(cat))
                {
                    f.Show();
                    await Esperar(() => !moderno || Campo<Control>(f, "grillaM").Visible);
                    await trabajo(f);
                }
            });
        }

        private static async Task Esperar(Func<bool> listo)
        {
            var hasta = DateTime.UtcNow.AddSeconds(20);
            while (!listo() && DateTime.UtcNow < hasta) await Task.Delay(20);
            Assert.True(listo());
        }

        /// <summary>Checks the last open draw of a game in the screen's draw list, as a click on its box does.</summary>
        private static async Task<SorteoVenta> Elegir(MainForm f, int juegoId)
        {
            var lista = Campo<CheckedListBox>(f, "lstSorteos");
            var sel = Campo<ListBox>(f, "lstSeleccionados");
            int antes = sel.Items.Count;
            var s = lista.Items.Cast<SorteoVenta>().Last(x => x.Juego.Id == juegoId && x.Sorteo.CierraAt > ServerClock.Now.AddMinutes(3));
            lista.SetItemChecked(lista.Items.IndexOf(s), true);
            await Esperar(() => sel.Items.Count == antes + 1);
            return s;
        }

        /// <summary>Types the number and the amount and presses Enter in the amount box.</summary>
        private static void Agregar(MainForm f, string numero, string monto)
        {
            Campo<TextBox>(f, "txtNumero").Text = numero;
            Campo<TextBox>(f, "txtMonto").Text = monto;
            Llamar(f, "txtMonto_KeyDown", f, new KeyEventArgs(Keys.Return));
        }

        private static void Tecla(MainForm f, Keys k)
        {
            var m = new Message();
            Llamar(f, "ProcessCmdKey", m, k);
        }

        /// <summary>Clicks a segment of the design's currency or tab selector.</summary>
        private static async Task Segmento(MainForm f, string nombre, int i)
        {
            var seg = Campo<Control>(f, nombre);
            seg.Refresh();
            var zona = Campo<List<System.Drawing.Rectangle>>(seg, "_zonas")[i];
            Llamar(seg, "OnMouseClick", new MouseEventArgs(MouseButtons.Left, 1, zona.X + 2, zona.Y + 2, 0));
            await Task.Delay(50);
        }

        private static async Task Divisa(MainForm f, bool moderno, int i, Action<Form> confirmar = null)
        {
            var dialogos = confirmar == null ? null : Responder(confirmar);
            await Segmento(f, moderno ? "segDivisasM" : "segDivisasR", i);
            if (dialogos != null) await Esperar(() => dialogos.Count == 0);
        }

        private static async Task Pestana(MainForm f, bool moderno, string pestana)
        {
            var seg = Campo<Control>(f, moderno ? "segTiposM" : "segTiposR");
            var items = (IReadOnlyList<string>)seg.GetType().GetProperty("Items").GetValue(seg);
            await Segmento(f, moderno ? "segTiposM" : "segTiposR", items.ToList().IndexOf(pestana));
            Assert.Equal(pestana, Campo<string>(f, "_pestana"));
        }
    }
}
