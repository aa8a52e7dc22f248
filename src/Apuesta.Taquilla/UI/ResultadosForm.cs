/*
 * Loads draw results for the chosen date and game from the API and fills a four-column grid. The
 * constructor sets the initial values and hooks the change events afterwards, so the first load
 * comes from the Shown event. The combo, date picker, checkbox, button and Shown all call Buscar,
 * and a busy flag keeps those calls from overlapping. The sort choice is read from LocalSettings
 * and written back to it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Apuesta.Contracts;
using Apuesta.Taquilla.Domain;
using Apuesta.Taquilla.Infrastructure;

namespace Apuesta.Taquilla.UI
{
    /// <summary>Resultados de los sorteos por día. Los juegos en tripleta se excluyen del filtro.</summary>
    public partial class ResultadosForm : FormBase
    {
        /// <summary>
        /// True while Buscar awaits the API; a call made then returns at once and is not queued.
        /// </summary>
        private bool _cargando;

        public ResultadosForm(Catalogo cat)
        {
            InitializeComponent();

            dtpFecha.Value = ServerClock.Today;
            dtpFecha.MaxDate = ServerClock.Today.AddDays(1);

            // The first entry has a null Id, which Buscar passes on as no game filter; tripleta
            // games are left out and the rest follow their Posicion.
            var items = new List<OpcionJuego> { new OpcionJuego { Id = null, Nombre = "Todos" } };
            items.AddRange(cat.Sesion.Juegos.Where(j => !Catalogo.EsTripleta(j)).OrderBy(j => j.Posicion)
                .Select(j => new OpcionJuego { Id = j.Id, Nombre = j.Nombre }));
            cboJuego.Items.AddRange(items.Cast<object>().ToArray());
            cboJuego.SelectedIndex = 0;

            // These handlers are attached only after the initial date and index are set, so
            // building the form fires no search.
            cboJuego.SelectedIndexChanged += async (s, e) => await Buscar();
            dtpFecha.ValueChanged += async (s, e) => await Buscar();

            chkRecientes.Text = "Ordenar por hora: los más recientes primero";
            chkRecientes.AutoSize = true;
            // The checkbox goes below whichever of the date picker and the button reaches lower,
            // and the panel grows to fit it plus an 8-pixel margin.
            chkRecientes.Location = new Point(lblFecha.Left, Math.Max(dtpFecha.Bottom, btnBuscar.Bottom) + 6);
            pnlFiltros.Height = chkRecientes.Top + chkRecientes.PreferredSize.Height + 8;
            // The saved value is read before CheckedChanged is hooked, so restoring it neither
            // saves it again nor searches.
            chkRecientes.Checked = LocalSettings.Actual.ResultadosRecientesPrimero;
            chkRecientes.CheckedChanged += async (s, e) =>
            {
                LocalSettings.Actual.ResultadosRecientesPrimero = chkRecientes.Checked;
                await Buscar();
            };
            pnlFiltros.Controls.Add(chkRecientes);
        }

        private readonly CheckBox chkRecientes = new CheckBox();

        /// <summary>
        /// Parses Hora with the invariant culture, so "14:30" gives 14:30:00; blank or unparsable
        /// text gives TimeSpan.MinValue, so such rows sort last within their day.
        /// </summary>
        private static TimeSpan HoraDe(ResultadoDto x)
        {
            DateTime d;
            return !string.IsNullOrWhiteSpace(x.Hora)
                && DateTime.TryParse(x.Hora, CultureInfo.InvariantCulture, DateTimeStyles.NoCurrentDateDefault, out d)
                ? d.TimeOfDay
                : TimeSpan.MinValue;
        }

        private async void ResultadosForm_Shown(object sender, EventArgs e) { await Buscar(); }
        private async void btnBuscar_Click(object sender, EventArgs e) { await Buscar(); }

        private async Task Buscar()
        {
            if (_cargando)
            {
                return;
            }

            _cargando = true;
            btnBuscar.Enabled = false;
            Cursor = Cursors.WaitCursor;
            try
            {
                // The grid is cleared before the request, so a failed call leaves it empty rather
                // than showing the previous rows.
                grid.Rows.Clear();
                int? juego = (cboJuego.SelectedItem as OpcionJuego)?.Id;
                ApiResult<List<ResultadoDto>> r =
                    await ApiClient.Actual.ResultadosAsync(dtpFecha.Value.Date, juego);
                if (!r.Ok)
                {
                    Ui.ErrorApi(this, r, "No se pudieron cargar los resultados.");
                    return;
                }

                // Null data counts as no rows. Without the checkbox the server's order is kept;
                // with it, rows go by date, then by time, newest first, and ties by the shown
                // name.
                IEnumerable<ResultadoDto> filas = r.Data ?? new List<ResultadoDto>();
                if (chkRecientes.Checked)
                {
                    filas = filas.OrderByDescending(x => x.Fecha.Date)
                        .ThenByDescending(x => HoraDe(x))
                        .ThenBy(x => string.IsNullOrWhiteSpace(x.SorteoNombre) ? x.Juego : x.SorteoNombre);
                }

                foreach (ResultadoDto x in filas)
                {
                    grid.Rows.Add(
                        string.IsNullOrWhiteSpace(x.SorteoNombre) ? x.Juego : x.SorteoNombre,
                        Catalogo.HoraBonita(x.Hora),
                        x.Numero,
                        (x.Figura ?? string.Empty) + (string.IsNullOrWhiteSpace(x.Bono) ? string.Empty : " · con " + x.Bono));
                }

                // The placeholder text sits in the Juego column, with the other three cells empty.
                if (grid.Rows.Count == 0)
                {
                    grid.Rows.Add("Sin resultados para la fecha", string.Empty, string.Empty, string.Empty);
                }
            }
            finally
            {
                // This also runs after an error or the early return, so the button and cursor are
                // always restored.
                _cargando = false;
                btnBuscar.Enabled = true;
                Cursor = Cursors.Default;
            }
        }

        /// <summary>Opción del combo. ToString da el texto que muestra el combo.</summary>
        private sealed class OpcionJuego
        {
            public int? Id { get; set; }
            public string Nombre { get; set; }
            public override string ToString() { return Nombre; }
        }
    }
}
