/*
 * Applies the refreshed look to the main window: cards are painted as rounded shapes over their
 * parent's colour, the currency and game-type selectors are filled from the catalogue, and a set
 * of panels switches between white and dollar green. The shared field _superficieR holds the
 * current surface colour. RenovadoDivisa changes it and then invalidates the panels, and the card
 * painters read it on every paint. Every method returns at once when _renovado is false.
 */
using Apuesta.Contracts;
using Apuesta.Taquilla.Domain;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Apuesta.Taquilla.UI
{
    /// <summary>
    /// Ventana principal de la taquilla.
    /// Panel izquierdo: lista de sorteos. Centro: figura, número y monto. Derecho: jugadas.
    /// </summary>
    public partial class MainForm : Form
    {
        /// <summary>Tarjeta con esquinas redondeadas que no se mueve, blanca o verde dólar.</summary>
        private void Tarjeta(Panel p, int relleno)
        {
            p.BackColor = _superficieR;
            p.BorderStyle = BorderStyle.None;
            if (relleno > 0) p.Padding = new Padding(relleno);
            EstiloModerno.DobleBuffer(p);
            // The handler reads _superficieR on each paint, not the colour set above, so a later
            // currency change shows on the next repaint. The area outside the corners takes the
            // parent's colour, or PaletaRenovada.Fondo without a parent.
            p.Paint += (o, e) =>
            {
                e.Graphics.Clear(p.Parent?.BackColor ?? PaletaRenovada.Fondo);
                EstiloModerno.Suave(e.Graphics);
                EstiloModerno.Rellenar(e.Graphics,
                    new RectangleF(0.5f, 0.5f, p.Width - 1.5f, p.Height - 1.5f),
                    EstiloModerno.S(10), _superficieR, PaletaRenovada.Borde);
            };
            // The rounded shape depends on the size, so a resize must repaint the whole card.
            p.Resize += (o, e) => p.Invalidate();
        }

        /// <summary>Muestra las divisas convenidas y las pestañas (tipos de juego) propias de la divisa activa.</summary>
        private void RenovadoRefrescar()
        {
            if (!_renovado || _cat == null) return;
            // With a single tab the type selector is hidden together with its spacer.
            bool mostrar = PonerSelectores(segDivisasR, segTiposR);
            if (segTiposR.Visible != mostrar) segTiposR.Visible = pnlEspacioTiposR.Visible = mostrar;
            // El botón de tripletas sólo aparece cuando hay tripletas a la venta.
            bool hayTrip = _cat.HayTripletas;
            btnTripletaR.Visible = hayTrip;
            float altoTrip = hayTrip ? EstiloModerno.S(56) : 0f;
            // Row 4 gets EstiloModerno.S(56) when triplets exist and 0 otherwise. It is written
            // only when it differs by more than half a pixel, so an unchanged refresh leaves the
            // layout alone.
            if (Math.Abs(tlpCentro.RowStyles[4].Height - altoTrip) > 0.5f) tlpCentro.RowStyles[4].Height = altoTrip;
        }

        /// <summary>
        /// Fills a currency selector and a type selector for the current currency and tab. The
        /// type selector shows only with more than one tab and a current tab; otherwise it gets an
        /// empty list. Returns whether it shows.
        /// </summary>
        private bool PonerSelectores(Segmentado divisas, Segmentado tipos)
        {
            int idx = _divisa == null ? -1 : _cat.Divisas.FindIndex(d => d.Id == _divisa.Id);
            divisas.Poner(_cat.Divisas.Select(d => d.Codigo), idx);
            var lista = _divisa == null ? new List<string>() : _cat.Pestanas(_divisa.Id);
            bool mostrar = lista.Count > 1 && _pestana != null;
            tipos.Poner(mostrar ? lista : new List<string>(), mostrar ? lista.IndexOf(_pestana) : -1);
            return mostrar;
        }

        /// <summary>Recolorea de blanco a verde dólar (o de vuelta) todos los paneles que reaccionan a la divisa.</summary>
        private void RenovadoDivisa(bool usd)
        {
            if (!_renovado) return;
            // Verde dólar en dólares; blanca en las demás divisas.
            var superficie = usd ? EstiloModerno.VerdeDolar : Color.White;
            // El texto de las jugadas se queda oscuro en ambas divisas.
            lvJugadas.ForeColor = PaletaRenovada.Texto;
            // Nothing to recolour when the surface and the list already have the target colour;
            // the text colour above is still applied.
            if (superficie == _superficieR && lvJugadas.BackColor == superficie) return;
            _superficieR = superficie;
            foreach (Control c in new Control[] {pnlSorteos, segDivisasR, segTiposR, pnlEspacioTiposR, lblSorteos, lstSorteos,
                lblSeleccionados, lstSeleccionados, pnlFigura, lblNumeroFigura, lblNombreFigura, lblCupo, pnlEntrada,
                lblNumero, lblMonto, chkPermuta, pnlDerecho, pnlResumen, lvJugadas })
                c.BackColor = superficie;
            // The rounded panel paints its own fill, so its colour goes through Relleno rather
            // than BackColor.
            tarSeleccionadosR.Relleno = superficie;
            foreach (Control c in new Control[] {pnlSorteos, tarSeleccionadosR, pnlFigura, pnlEntrada, pnlDerecho})
                c.Invalidate(true);
        }

        /// <summary>Vuelve a pintar las filas alternas según el fondo actual de la lista.</summary>
        private void RenovadoJugadas()
        {
            if (!_renovado) return;
            Color fondo = lvJugadas.BackColor;
            // Even rows take the list background and odd rows a shade: on white, rows 0,1,2 get
            // White, PaletaRenovada.Alterna, White; on any other background PaletaRenovada.AlternaDolar is the shade.
            Color alt = fondo == Color.White ? PaletaRenovada.Alterna : PaletaRenovada.AlternaDolar;
            for (int i = 0; i < lvJugadas.Items.Count; i++)
                lvJugadas.Items[i].BackColor = i % 2 == 0 ? fondo : alt;
        }

        /// <summary>Enciende o apaga los controles de la interfaz renovada.</summary>
        private void RenovadoHabilitar(bool habilitar)
        {
            if (!_renovado) return;
            segDivisasR.Enabled = segTiposR.Enabled = habilitar;
            btnQuitarR.Enabled = btnLimpiarR.Enabled = btnEditarR.Enabled = btnImprimirR.Enabled = habilitar;
            btnTripletaR.Enabled = habilitar;
        }

        /// <summary>
        /// Diseño clásico renovado: menú marino, tarjetas redondeadas, selectores de divisa y de
        /// pestaña en lugar de las pestañas viejas, botones bajo las jugadas y botón de tripletas.
        /// </summary>
        private void AplicarClasicoRenovado()
        {
            SuspendLayout();
            BackColor = PaletaRenovada.Fondo;
            tlpPrincipal.Padding = new Padding(EstiloModerno.S(5));
            // MenuClasicoRenovado styles bar items by Tag: a gold pill and an outlined box.
            menu.Renderer = new MenuClasicoRenovado();
            mnuTripleta.Tag = "dorado";
            mnuCerrarSesion.Tag = "borde";
            pnlInferior.BackColor = lblImprimiendo.BackColor = PaletaRenovada.Marino;
            lblFecha.BackColor = lblHora.BackColor = PaletaRenovada.MarinoOscuro;

            // Divisas y pestañas: selectores segmentados en lugar de tabDivisas (tabTipos nunca se muestra).
            tabDivisas.Visible = false;
            segDivisasR = new Segmentado { Dock = DockStyle.Top, Height = EstiloModerno.S(36) };
            segDivisasR.ColorDe = i => _cat != null && i >= 0 && i < _cat.Divisas.Count ? Catalogo.ColorDivisa(_cat.Divisas[i]) : PaletaRenovada.Marino;
            // ElegirDivisaM reads no modern control: it confirms, syncs tabDivisas and calls CambiarDivisa.
            segDivisasR.Elegido += ElegirDivisaM;
            // Starts hidden: before the form is shown Visible reads false, and RenovadoRefrescar
            // only writes it when it differs.
            segTiposR = new Segmentado { Dock = DockStyle.Top, Height = EstiloModerno.S(34), ColorDe = i => PaletaRenovada.Marino, Visible = false };
            segTiposR.Elegido += i => ElegirPestana(segTiposR, i);
            pnlEspacioTiposR = new Panel { Dock = DockStyle.Top, Height = EstiloModerno.S(6), Visible = false };
            // Docking starts from the last child added: currency on top, then the spacer and the types.
            pnlSorteos.Controls.AddRange(new Control[] { segTiposR, pnlEspacioTiposR, segDivisasR });

            // The labels were white on coloured strips; on the cards they are dark.
            lblSorteos.ForeColor = lblSeleccionados.ForeColor = lblNumero.ForeColor = lblMonto.ForeColor = chkPermuta.ForeColor = PaletaRenovada.Texto;
            lstSorteos.BorderStyle = lstSeleccionados.BorderStyle = BorderStyle.None;
            lvJugadas.BorderStyle = BorderStyle.None;
            Tarjeta(pnlSorteos, EstiloModerno.S(8));
            Tarjeta(pnlFigura, EstiloModerno.S(4));
            Tarjeta(pnlEntrada, 0);

            // Seleccionados: etiqueta y lista en una tarjeta que ocupa las dos primeras filas del centro.
            tarSeleccionadosR = new PanelRedondo { Dock = DockStyle.Fill, Margin = Padding.Empty, Padding = new Padding(EstiloModerno.S(8)), Borde = PaletaRenovada.Borde };
            lblSeleccionados.Dock = DockStyle.Top;
            tarSeleccionadosR.Controls.AddRange(new Control[] { lstSeleccionados, lblSeleccionados });
            tlpCentro.Controls.Add(tarSeleccionadosR, 0, 0);
            tlpCentro.SetRowSpan(tarSeleccionadosR, 2);

            // Row 4 of tlpCentro is reserved for it; RenovadoRefrescar shows it and sizes the row.
            btnTripletaR = new BotonTripleta { Dock = DockStyle.Fill, Margin = new Padding(0, EstiloModerno.S(6), 0, 0) };
            btnTripletaR.Click += mnuTripleta_Click;
            tlpCentro.Controls.Add(btnTripletaR, 0, 4);

            // Botones de la lista de jugadas, en una fila al pie de la tarjeta derecha.
            Button Boton(string texto, string imagen, EventHandler clic)
            {
                var b = new Button
                {
                    Text = texto, TabStop = false, FlatStyle = FlatStyle.Flat, Cursor = Cursors.Hand,
                    BackColor = Color.White, ForeColor = PaletaRenovada.Texto, Font = EstiloModerno.F(9.75f, FontStyle.Bold),
                    Image = ImageStore.Miniatura(imagen, ImageStore.Get(imagen), EstiloModerno.S(18)),
                    TextImageRelation = TextImageRelation.ImageBeforeText,
                };
                b.FlatAppearance.BorderColor = PaletaRenovada.BordeCampo;
                // Focus goes back to the number first, so Enter never repeats the button and a
                // dialog opened by the handler returns to the number box.
                b.Click += (o, a) => txtNumero.Focus();
                b.Click += clic;
                pnlDerecho.Controls.Add(b);
                return b;
            }
            btnEditarR = Boton("Editar", ImageStore.Lapiz, Editar_Click);
            btnQuitarR = Boton("Quitar", ImageStore.QuitarFila, Quitar_Click);
            btnLimpiarR = Boton("Limpiar", ImageStore.Papelera, Limpiar_Click);
            btnImprimirR = Boton("Imprimir (F12)", ImageStore.Imprimir, Imprimir_Click);
            btnImprimirR.BackColor = btnImprimirR.FlatAppearance.BorderColor = PaletaRenovada.Dorado;
            btnImprimirR.ForeColor = PaletaRenovada.TextoDorado;
            int m = EstiloModerno.S(8), alto = EstiloModerno.S(40);
            Tarjeta(pnlDerecho, m);
            // The docked list and summary stop above the button row, which is placed by hand.
            pnlDerecho.Padding = new Padding(m, m, m, 2 * m + alto);
            var botones = new[] { btnEditarR, btnQuitarR, btnLimpiarR, btnImprimirR };
            Action acomodar = () =>
            {
                // Four equal parts with gaps of m; Imprimir takes the rounding remainder.
                int ancho = (pnlDerecho.Width - 5 * m) / 4;
                for (int i = 0; i < 4; i++)
                    botones[i].SetBounds(m + i * (ancho + m), pnlDerecho.Height - m - alto,
                        i < 3 ? ancho : pnlDerecho.Width - 5 * m - 3 * ancho, alto);
            };
            pnlDerecho.Resize += (o, a) => acomodar();
            acomodar();

            _renovado = true;
            // Gives every card and list the white surface at once, even before a currency exists.
            RenovadoDivisa(false);
            ResumeLayout(true);
        }

        #region Agregar jugada

        /// <summary>
        /// Result of adding plays: how many were added and the warnings gathered along the way.
        /// </summary>
        private sealed class ResultadoAgregar
        {
            public int Agregadas;
            public readonly List<string> Avisos = new List<string>();
        }

        #endregion
    }
}
