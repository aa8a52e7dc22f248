/*
 * Stand-in for the betting API server (the real server is not in this repo): the store and rules
 * behind the routes in Program.cs. It loads seed.json (taquilla, currencies, game types, games and
 * their daily draw hours), makes each day's draws from the server clock, keeps sessions, tickets
 * and results in memory for the process lifetime and grades tickets when a result is recorded.
 * Every public method runs under one lock.
 */
using System.Globalization;
using System.Text.Json;
using Apuesta.Contracts;

namespace ApuestaServidor;

/// <summary>Error answered to the client as ApiError with the given HTTP status.</summary>
public sealed class Fallo : Exception
{
    public Fallo(int status, string codigo, string mensaje, List<AjusteJugadaDto> ajustes = null) : base(mensaje)
    {
        Status = status;
        Codigo = codigo;
        Ajustes = ajustes;
    }

    public int Status { get; }
    public string Codigo { get; }
    public List<AjusteJugadaDto> Ajustes { get; }
}

public sealed class TaquillaSemilla : TaquillaDto
{
    public string Password { get; set; }
    public decimal ParticipacionPct { get; set; }
    public bool ParticipacionEnPerdidas { get; set; }
}

public sealed class CupoSemilla
{
    public int DivisaId { get; set; }
    public decimal Base { get; set; }
}

public sealed class JuegoSemilla : JuegoDto
{
    /// <summary>Daily draw hours "HH:mm"; a draw's position here is part of its id.</summary>
    public List<string> Horas { get; set; } = new();
    public List<CupoSemilla> Cupos { get; set; } = new();
}

public sealed class Semilla
{
    public TaquillaSemilla Taquilla { get; set; }
    public string Cintillo { get; set; }
    public int CintilloResultadosMinutos { get; set; }
    /// <summary>How many hours ahead of the clock draws are listed for sale.</summary>
    public int HorasVenta { get; set; }
    public List<DivisaDto> Divisas { get; set; } = new();
    public List<TipoJuegoDto> TiposJuego { get; set; } = new();
    public List<JuegoSemilla> Juegos { get; set; } = new();
}

public sealed class Sesion
{
    public string Token { get; set; }
    public TaquillaSemilla Taquilla { get; set; }
    public DateTime ExpiraAt { get; set; }
}

sealed class Ticket
{
    public TicketDto Dto { get; set; }
    public int VendedorId { get; set; }
    public Guid Clave { get; set; }
    public List<AjusteJugadaDto> Ajustes { get; set; }
    /// <summary>Draw ids each line depends on, by line position: one draw, or a tripleta's draws.</summary>
    public List<List<int>> Cubiertos { get; set; } = new();
}

public sealed class Almacen
{
    private readonly object _lock = new();
    private readonly Semilla _s;
    private readonly Dictionary<string, Sesion> _sesiones = new();
    private readonly List<Ticket> _tickets = new();
    private readonly Dictionary<(int, DateTime), int> _controles = new();
    private readonly Dictionary<int, ResultadoDto> _resultados = new();
    private long _ultimoId;

    public Almacen(string rutaSemilla, JsonSerializerOptions json)
    {
        _s = JsonSerializer.Deserialize<Semilla>(File.ReadAllText(rutaSemilla), json);
    }

    /// <summary>How far the admin moved this stand-in's clock forward (POST api/v1/admin/reloj).</summary>
    public static TimeSpan Adelanto { get; set; }

    public static DateTime Ahora => DateTime.Now + Adelanto;

    // ====== catálogo y sorteos ======
    private JuegoSemilla Juego(int id) => _s.Juegos.FirstOrDefault(j => j.Id == id);

    private static bool EsTripleta(JuegoDto j) => j.JuegoBaseId.HasValue || j.TipoSlug == TipoJuegoSlug.Tripleta;

    private TipoJuegoDto Tipo(JuegoDto j) =>
        _s.TiposJuego.FirstOrDefault(t => t.Id == j.TipoNumeracionId) ?? _s.TiposJuego.FirstOrDefault(t => t.Id == j.TipoJuegoId);

    /// <summary>Draw id: MMdd·10000 + juegoId·100 + position of the hour in the game's schedule.</summary>
    public static int IdSorteo(DateTime dia, int juegoId, int indice) =>
        (dia.Month * 100 + dia.Day) * 10000 + juegoId * 100 + indice;

