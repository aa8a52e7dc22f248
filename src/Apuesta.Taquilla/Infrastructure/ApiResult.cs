/*
 * Wraps a backend API response, holding the success flag, the data, the error, the HTTP status and
 * whether the server could not be reached.
 */
using Apuesta.Contracts;

namespace Apuesta.Taquilla.Infrastructure
{
    /// <summary>Resultado de una llamada a la API: envoltura estandar del backend.</summary>
    public sealed class ApiResult<T>
    {
        public bool Ok { get; internal set; }
        public T Data { get; internal set; }
        public ApiError Error { get; internal set; }
        public int StatusCode { get; internal set; }
        /// <summary>true cuando no hubo conexion al servidor (timeout, red caida).</summary>
        public bool ErrorDeRed { get; internal set; }

        public string Code => Error?.Code;
        /// <summary>
        /// When no error message exists, a fixed Spanish fallback text is returned instead.
        /// </summary>
        public string Mensaje => Error?.Message ?? "Error desconocido";
    }
}
