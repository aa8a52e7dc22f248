/*
 * Wraps a game and one of its draws for the sales screen and gives the text shown in headers and
 * tickets. EstaAbierto compares ServerClock.Now with the draw's closing time, so a draw the server
 * marked open still counts as closed once that time passes. JugadaVenta pairs a draw with a number
 * and an amount; its SorteoId and Descripcion fall back to null and the game's name when no draw
 * is set.
 */
using Apuesta.Contracts;
using Apuesta.Taquilla.Infrastructure;

namespace Apuesta.Taquilla.Domain
{
    /// <summary>
    /// Cabecera de la taquilla: nombre del sorteo seguido de su hora. Cada SorteoDto es una
    /// instancia concreta de un juego — sorteo diario o especial — y es lo que viaja en
    /// la jugada, no el VariableId del juego.
    /// </summary>
    public sealed class SorteoVenta
    {
        public JuegoDto Juego { get; set; }
        public SorteoDto Sorteo { get; set; }
        /// <summary>
        /// Id, HoraTexto and Nombre need Sorteo to be set, and Nombre also needs Juego when the
        /// draw has no name.
        /// </summary>
        public int Id => Sorteo.Id;

        /// <summary>Hora como se ve en la banca: 11:50 PM.</summary>
        public string HoraTexto => Catalogo.HoraBonita(Sorteo.Hora);

        /// <summary>Nombre del sorteo si tiene, si no el del juego.</summary>
        public string Nombre
            => string.IsNullOrWhiteSpace(Sorteo.Nombre) ? Juego.Nombre : Sorteo.Nombre;

        /// <summary>
        /// Display is the draw or game name followed by the formatted time, and ToString returns it
        /// so list controls show it.
        /// </summary>
        public string Display => $"{Nombre} {HoraTexto}";

        /// <summary>Cerrado también en cliente si ya pasó su hora (verdad de servidor).</summary>
        public bool EstaAbierto => Sorteo.Abierto && ServerClock.Now < Sorteo.CierraAt;

        public override string ToString() => Display;
    }

    /// <summary>
    /// Jugada lista para mandar: sorteo (cabecera) + número + monto.
    /// </summary>
    public sealed class JugadaVenta
    {
        public SorteoVenta Sorteo { get; set; }
        public JuegoDto Juego { get; set; }
        public string Numero { get; set; }
        public decimal Monto { get; set; }

        /// <summary>Id del sorteo para el API (null si la jugada no tiene sorteo).</summary>
        public int? SorteoId => Sorteo?.Id;

        /// <summary>Descripción de la cabecera en la grilla y el ticket.</summary>
        public string Descripcion => Sorteo == null ? Juego?.Nombre : Sorteo.Display;
    }
}