    private SorteoDto Sorteo(JuegoSemilla j, DateTime dia, int indice, DateTime ahora)
    {
        var fechaHora = dia.Date + TimeSpan.ParseExact(j.Horas[indice], @"hh\:mm", CultureInfo.InvariantCulture);
        var cierra = fechaHora.AddMinutes(-j.MinutosCierre);
        int id = IdSorteo(dia, j.Id, indice);
        return new SorteoDto
        {
            Id = id, JuegoId = j.Id, Hora = j.Horas[indice], Nombre = j.Nombre, FechaHora = fechaHora,
            CierraAt = cierra, Abierto = ahora < cierra, Resultado = ResultadoDe(id)
        };
    }

    /// <summary>Draws of a game whose time falls in [desde, hasta), in time order.</summary>
    private IEnumerable<SorteoDto> Sorteos(JuegoSemilla j, DateTime desde, DateTime hasta, DateTime ahora)
    {
        for (var dia = desde.Date; dia < hasta; dia = dia.AddDays(1))
            for (int i = 0; i < j.Horas.Count; i++)
            {
                var s = Sorteo(j, dia, i, ahora);
                if (s.FechaHora >= desde && s.FechaHora < hasta) yield return s;
            }
    }

    /// <summary>Decodes a draw id; the year is the one that puts the day nearest to today.</summary>
    private SorteoDto BuscarSorteo(int id, DateTime ahora)
    {
        int indice = id % 100, mes = id / 1000000, dia = id / 10000 % 100;
        var j = Juego(id / 100 % 100);
        if (j == null || EsTripleta(j) || indice >= j.Horas.Count || mes < 1 || mes > 12 || dia < 1) return null;
        DateTime? fecha = null;
        for (int anio = ahora.Year - 1; anio <= ahora.Year + 1; anio++)
        {
            if (dia > DateTime.DaysInMonth(anio, mes)) continue;
            var f = new DateTime(anio, mes, dia);
            if (fecha == null || Math.Abs((f - ahora).TotalDays) < Math.Abs((fecha.Value - ahora).TotalDays)) fecha = f;
        }
        return fecha == null ? null : Sorteo(j, fecha.Value, indice, ahora);
    }

    /// <summary>The next open draws of the tripleta's base game, as many as SorteosTripleta.</summary>
    private List<SorteoDto> SorteosTripleta(JuegoDto tripleta, DateTime ahora)
    {
        var b = Juego(tripleta.JuegoBaseId ?? 0);
        if (b == null) return new List<SorteoDto>();
        return Sorteos(b, ahora.Date, ahora.Date.AddDays(3), ahora).Where(s => s.Abierto)
            .Take(tripleta.SorteosTripleta ?? 0).ToList();
    }

    private string ResultadoDe(int sorteoId) => _resultados.TryGetValue(sorteoId, out var r) ? r.Numero : null;

    /// <summary>Canonical number for a game, as the client's Catalogo.NormalizarNumero.</summary>
    private string Normalizar(JuegoDto j, string entrada)
    {
        var tipo = Tipo(j);
        if (tipo == null) return null;
        if (tipo.EsTriple)
        {
            var t = ReglasNumero.NormalizarTriple(entrada);
            if (t != null) return t;
            if (!j.MultiplicadorTerminal.HasValue) return null;
        }
        var letras = j.Especiales.Where(e => ReglasNumero.EsLetra(e.Numero)).Select(e => e.Numero).ToList();
        return ReglasNumero.Normalizar(entrada, tipo.NumeroMaximo, tipo.PermiteCero, tipo.PermiteDobleCero, letras);
    }

    private decimal Multiplicador(JuegoDto j, string numero)
    {
        if (Tipo(j)?.EsTriple == true && !ReglasNumero.EsTriple(numero)) return j.MultiplicadorTerminal ?? j.Multiplicador;
        var especial = j.Especiales.FirstOrDefault(e => e.Numero == numero);
        return especial != null && especial.Multiplicador > 0 ? especial.Multiplicador : j.Multiplicador;
    }

