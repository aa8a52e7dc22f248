/*
 * Launches the server process from the solution's build output with dotnet, passing it the port,
 * and polls its time endpoint until it answers. It then logs ApiClient.Actual in and keeps the
 * returned session; Dispose kills the process. ServidorCollection makes xUnit create one instance
 * for the whole "Servidor" collection, so every test class in it shares the process, the port and
 * the client's login.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Threading;
using Apuesta.Contracts;
using Apuesta.Taquilla.Domain;
using Apuesta.Taquilla.Infrastructure;
using Xunit;

namespace Apuesta.Taquilla.Tests
{
    /// <summary>
    /// Starts the server stand-in (stubs/ApuestaServidor, built with the solution) on the port of
    /// this project's App.config, logs in once through the client's ApiClient, and stops it at the end.
    /// </summary>
    public sealed class ServidorFixture : IDisposable
    {
        public const int Puerto = 5081;
        public const int Grupo = 1001;
        public const string Usuario = "taquilla1";
        public const string Clave = "clave123";
        public const string ClaveAdmin = "admin-local-123";
        private readonly Process _proceso;

        public ServidorFixture()
        {
            // Walks up from the test output folder to the first folder holding Apuestas.sln. If
            // none exists, GetDirectoryName eventually yields null and Path.Combine throws.
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "Apuestas.sln"))) dir = Path.GetDirectoryName(dir);
            string dll = Path.Combine(dir, "stubs", "ApuestaServidor", "bin", "Debug", "net10.0", "ApuestaServidor.dll");
            _proceso = Process.Start(new ProcessStartInfo("dotnet", "\"" + dll + "\" " + Puerto) { UseShellExecute = false, RedirectStandardOutput = true });
            // Reading the redirected output asynchronously keeps the child from blocking on a full
            // pipe.
            _proceso.BeginOutputReadLine();
            using (var http = new HttpClient())
                for (int i = 0; ; i++)
                {
                    // Any HTTP response, even an error status, ends the loop; only connection
                    // failures surfacing from Wait are retried. Retries happen every 200 ms for i
                    // = 0 to 299, about a minute in all. On the 301st failure the filter is false
                    // and the exception fails the fixture.
                    try { http.GetAsync("http://127.0.0.1:" + Puerto + "/api/v1/hora").Wait(); break; }
                    catch (AggregateException) when (i < 300) { Thread.Sleep(200); }
                }
            var r = ApiClient.Actual.LoginAsync(Grupo, Usuario, Clave).Result;
            Assert.True(r.Ok, r.Mensaje);
            Sesion = r.Data.Sesion;
        }

        public SesionDto Sesion { get; private set; }

        /// <summary>A fresh catalogue from the server, as the main screen refreshes it.</summary>
        public Catalogo Catalogo()
        {
            // Fetched anew on each call so that draws opened or closed by clock jumps show up.
            var r = ApiClient.Actual.SesionAsync().Result;
            Assert.True(r.Ok, r.Mensaje);
            return new Catalogo(r.Data);
        }

        public void Dispose()
        {
            // Kill throws InvalidOperationException when the process has already exited; that case
            // is ignored so Dispose still releases the handle.
            try { _proceso.Kill(); } catch (InvalidOperationException) { }
            _proceso.Dispose();
        }
    }

    /// <summary>
    /// The name must match the [Collection("Servidor")] attributes on the test classes for them to
    /// share the fixture.
    /// </summary>
    [CollectionDefinition("Servidor")]
    public class ServidorCollection : ICollectionFixture<ServidorFixture> { }
}
