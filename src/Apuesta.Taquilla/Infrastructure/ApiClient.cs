/*
 * Sends every call the counter terminal makes to the betting API through one shared HttpClient.
 * AppConfig supplies the client's base address and timeout, and its default headers carry the app
 * version, the device id and, after LoginAsync succeeds, the bearer token. Each endpoint method
 * builds a relative route or a body and hands it to EnviarAsync. EnviarAsync serializes to
 * camelCase JSON, sends the request, passes any X-Server-Time header to ServerClock and returns an
 * ApiResult instead of throwing. A 401 on a call made with esLogin false raises SesionInvalida,
 * and CerrarSesion drops the token.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Apuesta.Contracts;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Apuesta.Taquilla.Infrastructure
{
    // Cliente HTTP del API.
    //  * Token JWT en Authorization: Bearer + X-App-Version y X-Device-Id en cada petición.
    //  * La app sincroniza su hora contra X-Server-Time en cada respuesta.
    public sealed class ApiClient : IDisposable
    {
        /// <summary>
        /// Error code set by ErrorRed, so callers can tell a transport failure apart from an error
        /// the server answered with.
        /// </summary>
        public const string CodigoRed = "NETWORK";

        /// <summary>
        /// Created on the first read of Actual, and the constructor is private, so all callers
        /// share this one instance, its headers and its token.
        /// </summary>
        private static ApiClient? _actual;
        private readonly HttpClient _http;
        private readonly JsonSerializerSettings _json;
        /// <summary>
        /// Null until LoginAsync succeeds and again after CerrarSesion, and kept in step with the
        /// Authorization default header.
        /// </summary>
        private string? _token;

        public static ApiClient Actual => _actual ??= new ApiClient();

        // ====== CICLO DE VIDA DE SESIÓN ======
        public event Action<ApiError>? SesionInvalida;

        /// <summary>
        /// AppConfig and DeviceInfo are read only here, and the instance is kept, so later edits to
        /// ApiBaseUrl or TimeoutSegundos take effect only in a new process.
        /// </summary>
        private ApiClient()
        {
            // TLS 1.2 habilitado manualmente: .NET Framework 4.5 no lo negocia por defecto.
            ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
            // Assembly version, sent both in the X-App-Version header and in the login body.
            AppVersion = typeof(ApiClient).Assembly.GetName().Version.ToString();
            _http = new HttpClient
            {
                BaseAddress = new Uri(AppConfig.ApiBaseUrl),
                Timeout = TimeSpan.FromSeconds(AppConfig.TimeoutSegundos)
            };
            _http.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            _http.DefaultRequestHeaders.Add("X-App-Version", AppVersion);
            _http.DefaultRequestHeaders.Add("X-Device-Id", DeviceInfo.Actual.DeviceId);
            // Unspecified zone handling writes and reads dates without a time-zone offset, and
            // nulls are written as explicit JSON nulls.
            _json = new JsonSerializerSettings
            {
                ContractResolver = new CamelCasePropertyNamesContractResolver(),
                DateTimeZoneHandling = DateTimeZoneHandling.Unspecified,
                NullValueHandling = NullValueHandling.Include
            };
        }

        /// <summary>
        /// Only checks that a token is held locally and does not ask the server whether it is still
        /// valid.
        /// </summary>
        public bool Autenticado => !string.IsNullOrEmpty(_token);

        public string AppVersion { get; }

        public string VersionVisible
        {
            get
            {
                // A version string that does not parse is shown unchanged after the V prefix.
                if (!Version.TryParse(AppVersion, out var v)) return "V" + AppVersion;
                var etiqueta = "V" + v.Major;
                if (v.Minor > 0 || v.Build > 0) etiqueta += "." + v.Minor;
                if (v.Build > 0) etiqueta += "." + v.Build;
                return etiqueta;
            }
        }

        /// <summary>
        /// Local only: no request reaches the server, and later calls simply go out without a
        /// token.
        /// </summary>
        public void CerrarSesion()
        {
            _token = null;
            _http.DefaultRequestHeaders.Authorization = null;
        }

        // ====== AUTENTICACIÓN ======
        public async Task<ApiResult<LoginResponse>> LoginAsync(int grupo, string usuario, string password)
        {
            var device = DeviceInfo.Actual;
            var body = new LoginRequest
            {
                Grupo = grupo,
                Usuario = usuario,
                Password = password,
                DeviceId = device.DeviceId,
                MacAddress = device.MacAddress,
                IpLocal = device.IpLocal,
                OsInfo = device.OsInfo,
                AppVersion = AppVersion
            };
            // Login: 'esLogin' evita que un 401 del login dispare la cascada de re-login
            // (sólo debe hacerlo el 401 de una petición con sesión ya iniciada).
            var r = await EnviarAsync<LoginResponse>(HttpMethod.Post, "api/v1/auth/login", body, esLogin: true).ConfigureAwait(false);
            // On success the token becomes a default header, so every later request carries it,
            // and the clock is synced from the session's ServerTime in addition to the header sync
            // done in EnviarAsync.
            if (r.Ok)
            {
                _token = r.Data!.Token;
                _http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _token);
                ServerClock.Sincronizar(r.Data.Sesion.ServerTime);
            }
            return r;
        }

        /// <summary>
        /// Reachability probe: esLogin keeps a 401 here from raising SesionInvalida, and any
        /// failure, network or HTTP, gives false.
        /// </summary>
        public async Task<bool> ServidorDisponibleAsync()
        {
            var r = await EnviarAsync<object>(HttpMethod.Get, "api/v1/hora", esLogin: true)
                .ConfigureAwait(false);
            return r.Ok;
        }

        // ====== CUPOS ======
        public Task<ApiResult<CuposTaquillaDto>> CuposAsync(int divisaId) =>
            EnviarAsync<CuposTaquillaDto>(HttpMethod.Get, "api/v1/cupos?divisaId=" + divisaId);

        // ====== SESIÓN ======
        public async Task<ApiResult<SesionDto>> SesionAsync()
        {
            // A successful session read resyncs ServerClock from the body, just as login does.
            var r = await EnviarAsync<SesionDto>(HttpMethod.Get, "api/v1/sesion").ConfigureAwait(false);
            if (r.Ok)
                ServerClock.Sincronizar(r.Data!.ServerTime);
            return r;
        }

        // Reporta al servidor la impresora configurada en la taquilla.
        public Task<ApiResult<object>> ReportarImpresoraAsync(string? impresora) =>
            EnviarAsync<object>(HttpMethod.Post, "api/v1/sesion/impresora", new ImpresoraRequest { Impresora = impresora });

        // ====== TICKETS ======
        public Task<ApiResult<CrearTicketResponse>> CrearTicketAsync(CrearTicketRequest req) =>
            EnviarAsync<CrearTicketResponse>(HttpMethod.Post, "api/v1/tickets", req);

        /// <summary>
        /// The date goes into the query as yyyy-MM-dd through Fecha, so the time of day is dropped.
        /// </summary>
        public Task<ApiResult<TicketDto>> ConsultarTicketAsync(int control, DateTime fecha) =>
            EnviarAsync<TicketDto>(HttpMethod.Get, $"api/v1/tickets/{control}?fecha={Fecha(fecha)}");

        /// <summary>
        /// Both ticket actions send only the date part of fecha, and the serial is passed on even
        /// when it is null.
        /// </summary>
        public Task<ApiResult<TicketDto>> PagarTicketAsync(int control, DateTime fecha, string? serial) =>
            EnviarAsync<TicketDto>(HttpMethod.Post, "api/v1/tickets/pagar",
                new TicketAccionRequest { Control = control, Fecha = fecha.Date, Serial = serial });

        public Task<ApiResult<TicketDto>> AnularTicketAsync(int control, DateTime fecha, string? serial) =>
            EnviarAsync<TicketDto>(HttpMethod.Post, "api/v1/tickets/anular",
                new TicketAccionRequest { Control = control, Fecha = fecha.Date, Serial = serial });

        /// <summary>
        /// Called with no arguments, it sends Control 0 and default(DateTime) in the body.
        /// </summary>
        public Task<ApiResult<TicketDto>> AnularUltimoTicketAsync(int control = 0, DateTime? fecha = null) =>
            EnviarAsync<TicketDto>(HttpMethod.Post, "api/v1/tickets/anular-ultimo",
                new TicketAccionRequest { Control = control, Fecha = fecha?.Date ?? default(DateTime) });

        public Task<ApiResult<List<TicketDto>>> BuscarTicketsAsync(int control) =>
            EnviarAsync<List<TicketDto>>(HttpMethod.Get,
                "api/v1/tickets/buscar?control=" + control.ToString(CultureInfo.InvariantCulture));

        public Task<ApiResult<TicketDto>> UltimoTicketAsync() =>
            EnviarAsync<TicketDto>(HttpMethod.Get, "api/v1/tickets/ultimo");

        // ====== REPORTES ======
        public Task<ApiResult<ReporteVentasDto>> ReporteVentasAsync(int divisaId, DateTime desde, DateTime hasta) =>
            EnviarAsync<ReporteVentasDto>(HttpMethod.Get,
                $"api/v1/reportes/ventas?divisaId={divisaId}&desde={Fecha(desde)}&hasta={Fecha(hasta)}");

        /// <summary>
        /// estado is added only when it has a value, for example 2 appends "&amp;estado=2".
        /// </summary>
        public Task<ApiResult<List<ReporteTicketItemDto>>> ReporteTicketsAsync(int divisaId, DateTime desde, DateTime hasta, int? estado) =>
            EnviarAsync<List<ReporteTicketItemDto>>(HttpMethod.Get,
                $"api/v1/reportes/tickets?divisaId={divisaId}&desde={Fecha(desde)}&hasta={Fecha(hasta)}" +
                (estado.HasValue ? "&estado=" + estado.Value.ToString(CultureInfo.InvariantCulture) : string.Empty));

        /// <summary>
        /// juegoId is added to the query only when it has a value.
        /// </summary>
        public Task<ApiResult<List<ResultadoDto>>> ResultadosAsync(DateTime fecha, int? juegoId = null) =>
            EnviarAsync<List<ResultadoDto>>(HttpMethod.Get,
                "api/v1/resultados?fecha=" + Fecha(fecha) + (juegoId.HasValue ? "&juegoId=" + juegoId.Value : string.Empty));

        // Descarga de texto asíncrona y acotada en el tiempo (8 s); devuelve null ante cualquier fallo.
        public static async Task<string?> DescargarTextoAsync(string? url)
        {
            if (string.IsNullOrWhiteSpace(url))
                return null;
            try
            {
                // Uses its own short-lived HttpClient instead of _http, so the request has no base
                // address, token or device headers, and its 8-second timeout does not depend on
                // TimeoutSegundos.
                using var http = new HttpClient();
                http.Timeout = TimeSpan.FromSeconds(8);
                return await http.GetStringAsync(url).ConfigureAwait(false);
            }
            catch (Exception)
            {
                return null;
            }
        }

        // ====== CONVERSIONES DE CONTRATO ======
        private static string Fecha(DateTime d) => d.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);

        /// <summary>
        /// Shared path for every API call. Ok is true only for a 2xx status, StatusCode stays 0
        /// when no response arrived, and network errors, timeouts and bad JSON come back as Error
        /// instead of exceptions.
        /// </summary>
        private async Task<ApiResult<T>> EnviarAsync<T>(HttpMethod metodo, string ruta, object? cuerpo = null, bool esLogin = false)
        {
            var resultado = new ApiResult<T>();
            try
            {
                using var req = new HttpRequestMessage(metodo, ruta);
                if (cuerpo != null)
                {
                    req.Content = new StringContent(
                        JsonConvert.SerializeObject(cuerpo, _json),
                        Encoding.UTF8,
                        "application/json");
                }

                // The relative route is resolved against BaseAddress, which AppConfig always ends
                // with '/'.
                using var resp = await _http.SendAsync(req).ConfigureAwait(false);
                resultado.StatusCode = (int)resp.StatusCode;
                // Runs before the status is checked, so error responses also resync the clock.
                SincronizarHora(resp);

                var texto = resp.Content != null ? await resp.Content.ReadAsStringAsync().ConfigureAwait(false) : string.Empty;

                if (resp.IsSuccessStatusCode)
                {
                    // An empty 2xx body leaves Data at default, for example null for a reference
                    // type, while Ok is still set to true.
                    resultado.Data = !string.IsNullOrWhiteSpace(texto)
                        ? JsonConvert.DeserializeObject<T>(texto, _json)
                        : default;
                    resultado.Ok = true;
                }
                else
                {
                    resultado.Error = LeerError(texto, resp.StatusCode);
                    // Error is set before the event fires, so handlers receive the parsed server
                    // error.
                    if (!esLogin && resp.StatusCode == HttpStatusCode.Unauthorized)
                        SesionInvalida?.Invoke(resultado.Error);
                }
                return resultado;
            }
            catch (HttpRequestException ex)
            {
                // Connection failures land here, with the inner exception's message on a second
                // line when there is one.
                return ErrorRed<T>("No se pudo conectar con el servidor. Verifique su conexión a internet.\n" + ex.InnerException?.Message);
            }
            catch (TaskCanceledException)
            {
                // A request that runs past the HttpClient Timeout is cancelled and ends here.
                return ErrorRed<T>("El servidor tardó demasiado en responder. Verifique su conexión e intente de nuevo.");
            }
            catch (JsonException ex)
            {
                // Unlike the network cases, StatusCode is kept and ErrorDeRed stays false, because
                // the server did answer.
                resultado.Error = new ApiError
                {
                    Code = "RESPUESTA_INVALIDA",
                    Message = "Respuesta inválida del servidor: " + ex.Message
                };
                return resultado;
            }
        }

        /// <summary>
        /// The server's body is used when it parses as an ApiError with a non-empty Code.
        /// Otherwise, including for an empty body, a generic error is built: 503 gives Code
        /// "HTTP_503" and "...(503).", and 404 gets a message pointing at ApiBaseUrl.
        /// </summary>
        private ApiError LeerError(string? texto, HttpStatusCode status)
        {
            try
            {
                var err = JsonConvert.DeserializeObject<ApiError>(texto ?? string.Empty, _json);
                if (err != null && !string.IsNullOrEmpty(err.Code))
                    return err;
            }
            catch (JsonException) { /* cuerpo no es JSON: se usa el genérico de abajo */ }

            return new ApiError
            {
                Code = "HTTP_" + (int)status,
                Message = status == HttpStatusCode.NotFound
                    ? "Servicio no encontrado. Verifique la dirección del servidor (ApiBaseUrl)."
                    : "El servidor respondió con un error (" + (int)status + ")."
            };
        }

        /// <summary>
        /// Sets ErrorDeRed and the NETWORK code, and leaves StatusCode at 0 because no response
        /// exists.
        /// </summary>
        private static ApiResult<T> ErrorRed<T>(string mensaje) => new ApiResult<T>
        {
            ErrorDeRed = true,
            Error = new ApiError { Code = CodigoRed, Message = mensaje }
        };

        // Cada respuesta con cabecera 'X-Server-Time' ('yyyy-MM-ddTHH:mm:ss') resincroniza 'ServerClock'.
        private static void SincronizarHora(HttpResponseMessage resp)
        {
            // Only the first header value is read, and a value in any other format is ignored,
            // leaving ServerClock untouched.
            if (resp.Headers.TryGetValues("X-Server-Time", out var valores) &&
                DateTime.TryParseExact(valores.FirstOrDefault(), "yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out var hora))
            {
                ServerClock.Sincronizar(hora);
            }
        }

        /// <summary>
        /// Releases the HttpClient held by the shared instance that Actual returns.
        /// </summary>
        public void Dispose()
        {
            _http.Dispose();
        }
    }
}