    // ====== sesión ======
    public LoginResponse Login(LoginRequest req)
    {
        lock (_lock)
        {
            var t = _s.Taquilla;
            if (req == null || req.Grupo != t.GrupoCodigo || !string.Equals(req.Usuario?.Trim(), t.Usuario, StringComparison.OrdinalIgnoreCase)
                || req.Password != t.Password)
                throw new Fallo(401, ErrorCodes.InvalidCredentials, "Grupo, usuario o contraseña incorrectos.");
            var ahora = Ahora;
            var ses = new Sesion { Token = Guid.NewGuid().ToString("N"), Taquilla = t, ExpiraAt = ahora.AddHours(24) };
            _sesiones[ses.Token] = ses;
            return new LoginResponse { Token = ses.Token, ExpiraAt = ses.ExpiraAt, Sesion = SesionDe(ses, ahora) };
        }
    }

    public Sesion Validar(string token)
    {
        lock (_lock)
        {
            if (token == null || !_sesiones.TryGetValue(token, out var ses) || ses.ExpiraAt <= Ahora)
                throw new Fallo(401, ErrorCodes.SessionExpired, "Su sesión expiró. Inicie sesión nuevamente.");
            return ses;
        }
    }

    public SesionDto Sesion(Sesion ses)
    {
        lock (_lock) return SesionDe(ses, Ahora);
    }

    public void Impresora(Sesion ses, string nombre)
    {
        lock (_lock) ses.Taquilla.NombreImpresora = string.IsNullOrWhiteSpace(nombre) ? null : nombre.Trim();
    }

    private SesionDto SesionDe(Sesion ses, DateTime ahora)
    {
        ses.Taquilla.SiguienteControl = SiguienteControl(ses.Taquilla.Id, ahora.Date);
        return new SesionDto
        {
            ServerTime = ahora, FechaOperacion = ahora.Date, Taquilla = ses.Taquilla, Cintillo = _s.Cintillo,
            CintilloResultadosMinutos = _s.CintilloResultadosMinutos, Divisas = _s.Divisas, TiposJuego = _s.TiposJuego,
            Juegos = _s.Juegos.Select(j => new JuegoDto
            {
                Id = j.Id, Nombre = j.Nombre, Slug = j.Slug, TipoJuegoId = j.TipoJuegoId, TipoSlug = j.TipoSlug,
                Posicion = j.Posicion, Multiplicador = j.Multiplicador, MultiplicadorTerminal = j.MultiplicadorTerminal,
                MinutosCierre = j.MinutosCierre, JuegoBaseId = j.JuegoBaseId, SorteosTripleta = j.SorteosTripleta,
                TipoNumeracionId = j.TipoNumeracionId, Configuraciones = j.Configuraciones, Especiales = j.Especiales,
                Sorteos = EsTripleta(j) ? SorteosTripleta(j, ahora)
                    : Sorteos(j, ahora.Date, ahora.AddHours(_s.HorasVenta), ahora).ToList()
            }).ToList()
        };
    }

    private int SiguienteControl(int vendedorId, DateTime dia) =>
        (_controles.TryGetValue((vendedorId, dia), out var c) ? c : 0) + 1;

