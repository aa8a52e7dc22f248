using Apuesta.Taquilla.Infrastructure;
using Xunit;

namespace Apuesta.Taquilla.Tests
{
    [Collection("Servidor")]
    public class InicioTests
    {
        private readonly ServidorFixture _srv;
        public InicioTests(ServidorFixture srv) { _srv = srv; }

        [Fact]
        public void LoginConClaveCorrectaDaLaSesionYConIncorrectaElMensajeDelServidor()
        {
            var ok = ApiClient.Actual.LoginAsync(ServidorFixture.Grupo, ServidorFixture.Usuario, ServidorFixture.Clave).Result;
            Assert.True(ok.Ok);
            Assert.Equal(ServidorFixture.Usuario, ok.Data.Sesion.Taquilla.Usuario);
            Assert.True(ApiClient.Actual.Autenticado);

            var mal = ApiClient.Actual.LoginAsync(ServidorFixture.Grupo, ServidorFixture.Usuario, "otra").Result;
            Assert.False(mal.Ok);
            Assert.Equal(401, mal.StatusCode);
            Assert.Equal("INVALID_CREDENTIALS", mal.Code);
            Assert.False(string.IsNullOrEmpty(mal.Error.Message));
        }

        [Fact]
        public void ElProgramaReabreAlCambiarDisenoYVuelveAlLoginAlCerrarSesion()
        {
            Assert.Equal(Program.Siguiente.Reabrir, Program.Decidir(cambiarDiseno: true, cerrarSesion: false));
            Assert.Equal(Program.Siguiente.Login, Program.Decidir(cambiarDiseno: false, cerrarSesion: true));
            Assert.Equal(Program.Siguiente.Terminar, Program.Decidir(cambiarDiseno: false, cerrarSesion: false));
        }
    }
}
