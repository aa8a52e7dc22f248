/*
 * Holds the fixed colour palette of the refreshed look as static read-only values, shared by the
 * menu renderer, the triplet button, the rounded cards and the main window. Marino and its
 * variants paint the menu bar, the Dorado set the gold button and gold menu items, and Borde the
 * outlines of cards, dropdowns and separators. Fondo is the fallback behind cards and the button
 * when they have no parent.
 */
using System.Drawing;

namespace Apuesta.Taquilla.UI
{
    /// <summary>Interfaz renovada: paleta de colores.</summary>
    internal static class PaletaRenovada
    {
        public static readonly Color Marino = Color.FromArgb(23, 50, 77);
        public static readonly Color MarinoClaro = Color.FromArgb(38, 70, 104);
        public static readonly Color MarinoOscuro = Color.FromArgb(14, 34, 54);
        public static readonly Color BordeBarra = Color.FromArgb(60, 88, 116);
        public static readonly Color TituloSobreMarino = Color.FromArgb(185, 202, 219);
        public static readonly Color Fondo = Color.FromArgb(238, 241, 245);
        public static readonly Color Borde = Color.FromArgb(214, 221, 230);
        public static readonly Color BordeCampo = Color.FromArgb(195, 206, 218);
        public static readonly Color Suave = Color.FromArgb(241, 245, 249);
        /// <summary>
        /// Odd-row shade of the plays list when its background is white; the dollar surface uses
        /// AlternaDolar instead.
        /// </summary>
        public static readonly Color Alterna = Color.FromArgb(248, 250, 252);
        public static readonly Color Texto = Color.FromArgb(23, 34, 46);
        public static readonly Color Gris = Color.FromArgb(78, 93, 108);
        public static readonly Color Dorado = Color.FromArgb(244, 180, 0);
        public static readonly Color DoradoClaro = Color.FromArgb(255, 199, 41);
        public static readonly Color TextoDorado = Color.FromArgb(43, 29, 0);
        public static readonly Color Verde = Color.FromArgb(19, 107, 67);
        public static readonly Color VerdeClaro = Color.FromArgb(27, 128, 82);
        public static readonly Color Rojo = Color.FromArgb(163, 54, 31);
        public static readonly Color Crema = Color.FromArgb(255, 247, 230);
        /// <summary>Filas alternas de la lista de jugadas cuando la superficie es verde dólar.</summary>
        public static readonly Color AlternaDolar = Color.FromArgb(110, 208, 129);
    }
}
