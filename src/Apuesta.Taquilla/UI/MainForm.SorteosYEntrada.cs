/*
 * Keeps the open-draw list, the selected-draw list, the number box and the stake box in step, then
 * turns the typed entry into bets. RefrescarSorteos rebuilds the draw list from the catalog for
 * the current currency, tab and sort setting. Check marks are restored from _seleccionados, which
 * is the only record of which draws are chosen; RefrescarSeleccionados then mirrors it and redraws
 * the figure preview. _actualizandoListas stops the ItemCheck handlers from reacting to changes
 * made by code. AgregarJugada validates the stake, expands "*" patterns into single numbers, and
 * hands each one to AgregarNumero, which merges it into _jugadas per draw within the game's stake
 * limits.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Apuesta.Contracts;
using Apuesta.Taquilla.Domain;
using Apuesta.Taquilla.Infrastructure;

namespace Apuesta.Taquilla.UI;

public partial class MainForm : Form
{
    private void RefrescarSorteos()
    {
        // Without a currency there is nothing to list, so both lists keep their current content.
        if (_divisa is null) return;
        ActualizarPestanas();
        AjustarLargoNumero();
        var abiertos = _cat.SorteosAbiertos(_divisa.Id).ToList();
        var idsAbiertos = new HashSet<int>(abiertos.Select(s => s.Id));
        // dejar de seleccionar los sorteos que ya cerraron
        _seleccionados.RemoveWhere(id => !idsAbiertos.Contains(id));

        // With a tab chosen, only draws whose game maps to that tab are shown; a null tab shows
        // every open draw, before FiltroSorteoM narrows it further.
        IEnumerable<SorteoVenta> vista = _pestana is not null
            ? abiertos.Where(s => _cat.Pestana(s.Juego) == _pestana)
            : abiertos;
        vista = vista.Where(FiltroSorteoM);
        // Sorts by closing time, then game position, game name and draw name, with a null draw
        // name treated as empty; without the setting the catalog order stands.
        if (LocalSettings.Actual.OrdenarPorCierre)
            vista = vista.OrderBy(s => s.Sorteo.CierraAt)
                         .ThenBy(s => s.Juego.Posicion)
                         .ThenBy(s => s.Juego.Nombre)
                         .ThenBy(s => s.Sorteo.Nombre ?? string.Empty, StringComparer.Ordinal);
        // Materialized once so the comparison, the refill and the count label all use the same
        // snapshot.
        var vistaLista = vista.ToList();

        // evitar parpadeo si no cambió nada
        var actuales = lstSorteos.Items.Cast<SorteoVenta>().Select(s => s.Id).ToList();
        var nuevos = vistaLista.Select(s => s.Id).ToList();
        // Only a change in the id sequence triggers a rebuild: the same ids in a new order
        // rebuild, while identical ids leave the control untouched.
        bool igual = actuales.SequenceEqual(nuevos);

        // Adding items with a checked state raises ItemCheck; the flag makes lstSorteos_ItemCheck
        // ignore those events, and the finally clears it even if filling throws.
        _actualizandoListas = true;
        try
        {
            if (!igual)
            {
                // The old scroll position is clamped to the new last index, e.g. TopIndex 12 with
                // 5 items becomes 4.
                var topIndex = lstSorteos.TopIndex;
                lstSorteos.BeginUpdate();
                lstSorteos.Items.Clear();
                foreach (var s in vistaLista)
                    lstSorteos.Items.Add(s, _seleccionados.Contains(s.Id));
                if (lstSorteos.Items.Count > 0)
                    lstSorteos.TopIndex = Math.Min(topIndex, lstSorteos.Items.Count - 1);
                lstSorteos.EndUpdate();
            }
            // Runs even when the list did not change, because closed draws may just have been
            // dropped from the selection.
            RefrescarSeleccionados();
        }
        finally { _actualizandoListas = false; }

        lblSorteos.Text = vistaLista.Count == 0 ? "No hay sorteos abiertos" : $"Sorteos abiertos ({vistaLista.Count})";
    }

    private void RefrescarSeleccionados()
    {
        // Restores the caller's flag value instead of clearing it, since RefrescarSorteos calls
        // this while it still needs the guard on.
        var prev = _actualizandoListas;
        _actualizandoListas = true;
        lstSeleccionados.BeginUpdate();
        lstSeleccionados.Items.Clear();
        // Adding rows already checked raises ItemCheck with Checked, which
        // lstSeleccionados_ItemCheck ignores.
        foreach (var s in SorteosSeleccionados())
            lstSeleccionados.Items.Add(s, true);
        lstSeleccionados.EndUpdate();
        _actualizandoListas = prev;
        lblSeleccionados.Text = $"Seleccionados ({lstSeleccionados.Items.Count})";
        // Buscar: el botón del panel y el ítem de menú sólo se activan si hay con qué buscar.
        var puedeBuscar = OpcionesBusqueda().Count > 0;
        btnBuscar.Visible = puedeBuscar;
        mnuBuscar.Enabled = puedeBuscar;
        // A new selection changes the reference numbering type and games, so the preview must be
        // recomputed.
        ActualizarFigura();
        ModernoRefrescar();
        RenovadoRefrescar();
    }

    /// <summary>
    /// Keeps lstSorteos order and only includes draws visible there; a selected draw hidden by the
    /// current tab or filter is left out.
    /// </summary>
    private List<SorteoVenta> SorteosSeleccionados() =>
        lstSorteos.Items.Cast<SorteoVenta>().Where(s => _seleccionados.Contains(s.Id)).ToList();

    private void lstSorteos_ItemCheck(object? sender, ItemCheckEventArgs e)
    {
        // ItemCheck fires before the new state is applied, so the selection is taken from
        // e.NewValue, and the list refresh is deferred until the check has been committed.
        if (_actualizandoListas) return;
        var s = (SorteoVenta)lstSorteos.Items[e.Index];
        if (e.NewValue == CheckState.Checked) _seleccionados.Add(s.Id);
        else _seleccionados.Remove(s.Id);
        BeginInvoke(new Action(() => { RefrescarSeleccionados(); txtNumero.Focus(); }));
    }

    private void lstSeleccionados_ItemCheck(object? sender, ItemCheckEventArgs e)
    {
        // Only unchecking matters here. The deferred action unchecks the same draw in lstSorteos,
        // which runs lstSorteos_ItemCheck and updates _seleccionados; if that draw is no longer
        // listed, it is removed directly.
        if (_actualizandoListas || e.NewValue == CheckState.Checked) return;
        var sel = (SorteoVenta)lstSeleccionados.Items[e.Index];
        BeginInvoke(new Action(() =>
        {
            var idx = lstSorteos.Items.Cast<SorteoVenta>().ToList().FindIndex(x => x.Id == sel.Id);
            if (idx >= 0) lstSorteos.SetItemChecked(idx, false);
            else { _seleccionados.Remove(sel.Id); RefrescarSeleccionados(); }
        }));
    }

    private TipoJuegoDto? TipoReferencia()
    {
        // Uses the selected draws' numbering types or, with none selected, those of the current
        // tab's games. Returns the type with the highest NumeroMaximo, e.g. 99 over 36, and null
        // when no type is found.
        var tipos = SorteosSeleccionados().Select(s => _cat.TipoNumeracion(s.Juego)).Where(t => t is not null).Select(t => t!).ToList();
        if (tipos.Count == 0 && _divisa is not null)
            tipos = JuegosDePestana().Select(j => _cat.TipoNumeracion(j)).Where(t => t is not null).Select(t => t!).ToList();
        return tipos.OrderByDescending(t => t.NumeroMaximo).FirstOrDefault();
    }

    private IEnumerable<JuegoDto> JuegosDePestana() =>
        _cat.JuegosSorteo(_divisa!.Id).Where(j => _pestana is null || _cat.Pestana(j) == _pestana);

    private List<JuegoDto> JuegosReferencia()
    {
        var juegos = SorteosSeleccionados().Select(s => s.Juego).Distinct().ToList();
        if (juegos.Count == 0 && _divisa is not null) juegos = JuegosDePestana().ToList();
        return juegos;
    }

    private void txtNumero_KeyPress(object? sender, KeyPressEventArgs e)
    {
        // Digits and control keys such as Backspace always pass; the other checks only block typed
        // keys, so pasted text is still validated by ActualizarFigura and AgregarJugada.
        if (char.IsControl(e.KeyChar) || char.IsDigit(e.KeyChar)) return;
        // El comodín "*" sólo se admite en los sorteos de Triples y Terminales.
        if (e.KeyChar == '*')
        {
            if (!PestanaConTriples())
                e.Handled = true;
            return;
        }
        var letra = ReglasNumero.NormalizarLetra(e.KeyChar.ToString());
        // A letter is accepted only if it normalizes and appears among the catalog's wildcard
        // letters; with no catalog every other key is blocked.
        if (letra is null || _cat is null || !_cat.TodasLasLetras.Contains(letra))
            e.Handled = true;
    }

    private void txtNumero_TextChanged(object? sender, EventArgs e) => ActualizarFigura();

    /// <summary>Opciones de búsqueda de figuras de la vista actual.</summary>
    private List<FiguraBuscable> OpcionesBusqueda() =>
        _divisa is not null ? BusquedaFiguras.Opciones(JuegosReferencia(), _cat.TipoNumeracion) : new();

    private void BuscarFigura()
    {
        // Does nothing while _vendiendo is set or no currency is chosen.
        if (_vendiendo || _divisa is null) return;
        var hay = SorteosSeleccionados().Count > 0;
        var opciones = OpcionesBusqueda();
        if (opciones.Count == 0)
        {
            Ui.Info(this, (hay ? "Los sorteos seleccionados" : _pestana is not null ? "Los sorteos de la pestaña " + _pestana : "Los sorteos abiertos") + " no tienen animalitos.", "Buscar animalito");
            txtNumero.Focus();
            return;
        }
        // Ámbito del menú: el de la vista actual, nunca "todos los animalitos" en silencio
        var contexto = hay ? "los sorteos seleccionados" : _pestana is not null ? "la pestaña " + _pestana : "todos los sorteos";
        var figura = BuscarFiguraDialog.Elegir(this, opciones, contexto);
        if (figura is null) { txtNumero.Focus(); return; }
        // Setting Text raises TextChanged, which refreshes the preview for the chosen figure.
        txtNumero.Text = figura;
        txtNumero.SelectionStart = txtNumero.TextLength;
        // Si hay sorteos seleccionados el flujo sigue igual que con un Enter: al importe de una. Con la lista vacía el
        // cursor se queda en el número.
        if (lstSeleccionados.Items.Count > 0) txtMonto.Focus();
        else txtNumero.Focus();
    }

    private void ActualizarFigura()
    {
        // Runs on every change, including an empty entry.
        MostrarCupo();
        var texto = txtNumero.Text.Trim();
        var tipo = TipoReferencia();
        if (texto.Length == 0 || tipo is null)
        {
            picFigura.Image = ImageStore.Get(ImageStore.Moneda);
            lblNumeroFigura.Text = "- -";
            lblNumeroFigura.ForeColor = Color.Black;
            lblNombreFigura.Text = "Jugada";
            return;
        }
        // The order of checks matters: "*" patterns first, then a single letter, then a
        // three-digit triple, and only then a plain number, so a text like "110" is shown as a
        // triple rather than rejected as out of range.
        if (EsJugadaMultiple(texto))
        {
            var numeros = NumerosAJugar(texto);
            picFigura.Image = ImageStore.Get(ImageStore.Moneda);
            lblNumeroFigura.Text = texto;
            // The pattern is only playable when at least one reference game is a triple game;
            // otherwise it is shown in red.
            var jugadaOk = JuegosReferencia().Any(j => _cat.EsTriple(j));
            lblNumeroFigura.ForeColor = numeros is null || !jugadaOk ? Color.Red : Color.Black;
            var permutaTag = PermutaActiva() ? " (permuta)" : string.Empty;
            // With three numbers or fewer all are listed. A wildcard with more shows "first al
            // last", and other multiple entries show the first three followed by "...".
            lblNombreFigura.Text = !jugadaOk ? "Comodín * solo en Triples y Terminales"
                : numeros is null ? (texto.Length < 2 ? "Comodín *: escriba 2 o 3 cifras" : "Comodín *: use 1 o 2 * (" + texto + ")")
                : numeros.Count <= 3 ? numeros.Count + " números" + permutaTag + ": " + string.Join(", ", numeros)
                : ReglasNumero.TieneComodin(texto) ? numeros.Count + " números" + permutaTag + ": " + numeros[0] + " al " + numeros[numeros.Count - 1]
                : numeros.Count + " números" + permutaTag + ": " + string.Join(", ", numeros.Take(3)) + "...";
            return;
        }
        // comodín: una letra reemplaza al número
        if (ReglasNumero.NormalizarLetra(texto) is { } letra)
        {
            // The figure name comes from the first reference game whose wildcard letters include
            // this letter.
            var juego = JuegosReferencia().FirstOrDefault(j => Catalogo.LetrasComodin(j).Contains(letra));
            if (juego is null)
            {
                picFigura.Image = ImageStore.Get(ImageStore.Moneda);
                lblNumeroFigura.Text = letra;
                lblNumeroFigura.ForeColor = Color.Red;
                lblNombreFigura.Text = "Comodín no disponible en estos sorteos";
                return;
            }
            lblNumeroFigura.ForeColor = Color.Black;
            lblNumeroFigura.Text = letra;
            picFigura.Image = ImageStore.Comodin(letra);
            lblNombreFigura.Text = _cat.NombreFigura(juego, letra);
            return;
        }
        // triple de dígitos ("110")
        if (ReglasNumero.NormalizarTriple(texto) is { } triple)
        {
            var juegoTriple = JuegosReferencia().FirstOrDefault(j => _cat.EsTriple(j));
            picFigura.Image = ImageStore.Get(ImageStore.Moneda);
            lblNumeroFigura.Text = triple;
            lblNumeroFigura.ForeColor = juegoTriple is null ? Color.Red : Color.Black;
            lblNombreFigura.Text = juegoTriple is null ? "Triple no disponible en estos sorteos"
                : "Triple x" + juegoTriple.Multiplicador.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture);
            return;
        }
        var numero = ReglasNumero.Normalizar(texto, tipo);
        if (numero is null)
        {
            // The error text lists the accepted forms, e.g. a type allowing 0 but not 00 with
            // maximum 36 gives "0, 01-36", followed by any wildcard letters and "000-999" when a
            // triple game is present.
            var letrasValidas = JuegosReferencia().SelectMany(j => Catalogo.LetrasComodin(j)).Distinct(StringComparer.Ordinal).OrderBy(x => x, StringComparer.Ordinal).ToList();
            picFigura.Image = ImageStore.Get(ImageStore.Moneda);
            lblNumeroFigura.Text = texto;
            lblNumeroFigura.ForeColor = Color.Red;
            lblNombreFigura.Text = "No válido (" + (tipo.PermiteCero ? "0, " : string.Empty) + (tipo.PermiteDobleCero ? "00, " : string.Empty) + "01-" + tipo.NumeroMaximo.ToString("00") + (letrasValidas.Count > 0 ? ", " + string.Join(", ", letrasValidas) : string.Empty) + (JuegosReferencia().Any(j => _cat.EsTriple(j)) ? ", 000-999" : string.Empty) + ")";
            return;
        }
        lblNumeroFigura.ForeColor = Color.Black;
        lblNumeroFigura.Text = numero;
        // Types that show no figure get the coin image, and triple types are labelled as
        // terminals.
        if (!tipo.MuestraFigura)
        {
            picFigura.Image = ImageStore.Get(ImageStore.Moneda);
            lblNombreFigura.Text = tipo.EsTriple ? "Terminal (2 últimos dígitos)" : string.Empty;
        }
        else
        {
            // Básico/Selva: el número vale para varios juegos con nombres distintos — todos, no sólo el primero
            var tipos = JuegosReferencia()
                .Select(j => _cat.TipoNumeracion(j))
                .Where(t => t is not null && t.MuestraFigura && !t.EsTriple && ReglasNumero.Normalizar(numero, t!) == numero)
                .Select(t => t!).GroupBy(t => t.Id).Select(g => g.First()).ToList();
            // Keeps only types that show figures, are not triples and normalize the number to the
            // same text, one per type Id; names differing only in case are merged.
            var figuras = tipos.Select(t => Figuras.Nombre(numero, t)).Distinct(StringComparer.OrdinalIgnoreCase).ToList();
            if (figuras.Count == 0) figuras.Add(Figuras.Nombre(numero, tipo));
            // The image uses the matching type only when all games agree on one name; otherwise it
            // falls back to the reference type.
            var tipoImg = figuras.Count == 1 && tipos.Count > 0 ? tipos[0] : tipo;
            picFigura.Image = ImageStore.Figura(numero, tipoImg);
            lblNombreFigura.Text = string.Join(" / ", figuras);
        }
    }

    private void txtNumero_KeyDown(object? sender, KeyEventArgs e)
    {
        if (e.KeyCode != Keys.Return) return;
        // Suppressing the key keeps Enter from being typed into the box or beeping.
        e.SuppressKeyPress = true;
        if (txtNumero.TextLength == 0) return;
        if (lstSeleccionados.Items.Count == 0)
        {
            Ui.Aviso(this, "Debe seleccionar al menos un sorteo.", "Atención");
            return;
        }
        txtMonto.Focus();
    }

    private void txtMonto_Enter(object? sender, EventArgs e) => txtMonto.SelectAll();

    private void txtMonto_KeyDown(object? sender, KeyEventArgs e)
    {
        if (e.KeyCode != Keys.Return) return;
        e.SuppressKeyPress = true;
        AgregarJugada();
    }

    private void btnAgregar_Click(object? sender, EventArgs e) => AgregarJugada();

    private void LimpiarEntrada()
    {
        txtNumero.Clear();
        ActualizarFigura();
    }

    private void AgregarJugada()
    {
        // If AgregarElegidasM has already handled the entry, the normal path is skipped.
        if (AgregarElegidasM()) return;
        var sorteos = SorteosSeleccionados();
        if (sorteos.Count == 0)
        {
            Ui.Aviso(this, "Debe seleccionar al menos un sorteo.", "Atención");
            return;
        }
        if (txtNumero.TextLength == 0) { txtNumero.Focus(); return; }
        if (!Catalogo.TryParseMonto(txtMonto.Text, out var monto))
        {
            Ui.Aviso(this, "Ingrese un monto de apuesta válido.", "Atención");
            txtMonto.Focus();
            return;
        }
        // Run only after the amount has parsed, so the decimal check always sees a valid number.
        if (Catalogo.TieneDecimalesNoPermitidos(monto, _divisa!))
        {
            Ui.Aviso(this, "En bolívares (Bs) el monto debe ser un número entero, sin decimales.", "Atención");
            txtMonto.Focus();
            return;
        }
        ResultadoAgregar res;
        var entrada = txtNumero.Text.Trim();
        if (EsJugadaMultiple(entrada))
        {
            var numeros = NumerosAJugar(entrada);
            if (!PestanaConTriples())
            {
                Ui.Aviso(this, "El comodín * solo se usa en la pestaña de Triples y Terminales.", "Atención");
                txtNumero.Focus();
                return;
            }
            if (numeros is null)
            {
                Ui.Aviso(this, "Comodín no válido: escriba 2 o 3 cifras con 1 o 2 * (por ejemplo 10*, 1*0, *00 o 1*).", "Atención");
                txtNumero.Focus();
                return;
            }
            // Each number is tried in every selected draw, e.g. 10 numbers in 4 draws gives 40 and
            // needs confirmation; the message says "hasta" because AgregarNumero may skip some.
            var total = numeros.Count * sorteos.Count;
            if (total > 30)
            {
                if (!Ui.Confirmar(this,
                        $"{entrada}{(PermutaActiva() ? " con permuta" : string.Empty)} son {numeros.Count} números " +
                        $"({numeros[0]} ... {numeros[numeros.Count - 1]}) en {sorteos.Count} sorteo(s): se agregarán hasta {total} " +
                        "jugadas de " + Catalogo.Monto(monto, _divisa!) + " cada una. ¿Continuar?",
                        PermutaActiva() ? "Permuta" : "Comodín *"))
                { txtNumero.Focus(); return; }
            }
            // Results of every expanded number are summed into one outcome, so warnings are shown
            // once at the end.
            res = new ResultadoAgregar();
            foreach (var n in numeros)
            {
                var r = AgregarNumero(n, monto, sorteos);
                res.Agregadas += r.Agregadas;
                res.Avisos.AddRange(r.Avisos);
            }
        }
        else
        {
            res = AgregarNumero(entrada, monto, sorteos);
        }
        // No bets and no warnings means no draw accepted the number or had a stake configuration
        // for this currency; repeated warnings are shown only once.
        if (res.Agregadas == 0 && res.Avisos.Count == 0)
            Ui.Aviso(this, "El número " + txtNumero.Text + " no es válido para los sorteos seleccionados.", "Atención");
        else if (res.Avisos.Count > 0)
            Ui.Aviso(this, string.Join("\n", res.Avisos.Distinct()), "Monto ajustado");
        RefrescarJugadas();
        // The number is cleared whatever the outcome, while the stake stays for the next bet.
        LimpiarEntrada();
        txtNumero.Focus();
    }

    /// <summary>
    /// For each draw the number is normalized by that draw's game, and draws where it is invalid or
    /// the game has no configuration for the currency are skipped. A stake below the minimum skips
    /// the draw with a warning. An existing bet on the same draw and number is increased rather
    /// than duplicated, and totals above the maximum are capped: with 80 already bet, adding 50
    /// against a maximum of 100 gives 130, which is set to 100 and still counted in Agregadas.
    /// </summary>
    private ResultadoAgregar AgregarNumero(string entrada, decimal monto, IEnumerable<SorteoVenta> sorteos)
    {
        var res = new ResultadoAgregar();
        foreach (var s in sorteos)
        {
            var numero = _cat.NormalizarNumero(s.Juego, entrada);
            if (numero is null) continue;
            var conf = _cat.Config(s.Juego.Id, _divisa!.Id);
            if (conf == null) continue;
            if (monto < conf.MinApuesta)
            {
                res.Avisos.Add($"{s.Display}: la apuesta mínima es {Catalogo.Monto(conf.MinApuesta, _divisa)}.");
                continue;
            }
            var existente = _jugadas.FirstOrDefault(j => j.SorteoId == s.Id && j.Numero == numero);
            var nuevo = (existente?.Monto ?? 0) + monto;
            if (nuevo > conf.MaxApuesta)
            {
                res.Avisos.Add($"{s.Display} N° {numero}: monto excedido ({Catalogo.Monto(nuevo, _divisa)}). " +
                               $"Se establece la apuesta máxima ({Catalogo.Monto(conf.MaxApuesta, _divisa)}).");
                nuevo = conf.MaxApuesta;
            }
            if (existente != null) existente.Monto = nuevo;
            else _jugadas.Add(new JugadaVenta { Sorteo = s, Juego = s.Juego, Numero = numero, Monto = nuevo });
            res.Agregadas++;
        }
        return res;
    }

}
