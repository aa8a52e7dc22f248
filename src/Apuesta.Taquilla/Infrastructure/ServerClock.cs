/*
 * Gives the current time as the last server time received plus the time a Stopwatch has measured
 * since then, so later changes to the Windows clock do not shift it. Until Sincronizar is called,
 * the base is the local time at type initialization. Reads and updates share one lock, so the base
 * and its Stopwatch mark always change together.
 */
using System;
using System.Diagnostics;

namespace Apuesta.Taquilla.Infrastructure
{
    /// <summary>
    /// Reloj de trabajo del taquillero sobre la hora oficial del servidor.
    /// Un reloj local atrasado puede hacer que se venda después del cierre de un sorteo.
    /// Solución: una vez sincronizado con el servidor, la fecha que mandamos a cerrados/jugadas/
    /// ventas sale de la hora del servidor avanzada con el cronómetro interno (monótono,
    /// no depende del reloj de Windows para correr).
    /// </summary>
    public static class ServerClock
    {
        private static readonly object Lock = new object();
        private static DateTime _baseServidor = DateTime.Now; // arranque en frío = reloj local
        private static readonly Stopwatch Cronometro = Stopwatch.StartNew();
        private static TimeSpan _marca = TimeSpan.Zero; // cronómetro en el momento de la base

        /// <summary>Hora actual según el servidor (base sincronizada + tiempo transcurrido).</summary>
        public static DateTime Now
        {
            get
            {
                // If the base 10:00:00 was set when the Stopwatch read 5 s, then at 65 s Now
                // returns 10:01:00.
                lock (Lock) return _baseServidor + (Cronometro.Elapsed - _marca);
            }
        }

        /// <summary>Fecha de hoy según el servidor, para mandar a cerrados/jugadas/ventas.</summary>
        public static DateTime Today => Now.Date;

        /// <summary>Reancla la hora al valor recibido del servidor.</summary>
        public static void Sincronizar(DateTime horaServidor)
        {
            // default(DateTime) means no time was received and leaves the clock as it is.
            if (horaServidor == default) return; // respuesta sin marca: no se toca
            lock (Lock)
            {
                _baseServidor = horaServidor;
                _marca = Cronometro.Elapsed;
            }
        }
    }
}
