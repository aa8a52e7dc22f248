/*
 * Drives the login form and the main form through their session paths against the shared test
 * server. It checks the message-box captions that Pantalla collects and the flags MainForm leaves
 * set when it closes. Every test reads and changes the process-wide LocalSettings.Actual and the
 * ApiClient.Actual session. The constructor snapshots five settings; Dispose writes them back and
 * logs in again if a test left the client signed out, so the next test in the "Servidor"
 * collection starts authenticated.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Apuesta.Contracts;
using Apuesta.Taquilla.Infrastructure;
using Apuesta.Taquilla.UI;
using Xunit;
using static Apuesta.Taquilla.Tests.Pantallas;

namespace Apuesta.Taquilla.Tests
{
    /// <summary>
    /// The session jobs through the program's screens: log in, forced log-out, log out, design
    /// switch, shortcut help and about. The settings changed here are put back afterwards (they
    /// live in the registry), and the fixture's session is restored.
    /// </summary>
    [Collection("Servidor")]
    public sealed class InicioTests : IDisposable
    {
        /// <summary>
        /// Shared through the collection; supplies the fixture's session and fresh catalogues for
        /// Principal.
        /// </summary>
        private readonly ServidorFixture _srv;
        /// <summary>
        /// The same LocalSettings instance the forms use, so the test can both preset values and
        /// read what a form saved.
        /// </summary>
        private readonly LocalSettings _cfg = LocalSettings.Actual;
        /// <summary>
        /// Holds Grupo, Usuario, RecordarCredenciales, Password and DisenoModerno in that order,
        /// which is also the order Dispose assigns them back. Reordering one side without the other
        /// restores values into the wrong setting.
        /// </summary>
        private readonly (int?, string, bool, string, bool) _antes;

        public InicioTests(ServidorFixture srv)
        {
            _srv = srv;
            // Taken before any test body runs, so it holds the values as the earlier tests left
            // them.
            _antes = (_cfg.Grupo, _cfg.Usuario, _cfg.RecordarCredenciales, _cfg.Password, _cfg.DisenoModerno);
        }

        public void Dispose()
        {
            (_cfg.Grupo, _cfg.Usuario, _cfg.RecordarCredenciales, _cfg.Password, _cfg.DisenoModerno) = _antes;
            // Tests that call CerrarSesion, or that end in a refused call, leave the client signed
            // out. Logging in again here with the fixture's credentials keeps later tests' API
            // calls valid.
            if (!ApiClient.Actual.Autenticado)
                Assert.True(ApiClient.Actual.LoginAsync(ServidorFixture.Grupo, ServidorFixture.Usuario, ServidorFixture.Clave).Result.Ok);
        }

        [Fact]
        public void EntrarAvisaDelCampoVacioYDeLaClaveMalaYConLaBuenaDaLaSesionYRecuerda()
        {
            // Starts signed out, so only the login form can produce an authenticated session.
            ApiClient.Actual.CerrarSesion();
            ApiError invalida = null;
            Action<ApiError> h = e => invalida = e;
            ApiClient.Actual.SesionInvalida += h;
            try
            {
                using (var p = new Pantalla(new LoginForm()))
                {
                    var f = (LoginForm)p.Form;
                    // Fills the three fields, clicks Enter, then pumps until the warning count
                    // reaches the given value or the form closes with OK. The count is cumulative
                    // over the test: the empty group gives warning 1 and the wrong password gives
                    // warning 2. The good login ends the wait through DialogResult.
                    void Entrar(string grupo, string clave, int avisos)
                    {
                        Campo<TextBox>(f, "txtGrupo").Text = grupo;
                        Campo<TextBox>(f, "txtUsuario").Text = ServidorFixture.Usuario;
                        Campo<TextBox>(f, "txtClave").Text = clave;
                        Campo<Button>(f, "btnEntrar").PerformClick();
                        p.Esperar(() => p.Avisos.Count == avisos || f.DialogResult == DialogResult.OK);
                    }
                    Campo<CheckBox>(f, "chkRecordar").Checked = true;
                    Entrar("", ServidorFixture.Clave, 1);
                    Assert.False(ApiClient.Actual.Autenticado);
                    Entrar(ServidorFixture.Grupo.ToString(), "otra", 2);
                    Assert.False(ApiClient.Actual.Autenticado);
                    Assert.Null(invalida);   // a refused login is no expired session
                    Assert.Equal(new[] { "Apuestas - Atención", "Apuestas - Error" }, p.Avisos);

                    Entrar(ServidorFixture.Grupo.ToString(), ServidorFixture.Clave, 3);
                    Assert.Equal(DialogResult.OK, f.DialogResult);
                    Assert.Equal(ServidorFixture.Usuario, f.Sesion.Taquilla.Usuario);
                    Assert.True(ApiClient.Actual.Autenticado);
                    Assert.Equal((ServidorFixture.Grupo, ServidorFixture.Usuario, true, ServidorFixture.Clave), (_cfg.Grupo, _cfg.Usuario, _cfg.RecordarCredenciales, _cfg.Password));
                }
            }
            finally { ApiClient.Actual.SesionInvalida -= h; }
        }

        [Fact]
        public void Un401EnUnaLlamadaAvisaYCierraLaPantallaParaVolverAlLogin()
        {
            using (var p = Principal(_srv, false))
            {
                var f = (MainForm)p.Form;
                // Drops the session after the form is open, so the call that F5 starts is made
                // without a valid session. The form should then show one "Sesión" warning and
                // close itself with CerrarSesionSolicitado set.
                ApiClient.Actual.CerrarSesion();
                Tecla(f, Keys.F5);
                p.Esperar(() => f.IsDisposed);
                Assert.Equal(new[] { "Apuestas - Sesión" }, p.Avisos);
                Assert.True(f.CerrarSesionSolicitado);
            }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void CerrarSesionVuelveAlLoginYElOtroDisenoSeGuardaYReabreLaPantalla(bool moderno)
        {
            using (var p = Principal(_srv, moderno))
            {
                var f = (MainForm)p.Form;
                // The modern exit control is handled through its protected OnClick, reached by
                // reflection. The classic design uses a menu item instead.
                if (moderno) Llamar(Campo<Control>(f, "btnSalirM"), "OnClick", EventArgs.Empty);
                else Campo<ToolStripMenuItem>(f, "mnuCerrarSesion").PerformClick();
                p.Esperar(() => f.IsDisposed);
                Assert.True(f.CerrarSesionSolicitado);
                Assert.False(f.CambiarDisenoSolicitado);
            }
            // A second main form is needed because the first was disposed when it closed.
            using (var p = Principal(_srv, moderno))
            {
                var f = (MainForm)p.Form;
                // The options live in a context menu in the modern design and in a drop-down menu
                // in the classic one.
                var opciones = moderno ? Campo<ContextMenuStrip>(f, "menuOpcionesM").Items : Campo<ToolStripMenuItem>(f, "mnuOpciones").DropDownItems;
                // Single fails if no item, or more than one, starts with that text.
                opciones.OfType<ToolStripMenuItem>().Single(i => i.Text.StartsWith("Usar el diseño")).PerformClick();
                p.Esperar(() => f.IsDisposed);
                Assert.True(f.CambiarDisenoSolicitado);
                Assert.False(f.CerrarSesionSolicitado);
                // Principal set the design to moderno, so a saved switch leaves the opposite
                // value; Dispose puts the original back.
                Assert.Equal(!moderno, _cfg.DisenoModerno);
            }
        }

        [Fact]
        public void F1MuestraLasTeclasYAcercaDeLosDatosDeLaSesion()
        {
            string[] datos = null;
            using (var p = Principal(_srv, false))
            {
                Tecla(p.Form, Keys.F1);
                p.Esperar(() => p.Avisos.Count == 1);
                Assert.Equal("Apuestas - Teclas rápidas", p.Avisos[0]);

                // Queued before the click so the about dialog is answered by reading every label
                // in control order and then closing it.
                p.Contestar(d => { datos = Controles(d).OfType<Label>().Select(l => l.Text).ToArray(); d.Close(); });
                Campo<ToolStripMenuItem>(p.Form, "mnuAcercaDe").PerformClick();
                p.Respondido();
            }
            TaquillaDto t = _srv.Sesion.Taquilla;
            // Each title label is followed directly by its value, e.g. datos = {"Taquilla:", name,
            // …} gives datos[0 + 1] = name. A missing title makes IndexOf return -1, so datos[0]
            // is compared instead.
            foreach (var (titulo, valor) in new[] { ("Taquilla:", t.Nombre), ("Grupo:", t.Grupo), ("Usuario:", t.Usuario) })
                Assert.Equal(valor, datos[Array.IndexOf(datos, titulo) + 1]);
        }
    }
}
