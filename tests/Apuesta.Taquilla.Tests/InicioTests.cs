using System;
using Apuesta.Contracts;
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
        public void Un401DeUnaLlamadaConSesionFuerzaElCierreYUnLoginFallidoNo()
        {
            ApiError recibido = null;
            Action<ApiError> h = e => recibido = e;
            ApiClient.Actual.SesionInvalida += h;
            try
            {
                ApiClient.Actual.CerrarSesion();
                Assert.Equal(401, ApiClient.Actual.SesionAsync().Result.StatusCode);
                Assert.Equal("SESSION_EXPIRED", recibido?.Code);

                recibido = null;
                Assert.False(ApiClient.Actual.LoginAsync(ServidorFixture.Grupo, ServidorFixture.Usuario, "otra").Result.Ok);
                Assert.Null(recibido);
            }
            finally
            {
                ApiClient.Actual.SesionInvalida -= h;
                ApiClient.Actual.LoginAsync(ServidorFixture.Grupo, ServidorFixture.Usuario, ServidorFixture.Clave).Wait();
            }
            Assert.True(ApiClient.Actual.SesionAsync().Result.Ok);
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
