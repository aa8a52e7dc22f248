/*
 * Translates the button captions of standard message boxes. It installs a per-thread
 * WH_CALLWNDPROCRET hook, which sees each window message on that thread after it has been
 * processed. When a dialog of class #32770 finishes WM_INITDIALOG, HookCallback lists its children
 * through EnumCallback. If they are only buttons and static controls, each button is renamed by
 * its control ID. Registrar and Quitar must run on the thread that shows the boxes, because the
 * hook handle is thread-static.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace Apuesta.Taquilla.Infrastructure
{
    /// <summary>
    /// Pone en español los botones de los MessageBox estándar de Windows Forms.
    /// Por defecto MessageBox.Show usa el idioma de Windows y aparecen en inglés
    /// (OK, Cancel, Yes, No...). El truco es el de siempre: un hook WH_CALLWNDPROCRET
    /// intercepta el diálogo justo cuando se ha inicializado (WM_INITDIALOG), recorre
    /// sus botones y cambia el texto por el nombre estándar en español.
    /// </summary>
    public static class MessageBoxEspanol
    {
        private const int WH_CALLWNDPROCRET = 12;
        private const uint WM_INITDIALOG = 0x0110;

        /// <summary>
        /// Field order follows the Win32 CWPRETSTRUCT so that PtrToStructure can read the lParam
        /// the hook receives.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct CWPRETSTRUCT
        {
            public IntPtr lResult;
            public IntPtr lParam;
            public IntPtr wParam;
            public uint message;
            public IntPtr hwnd;
        }

        private delegate IntPtr HookProc(int nCode, IntPtr wParam, IntPtr lParam);
        private delegate bool EnumChildProc(IntPtr hWnd, IntPtr lParam);

        [DllImport("user32.dll")]
        private static extern IntPtr SetWindowsHookEx(int idHook, HookProc lpfn, IntPtr hInstance, int threadId);

        [DllImport("user32.dll")]
        private static extern int UnhookWindowsHookEx(IntPtr idHook);

        [DllImport("user32.dll")]
        private static extern IntPtr CallNextHookEx(IntPtr idHook, int nCode, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        private static extern bool EnumChildWindows(IntPtr hWndParent, EnumChildProc lpEnumFunc, IntPtr lParam);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern int GetClassName(IntPtr hWnd, StringBuilder lpClassName, int nMaxCount);

        [DllImport("user32.dll")]
        private static extern int GetDlgCtrlID(IntPtr hwndCtl);

        [DllImport("user32.dll")]
        private static extern IntPtr GetDlgItem(IntPtr hDlg, int nIDDlgItem);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern bool SetWindowText(IntPtr hWnd, string lpString);

        [DllImport("kernel32.dll")]
        private static extern int GetCurrentThreadId();

        // El hook es por hilo: cada hilo de interfaz guarda el suyo y su propio estado de recorrido.
        [ThreadStatic]
        private static IntPtr _hHook;

        /// <summary>
        /// Not null only while one WM_INITDIALOG is being handled; EnumCallback adds each button it
        /// finds.
        /// </summary>
        [ThreadStatic]
        private static List<IntPtr> _hijos;

        /// <summary>
        /// Set to true before enumerating and cleared by any child that is neither a Button nor a
        /// Static control.
        /// </summary>
        [ThreadStatic]
        private static bool _esMessageBox;

        // Delegados estáticos para que el GC no los recoja mientras el hook siga activo.
        private static readonly HookProc Hook = HookCallback;
        private static readonly EnumChildProc Enum = EnumCallback;

        /// <summary>Nombres estándar de Windows en español para cada botón.</summary>
        public static string Aceptar = "Aceptar";
        /// <summary>
        /// These are read each time a dialog initializes, so assigning other text changes the
        /// captions of later boxes.
        /// </summary>
        public static string Cancelar = "Cancelar";
        public static string Abortar = "Abortar";
        public static string Reintentar = "Reintentar";
        public static string Ignorar = "Ignorar";
        public static string Si = "Sí";
        public static string No = "No";

        /// <summary>Instala el hook del hilo actual: llamar una vez al arrancar (hilo UI).</summary>
        public static void Registrar()
        {
            // A second call on the same thread does nothing.
            if (_hHook != IntPtr.Zero) return;
            // A zero module handle with the current thread id limits the hook to this thread's
            // windows.
            _hHook = SetWindowsHookEx(WH_CALLWNDPROCRET, Hook, IntPtr.Zero, GetCurrentThreadId());
        }

        /// <summary>Retira el hook (al cerrar la aplicación).</summary>
        public static void Quitar()
        {
            if (_hHook == IntPtr.Zero) return;
            UnhookWindowsHookEx(_hHook);
            _hHook = IntPtr.Zero;
        }

        private static string Clase(IntPtr hWnd)
        {
            // Class names are read into a buffer of 16 characters, which is enough for the short
            // names compared here.
            var sb = new StringBuilder(16);
            GetClassName(hWnd, sb, sb.Capacity);
            return sb.ToString();
        }

        private static IntPtr HookCallback(int nCode, IntPtr wParam, IntPtr lParam)
        {
            // The handle is copied first so CallNextHookEx gets the value this call started with.
            var hook = _hHook;
            if (nCode >= 0)
            {
                var msg = (CWPRETSTRUCT)Marshal.PtrToStructure(lParam, typeof(CWPRETSTRUCT));
                if (msg.message == WM_INITDIALOG && Clase(msg.hwnd) == "#32770")
                {
                    // Recoge los botones de este diálogo y solo actúa si todos son de los conocidos
                    // del MessageBox (así no se toca ningún diálogo propio).
                    _hijos = new List<IntPtr>();
                    _esMessageBox = true;
                    EnumChildWindows(msg.hwnd, Enum, IntPtr.Zero);
                    if (_esMessageBox)
                    {
                        int n = 0;
                        foreach (var ctl in _hijos)
                        {
                            n++;
                            // IDs 1 to 7 are the standard Win32 IDOK, IDCANCEL, IDABORT, IDRETRY,
                            // IDIGNORE, IDYES and IDNO.
                            switch (GetDlgCtrlID(ctl))
                            {
                                case 1: SetWindowText(ctl, Aceptar); break;
                                // ID 2 is normally Cancelar, but a box whose only button has ID 2
                                // shows Aceptar: with one child, n is 1 and Count is 1.
                                case 2: SetWindowText(ctl, n == 1 && _hijos.Count == 1 ? Aceptar : Cancelar); break;
                                case 3: SetWindowText(ctl, Abortar); break;
                                case 4: SetWindowText(ctl, Reintentar); break;
                                case 5: SetWindowText(ctl, Ignorar); break;
                                case 6: SetWindowText(ctl, Si); break;
                                case 7: SetWindowText(ctl, No); break;
                            }
                        }
                    }
                    // Cleared so the list does not outlive this dialog.
                    _hijos = null;
                }
            }
            // Always passes the message on to the next hook, whether or not the dialog was
            // changed.
            return CallNextHookEx(hook, nCode, wParam, lParam);
        }

        private static bool EnumCallback(IntPtr hWnd, IntPtr lParam)
        {
            var cls = Clase(hWnd);
            if (cls == "Button") _hijos.Add(hWnd);
            else if (cls != "Static") _esMessageBox = false; // un diálogo con campos no es un mensaje
            // Returning true keeps the enumeration going over every child.
            return true;
        }
    }
}