    // ====== venta ======
    public CrearTicketResponse Vender(Sesion ses, CrearTicketRequest req)
    {
        lock (_lock)
        {
            var ahora = Ahora;
            int vendedor = ses.Taquilla.Id;
            var previo = req.IdempotencyKey == Guid.Empty ? null
                : _tickets.FirstOrDefault(t => t.VendedorId == vendedor && t.Clave == req.IdempotencyKey);
            if (previo != null)
                return new CrearTicketResponse { Ticket = previo.Dto, Ajustes = previo.Ajustes, SiguienteControl = SiguienteControl(vendedor, ahora.Date) };
            var divisa = _s.Divisas.FirstOrDefault(d => d.Id == req.DivisaId)
                ?? throw new Fallo(400, ErrorCodes.DivisaInvalida, "La divisa no está habilitada para esta taquilla.");
            if (req.Jugadas == null || req.Jugadas.Count == 0)
                throw new Fallo(409, ErrorCodes.VentaSinJugadas, "El ticket no tiene jugadas.");

            var ajustes = new List<AjusteJugadaDto>();
            var lineas = new List<(TicketJugadaDto Linea, List<SorteoDto> Sorteos)>();
            var enTicket = new Dictionary<(int, string), decimal>();
            for (int i = 0; i < req.Jugadas.Count; i++)
            {
                var r = req.Jugadas[i];
                decimal monto = r.Monto;
                string codigo = Revisar(r, divisa, ahora, enTicket, ref monto, out var linea, out var sorteos);
                if (codigo != null)
                {
                    bool elimina = CodigoJugada.EliminaJugada(codigo);
                    ajustes.Add(new AjusteJugadaDto
                    {
                        Indice = i, Codigo = codigo, Mensaje = CodigoJugada.Descripcion(codigo),
                        MontoSolicitado = r.Monto, MontoAceptado = elimina ? 0m : monto
                    });
                    if (elimina) continue;
                }
                linea.Monto = monto;
                lineas.Add((linea, sorteos));
            }
            if (lineas.Count == 0)
                throw new Fallo(409, ErrorCodes.VentaSinJugadas, "Ninguna de las jugadas se puede vender.", ajustes);
            if (ajustes.Count > 0 && !req.AceptarAjustes)
                throw new Fallo(409, ErrorCodes.VentaConAjustes, "Algunas jugadas deben ajustarse antes de vender.", ajustes);

            var ultimo = _tickets.LastOrDefault(t => t.VendedorId == vendedor);
            if (!req.PermitirRepetido && ultimo != null && ultimo.Dto.DivisaId == divisa.Id
                && Firma(ultimo.Dto.Jugadas).SequenceEqual(Firma(lineas.Select(l => l.Linea))))
                throw new Fallo(409, ErrorCodes.TicketRepetido, "El ticket es igual al último que vendió.");

            int control = SiguienteControl(vendedor, ahora.Date);
            _controles[(vendedor, ahora.Date)] = control;
            for (int i = 0; i < lineas.Count; i++) lineas[i].Linea.Indice = i + 1;
            var ticket = new Ticket
            {
                VendedorId = vendedor, Clave = req.IdempotencyKey, Ajustes = ajustes,
                Cubiertos = lineas.Select(l => l.Sorteos.Select(s => s.Id).ToList()).ToList(),
                Dto = new TicketDto
                {
                    Id = ++_ultimoId, Control = control, Fecha = ahora.Date,
                    Serial = Random.Shared.Next(0, 1000000).ToString("D6", CultureInfo.InvariantCulture),
                    DivisaId = divisa.Id, Total = lineas.Sum(l => l.Linea.Monto), Estado = EstadoTicket.Pendiente,
                    CantidadJugadas = lineas.Count, JugadasAbiertas = lineas.Count, CreatedAt = ahora,
                    Jugadas = lineas.Select(l => l.Linea).ToList()
                }
            };
            _tickets.Add(ticket);
            return new CrearTicketResponse { Ticket = ticket.Dto, Ajustes = ajustes, SiguienteControl = control + 1 };
        }
    }

