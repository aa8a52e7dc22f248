/*
 * Stand-in for the betting API server, which is not in this repo. It answers the routes the
 * taquilla client calls (api/v1/...) from the data in seed.json and keeps sessions, tickets and
 * results in memory while it runs. It listens on 127.0.0.1, on the port given as the first
 * argument or the Port setting (default 5080). Results are recorded with POST api/v1/resultados
 * and the X-Admin-Key header (AdminKey setting), as the real server gets them from its admin side;
 * with the same key, POST api/v1/admin/reloj?minutos=N moves this stand-in's clock N minutes forward.
 * JSON is camelCase with explicit nulls, and dates go out as yyyy-MM-ddTHH:mm:ss without a zone.
 */
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;
using Apuesta.Contracts;
using ApuestaServidor;

int? puertoArg = args.Length > 0 && int.TryParse(args[0], out var p) ? p : null;
var builder = WebApplication.CreateBuilder(new WebApplicationOptions
{
    Args = puertoArg.HasValue ? args.Skip(1).ToArray() : args,
    ContentRootPath = AppContext.BaseDirectory
});
int puerto = puertoArg ?? builder.Configuration.GetValue("Port", 5080);
string claveAdmin = builder.Configuration["AdminKey"];
builder.WebHost.UseUrls($"http://127.0.0.1:{puerto}");

var json = new JsonSerializerOptions(JsonSerializerDefaults.Web);
json.Converters.Add(new FechaSinZona());
builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.Converters.Add(new FechaSinZona()));
var almacen = new Almacen(Path.Combine(AppContext.BaseDirectory, "seed.json"), json);

var app = builder.Build();

// Every response carries the server time; a Fallo becomes an ApiError with its status.
app.Use(async (ctx, next) =>
{
    ctx.Response.OnStarting(() =>
    {
        ctx.Response.Headers[ApiHeaders.ServerTime] = Almacen.Ahora.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
        return Task.CompletedTask;
    });
    try
    {
        await next();
    }
    catch (Fallo f) when (!ctx.Response.HasStarted)
    {
        await Results.Json(new ApiError { Code = f.Codigo, Message = f.Message, Ajustes = f.Ajustes }, statusCode: f.Status).ExecuteAsync(ctx);
    }
});

// Login, the reachability probe /hora (ApiClient.ServidorDisponibleAsync sends no token; the tests
// wait on it while the server starts) and the admin routes (own key) go without the session token;
// every other route needs it.
app.Use(async (ctx, next) =>
{
    string ruta = ctx.Request.Path.Value ?? string.Empty;
    bool libre = ruta.Equals("/api/v1/auth/login", StringComparison.OrdinalIgnoreCase)
        || ruta.Equals("/api/v1/hora", StringComparison.OrdinalIgnoreCase)
        || (HttpMethods.IsPost(ctx.Request.Method) && ruta.Equals("/api/v1/resultados", StringComparison.OrdinalIgnoreCase))
        || ruta.Equals("/api/v1/admin/reloj", StringComparison.OrdinalIgnoreCase);
    if (!libre)
    {
        string auth = ctx.Request.Headers.Authorization.ToString();
        ctx.Items["sesion"] = almacen.Validar(auth.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? auth.Substring(7).Trim() : null);
    }
    await next();
});

static Sesion S(HttpContext c) => (Sesion)c.Items["sesion"];

void Admin(HttpContext c)
{
    if (string.IsNullOrEmpty(claveAdmin) || c.Request.Headers[ApiHeaders.AdminKey].ToString() != claveAdmin)
        throw new Fallo(401, ErrorCodes.Unauthorized, "Clave de administración inválida.");
}

static DateTime Dia(string texto, string nombre) =>
    DateTime.TryParseExact(texto, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var d) ? d
        : throw new Fallo(400, ErrorCodes.ValidationError, $"Falta la fecha '{nombre}' (yyyy-MM-dd).");

var api = app.MapGroup("/api/v1");
api.MapPost("/auth/login", (LoginRequest req) => almacen.Login(req));
api.MapGet("/hora", () => new { serverTime = Almacen.Ahora });
api.MapGet("/sesion", (HttpContext c) => almacen.Sesion(S(c)));
api.MapPost("/sesion/impresora", (HttpContext c, ImpresoraRequest req) =>
{
    almacen.Impresora(S(c), req?.Impresora);
    return Results.NoContent();
});

api.MapPost("/tickets", (HttpContext c, CrearTicketRequest req) => almacen.Vender(S(c), req));
api.MapGet("/tickets/buscar", (HttpContext c, int control) => almacen.Buscar(S(c), control));
api.MapGet("/tickets/ultimo", (HttpContext c) => almacen.Ultimo(S(c)));
api.MapGet("/tickets/{control:int}", (HttpContext c, int control, string fecha) =>
    almacen.Consultar(S(c), control, fecha == null ? Almacen.Ahora.Date : Dia(fecha, "fecha")));
api.MapPost("/tickets/anular", (HttpContext c, TicketAccionRequest req) => almacen.Anular(S(c), req, ultimo: false));
api.MapPost("/tickets/anular-ultimo", (HttpContext c, TicketAccionRequest req) => almacen.Anular(S(c), req, ultimo: true));
api.MapPost("/tickets/pagar", (HttpContext c, TicketAccionRequest req) => almacen.Pagar(S(c), req));

api.MapGet("/cupos", (int divisaId) => almacen.Cupos(divisaId));
api.MapGet("/reportes/ventas", (HttpContext c, int divisaId, string desde, string hasta) =>
    almacen.Ventas(S(c), divisaId, Dia(desde, "desde"), Dia(hasta, "hasta")));
api.MapGet("/reportes/tickets", (HttpContext c, int divisaId, string desde, string hasta, int? estado) =>
    almacen.ReporteTickets(S(c), divisaId, Dia(desde, "desde"), Dia(hasta, "hasta"), estado));

api.MapGet("/resultados", (string fecha, int? juegoId) => almacen.Resultados(Dia(fecha, "fecha"), juegoId));
api.MapPost("/resultados", (HttpContext c, RegistrarResultadoRequest req) =>
{
    Admin(c);
    return almacen.Registrar(req);
});
// Moves this stand-in's clock forward by the given minutes, so draws close and days pass.
api.MapPost("/admin/reloj", (HttpContext c, int minutos) =>
{
    Admin(c);
    if (minutos <= 0) throw new Fallo(400, ErrorCodes.ValidationError, "Los minutos deben ser mayores que cero.");
    Almacen.Adelanto += TimeSpan.FromMinutes(minutos);
    return new { serverTime = Almacen.Ahora };
});

app.Run();

/// <summary>Writes dates as yyyy-MM-ddTHH:mm:ss with no zone; reads any ISO date.</summary>
sealed class FechaSinZona : JsonConverter<DateTime>
{
    public override DateTime Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options) =>
        DateTime.Parse(reader.GetString(), CultureInfo.InvariantCulture);

    public override void Write(Utf8JsonWriter writer, DateTime value, JsonSerializerOptions options) =>
        writer.WriteStringValue(value.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture));
}
