/*
 * The login screen: grupo, usuario and clave, filled from the saved settings. Entrar calls
 * ApiClient.LoginAsync; on success it saves what the seller asked to remember and returns the
 * session, on failure it shows the server's message. Salir or closing returns null.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Apuesta.Contracts;
using Apuesta.Taquilla.Infrastructure;

namespace Apuesta.Taquilla.UI
{
    public class LoginForm : Form
    {
        private readonly TextBox txtGrupo = new TextBox();
        private readonly TextBox txtUsuario = new TextBox();
        private readonly TextBox txtClave = new TextBox { UseSystemPasswordChar = true };
        private readonly CheckBox chkRecordar = new CheckBox { Text = "Recordar", AutoSize = true };
        private readonly Button btnEntrar = new Button { Text = "Entrar", Size = new Size(110, 34) };
        private readonly Button btnSalir = new Button { Text = "Salir", Size = new Size(110, 34), DialogResult = DialogResult.Cancel };

        public SesionDto Sesion { get; private set; }

        public LoginForm()
        {
            Text = Ui.Titulo + " - Iniciar sesión";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(360, 250);
            Font = Ui.Fuente;
            Icon icono = ImageStore.IconoAplicacion();
            if (icono != null) Icon = icono;

            int y = 20;
            // Each pass places an icon, a label and a text box in one row, with rows 44 px apart:
            // starting at 20, the rows sit at 20, 64 and 108, and y ends at 152, which places the
            // checkbox at 152 and both buttons at 192.
            foreach (var (texto, txt, imagen) in new[] { ("Grupo", txtGrupo, (string)null), ("Usuario", txtUsuario, ImageStore.Usuario), ("Clave", txtClave, ImageStore.Clave) })
            {
                Controls.Add(new PictureBox { Image = ImageStore.Get(imagen), SizeMode = PictureBoxSizeMode.Zoom, Bounds = new Rectangle(20, y, 28, 28) });
                Controls.Add(new Label { Text = texto, AutoSize = true, Location = new Point(56, y + 5) });
                txt.Bounds = new Rectangle(130, y + 2, 200, 26);
                Controls.Add(txt);
                y += 44;
            }
            Ui.SoloDigitos(txtGrupo);
            chkRecordar.Location = new Point(130, y);
            btnEntrar.Location = new Point(100, y + 40);
            btnSalir.Location = new Point(220, y + 40);
            // The dialog stays open while EntrarAsync runs and closes only when it sets
            // DialogResult to OK.
            btnEntrar.Click += async (s, e) => await EntrarAsync();
            Controls.AddRange(new Control[] { chkRecordar, btnEntrar, btnSalir });
            AcceptButton = btnEntrar;
            // With AcceptButton and CancelButton set, Enter triggers Entrar and Escape triggers
            // Salir.
            CancelButton = btnSalir;

            var cfg = LocalSettings.Actual;
            // When no group is saved, Grupo is null and the box starts empty.
            txtGrupo.Text = cfg.Grupo?.ToString();
            txtUsuario.Text = cfg.Usuario;
            chkRecordar.Checked = cfg.RecordarCredenciales;
            // The saved password is loaded only when remembering was on at the last successful
            // login.
            if (cfg.RecordarCredenciales) txtClave.Text = cfg.Password;
        }

        /// <summary>Muestra el login; devuelve la sesión iniciada o null si el usuario sale.</summary>
        public static SesionDto Pedir()
        {
            // The form is disposed only after Sesion has been read.
            using (var f = new LoginForm())
                return f.ShowDialog() == DialogResult.OK ? f.Sesion : null;
        }

        protected override void OnLoad(EventArgs e)
        {
            if (LocalSettings.Actual.LoginModerno) VentanaModerna.Aplicar(this);
            base.OnLoad(e);
            // El foco va al primer campo vacío.
            foreach (var t in new[] { txtGrupo, txtUsuario, txtClave })
                if (t.Text.Length == 0) { ActiveControl = t; break; }
        }

        private async System.Threading.Tasks.Task EntrarAsync()
        {
            // The fields are checked in order: grupo, usuario, then clave. The first blank one
            // gets the warning and the focus. Whitespace-only counts as blank, but the password is
            // sent untrimmed.
            foreach (var (txt, nombre) in new[] { (txtGrupo, "el grupo"), (txtUsuario, "el usuario"), (txtClave, "la clave") })
                if (txt.Text.Trim().Length == 0) { Ui.Aviso(this, "Ingrese " + nombre + "."); txt.Focus(); return; }
            // A non-numeric group such as "12a" fails here, before any call to the server.
            if (!int.TryParse(txtGrupo.Text.Trim(), out int grupo)) { Ui.Aviso(this, "El grupo debe ser un número."); txtGrupo.Focus(); return; }

            ApiResult<LoginResponse> r = null;
            // r is assigned inside the callback and read only after Ocupado has finished awaiting
            // it.
            await Ui.Ocupado(this, async () => r = await ApiClient.Actual.LoginAsync(grupo, txtUsuario.Text.Trim(), txtClave.Text));
            // On failure the saved settings stay untouched and focus returns to the password for
            // another try.
            if (!r.Ok) { Ui.ErrorApi(this, r, "No se pudo iniciar sesión."); txtClave.Focus(); return; }

            var cfg = LocalSettings.Actual;
            cfg.Grupo = grupo;
            cfg.Usuario = txtUsuario.Text.Trim();
            cfg.RecordarCredenciales = chkRecordar.Checked;
            // Unchecking Recordar also clears any password saved earlier.
            cfg.Password = chkRecordar.Checked ? txtClave.Text : null;
            Sesion = r.Data.Sesion;
            // Setting DialogResult closes the modal dialog, so ShowDialog in Pedir returns OK and
            // reads the session set just above.
            DialogResult = DialogResult.OK;
        }
    }
}