    private static IEnumerable<string> Firma(IEnumerable<TicketJugadaDto> jugadas) =>
        jugadas.Select(j => $"{j.JuegoId}|{j.SorteoId}|{j.Numero}|{j.Monto.ToString("0.####", CultureInfo.InvariantCulture)}")
            .OrderBy(x => x, StringComparer.Ordinal);

    /// <summary>
    /// Checks one line and builds it. Returns null when it sells as asked, or the CodigoJugada that
    /// removes it or, for 012 and 014, lowers monto to what can be sold.
    /// </summary>
    private string Revisar(JugadaRequest r, DivisaDto divisa, DateTime ahora, Dictionary<(int, string), decimal> enTicket,
        ref decimal monto, out TicketJugadaDto linea, out List<SorteoDto> sorteos)
    {
        linea = null;
        sorteos = null;
        var j = Juego(r.JuegoId);
        if (j == null) return CodigoJugada.JuegoInvalido;
        var cfg = j.Configuraciones.FirstOrDefault(c => c.DivisaId == divisa.Id);
        if (cfg == null) return CodigoJugada.SinConfiguracion;
        var tipo = Tipo(j);
        string numero;
        if (EsTripleta(j))
        {
            if (r.SorteoId.HasValue) return CodigoJugada.SorteoInvalido;
            numero = tipo == null ? null : ReglasNumero.NormalizarTripleta(r.Numero, tipo.NumeroMaximo, tipo.PermiteCero, tipo.PermiteDobleCero);
            if (numero == null) return CodigoJugada.NumeroInvalido;
            sorteos = SorteosTripleta(j, ahora);
            if (sorteos.Count == 0) return CodigoJugada.SorteoInactivo;
        }
        else
        {
            var s = r.SorteoId.HasValue ? BuscarSorteo(r.SorteoId.Value, ahora) : null;
            if (s == null || s.JuegoId != j.Id) return CodigoJugada.SorteoInvalido;
            if (!s.Abierto) return CodigoJugada.SorteoExpirado;
            numero = Normalizar(j, r.Numero);
            if (numero == null) return CodigoJugada.NumeroInvalido;
            sorteos = new List<SorteoDto> { s };
        }
        bool bolivar = ReglasMoneda.EsBolivar(divisa.Codigo, divisa.Simbolo);
        if (bolivar && monto != decimal.Truncate(monto)) return CodigoJugada.MontoConDecimales;
        if (monto <= 0 || monto < cfg.MinApuesta) return CodigoJugada.MenorQueMinimo;
        string codigo = null;
        if (monto > cfg.MaxApuesta)
        {
            monto = cfg.MaxApuesta;
            codigo = CodigoJugada.MayorQueMaximo;
        }
        var cupo = j.Cupos.FirstOrDefault(c => c.DivisaId == divisa.Id);
        if (cupo != null && !EsTripleta(j))
        {
            var clave = (sorteos[0].Id, numero);
            decimal libre = cupo.Base - Vendido(sorteos[0].Id, numero, divisa.Id) - enTicket.GetValueOrDefault(clave);
            if (bolivar) libre = decimal.Floor(libre);
            if (libre <= 0 || libre < cfg.MinApuesta) return CodigoJugada.SinCupo;
            if (monto > libre)
            {
                monto = libre;
                codigo = CodigoJugada.CupoLimitado;
            }
            enTicket[clave] = enTicket.GetValueOrDefault(clave) + monto;
        }
        var primero = sorteos[0];
        var ultimo = sorteos[^1];
        bool tripleta = EsTripleta(j);
        linea = new TicketJugadaDto
        {
            JuegoId = j.Id, Juego = j.Nombre, TipoSlug = j.TipoSlug, SorteoId = tripleta ? null : primero.Id,
            SorteoNombre = tripleta ? null : primero.Nombre, SorteoHora = tripleta ? null : primero.Hora,
            FechaSorteo = primero.FechaHora.Date, Numero = numero, Multiplicador = tripleta ? j.Multiplicador : Multiplicador(j, numero),
            Estado = EstadoJugada.Pendiente, TripletaDesde = tripleta ? primero.Hora : null, TripletaHasta = tripleta ? ultimo.Hora : null,
            TripletaHastaFecha = tripleta ? ultimo.FechaHora.Date : null, TripletaSorteos = tripleta ? sorteos.Count : 0
        };
        return codigo;
    }

    private decimal Vendido(int sorteoId, string numero, int divisaId) =>
        _tickets.Where(t => t.Dto.Estado != EstadoTicket.Anulado && t.Dto.DivisaId == divisaId)
            .SelectMany(t => t.Dto.Jugadas).Where(l => l.SorteoId == sorteoId && l.Numero == numero).Sum(l => l.Monto);

    // ====== consulta de tickets ======
    private Ticket Propio(Sesion ses, int control, DateTime fecha) =>
        _tickets.FirstOrDefault(t => t.VendedorId == ses.Taquilla.Id && t.Dto.Control == control && t.Dto.Fecha == fecha.Date)
        ?? throw new Fallo(404, ErrorCodes.NotFound, $"No existe el ticket N° {control} del {fecha:dd/MM/yyyy}.");

    public TicketDto Consultar(Sesion ses, int control, DateTime fecha)
    {
        lock (_lock) return Propio(ses, control, fecha).Dto;
    }

    public List<TicketDto> Buscar(Sesion ses, int control)
    {
        lock (_lock)
            return _tickets.Where(t => t.VendedorId == ses.Taquilla.Id && t.Dto.Control == control)
                .OrderByDescending(t => t.Dto.CreatedAt).Select(t => t.Dto).ToList();
    }

    public TicketDto Ultimo(Sesion ses)
    {
        lock (_lock)
            return (_tickets.LastOrDefault(t => t.VendedorId == ses.Taquilla.Id)
                ?? throw new Fallo(404, ErrorCodes.NotFound, "No ha vendido tickets.")).Dto;
    }

    // ====== anular y pagar ======
    public TicketDto Anular(Sesion ses, TicketAccionRequest req, bool ultimo)
    {
        lock (_lock)
        {
            var ahora = Ahora;
            Ticket t;
            if (ultimo)
            {
                t = _tickets.LastOrDefault(x => x.VendedorId == ses.Taquilla.Id)
                    ?? throw new Fallo(404, ErrorCodes.NotFound, "No ha vendido tickets.");
                if (req.Control != 0 && (req.Control != t.Dto.Control || req.Fecha.Date != t.Dto.Fecha))
                    throw new Fallo(409, ErrorCodes.ValidationError, "Sin serial solo se anula el último ticket que vendió.");
            }
            else
            {
                t = Propio(ses, req.Control, req.Fecha);
                if (!string.Equals(req.Serial?.Trim(), t.Dto.Serial, StringComparison.Ordinal))
                    throw new Fallo(409, ErrorCodes.SerialInvalido, "El serial no corresponde al ticket.");
            }
            EstadoFinal(t.Dto);
            if (t.Dto.Fecha != ahora.Date)
                throw new Fallo(409, ErrorCodes.TooLate, "Solo se anulan tickets del día.");
            if (ahora > t.Dto.CreatedAt.AddMinutes(ses.Taquilla.MinutosAnulacion))
                throw new Fallo(409, ErrorCodes.TooLate, $"Pasaron más de {ses.Taquilla.MinutosAnulacion} minutos desde la venta; ya no se puede anular.");
            if (t.Cubiertos.SelectMany(c => c).Any(id => BuscarSorteo(id, ahora)?.Abierto != true))
                throw new Fallo(409, ErrorCodes.SorteoCerrado, "Un sorteo del ticket ya cerró; no se puede anular.");
            t.Dto.Estado = EstadoTicket.Anulado;
            t.Dto.AnuladoAt = ahora;
            t.Dto.JugadasAbiertas = 0;
            foreach (var l in t.Dto.Jugadas) l.Estado = EstadoJugada.Anulada;
            return t.Dto;
        }
    }

    /// <summary>Voided and paid tickets refuse both actions with their own code.</summary>
    private static void EstadoFinal(TicketDto t)
    {
        if (t.Estado == EstadoTicket.Anulado) throw new Fallo(409, ErrorCodes.IsAnulado, $"El ticket N° {t.Control} está anulado.");
        if (t.Estado == EstadoTicket.Pagado) throw new Fallo(409, ErrorCodes.IsPagado, $"El ticket N° {t.Control} ya fue pagado el {t.PagadoAt:dd/MM/yyyy HH:mm}.");
    }

    public TicketDto Pagar(Sesion ses, TicketAccionRequest req)
    {
        lock (_lock)
        {
            var t = Propio(ses, req.Control, req.Fecha);
            if (!string.Equals(req.Serial?.Trim(), t.Dto.Serial, StringComparison.Ordinal))
                throw new Fallo(409, ErrorCodes.SerialInvalido, "El serial no corresponde al ticket.");
            EstadoFinal(t.Dto);
            if (t.Dto.Estado == EstadoTicket.Pendiente)
                throw new Fallo(409, ErrorCodes.HasOpenJugadas, $"El ticket tiene {t.Dto.JugadasAbiertas} jugada(s) esperando resultado.");
            if (t.Dto.Estado != EstadoTicket.Ganador)
                throw new Fallo(409, ErrorCodes.IsNotWinner, "El ticket no tiene premio.");
            t.Dto.Estado = EstadoTicket.Pagado;
            t.Dto.PagadoAt = Ahora;
            return t.Dto;
        }
    }

    // ====== cupos y reportes ======
    public CuposTaquillaDto Cupos(int divisaId)
    {
        lock (_lock)
        {
            var ahora = Ahora;
            var res = new CuposTaquillaDto { DivisaId = divisaId, ServerTime = ahora };
            foreach (var j in _s.Juegos.Where(j => !EsTripleta(j) && j.Configuraciones.Any(c => c.DivisaId == divisaId)))
            {
                var cupo = j.Cupos.FirstOrDefault(c => c.DivisaId == divisaId);
                var cj = new CupoJuegoDto { JuegoId = j.Id, Base = cupo?.Base };
                if (cupo != null)
                    cj.Numeros = _tickets.Where(t => t.Dto.Estado != EstadoTicket.Anulado && t.Dto.DivisaId == divisaId)
                        .SelectMany(t => t.Dto.Jugadas).Where(l => l.JuegoId == j.Id && l.SorteoId.HasValue)
                        .GroupBy(l => (l.SorteoId.Value, l.Numero))
                        .Where(g => BuscarSorteo(g.Key.Value, ahora)?.Abierto == true)
                        .Select(g => new CupoNumeroDto { SorteoId = g.Key.Value, Numero = g.Key.Numero, Disponible = Math.Max(0m, cupo.Base - g.Sum(l => l.Monto)) })
                        .ToList();
                res.Juegos.Add(cj);
            }
            return res;
        }
    }

    private IEnumerable<Ticket> EnRango(Sesion ses, int divisaId, DateTime desde, DateTime hasta) =>
        _tickets.Where(t => t.VendedorId == ses.Taquilla.Id && t.Dto.DivisaId == divisaId
            && t.Dto.Fecha >= desde.Date && t.Dto.Fecha <= hasta.Date);

    public ReporteVentasDto Ventas(Sesion ses, int divisaId, DateTime desde, DateTime hasta)
    {
        lock (_lock)
        {
            var tq = ses.Taquilla;
            var rep = new ReporteVentasDto
            {
                Desde = desde.Date, Hasta = hasta.Date, DivisaId = divisaId,
                ParticipacionPct = tq.ParticipacionPct, ParticipacionEnPerdidas = tq.ParticipacionEnPerdidas
            };
            var lineas = EnRango(ses, divisaId, desde, hasta).Where(t => t.Dto.Estado != EstadoTicket.Anulado)
                .SelectMany(t => t.Dto.Jugadas.Select(l => (Ticket: t.Dto, Linea: l)));
            foreach (var g in lineas.GroupBy(x => x.Linea.JuegoId).OrderBy(g => Juego(g.Key)?.Posicion ?? 999))
            {
                var j = Juego(g.Key);
                decimal pct = j?.Configuraciones.FirstOrDefault(c => c.DivisaId == divisaId)?.ComisionPct ?? 0m;
                var item = new ReporteVentaItemDto
                {
                    JuegoId = g.Key, Juego = j?.Nombre ?? g.First().Linea.Juego, Venta = g.Sum(x => x.Linea.Monto), ComisionPct = pct,
                    Premio = g.Sum(x => x.Linea.Premio),
                    Pagado = g.Where(x => x.Ticket.Estado == EstadoTicket.Pagado).Sum(x => x.Linea.Premio)
                };
                item.Comision = Math.Round(item.Venta * pct, 2);
                item.Total = item.Venta - item.Comision - item.Premio;
                rep.Items.Add(item);
            }
            decimal neto = rep.Items.Sum(i => i.Total);
            rep.Participacion = neto > 0 || tq.ParticipacionEnPerdidas ? Math.Round(neto * tq.ParticipacionPct, 2) : 0m;
            return rep;
        }
    }

    public List<ReporteTicketItemDto> ReporteTickets(Sesion ses, int divisaId, DateTime desde, DateTime hasta, int? estado)
    {
        lock (_lock)
            return EnRango(ses, divisaId, desde, hasta).Where(t => !estado.HasValue || t.Dto.Estado == estado.Value)
                .OrderBy(t => t.Dto.Fecha).ThenBy(t => t.Dto.Control)
                .Select(t => new ReporteTicketItemDto
                {
                    Control = t.Dto.Control, Fecha = t.Dto.Fecha, CreatedAt = t.Dto.CreatedAt, Estado = t.Dto.Estado,
                    Total = t.Dto.Total, Premio = t.Dto.PremioTotal, PagadoAt = t.Dto.PagadoAt, AnuladoAt = t.Dto.AnuladoAt
                }).ToList();
    }

    // ====== resultados ======
    public List<ResultadoDto> Resultados(DateTime fecha, int? juegoId)
    {
        lock (_lock)
            return _resultados.Values.Where(r => r.Fecha == fecha.Date && (!juegoId.HasValue || r.JuegoId == juegoId.Value))
                .OrderBy(r => r.Hora, StringComparer.Ordinal).ThenBy(r => Juego(r.JuegoId)?.Posicion ?? 999).ToList();
    }

    public RegistrarResultadoResponse Registrar(RegistrarResultadoRequest req)
    {
        lock (_lock)
        {
            var ahora = Ahora;
            var s = BuscarSorteo(req.SorteoId, ahora)
                ?? throw new Fallo(404, ErrorCodes.NotFound, $"No existe el sorteo {req.SorteoId}.");
            var j = Juego(s.JuegoId);
            if (req.Fecha != default && req.Fecha.Date != s.FechaHora.Date)
                throw new Fallo(400, ErrorCodes.ValidationError, $"El sorteo {s.Id} es del {s.FechaHora:yyyy-MM-dd}.");
            if (ahora < s.CierraAt)
                throw new Fallo(409, ErrorCodes.ValidationError, $"El sorteo {j.Nombre} {s.Hora} aún no ha cerrado.");
            bool triple = Tipo(j)?.EsTriple == true;
            string numero = triple ? ReglasNumero.NormalizarTriple(req.Numero) : Normalizar(j, req.Numero);
            if (numero == null)
                throw new Fallo(400, ErrorCodes.ValidationError, $"El número '{req.Numero}' no es válido para {j.Nombre}.");
            if (_resultados.TryGetValue(s.Id, out var previo) && !req.Corregir)
                throw new Fallo(409, ErrorCodes.ResultadoExiste, $"El sorteo ya tiene resultado ({previo.Numero}); envíe corregir para cambiarlo.");
            _resultados[s.Id] = new ResultadoDto
            {
                JuegoId = j.Id, Juego = j.Nombre, SorteoId = s.Id, SorteoNombre = s.Nombre, Hora = s.Hora, Fecha = s.FechaHora.Date,
                Numero = numero,
                Figura = j.Especiales.FirstOrDefault(e => e.Numero == numero)?.Nombre
                    ?? (Tipo(j)?.MuestraFigura == true ? Tipo(j).Figuras.FirstOrDefault(f => f.Numero == numero)?.Nombre : null)
            };

            var resp = new RegistrarResultadoResponse();
            foreach (var t in _tickets.Where(t => t.Dto.Estado != EstadoTicket.Anulado && t.Cubiertos.Any(c => c.Contains(s.Id))))
            {
                if (t.Dto.Estado == EstadoTicket.Pagado) { resp.TicketsPagadosConservados++; continue; }
                var antes = t.Dto.Jugadas.Select(l => l.Estado).ToList();
                Calificar(t);
                resp.TicketsAfectados++;
                for (int i = 0; i < t.Cubiertos.Count; i++)
                {
                    var l = t.Dto.Jugadas[i];
                    if (!t.Cubiertos[i].Contains(s.Id) || l.Estado != EstadoJugada.Ganadora) continue;
                    if (l.SorteoId.HasValue) resp.JugadasGanadoras++;
                    else if (antes[i] != EstadoJugada.Ganadora) resp.TripletasGanadoras++;
                    else continue;
                    resp.PremioTotal += l.Premio;
                }
            }
            return resp;
        }
    }

    /// <summary>
    /// Grades every line from the recorded results: a draw line wins on its number (a terminal on
    /// the triple's last two digits); a tripleta wins when its three numbers came out in its draws
    /// and loses when all of them have a result. Then sets the ticket's totals and state.
    /// </summary>
    private void Calificar(Ticket t)
    {
        for (int i = 0; i < t.Dto.Jugadas.Count; i++)
        {
            var l = t.Dto.Jugadas[i];
            var salidos = t.Cubiertos[i].Select(ResultadoDe).ToList();
            bool? gana;
            if (!l.SorteoId.HasValue)
                gana = ReglasNumero.PartesTripleta(l.Numero).All(salidos.Contains) ? true
                    : salidos.All(n => n != null) ? false : (bool?)null;
            else if (salidos[0] == null)
                gana = null;
            else
                gana = Tipo(Juego(l.JuegoId))?.EsTriple == true && !ReglasNumero.EsTriple(l.Numero)
                    ? salidos[0].EndsWith(l.Numero, StringComparison.Ordinal) : salidos[0] == l.Numero;
            l.Estado = gana == null ? EstadoJugada.Pendiente : gana.Value ? EstadoJugada.Ganadora : EstadoJugada.Perdedora;
            l.Premio = gana == true ? l.Monto * l.Multiplicador : 0m;
        }
        var d = t.Dto;
        d.JugadasAbiertas = d.Jugadas.Count(l => l.Estado == EstadoJugada.Pendiente);
        d.CantidadGanadoras = d.Jugadas.Count(l => l.Estado == EstadoJugada.Ganadora);
        d.PremioTotal = d.Jugadas.Sum(l => l.Premio);
        d.Estado = d.JugadasAbiertas > 0 ? EstadoTicket.Pendiente : d.PremioTotal > 0 ? EstadoTicket.Ganador : EstadoTicket.Perdedor;
    }
}
