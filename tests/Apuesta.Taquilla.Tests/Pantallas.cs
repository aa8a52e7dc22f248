using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Apuesta.Contracts;
using Apuesta.Taquilla.Infrastructure;
using Apuesta.Taquilla.UI;
using Xunit;

namespace Apuesta.Taquilla.Tests
{
    /// <summary>The harness the screen tests share; Bombear pumps messages until listo holds or ms pass and tells whether it holds.</summary>
    internal static class Pantallas
    {
        internal static bool Bombear(Func<bool> listo, int ms)
        {
            for (var hasta = DateTime.UtcNow.AddMilliseconds(ms); !listo() && DateTime.UtcNow < hasta; Thread.Sleep(5)) Application.DoEvents();
            return listo();
        }

        private const BindingFlags Privado = BindingFlags.Instance | BindingFlags.NonPublic;
        internal static IEnumerable<Control> Controles(Control c) => c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(Controles(x)));
        internal static T Campo<T>(object o, string nombre) => (T)o.GetType().GetField(nombre, Privado).GetValue(o);
        internal static object Llamar(object o, string metodo, params object[] args) => o.GetType().GetMethod(metodo, Privado).Invoke(o, args);

        /// <summary>Opens the main screen in one design, as Program.Main does after the login.</summary>
        internal static Pantalla Principal(ServidorFixture srv, bool moderno)
        {
            LocalSettings.Actual.DisenoModerno = moderno;
            var p = new Pantalla(new MainForm(srv.Catalogo()));
            p.Esperar(() => !moderno || Campo<Control>(p.Form, "grillaM").Visible);
            return p;
        }

        internal static void Tecla(Form f, Keys k) => Llamar(f, "ProcessCmdKey", new Message(), k);
    }

    /// <summary>
    /// Shows a screen of the program without blocking and pumps its messages on the test's thread,
    /// where the screen's awaits resume, as in the program. A timer answers the modal dialogs it
    /// opens: first with the answers queued in Respuestas, in order; then message boxes with Yes,
    /// the serial dialog with Serial, the ticket chooser with the ticket of Dia, others with their
    /// AcceptButton. Avisos keeps the captions of the message boxes and of the queue's dialogs,
    /// Fallos the exceptions that the screen's handlers let out.
    /// </summary>
    internal sealed class Pantalla : IDisposable
    {
        private readonly SynchronizationContext _contexto = SynchronizationContext.Current;
        private readonly System.Windows.Forms.Timer _timer = new System.Windows.Forms.Timer { Interval = 50 };
        private readonly HashSet<Form> _vistos = new HashSet<Form>();
        public readonly Form Form;
        public readonly List<string> Avisos = new List<string>();
        public readonly List<Exception> Fallos = new List<Exception>();
        public readonly Queue<Action<Form>> Respuestas;
        public string Serial;
        public DateTime Dia;
        public int Elegibles;

        public static readonly Action<Form> Si = d => d.DialogResult = DialogResult.Yes;
        public static readonly Action<Form> No = d => d.DialogResult = DialogResult.No;
        public static readonly Action<Form> Ok = d => d.DialogResult = DialogResult.OK;
        public static readonly Action<Form> Cancelar = d => d.DialogResult = DialogResult.Cancel;

        public Pantalla(Form form, params Action<Form>[] respuestas)
        {
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            Form = form;
            Respuestas = new Queue<Action<Form>>(respuestas);
            _timer.Tick += delegate
            {
                foreach (Form d in Application.OpenForms.Cast<Form>().ToList())
                    if (d != form && d.Modal && d.Visible && _vistos.Add(d)) Responder(d);
            };
            _timer.Start();
            form?.Show();
        }

        /// <summary>
        /// Makes the handler started next keep in Fallos what it throws after an await, which Mono
        /// would drop. Mono puts its own context back whenever a control is made, so call it just
        /// before the click.
        /// </summary>
        public void Vigilar() => SynchronizationContext.SetSynchronizationContext(new Contexto { Fallos = Fallos });

        private sealed class Contexto : SynchronizationContext
        {
            private readonly WindowsFormsSynchronizationContext _ui = new WindowsFormsSynchronizationContext();
            public List<Exception> Fallos;
            public override void Post(SendOrPostCallback d, object state) => _ui.Post(s => { try { d(s); } catch (Exception e) { Fallos.Add(e); } }, state);
        }

        private void Responder(Form d)
        {
            bool aviso = d.GetType().Name == "MessageBoxForm";
            if (aviso || Respuestas.Count > 0) Avisos.Add(d.Text);
            if (Respuestas.Count > 0) Respuestas.Dequeue()(d);
            else if (d is SerialDialog)
            {
                d.Controls.Find("txtSerial", true)[0].Text = Serial;
                ((Button)d.Controls.Find("btnAceptar", true)[0]).PerformClick();
            }
            else if (d is ElegirTicketDialog)
            {
                var lista = Pantallas.Controles(d).OfType<ListView>().Single();
                Elegibles = lista.Items.Count;
                foreach (ListViewItem i in lista.Items) i.Selected = ((TicketDto)i.Tag).Fecha.Date == Dia.Date;
                d.AcceptButton.PerformClick();
            }
            else if (aviso) d.DialogResult = DialogResult.Yes;
            else if (d.AcceptButton != null) d.AcceptButton.PerformClick();
            else d.Close();
        }

        public T Ver<T>(string nombre) where T : Control => (T)Form.Controls.Find(nombre, true)[0];

        public void Escribir(string nombre, string texto) => Ver<Control>(nombre).Text = texto;

        public void Clic(string nombre, Func<bool> hasta)
        {
            Ver<Button>(nombre).PerformClick();
            Esperar(hasta);
        }

        public void Esperar(Func<bool> listo) => Assert.True(Pantallas.Bombear(listo, 30000), "La pantalla no llegó al estado esperado. Avisos: " + string.Join(" | ", Avisos));

        /// <summary>Queues answers for the next dialogs and returns at once.</summary>
        public void Contestar(params Action<Form>[] pasos) { foreach (var a in pasos) Respuestas.Enqueue(a); }

        /// <summary>Waits until the queued answers are all given.</summary>
        public void Respondido() => Esperar(() => Respuestas.Count == 0);

        public string Detalle => Ver<Label>("lblEstado").Text;

        public void Dispose()
        {
            _timer.Dispose();
            Form?.Dispose();
            SynchronizationContext.SetSynchronizationContext(_contexto);
        }
    }
}
