/*
 * Checks two parts of Catalogo's behaviour against a session built entirely in memory, with no
 * server involved: which draws count as open, and how typed numbers are normalized for each game's
 * numbering. Crear builds that session. The draw times are set relative to ServerClock.Now, so the
 * results do not depend on when the tests run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Apuesta.Contracts;
using Apuesta.Taquilla.Domain;
using Apuesta.Taquilla.Infrastructure;
using Xunit;

namespace Apuesta.Taquilla.Tests
{
    public class CatalogoTests
    {
        /// <summary>
        /// Game 30 has a JuegoBaseId and no draws. Every game's configuration covers only currency
        /// 1, so currency 2 has nothing to sell.
        /// </summary>
        private static Catalogo Crear()
        {
            var ahora = ServerClock.Now;
            var animal = new TipoJuegoDto { Id = 1, NumeroMaximo = 36, PermiteCero = true, PermiteDobleCero = true, MuestraFigura = true };
            var triple = new TipoJuegoDto { Id = 2, NumeroMaximo = 999, EsTriple = true, Pestana = "Triples" };
            // Draw -1 has already passed and been closed for 65 minutes. Draws +1 and +2 close 55
            // and 115 minutes from now.
            SorteoDto Sorteo(int id, int horas) => new SorteoDto { Id = id, Hora = ahora.AddHours(horas).ToString("HH:mm"), FechaHora = ahora.AddHours(horas), CierraAt = ahora.AddHours(horas).AddMinutes(-5), Abierto = true };
            var cfg = new List<JuegoDivisaConfigDto> { new JuegoDivisaConfigDto { DivisaId = 1, MinApuesta = 10, MaxApuesta = 500 } };
            return new Catalogo(new SesionDto
            {
                Taquilla = new TaquillaDto { Nombre = "T1" },
                Divisas = { new DivisaDto { Id = 1, Codigo = "VES", Simbolo = "Bs" }, new DivisaDto { Id = 2, Codigo = "USD", Simbolo = "$" } },
                TiposJuego = { animal, triple },
                Juegos =
                {
                    new JuegoDto { Id = 10, Nombre = "Animalitos", TipoJuegoId = 1, TipoNumeracionId = 1, Posicion = 1, Configuraciones = cfg,
                        Sorteos = { Sorteo(100, -1), Sorteo(101, 2) }, Especiales = { new NumeroEspecialDto { Numero = "A", Nombre = "Comodín A" } } },
                    new JuegoDto { Id = 20, Nombre = "Triple", TipoJuegoId = 2, TipoNumeracionId = 2, Posicion = 2, MultiplicadorTerminal = 60, Configuraciones = cfg, Sorteos = { Sorteo(200, 1) } },
                    new JuegoDto { Id = 30, Nombre = "Tripleta", TipoJuegoId = 1, TipoNumeracionId = 1, JuegoBaseId = 10, Posicion = 3, Configuraciones = cfg },
                }
            });
        }

        [Fact]
        public void SorteosAbiertosDejaFueraLosCerradosYLasTripletas()
        {
            var cat = Crear();
            // Draw 100 is left out because it is in the past. The expected order puts game 10's
            // draw 101 before game 20's draw 200, even though 200 is the earlier draw.
            Assert.Equal(new[] { 101, 200 }, cat.SorteosAbiertos(1).Select(s => s.Id));
            // Currency 2 has no JuegoDivisaConfigDto, so no draws are open for it.
            Assert.Empty(cat.SorteosAbiertos(2));
            Assert.True(cat.HayTripletas);
            // Only the triple game type sets Pestana; the animal type is expected to fall under
            // "Sorteos".
            Assert.Equal(new[] { "Sorteos", "Triples" }, cat.Pestanas(1));
        }

        [Fact]
        public void NormalizarNumeroSigueLaNumeracionDelJuego()
        {
            var cat = Crear();
            var animal = cat.Juego(10);
            var triple = cat.Juego(20);
            Assert.Equal("00", cat.NormalizarNumero(animal, "00"));
            // Animal numbers are padded to two digits. "00" stays distinct because
            // PermiteDobleCero is set.
            Assert.Equal("05", cat.NormalizarNumero(animal, "5"));
            // Lowercase input matches the special number "A".
            Assert.Equal("A", cat.NormalizarNumero(animal, "a"));
            // The animal game's NumeroMaximo is 36, so 37 is out of range.
            Assert.Null(cat.NormalizarNumero(animal, "37"));
            Assert.Equal("123", cat.NormalizarNumero(triple, "123"));
            // Unlike animal numbers, triple numbers are not padded to three digits.
            Assert.Equal("23", cat.NormalizarNumero(triple, "23"));
            Assert.Null(cat.NormalizarNumero(triple, "B"));
        }
    }
}
