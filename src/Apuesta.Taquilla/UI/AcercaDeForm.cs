/*
 * The "Acerca de" window: the large logo when the image exists, the product name with the visible
 * version, the data of the logged-in taquilla (name, group, user, comercializadora when set), the
 * design the taquilla allows, and the web site as a link when one is configured. It has a single
 * close button.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Apuesta.Contracts;
using Apuesta.Taquilla.Domain;
using Apuesta.Taquilla.Infrastructure;

namespace Apuesta.Taquilla.UI
{
    public class AcercaDeForm : FormBase
    {
        private const int Ancho = 460;
        /// <summary>Next free top position while the rows are laid out.</summary>
        private int _y = 12;

        public AcercaDeForm(Catalogo cat)
        {
            Text = "Acerca de";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            Font = Ui.Fuente;

            // Missing images stay missing: without the logo the text simply starts at the top.
            Image logo = ImageStore.Get(ImageStore.LogoGrande);
            if (logo != null)
            {
                Controls.Add(new PictureBox
                {
                    Image = logo, SizeMode = PictureBoxSizeMode.Zoom,
                    Location = new Point(16, _y), Size = new Size(Ancho - 32, 90)
                });
                _y += 98;
            }
            Controls.Add(new Label
            {
                Text = Ui.Titulo + " " + ApiClient.Actual.VersionVisible, Font = Ui.FuenteMuyGrande,
                Location = new Point(16, _y), Size = new Size(Ancho - 32, 40), TextAlign = ContentAlignment.MiddleCenter
            });
            _y += 52;

            TaquillaDto taq = cat?.Taquilla;
            if (taq != null)
            {
                Fila("Taquilla:", taq.Nombre);
                Fila("Grupo:", taq.Grupo);
                Fila("Usuario:", taq.Usuario);
                if (!string.IsNullOrWhiteSpace(taq.Comercializadora)) Fila("Comercializadora:", taq.Comercializadora);
                Fila("Diseño permitido:", DisenoCliente.Nombre(taq.Diseno ?? DisenoCliente.Ambos));
            }

            string sitio = AppConfig.SitioWeb;
            if (!string.IsNullOrEmpty(sitio))
            {
                LinkLabel link = new LinkLabel { Text = sitio, Size = new Size(Ancho - 172, 22), TextAlign = ContentAlignment.MiddleLeft };
                link.LinkClicked += delegate
                {
                    try { Process.Start(sitio); }
                    catch (Exception) { Ui.Aviso(this, "No se pudo abrir el sitio web:\n" + sitio); }
                };
                Fila("Sitio web:", link);
            }

            Button btnCerrar = new Button
            {
                Text = "Cerrar", DialogResult = DialogResult.OK, Font = new Font("Arial", 10f, FontStyle.Bold),
                UseVisualStyleBackColor = true, Location = new Point((Ancho - 110) / 2, _y + 10), Size = new Size(110, 32)
            };
            Controls.Add(btnCerrar);
            AcceptButton = btnCerrar;
            // Focus starts on the button, so Enter closes the window instead of opening the link.
            ActiveControl = btnCerrar;
            ClientSize = new Size(Ancho, _y + 56);
        }

        /// <summary>Adds a caption and its value on one row; a blank value shows "-".</summary>
        private void Fila(string titulo, string valor)
        {
            Fila(titulo, new Label
            {
                Text = string.IsNullOrWhiteSpace(valor) ? "-" : valor, Size = new Size(Ancho - 172, 22),
                TextAlign = ContentAlignment.MiddleLeft, AutoEllipsis = true
            });
        }

        private void Fila(string titulo, Control valor)
        {
            Controls.Add(new Label
            {
                Text = titulo, Font = Ui.FuenteNegrita, Location = new Point(16, _y), Size = new Size(140, 22),
                TextAlign = ContentAlignment.MiddleLeft
            });
            valor.Location = new Point(156, _y);
            Controls.Add(valor);
            _y += 24;
        }
    }
}
