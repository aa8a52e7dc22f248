namespace Apuesta.Taquilla.UI
{
	public partial class MainForm : System.Windows.Forms.Form
	{
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.menu = new System.Windows.Forms.MenuStrip();
			this.mnuReportes = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuVentas = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuTickets = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuResultados = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuAcciones = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuPagar = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuAnular = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuRepetir = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuReimprimir = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuOpciones = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuImpresora = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.mnuAtajos = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuAcercaDe = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuTripleta = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuCerrarSesion = new System.Windows.Forms.ToolStripMenuItem();
			this.pnlInferior = new System.Windows.Forms.Panel();
			this.lblCintillo = new CintilloLabel();
			this.lblFecha = new System.Windows.Forms.Label();
			this.lblHora = new System.Windows.Forms.Label();
			this.tlpPrincipal = new System.Windows.Forms.TableLayoutPanel();
			this.pnlSorteos = new System.Windows.Forms.Panel();
			this.lstSorteos = new System.Windows.Forms.CheckedListBox();
			this.lblSorteos = new System.Windows.Forms.Label();
			this.tabDivisas = new System.Windows.Forms.TabControl();
			this.tlpCentro = new System.Windows.Forms.TableLayoutPanel();
			this.lblSeleccionados = new System.Windows.Forms.Label();
			this.lstSeleccionados = new System.Windows.Forms.CheckedListBox();
			this.pnlFigura = new System.Windows.Forms.Panel();
			this.lblCupo = new System.Windows.Forms.Label();
			this.lblNombreFigura = new System.Windows.Forms.Label();
			this.lblNumeroFigura = new System.Windows.Forms.Label();
			this.picFigura = new System.Windows.Forms.PictureBox();
			this.pnlEntrada = new System.Windows.Forms.Panel();
			this.btnAgregar = new System.Windows.Forms.Button();
			this.txtMonto = new System.Windows.Forms.TextBox();
			this.txtNumero = new System.Windows.Forms.TextBox();
			this.lblMonto = new System.Windows.Forms.Label();
			this.lblNumero = new System.Windows.Forms.Label();
			this.pnlDerecho = new System.Windows.Forms.Panel();
			this.lvJugadas = new System.Windows.Forms.ListView();
			this.colNumero = new System.Windows.Forms.ColumnHeader();
			this.colSorteo = new System.Windows.Forms.ColumnHeader();
			this.colMonto = new System.Windows.Forms.ColumnHeader();
			this.pnlResumen = new System.Windows.Forms.Panel();
			this.lblJugadas = new System.Windows.Forms.Label();
			this.lblJugadasTitulo = new System.Windows.Forms.Label();
			this.lblTotal = new System.Windows.Forms.Label();
			this.lblTotalTitulo = new System.Windows.Forms.Label();
			this.lblTicket = new System.Windows.Forms.Label();
			this.lblTicketTitulo = new System.Windows.Forms.Label();
			this.pnlImprimiendo = new System.Windows.Forms.Panel();
			this.picImprimiendo = new System.Windows.Forms.PictureBox();
			this.lblImprimiendo = new System.Windows.Forms.Label();
			this.tmrReloj = new System.Windows.Forms.Timer(this.components);
			this.tmrSorteos = new System.Windows.Forms.Timer(this.components);
			this.tmrCintillo = new System.Windows.Forms.Timer(this.components);
			this.tmrSesion = new System.Windows.Forms.Timer(this.components);
			this.menu.SuspendLayout();
			this.pnlInferior.SuspendLayout();
			this.tlpPrincipal.SuspendLayout();
			this.pnlSorteos.SuspendLayout();
			this.tlpCentro.SuspendLayout();
			this.pnlFigura.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.picFigura)).BeginInit();
			this.pnlEntrada.SuspendLayout();
			this.pnlDerecho.SuspendLayout();
			this.pnlResumen.SuspendLayout();
			this.pnlImprimiendo.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.picImprimiendo)).BeginInit();
			this.SuspendLayout();
			//
			// menu
			//
			this.menu.Font = new System.Drawing.Font("Century Gothic", 9.75F);
			this.menu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.mnuReportes,
				this.mnuAcciones,
				this.mnuOpciones,
				this.mnuTripleta,
				this.mnuCerrarSesion});
			this.menu.Location = new System.Drawing.Point(0, 0);
			this.menu.Name = "menu";
			this.menu.Size = new System.Drawing.Size(1084, 25);
			this.menu.TabIndex = 0;
			//
			// mnuReportes
			//
			this.mnuReportes.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.mnuVentas,
				this.mnuTickets,
				this.mnuResultados});
			this.mnuReportes.Name = "mnuReportes";
			this.mnuReportes.Size = new System.Drawing.Size(76, 21);
			this.mnuReportes.Text = "Reportes";
			//
			// mnuVentas
			//
			this.mnuVentas.Name = "mnuVentas";
			this.mnuVentas.Size = new System.Drawing.Size(145, 22);
			this.mnuVentas.Text = "Ventas";
			this.mnuVentas.Click += new System.EventHandler(this.mnuVentas_Click);
			//
			// mnuTickets
			//
			this.mnuTickets.Name = "mnuTickets";
			this.mnuTickets.Size = new System.Drawing.Size(145, 22);
			this.mnuTickets.Text = "Tickets";
			this.mnuTickets.Click += new System.EventHandler(this.mnuTickets_Click);
			//
			// mnuResultados
			//
			this.mnuResultados.Name = "mnuResultados";
			this.mnuResultados.Size = new System.Drawing.Size(145, 22);
			this.mnuResultados.Text = "Resultados";
			this.mnuResultados.Click += new System.EventHandler(this.mnuResultados_Click);
			//
			// mnuAcciones
			//
			this.mnuAcciones.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.mnuPagar,
				this.mnuAnular,
				this.mnuRepetir,
				this.mnuReimprimir});
			this.mnuAcciones.Name = "mnuAcciones";
			this.mnuAcciones.Size = new System.Drawing.Size(78, 21);
			this.mnuAcciones.Text = "Acciones";
			//
			// mnuPagar
			//
			this.mnuPagar.Name = "mnuPagar";
			this.mnuPagar.Size = new System.Drawing.Size(229, 22);
			this.mnuPagar.Text = "Pagar ticket";
			this.mnuPagar.Click += new System.EventHandler(this.mnuPagar_Click);
			//
			// mnuAnular
			//
			this.mnuAnular.Name = "mnuAnular";
			this.mnuAnular.Size = new System.Drawing.Size(229, 22);
			this.mnuAnular.Text = "Anular ticket";
			this.mnuAnular.Click += new System.EventHandler(this.mnuAnular_Click);
			//
			// mnuRepetir
			//
			this.mnuRepetir.Name = "mnuRepetir";
			this.mnuRepetir.Size = new System.Drawing.Size(229, 22);
			this.mnuRepetir.Text = "Repetir ticket...";
			this.mnuRepetir.Click += new System.EventHandler(this.mnuRepetir_Click);
			//
			// mnuReimprimir
			//
			this.mnuReimprimir.Enabled = false;
			this.mnuReimprimir.Name = "mnuReimprimir";
			this.mnuReimprimir.Size = new System.Drawing.Size(229, 22);
			this.mnuReimprimir.Text = "Reimprimir último ticket";
			this.mnuReimprimir.Click += new System.EventHandler(this.mnuReimprimir_Click);
			//
			// mnuOpciones
			//
			this.mnuOpciones.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.mnuImpresora,
				this.toolStripSeparator2,
				this.mnuAtajos,
				this.mnuAcercaDe});
			this.mnuOpciones.Name = "mnuOpciones";
			this.mnuOpciones.Size = new System.Drawing.Size(81, 21);
			this.mnuOpciones.Text = "Opciones";
			//
			// mnuImpresora
			//
			this.mnuImpresora.Name = "mnuImpresora";
			this.mnuImpresora.Size = new System.Drawing.Size(166, 22);
			this.mnuImpresora.Text = "Impresora";
			this.mnuImpresora.Click += new System.EventHandler(this.mnuImpresora_Click);
			//
			// toolStripSeparator2
			//
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			this.toolStripSeparator2.Size = new System.Drawing.Size(163, 6);
			//
			// mnuAtajos
			//
			this.mnuAtajos.Name = "mnuAtajos";
			this.mnuAtajos.Size = new System.Drawing.Size(166, 22);
			this.mnuAtajos.Text = "Teclas rápidas";
			this.mnuAtajos.Click += new System.EventHandler(this.mnuAtajos_Click);
			//
			// mnuAcercaDe
			//
			this.mnuAcercaDe.Name = "mnuAcercaDe";
			this.mnuAcercaDe.Size = new System.Drawing.Size(166, 22);
			this.mnuAcercaDe.Text = "Acerca de";
			this.mnuAcercaDe.Click += new System.EventHandler(this.mnuAcercaDe_Click);
			//
			// mnuTripleta
			//
			this.mnuTripleta.Font = new System.Drawing.Font("Century Gothic", 9.75F, System.Drawing.FontStyle.Bold);
			this.mnuTripleta.Name = "mnuTripleta";
			this.mnuTripleta.Size = new System.Drawing.Size(73, 21);
			this.mnuTripleta.Text = "TRIPLETA";
			this.mnuTripleta.Click += new System.EventHandler(this.mnuTripleta_Click);
			//
			// mnuCerrarSesion
			//
			this.mnuCerrarSesion.Name = "mnuCerrarSesion";
			this.mnuCerrarSesion.Size = new System.Drawing.Size(102, 21);
			this.mnuCerrarSesion.Text = "Cerrar sesión";
			this.mnuCerrarSesion.Click += new System.EventHandler(this.mnuCerrarSesion_Click);
			//
			// pnlInferior
			//
			this.pnlInferior.BackColor = System.Drawing.Color.DodgerBlue;
			this.pnlInferior.Controls.Add(this.lblCintillo);
			this.pnlInferior.Controls.Add(this.lblFecha);
			this.pnlInferior.Controls.Add(this.lblHora);
			this.pnlInferior.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.pnlInferior.Location = new System.Drawing.Point(0, 581);
			this.pnlInferior.Name = "pnlInferior";
			this.pnlInferior.Size = new System.Drawing.Size(1084, 30);
			this.pnlInferior.TabIndex = 2;
			this.pnlInferior.Resize += new System.EventHandler(this.pnlInferior_Resize);
			//
			// lblCintillo
			//
			this.lblCintillo.AutoSize = true;
			this.lblCintillo.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
			this.lblCintillo.ForeColor = System.Drawing.Color.White;
			this.lblCintillo.Location = new System.Drawing.Point(0, 5);
			this.lblCintillo.Name = "lblCintillo";
			this.lblCintillo.Size = new System.Drawing.Size(0, 19);
			this.lblCintillo.TabIndex = 0;
			this.lblCintillo.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.lblCintillo.UseMnemonic = false;
			//
			// lblFecha
			//
			this.lblFecha.BackColor = System.Drawing.Color.Black;
			this.lblFecha.Dock = System.Windows.Forms.DockStyle.Right;
			this.lblFecha.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold);
			this.lblFecha.ForeColor = System.Drawing.Color.White;
			this.lblFecha.Location = new System.Drawing.Point(834, 0);
			this.lblFecha.Name = "lblFecha";
			this.lblFecha.Size = new System.Drawing.Size(150, 30);
			this.lblFecha.TabIndex = 1;
			this.lblFecha.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			//
			// lblHora
			//
			this.lblHora.BackColor = System.Drawing.Color.Black;
			this.lblHora.Dock = System.Windows.Forms.DockStyle.Right;
			this.lblHora.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold);
			this.lblHora.ForeColor = System.Drawing.Color.White;
			this.lblHora.Location = new System.Drawing.Point(984, 0);
			this.lblHora.Name = "lblHora";
			this.lblHora.Size = new System.Drawing.Size(100, 30);
			this.lblHora.TabIndex = 2;
			this.lblHora.Text = "00:00:00 AM";
			this.lblHora.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			//
			// tlpPrincipal
			//
			this.tlpPrincipal.ColumnCount = 3;
			this.tlpPrincipal.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 260F));
			this.tlpPrincipal.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 250F));
			this.tlpPrincipal.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tlpPrincipal.Controls.Add(this.pnlSorteos, 0, 0);
			this.tlpPrincipal.Controls.Add(this.tlpCentro, 1, 0);
			this.tlpPrincipal.Controls.Add(this.pnlDerecho, 2, 0);
			this.tlpPrincipal.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tlpPrincipal.Location = new System.Drawing.Point(0, 25);
			this.tlpPrincipal.Name = "tlpPrincipal";
			this.tlpPrincipal.RowCount = 1;
			this.tlpPrincipal.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tlpPrincipal.Size = new System.Drawing.Size(1084, 556);
			this.tlpPrincipal.TabIndex = 1;
			//
			// pnlSorteos
			//
			this.pnlSorteos.Controls.Add(this.lstSorteos);
			this.pnlSorteos.Controls.Add(this.lblSorteos);
			this.pnlSorteos.Controls.Add(this.tabDivisas);
			this.pnlSorteos.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlSorteos.Location = new System.Drawing.Point(3, 3);
			this.pnlSorteos.Margin = new System.Windows.Forms.Padding(3, 3, 0, 3);
			this.pnlSorteos.Name = "pnlSorteos";
			this.pnlSorteos.Size = new System.Drawing.Size(257, 550);
			this.pnlSorteos.TabIndex = 0;
			//
			// lstSorteos
			//
			this.lstSorteos.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.lstSorteos.CheckOnClick = true;
			this.lstSorteos.Cursor = System.Windows.Forms.Cursors.Hand;
			this.lstSorteos.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lstSorteos.Font = new System.Drawing.Font("Century Gothic", 11.25F);
			this.lstSorteos.FormattingEnabled = true;
			this.lstSorteos.IntegralHeight = false;
			this.lstSorteos.Location = new System.Drawing.Point(0, 60);
			this.lstSorteos.Name = "lstSorteos";
			this.lstSorteos.Size = new System.Drawing.Size(257, 490);
			this.lstSorteos.TabIndex = 2;
			this.lstSorteos.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.lstSorteos_ItemCheck);
			//
			// lblSorteos
			//
			this.lblSorteos.BackColor = System.Drawing.Color.Red;
			this.lblSorteos.Dock = System.Windows.Forms.DockStyle.Top;
			this.lblSorteos.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Bold);
			this.lblSorteos.ForeColor = System.Drawing.Color.White;
			this.lblSorteos.Location = new System.Drawing.Point(0, 34);
			this.lblSorteos.Name = "lblSorteos";
			this.lblSorteos.Padding = new System.Windows.Forms.Padding(4, 0, 0, 0);
			this.lblSorteos.Size = new System.Drawing.Size(257, 26);
			this.lblSorteos.TabIndex = 1;
			this.lblSorteos.Text = "Sorteos abiertos";
			this.lblSorteos.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			//
			// tabDivisas
			//
			this.tabDivisas.Dock = System.Windows.Forms.DockStyle.Top;
			this.tabDivisas.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Bold);
			this.tabDivisas.ItemSize = new System.Drawing.Size(60, 28);
			this.tabDivisas.Location = new System.Drawing.Point(0, 0);
			this.tabDivisas.Name = "tabDivisas";
			this.tabDivisas.SelectedIndex = 0;
			this.tabDivisas.Size = new System.Drawing.Size(257, 34);
			this.tabDivisas.SizeMode = System.Windows.Forms.TabSizeMode.Fixed;
			this.tabDivisas.TabIndex = 0;
			//
			// tlpCentro
			//
			this.tlpCentro.ColumnCount = 1;
			this.tlpCentro.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tlpCentro.Controls.Add(this.lblSeleccionados, 0, 0);
			this.tlpCentro.Controls.Add(this.lstSeleccionados, 0, 1);
			this.tlpCentro.Controls.Add(this.pnlFigura, 0, 2);
			this.tlpCentro.Controls.Add(this.pnlEntrada, 0, 3);
			this.tlpCentro.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tlpCentro.Location = new System.Drawing.Point(263, 3);
			this.tlpCentro.Name = "tlpCentro";
			this.tlpCentro.RowCount = 5;
			this.tlpCentro.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 26F));
			this.tlpCentro.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tlpCentro.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 120F));
			this.tlpCentro.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 64F));
			this.tlpCentro.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 56F));
			this.tlpCentro.Size = new System.Drawing.Size(244, 550);
			this.tlpCentro.TabIndex = 1;
			//
			// lblSeleccionados
			//
			this.lblSeleccionados.BackColor = System.Drawing.Color.DimGray;
			this.lblSeleccionados.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lblSeleccionados.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Bold);
			this.lblSeleccionados.ForeColor = System.Drawing.Color.White;
			this.lblSeleccionados.Location = new System.Drawing.Point(0, 0);
			this.lblSeleccionados.Margin = new System.Windows.Forms.Padding(0);
			this.lblSeleccionados.Name = "lblSeleccionados";
			this.lblSeleccionados.Padding = new System.Windows.Forms.Padding(4, 0, 0, 0);
			this.lblSeleccionados.Size = new System.Drawing.Size(244, 26);
			this.lblSeleccionados.TabIndex = 0;
			this.lblSeleccionados.Text = "Seleccionados (0)";
			this.lblSeleccionados.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			//
			// lstSeleccionados
			//
			this.lstSeleccionados.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.lstSeleccionados.CheckOnClick = true;
			this.lstSeleccionados.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lstSeleccionados.Font = new System.Drawing.Font("Century Gothic", 9.75F);
			this.lstSeleccionados.FormattingEnabled = true;
			this.lstSeleccionados.IntegralHeight = false;
			this.lstSeleccionados.Location = new System.Drawing.Point(0, 26);
			this.lstSeleccionados.Margin = new System.Windows.Forms.Padding(0);
			this.lstSeleccionados.Name = "lstSeleccionados";
			this.lstSeleccionados.Size = new System.Drawing.Size(244, 284);
			this.lstSeleccionados.TabIndex = 1;
			this.lstSeleccionados.TabStop = false;
			this.lstSeleccionados.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.lstSeleccionados_ItemCheck);
			//
			// pnlFigura
			//
			this.pnlFigura.BackColor = System.Drawing.Color.White;
			this.pnlFigura.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pnlFigura.Controls.Add(this.lblCupo);
			this.pnlFigura.Controls.Add(this.lblNombreFigura);
			this.pnlFigura.Controls.Add(this.lblNumeroFigura);
			this.pnlFigura.Controls.Add(this.picFigura);
			this.pnlFigura.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlFigura.Location = new System.Drawing.Point(0, 313);
			this.pnlFigura.Margin = new System.Windows.Forms.Padding(0, 3, 0, 0);
			this.pnlFigura.Name = "pnlFigura";
			this.pnlFigura.Size = new System.Drawing.Size(244, 117);
			this.pnlFigura.TabIndex = 2;
			//
			// lblCupo
			//
			this.lblCupo.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold);
			this.lblCupo.ForeColor = System.Drawing.Color.DarkGreen;
			this.lblCupo.Location = new System.Drawing.Point(118, 96);
			this.lblCupo.Name = "lblCupo";
			this.lblCupo.Size = new System.Drawing.Size(128, 18);
			this.lblCupo.TabIndex = 3;
			this.lblCupo.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			//
			// lblNombreFigura
			//
			this.lblNombreFigura.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Bold);
			this.lblNombreFigura.Location = new System.Drawing.Point(118, 62);
			this.lblNombreFigura.Name = "lblNombreFigura";
			this.lblNombreFigura.Size = new System.Drawing.Size(128, 34);
			this.lblNombreFigura.TabIndex = 2;
			this.lblNombreFigura.Text = "Jugada";
			this.lblNombreFigura.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			//
			// lblNumeroFigura
			//
			this.lblNumeroFigura.Font = new System.Drawing.Font("Arial", 26F, System.Drawing.FontStyle.Bold);
			this.lblNumeroFigura.Location = new System.Drawing.Point(118, 10);
			this.lblNumeroFigura.Name = "lblNumeroFigura";
			this.lblNumeroFigura.Size = new System.Drawing.Size(128, 48);
			this.lblNumeroFigura.TabIndex = 1;
			this.lblNumeroFigura.Text = "- -";
			this.lblNumeroFigura.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			//
			// picFigura
			//
			this.picFigura.Dock = System.Windows.Forms.DockStyle.Left;
			this.picFigura.Location = new System.Drawing.Point(0, 0);
			this.picFigura.Name = "picFigura";
			this.picFigura.Size = new System.Drawing.Size(116, 115);
			this.picFigura.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
			this.picFigura.TabIndex = 0;
			this.picFigura.TabStop = false;
			//
			// pnlEntrada
			//
			this.pnlEntrada.BackColor = System.Drawing.Color.Red;
			this.pnlEntrada.Controls.Add(this.btnAgregar);
			this.pnlEntrada.Controls.Add(this.txtMonto);
			this.pnlEntrada.Controls.Add(this.txtNumero);
			this.pnlEntrada.Controls.Add(this.lblMonto);
			this.pnlEntrada.Controls.Add(this.lblNumero);
			this.pnlEntrada.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlEntrada.Location = new System.Drawing.Point(0, 433);
			this.pnlEntrada.Margin = new System.Windows.Forms.Padding(0, 3, 0, 0);
			this.pnlEntrada.Name = "pnlEntrada";
			this.pnlEntrada.Size = new System.Drawing.Size(244, 61);
			this.pnlEntrada.TabIndex = 3;
			//
			// btnAgregar
			//
			this.btnAgregar.Font = new System.Drawing.Font("Arial", 14F, System.Drawing.FontStyle.Bold);
			this.btnAgregar.Location = new System.Drawing.Point(204, 23);
			this.btnAgregar.Name = "btnAgregar";
			this.btnAgregar.Size = new System.Drawing.Size(38, 31);
			this.btnAgregar.TabIndex = 2;
			this.btnAgregar.TabStop = false;
			this.btnAgregar.Text = "+";
			this.btnAgregar.UseVisualStyleBackColor = true;
			this.btnAgregar.Click += new System.EventHandler(this.btnAgregar_Click);
			//
			// txtMonto
			//
			this.txtMonto.Font = new System.Drawing.Font("Arial", 14F, System.Drawing.FontStyle.Bold);
			this.txtMonto.Location = new System.Drawing.Point(96, 24);
			this.txtMonto.MaxLength = 12;
			this.txtMonto.Name = "txtMonto";
			this.txtMonto.Size = new System.Drawing.Size(102, 29);
			this.txtMonto.TabIndex = 1;
			this.txtMonto.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.txtMonto.Enter += new System.EventHandler(this.txtMonto_Enter);
			this.txtMonto.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtMonto_KeyDown);
			//
			// txtNumero
			//
			this.txtNumero.Font = new System.Drawing.Font("Arial", 14F, System.Drawing.FontStyle.Bold);
			this.txtNumero.Location = new System.Drawing.Point(8, 24);
			this.txtNumero.MaxLength = 2;
			this.txtNumero.Name = "txtNumero";
			this.txtNumero.Size = new System.Drawing.Size(52, 29);
			this.txtNumero.TabIndex = 0;
			this.txtNumero.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.txtNumero.TextChanged += new System.EventHandler(this.txtNumero_TextChanged);
			this.txtNumero.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtNumero_KeyDown);
			//
			// lblMonto
			//
			this.lblMonto.AutoSize = true;
			this.lblMonto.Font = new System.Drawing.Font("Century Gothic", 9.75F, System.Drawing.FontStyle.Bold);
			this.lblMonto.ForeColor = System.Drawing.Color.White;
			this.lblMonto.Location = new System.Drawing.Point(96, 3);
			this.lblMonto.Name = "lblMonto";
			this.lblMonto.Size = new System.Drawing.Size(47, 16);
			this.lblMonto.TabIndex = 1;
			this.lblMonto.Text = "Monto";
			//
			// lblNumero
			//
			this.lblNumero.AutoSize = true;
			this.lblNumero.Font = new System.Drawing.Font("Century Gothic", 9.75F, System.Drawing.FontStyle.Bold);
			this.lblNumero.ForeColor = System.Drawing.Color.White;
			this.lblNumero.Location = new System.Drawing.Point(6, 3);
			this.lblNumero.Name = "lblNumero";
			this.lblNumero.Size = new System.Drawing.Size(58, 16);
			this.lblNumero.TabIndex = 0;
			this.lblNumero.Text = "Número";
			//
			// pnlDerecho
			//
			this.pnlDerecho.Controls.Add(this.lvJugadas);
			this.pnlDerecho.Controls.Add(this.pnlResumen);
			this.pnlDerecho.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlDerecho.Location = new System.Drawing.Point(513, 3);
			this.pnlDerecho.Name = "pnlDerecho";
			this.pnlDerecho.Size = new System.Drawing.Size(568, 550);
			this.pnlDerecho.TabIndex = 2;
			//
			// lvJugadas
			//
			this.lvJugadas.BackColor = System.Drawing.SystemColors.Info;
			this.lvJugadas.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
				this.colNumero,
				this.colSorteo,
				this.colMonto});
			this.lvJugadas.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lvJugadas.Font = new System.Drawing.Font("Arial", 11.25F, System.Drawing.FontStyle.Bold);
			this.lvJugadas.FullRowSelect = true;
			this.lvJugadas.GridLines = true;
			this.lvJugadas.HideSelection = false;
			this.lvJugadas.Location = new System.Drawing.Point(0, 84);
			this.lvJugadas.Name = "lvJugadas";
			this.lvJugadas.Size = new System.Drawing.Size(568, 466);
			this.lvJugadas.TabIndex = 1;
			this.lvJugadas.TabStop = false;
			this.lvJugadas.UseCompatibleStateImageBehavior = false;
			this.lvJugadas.View = System.Windows.Forms.View.Details;
			this.lvJugadas.KeyDown += new System.Windows.Forms.KeyEventHandler(this.lvJugadas_KeyDown);
			//
			// colNumero
			//
			this.colNumero.Text = "No.";
			this.colNumero.Width = 110;
			//
			// colSorteo
			//
			this.colSorteo.Text = "Sorteo";
			this.colSorteo.Width = 220;
			//
			// colMonto
			//
			this.colMonto.Text = "Monto";
			this.colMonto.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.colMonto.Width = 120;
			//
			// pnlResumen
			//
			this.pnlResumen.BackColor = System.Drawing.Color.White;
			this.pnlResumen.Controls.Add(this.lblJugadas);
			this.pnlResumen.Controls.Add(this.lblJugadasTitulo);
			this.pnlResumen.Controls.Add(this.lblTotal);
			this.pnlResumen.Controls.Add(this.lblTotalTitulo);
			this.pnlResumen.Controls.Add(this.lblTicket);
			this.pnlResumen.Controls.Add(this.lblTicketTitulo);
			this.pnlResumen.Dock = System.Windows.Forms.DockStyle.Top;
			this.pnlResumen.Location = new System.Drawing.Point(0, 0);
			this.pnlResumen.Name = "pnlResumen";
			this.pnlResumen.Size = new System.Drawing.Size(568, 84);
			this.pnlResumen.TabIndex = 0;
			//
			// lblJugadas
			//
			this.lblJugadas.AutoSize = true;
			this.lblJugadas.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
			this.lblJugadas.Location = new System.Drawing.Point(90, 46);
			this.lblJugadas.Name = "lblJugadas";
			this.lblJugadas.Size = new System.Drawing.Size(18, 19);
			this.lblJugadas.TabIndex = 3;
			this.lblJugadas.Text = "0";
			//
			// lblJugadasTitulo
			//
			this.lblJugadasTitulo.AutoSize = true;
			this.lblJugadasTitulo.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
			this.lblJugadasTitulo.Location = new System.Drawing.Point(6, 46);
			this.lblJugadasTitulo.Name = "lblJugadasTitulo";
			this.lblJugadasTitulo.Size = new System.Drawing.Size(81, 19);
			this.lblJugadasTitulo.TabIndex = 2;
			this.lblJugadasTitulo.Text = "Jugadas:";
			//
			// lblTotal
			//
			this.lblTotal.AutoSize = true;
			this.lblTotal.Font = new System.Drawing.Font("Arial", 14F, System.Drawing.FontStyle.Bold);
			this.lblTotal.ForeColor = System.Drawing.Color.DarkRed;
			this.lblTotal.Location = new System.Drawing.Point(204, 8);
			this.lblTotal.Name = "lblTotal";
			this.lblTotal.Size = new System.Drawing.Size(48, 22);
			this.lblTotal.TabIndex = 5;
			this.lblTotal.Text = "0,00";
			//
			// lblTotalTitulo
			//
			this.lblTotalTitulo.AutoSize = true;
			this.lblTotalTitulo.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
			this.lblTotalTitulo.Location = new System.Drawing.Point(150, 10);
			this.lblTotalTitulo.Name = "lblTotalTitulo";
			this.lblTotalTitulo.Size = new System.Drawing.Size(52, 19);
			this.lblTotalTitulo.TabIndex = 4;
			this.lblTotalTitulo.Text = "Total:";
			//
			// lblTicket
			//
			this.lblTicket.AutoSize = true;
			this.lblTicket.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
			this.lblTicket.Location = new System.Drawing.Point(90, 10);
			this.lblTicket.Name = "lblTicket";
			this.lblTicket.Size = new System.Drawing.Size(18, 19);
			this.lblTicket.TabIndex = 1;
			this.lblTicket.Text = "0";
			//
			// lblTicketTitulo
			//
			this.lblTicketTitulo.AutoSize = true;
			this.lblTicketTitulo.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
			this.lblTicketTitulo.Location = new System.Drawing.Point(6, 10);
			this.lblTicketTitulo.Name = "lblTicketTitulo";
			this.lblTicketTitulo.Size = new System.Drawing.Size(83, 19);
			this.lblTicketTitulo.TabIndex = 0;
			this.lblTicketTitulo.Text = "Ticket N°:";
			//
			// pnlImprimiendo
			//
			this.pnlImprimiendo.BackColor = System.Drawing.Color.WhiteSmoke;
			this.pnlImprimiendo.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pnlImprimiendo.Controls.Add(this.picImprimiendo);
			this.pnlImprimiendo.Controls.Add(this.lblImprimiendo);
			this.pnlImprimiendo.Location = new System.Drawing.Point(0, 0);
			this.pnlImprimiendo.Name = "pnlImprimiendo";
			this.pnlImprimiendo.Size = new System.Drawing.Size(260, 170);
			this.pnlImprimiendo.TabIndex = 3;
			this.pnlImprimiendo.Visible = false;
			//
			// picImprimiendo
			//
			this.picImprimiendo.Dock = System.Windows.Forms.DockStyle.Fill;
			this.picImprimiendo.Location = new System.Drawing.Point(0, 0);
			this.picImprimiendo.Name = "picImprimiendo";
			this.picImprimiendo.Size = new System.Drawing.Size(258, 142);
			this.picImprimiendo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
			this.picImprimiendo.TabIndex = 0;
			this.picImprimiendo.TabStop = false;
			//
			// lblImprimiendo
			//
			this.lblImprimiendo.BackColor = System.Drawing.Color.DodgerBlue;
			this.lblImprimiendo.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.lblImprimiendo.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Bold);
			this.lblImprimiendo.ForeColor = System.Drawing.Color.White;
			this.lblImprimiendo.Location = new System.Drawing.Point(0, 142);
			this.lblImprimiendo.Name = "lblImprimiendo";
			this.lblImprimiendo.Size = new System.Drawing.Size(258, 26);
			this.lblImprimiendo.TabIndex = 1;
			this.lblImprimiendo.Text = "Procesando...";
			this.lblImprimiendo.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			//
			// tmrReloj
			//
			this.tmrReloj.Interval = 1000;
			this.tmrReloj.Tick += new System.EventHandler(this.tmrReloj_Tick);
			//
			// tmrSorteos
			//
			this.tmrSorteos.Interval = 5000;
			this.tmrSorteos.Tick += new System.EventHandler(this.tmrSorteos_Tick);
			//
			// tmrCintillo
			//
			this.tmrCintillo.Interval = 150;
			this.tmrCintillo.Tick += new System.EventHandler(this.tmrCintillo_Tick);
			//
			// tmrSesion
			//
			this.tmrSesion.Interval = 300000;
			this.tmrSesion.Tick += new System.EventHandler(this.tmrSesion_Tick);
			//
			// MainForm
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.WhiteSmoke;
			this.ClientSize = new System.Drawing.Size(1084, 611);
			this.Controls.Add(this.pnlImprimiendo);
			this.Controls.Add(this.tlpPrincipal);
			this.Controls.Add(this.pnlInferior);
			this.Controls.Add(this.menu);
			this.KeyPreview = true;
			this.MainMenuStrip = this.menu;
			this.MinimumSize = new System.Drawing.Size(800, 600);
			this.Name = "MainForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Apuestas";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
			this.Shown += new System.EventHandler(this.MainForm_Shown);
			this.Resize += new System.EventHandler(this.MainForm_Resize);
			this.menu.ResumeLayout(false);
			this.menu.PerformLayout();
			this.pnlInferior.ResumeLayout(false);
			this.pnlInferior.PerformLayout();
			this.tlpPrincipal.ResumeLayout(false);
			this.pnlSorteos.ResumeLayout(false);
			this.tlpCentro.ResumeLayout(false);
			this.pnlFigura.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.picFigura)).EndInit();
			this.pnlEntrada.ResumeLayout(false);
			this.pnlEntrada.PerformLayout();
			this.pnlDerecho.ResumeLayout(false);
			this.pnlResumen.ResumeLayout(false);
			this.pnlResumen.PerformLayout();
			this.pnlImprimiendo.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.picImprimiendo)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
