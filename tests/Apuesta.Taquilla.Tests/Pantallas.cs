using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace Apuesta.Taquilla.Tests
{
    /// <summary>The harness the screen tests share; Bombear pumps messages until listo holds or ms pass and tells whether it holds.</summary>
    internal static class Pantallas
    {
        internal static bool Bombear(Func<bool> listo, int ms)
        {
            for (var hasta = DateTime.UtcNow.AddMilliseconds(ms); !listo() && DateTime.UtcNow < hasta; System.Threading.Thread.Sleep(5)) Application.DoEvents();
            return listo();
        }

        private const BindingFlags Privado = BindingFlags.Instance | BindingFlags.NonPublic;
        internal static IEnumerable<Control> Controles(Control c) => c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(Controles(x)));
        internal static T Campo<T>(object o, string nombre) => (T)o.GetType().GetField(nombre, Privado).GetValue(o);
        internal static object Llamar(object o, string metodo, params object[] args) => o.GetType().GetMethod(metodo, Privado).Invoke(o, args);
    }
}
