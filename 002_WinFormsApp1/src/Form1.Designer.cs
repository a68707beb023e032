namespace WinFormsApp1
{
	partial class Form1
	{
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            menuStrip1 = new MenuStrip();
            archivoToolStripMenuItem = new ToolStripMenuItem();
            nuevoToolStripMenuItem = new ToolStripMenuItem();
            abrirToolStripMenuItem = new ToolStripMenuItem();
            guardarToolStripMenuItem = new ToolStripMenuItem();
            TS_GUARDARCOMO = new ToolStripMenuItem();
            TS_PDF = new ToolStripMenuItem();
            medicionToolStripMenuItem = new ToolStripMenuItem();
            metodoToolStripMenuItem = new ToolStripMenuItem();
            botavaraStripMenuItem1 = new ToolStripMenuItem();
            tangonesToolStripMenuItem = new ToolStripMenuItem();
            toolStrip1 = new ToolStrip();
            BTN_MEDICION = new ToolStripButton();
            BTN_RESULT = new ToolStripButton();
            toolStripSeparator1 = new ToolStripSeparator();
            BTN_PLAY = new ToolStripButton();
            BTN_PAUSE = new ToolStripButton();
            BTN_BASURA = new ToolStripButton();
            LBL_TIME = new ToolStripLabel();
            toolStripSeparator5 = new ToolStripSeparator();
            LBL_SIGNO = new ToolStripLabel();
            LBL_NAME = new ToolStripLabel();
            LBL_ANG = new ToolStripLabel();
            statusStrip1 = new StatusStrip();
            main_split = new UI.SplitContainerConBuffer();
            tableLayoutPanel1 = new TableLayoutPanel();
            GROUPBOX_SERIES = new GroupBox();
            PANEL_SERIES = new TableLayoutPanel();
            ESTRIBOR_2 = new UI.BotonSerie();
            BABOR_3 = new UI.BotonSerie();
            ESTRIBOR_1 = new UI.BotonSerie();
            BABOR_1 = new UI.BotonSerie();
            BABOR_2 = new UI.BotonSerie();
            ESTRIBOR_3 = new UI.BotonSerie();
            BABOR_4 = new UI.BotonSerie();
            ESTRIBOR_4 = new UI.BotonSerie();
            panel3 = new Panel();
            tableLayoutPanel2 = new TableLayoutPanel();
            groupBox1 = new GroupBox();
            tableLayoutPanel3 = new TableLayoutPanel();
            LBL_M = new Label();
            LBL_KG = new Label();
            TXTB_WD = new UI.TextBoxConPlaceholder();
            LBL_WD = new Label();
            TXTB_W = new UI.TextBoxConPlaceholder();
            LBL_W = new Label();
            groupBox2 = new GroupBox();
            tableLayoutPanel4 = new TableLayoutPanel();
            label1 = new Label();
            TXTB_RNG_PD = new TextBox();
            label7 = new Label();
            LBL_PD4 = new Label();
            LBL_PD3 = new Label();
            LBL_PD2 = new Label();
            LBL_DATOS_B = new Label();
            LBL_DATOS_E = new Label();
            TXTB_PD1B = new TextBox();
            TXTB_PD2B = new TextBox();
            TXTB_PD1E = new TextBox();
            TXTB_PD2E = new TextBox();
            TXTB_PD3B = new TextBox();
            TXTB_PD3E = new TextBox();
            TXTB_PD4B = new TextBox();
            TXTB_PD4E = new TextBox();
            LABL_PD1 = new Label();
            formsPlot1 = new ScottPlot.WinForms.FormsPlot();
            menuStrip1.SuspendLayout();
            toolStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)main_split).BeginInit();
            main_split.Panel1.SuspendLayout();
            main_split.Panel2.SuspendLayout();
            main_split.SuspendLayout();
            tableLayoutPanel1.SuspendLayout();
            GROUPBOX_SERIES.SuspendLayout();
            PANEL_SERIES.SuspendLayout();
            tableLayoutPanel2.SuspendLayout();
            groupBox1.SuspendLayout();
            tableLayoutPanel3.SuspendLayout();
            groupBox2.SuspendLayout();
            tableLayoutPanel4.SuspendLayout();
            SuspendLayout();
            // 
            // menuStrip1
            // 
            menuStrip1.BackColor = SystemColors.ControlLightLight;
            menuStrip1.ImageScalingSize = new Size(24, 24);
            menuStrip1.Items.AddRange(new ToolStripItem[] { archivoToolStripMenuItem, medicionToolStripMenuItem });
            menuStrip1.Location = new Point(0, 0);
            menuStrip1.Name = "menuStrip1";
            menuStrip1.Padding = new Padding(6, 3, 0, 3);
            menuStrip1.Size = new Size(1260, 36);
            menuStrip1.TabIndex = 0;
            menuStrip1.Text = "menuStrip1";
            // 
            // archivoToolStripMenuItem
            // 
            archivoToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { nuevoToolStripMenuItem, abrirToolStripMenuItem, guardarToolStripMenuItem, TS_GUARDARCOMO, TS_PDF});
            archivoToolStripMenuItem.Name = "archivoToolStripMenuItem";
            archivoToolStripMenuItem.Size = new Size(88, 30);
            archivoToolStripMenuItem.Text = "Archivo";
            // 
            // nuevoToolStripMenuItem
            // 
            nuevoToolStripMenuItem.Name = "nuevoToolStripMenuItem";
            nuevoToolStripMenuItem.ShortcutKeys = Keys.Control | Keys.N;
            nuevoToolStripMenuItem.Size = new Size(268, 34);
            nuevoToolStripMenuItem.Text = "Nuevo";
            // 
            // abrirToolStripMenuItem
            // 
            abrirToolStripMenuItem.Name = "abrirToolStripMenuItem";
            abrirToolStripMenuItem.ShortcutKeys = Keys.Control | Keys.O;
            abrirToolStripMenuItem.Size = new Size(268, 34);
            abrirToolStripMenuItem.Text = "Abrir";
            // 
            // guardarToolStripMenuItem
            // 
            guardarToolStripMenuItem.Name = "guardarToolStripMenuItem";
            guardarToolStripMenuItem.ShortcutKeys = Keys.Control | Keys.S;
            guardarToolStripMenuItem.Size = new Size(268, 34);
            guardarToolStripMenuItem.Text = "Guardar";
            // 
            // TS_GUARDARCOMO
            // 
            TS_GUARDARCOMO.Name = "TS_GUARDARCOMO";
            TS_GUARDARCOMO.Size = new Size(268, 34);
            TS_GUARDARCOMO.Text = "Guardar como";
            // 
            // TS_PDF
            // 
            TS_PDF.Name = "TS_PDF";
            TS_PDF.Size = new Size(268, 34);
            TS_PDF.Text = "Exportar como PDF";
            // 
            // medicionToolStripMenuItem
            // 
            medicionToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { metodoToolStripMenuItem });
            medicionToolStripMenuItem.Name = "medicionToolStripMenuItem";
            medicionToolStripMenuItem.Size = new Size(101, 30);
            medicionToolStripMenuItem.Text = "Medicion";
            // 
            // metodoToolStripMenuItem
            // 
            metodoToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { botavaraStripMenuItem1, tangonesToolStripMenuItem });
            metodoToolStripMenuItem.Name = "metodoToolStripMenuItem";
            metodoToolStripMenuItem.Size = new Size(178, 34);
            metodoToolStripMenuItem.Text = "Metodo";
            // 
            // botavaraStripMenuItem1
            // 
            botavaraStripMenuItem1.Checked = true;
            botavaraStripMenuItem1.CheckState = CheckState.Checked;
            botavaraStripMenuItem1.Name = "botavaraStripMenuItem1";
            botavaraStripMenuItem1.Size = new Size(189, 34);
            botavaraStripMenuItem1.Text = "Botavara";
            // 
            // tangonesToolStripMenuItem
            // 
            tangonesToolStripMenuItem.Name = "tangonesToolStripMenuItem";
            tangonesToolStripMenuItem.Size = new Size(189, 34);
            tangonesToolStripMenuItem.Text = "Tangones";
            // 
            // toolStrip1
            // 
            toolStrip1.AutoSize = false;
            toolStrip1.BackColor = SystemColors.ControlLightLight;
            toolStrip1.ImageScalingSize = new Size(20, 20);
            toolStrip1.Items.AddRange(new ToolStripItem[] { BTN_MEDICION, BTN_RESULT, toolStripSeparator1, BTN_PLAY, BTN_PAUSE, BTN_BASURA, LBL_TIME, toolStripSeparator5, LBL_SIGNO, LBL_NAME, LBL_ANG });
            toolStrip1.Location = new Point(0, 36);
            toolStrip1.Name = "toolStrip1";
            toolStrip1.Padding = new Padding(3, 6, 3, 6);
            toolStrip1.RenderMode = ToolStripRenderMode.System;
            toolStrip1.Size = new Size(1260, 81);
            toolStrip1.TabIndex = 1;
            toolStrip1.Text = "toolStrip1";
            // 
            // BTN_MEDICION
            // 
            BTN_MEDICION.AutoSize = false;
            BTN_MEDICION.BackColor = SystemColors.Control;
            BTN_MEDICION.BackgroundImageLayout = ImageLayout.Zoom;
            BTN_MEDICION.DisplayStyle = ToolStripItemDisplayStyle.Text;
            BTN_MEDICION.ImageTransparentColor = Color.Magenta;
            BTN_MEDICION.Margin = new Padding(3);
            BTN_MEDICION.Name = "BTN_MEDICION";
            BTN_MEDICION.Size = new Size(112, 36);
            BTN_MEDICION.Text = "Medidas";
            // 
            // BTN_RESULT
            // 
            BTN_RESULT.AutoSize = false;
            BTN_RESULT.BackColor = SystemColors.Control;
            BTN_RESULT.DisplayStyle = ToolStripItemDisplayStyle.Text;
            BTN_RESULT.Image = (Image)resources.GetObject("BTN_RESULT.Image");
            BTN_RESULT.ImageTransparentColor = Color.Magenta;
            BTN_RESULT.Margin = new Padding(7, 3, 7, 3);
            BTN_RESULT.Name = "BTN_RESULT";
            BTN_RESULT.Size = new Size(105, 36);
            BTN_RESULT.Text = "Resultados";
            // 
            // toolStripSeparator1
            // 
            toolStripSeparator1.Name = "toolStripSeparator1";
            toolStripSeparator1.Size = new Size(6, 69);
            // 
            // BTN_PLAY
            // 
            BTN_PLAY.AutoSize = false;
            BTN_PLAY.BackColor = SystemColors.Control;
            BTN_PLAY.DisplayStyle = ToolStripItemDisplayStyle.Image;
            BTN_PLAY.Image = (Image)resources.GetObject("BTN_PLAY.Image");
            BTN_PLAY.ImageTransparentColor = Color.Magenta;
            BTN_PLAY.Margin = new Padding(7, 3, 4, 3);
            BTN_PLAY.Name = "BTN_PLAY";
            BTN_PLAY.Size = new Size(49, 36);
            BTN_PLAY.Text = "toolStripButton4";
            // 
            // BTN_PAUSE
            // 
            BTN_PAUSE.AutoSize = false;
            BTN_PAUSE.BackColor = SystemColors.Control;
            BTN_PAUSE.DisplayStyle = ToolStripItemDisplayStyle.Image;
            BTN_PAUSE.Image = (Image)resources.GetObject("BTN_PAUSE.Image");
            BTN_PAUSE.ImageTransparentColor = Color.Magenta;
            BTN_PAUSE.Margin = new Padding(4, 3, 4, 3);
            BTN_PAUSE.Name = "BTN_PAUSE";
            BTN_PAUSE.Size = new Size(49, 36);
            BTN_PAUSE.Text = "toolStripButton4";
            // 
            // BTN_BASURA
            // 
            BTN_BASURA.AutoSize = false;
            BTN_BASURA.BackColor = SystemColors.Control;
            BTN_BASURA.DisplayStyle = ToolStripItemDisplayStyle.Image;
            BTN_BASURA.Image = (Image)resources.GetObject("BTN_BASURA.Image");
            BTN_BASURA.ImageTransparentColor = Color.Magenta;
            BTN_BASURA.Margin = new Padding(4, 3, 4, 3);
            BTN_BASURA.Name = "BTN_BASURA";
            BTN_BASURA.Size = new Size(49, 36);
            BTN_BASURA.Text = "toolStripButton4";
            // 
            // LBL_TIME
            // 
            LBL_TIME.AutoSize = false;
            LBL_TIME.Font = new Font("MS Reference Sans Serif", 16F, FontStyle.Bold, GraphicsUnit.Point, 0);
            LBL_TIME.Name = "LBL_TIME";
            LBL_TIME.Size = new Size(70, 36);
            LBL_TIME.Text = "60s";
            // 
            // toolStripSeparator5
            // 
            toolStripSeparator5.Name = "toolStripSeparator5";
            toolStripSeparator5.Size = new Size(6, 69);
            // 
            // LBL_SIGNO
            // 
            LBL_SIGNO.AutoSize = false;
            LBL_SIGNO.Font = new Font("Arial", 16F, FontStyle.Bold, GraphicsUnit.Point, 0);
            LBL_SIGNO.Margin = new Padding(7, 3, 0, 3);
            LBL_SIGNO.Name = "LBL_SIGNO";
            LBL_SIGNO.Size = new Size(14, 36);
            LBL_SIGNO.Text = " ";
            LBL_SIGNO.TextAlign = ContentAlignment.MiddleRight;
            // 
            // LBL_NAME
            // 
            LBL_NAME.Alignment = ToolStripItemAlignment.Right;
            LBL_NAME.Font = new Font("MS Reference Sans Serif", 14F, FontStyle.Bold);
            LBL_NAME.Name = "LBL_NAME";
            LBL_NAME.Size = new Size(101, 64);
            LBL_NAME.Text = "NAME";
            // 
            // LBL_ANG
            // 
            LBL_ANG.Font = new Font("MS Reference Sans Serif", 16F, FontStyle.Bold, GraphicsUnit.Point, 0);
            LBL_ANG.Name = "LBL_ANG";
            LBL_ANG.Size = new Size(96, 64);
            LBL_ANG.Text = "-.--º";
            // 
            // statusStrip1
            // 
            statusStrip1.ImageScalingSize = new Size(24, 24);
            statusStrip1.Location = new Point(0, 757);
            statusStrip1.Name = "statusStrip1";
            statusStrip1.Padding = new Padding(0, 0, 21, 0);
            statusStrip1.Size = new Size(1260, 22);
            statusStrip1.TabIndex = 2;
            statusStrip1.Text = "statusStrip1";
            // 
            // main_split
            // 
            main_split.BackColor = SystemColors.ButtonHighlight;
            main_split.Dock = DockStyle.Fill;
            main_split.Location = new Point(0, 117);
            main_split.Margin = new Padding(3, 6, 9, 6);
            main_split.Name = "main_split";
            // 
            // main_split.Panel1
            // 
            main_split.Panel1.BackColor = SystemColors.ButtonHighlight;
            main_split.Panel1.Controls.Add(tableLayoutPanel1);
            // 
            // main_split.Panel2
            // 
            main_split.Panel2.BackColor = SystemColors.ButtonHighlight;
            main_split.Panel2.Controls.Add(formsPlot1);
            main_split.Size = new Size(1260, 640);
            main_split.SplitterDistance = 402;
            main_split.SplitterWidth = 6;
            main_split.TabIndex = 4;
            // 
            // tableLayoutPanel1
            // 
            tableLayoutPanel1.ColumnCount = 1;
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanel1.Controls.Add(GROUPBOX_SERIES, 0, 1);
            tableLayoutPanel1.Controls.Add(tableLayoutPanel2, 0, 0);
            tableLayoutPanel1.Dock = DockStyle.Fill;
            tableLayoutPanel1.Location = new Point(0, 0);
            tableLayoutPanel1.Margin = new Padding(3, 6, 3, 6);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            tableLayoutPanel1.RowCount = 2;
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 55F));
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 45F));
            tableLayoutPanel1.Size = new Size(402, 640);
            tableLayoutPanel1.TabIndex = 5;
            // 
            // GROUPBOX_SERIES
            // 
            GROUPBOX_SERIES.Controls.Add(PANEL_SERIES);
            GROUPBOX_SERIES.Controls.Add(panel3);
            GROUPBOX_SERIES.Dock = DockStyle.Fill;
            GROUPBOX_SERIES.Location = new Point(3, 358);
            GROUPBOX_SERIES.Margin = new Padding(3, 6, 3, 6);
            GROUPBOX_SERIES.Name = "GROUPBOX_SERIES";
            GROUPBOX_SERIES.Padding = new Padding(3, 6, 3, 6);
            GROUPBOX_SERIES.Size = new Size(396, 276);
            GROUPBOX_SERIES.TabIndex = 4;
            GROUPBOX_SERIES.TabStop = false;
            GROUPBOX_SERIES.Text = "Series Medicion";
            // 
            // PANEL_SERIES
            // 
            PANEL_SERIES.ColumnCount = 2;
            PANEL_SERIES.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            PANEL_SERIES.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            PANEL_SERIES.Controls.Add(ESTRIBOR_2, 1, 1);
            PANEL_SERIES.Controls.Add(BABOR_3, 0, 2);
            PANEL_SERIES.Controls.Add(ESTRIBOR_1, 1, 0);
            PANEL_SERIES.Controls.Add(BABOR_1, 0, 0);
            PANEL_SERIES.Controls.Add(BABOR_2, 0, 1);
            PANEL_SERIES.Controls.Add(ESTRIBOR_3, 1, 2);
            PANEL_SERIES.Controls.Add(BABOR_4, 0, 3);
            PANEL_SERIES.Controls.Add(ESTRIBOR_4, 1, 3);
            PANEL_SERIES.Dock = DockStyle.Fill;
            PANEL_SERIES.Location = new Point(3, 30);
            PANEL_SERIES.Margin = new Padding(3, 6, 3, 6);
            PANEL_SERIES.Name = "PANEL_SERIES";
            PANEL_SERIES.RowCount = 4;
            PANEL_SERIES.RowStyles.Add(new RowStyle(SizeType.Percent, 25F));
            PANEL_SERIES.RowStyles.Add(new RowStyle(SizeType.Percent, 25F));
            PANEL_SERIES.RowStyles.Add(new RowStyle(SizeType.Percent, 25F));
            PANEL_SERIES.RowStyles.Add(new RowStyle(SizeType.Percent, 25F));
            PANEL_SERIES.RowStyles.Add(new RowStyle(SizeType.Absolute, 21F));
            PANEL_SERIES.Size = new Size(390, 237);
            PANEL_SERIES.TabIndex = 8;
            // 
            // ESTRIBOR_2
            // 
            ESTRIBOR_2.Appearance = Appearance.Button;
            ESTRIBOR_2.AutoSize = true;
            ESTRIBOR_2.BackColor = Color.Chartreuse;
            ESTRIBOR_2.Dock = DockStyle.Fill;
            ESTRIBOR_2.Font = new Font("Segoe UI", 8F);
            ESTRIBOR_2.Location = new Point(198, 65);
            ESTRIBOR_2.Margin = new Padding(3, 6, 3, 6);
            ESTRIBOR_2.Name = "ESTRIBOR_2";
            ESTRIBOR_2.Size = new Size(189, 47);
            ESTRIBOR_2.TabIndex = 4;
            ESTRIBOR_2.TabStop = true;
            ESTRIBOR_2.Text = "ESTR [2]";
            ESTRIBOR_2.TextAlign = ContentAlignment.MiddleCenter;
            ESTRIBOR_2.UseVisualStyleBackColor = false;
            // 
            // BABOR_3
            // 
            BABOR_3.Appearance = Appearance.Button;
            BABOR_3.AutoSize = true;
            BABOR_3.BackColor = Color.Tomato;
            BABOR_3.Dock = DockStyle.Fill;
            BABOR_3.Font = new Font("Segoe UI", 8F);
            BABOR_3.Location = new Point(3, 124);
            BABOR_3.Margin = new Padding(3, 6, 3, 6);
            BABOR_3.Name = "BABOR_3";
            BABOR_3.Size = new Size(189, 47);
            BABOR_3.TabIndex = 2;
            BABOR_3.TabStop = true;
            BABOR_3.Text = "BABR [3]";
            BABOR_3.TextAlign = ContentAlignment.MiddleCenter;
            BABOR_3.UseVisualStyleBackColor = false;
            // 
            // ESTRIBOR_1
            // 
            ESTRIBOR_1.Appearance = Appearance.Button;
            ESTRIBOR_1.AutoSize = true;
            ESTRIBOR_1.BackColor = Color.Chartreuse;
            ESTRIBOR_1.Dock = DockStyle.Fill;
            ESTRIBOR_1.Font = new Font("Segoe UI", 8F);
            ESTRIBOR_1.Location = new Point(198, 6);
            ESTRIBOR_1.Margin = new Padding(3, 6, 3, 6);
            ESTRIBOR_1.Name = "ESTRIBOR_1";
            ESTRIBOR_1.Size = new Size(189, 47);
            ESTRIBOR_1.TabIndex = 9;
            ESTRIBOR_1.TabStop = true;
            ESTRIBOR_1.Text = "ESTR [1]";
            ESTRIBOR_1.TextAlign = ContentAlignment.MiddleCenter;
            ESTRIBOR_1.UseVisualStyleBackColor = false;
            // 
            // BABOR_1
            // 
            BABOR_1.Appearance = Appearance.Button;
            BABOR_1.AutoSize = true;
            BABOR_1.BackColor = Color.Tomato;
            BABOR_1.Dock = DockStyle.Fill;
            BABOR_1.Font = new Font("Segoe UI", 8F);
            BABOR_1.Location = new Point(3, 6);
            BABOR_1.Margin = new Padding(3, 6, 3, 6);
            BABOR_1.Name = "BABOR_1";
            BABOR_1.Size = new Size(189, 47);
            BABOR_1.TabIndex = 8;
            BABOR_1.TabStop = true;
            BABOR_1.Text = "BABR [1]\r\n";
            BABOR_1.TextAlign = ContentAlignment.MiddleCenter;
            BABOR_1.UseVisualStyleBackColor = false;
            // 
            // BABOR_2
            // 
            BABOR_2.Appearance = Appearance.Button;
            BABOR_2.AutoSize = true;
            BABOR_2.BackColor = Color.Tomato;
            BABOR_2.Dock = DockStyle.Fill;
            BABOR_2.Font = new Font("Segoe UI", 8F);
            BABOR_2.Location = new Point(3, 65);
            BABOR_2.Margin = new Padding(3, 6, 3, 6);
            BABOR_2.Name = "BABOR_2";
            BABOR_2.Size = new Size(189, 47);
            BABOR_2.TabIndex = 1;
            BABOR_2.TabStop = true;
            BABOR_2.Text = "BABR [2]";
            BABOR_2.TextAlign = ContentAlignment.MiddleCenter;
            BABOR_2.UseVisualStyleBackColor = false;
            // 
            // ESTRIBOR_3
            // 
            ESTRIBOR_3.Appearance = Appearance.Button;
            ESTRIBOR_3.AutoSize = true;
            ESTRIBOR_3.BackColor = Color.Chartreuse;
            ESTRIBOR_3.Dock = DockStyle.Fill;
            ESTRIBOR_3.Font = new Font("Segoe UI", 8F);
            ESTRIBOR_3.Location = new Point(198, 124);
            ESTRIBOR_3.Margin = new Padding(3, 6, 3, 6);
            ESTRIBOR_3.Name = "ESTRIBOR_3";
            ESTRIBOR_3.Size = new Size(189, 47);
            ESTRIBOR_3.TabIndex = 5;
            ESTRIBOR_3.TabStop = true;
            ESTRIBOR_3.Text = "ESTR [3]";
            ESTRIBOR_3.TextAlign = ContentAlignment.MiddleCenter;
            ESTRIBOR_3.UseVisualStyleBackColor = false;
            // 
            // BABOR_4
            // 
            BABOR_4.Appearance = Appearance.Button;
            BABOR_4.AutoSize = true;
            BABOR_4.BackColor = Color.Tomato;
            BABOR_4.Dock = DockStyle.Fill;
            BABOR_4.Font = new Font("Segoe UI", 8F);
            BABOR_4.Location = new Point(3, 183);
            BABOR_4.Margin = new Padding(3, 6, 3, 6);
            BABOR_4.Name = "BABOR_4";
            BABOR_4.Size = new Size(189, 48);
            BABOR_4.TabIndex = 6;
            BABOR_4.TabStop = true;
            BABOR_4.Text = "BABR [4]";
            BABOR_4.TextAlign = ContentAlignment.MiddleCenter;
            BABOR_4.UseVisualStyleBackColor = false;
            // 
            // ESTRIBOR_4
            // 
            ESTRIBOR_4.Appearance = Appearance.Button;
            ESTRIBOR_4.AutoSize = true;
            ESTRIBOR_4.BackColor = Color.Chartreuse;
            ESTRIBOR_4.Dock = DockStyle.Fill;
            ESTRIBOR_4.Font = new Font("Segoe UI", 8F);
            ESTRIBOR_4.Location = new Point(198, 183);
            ESTRIBOR_4.Margin = new Padding(3, 6, 3, 6);
            ESTRIBOR_4.Name = "ESTRIBOR_4";
            ESTRIBOR_4.Size = new Size(189, 48);
            ESTRIBOR_4.TabIndex = 7;
            ESTRIBOR_4.TabStop = true;
            ESTRIBOR_4.Text = "ESTR [4]";
            ESTRIBOR_4.TextAlign = ContentAlignment.MiddleCenter;
            ESTRIBOR_4.UseVisualStyleBackColor = false;
            // 
            // panel3
            // 
            panel3.BackColor = SystemColors.ActiveBorder;
            panel3.Dock = DockStyle.Bottom;
            panel3.Location = new Point(3, 267);
            panel3.Margin = new Padding(3, 6, 3, 6);
            panel3.Name = "panel3";
            panel3.Size = new Size(390, 3);
            panel3.TabIndex = 10;
            // 
            // tableLayoutPanel2
            // 
            tableLayoutPanel2.ColumnCount = 1;
            tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanel2.Controls.Add(groupBox1, 0, 0);
            tableLayoutPanel2.Controls.Add(groupBox2, 0, 1);
            tableLayoutPanel2.Dock = DockStyle.Fill;
            tableLayoutPanel2.Location = new Point(3, 6);
            tableLayoutPanel2.Margin = new Padding(3, 6, 3, 6);
            tableLayoutPanel2.Name = "tableLayoutPanel2";
            tableLayoutPanel2.RowCount = 2;
            tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Absolute, 150F));
            tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanel2.Size = new Size(396, 340);
            tableLayoutPanel2.TabIndex = 5;
            // 
            // groupBox1
            // 
            groupBox1.Controls.Add(tableLayoutPanel3);
            groupBox1.Dock = DockStyle.Fill;
            groupBox1.Location = new Point(3, 6);
            groupBox1.Margin = new Padding(3, 6, 3, 6);
            groupBox1.Name = "groupBox1";
            groupBox1.Padding = new Padding(3, 6, 3, 6);
            groupBox1.Size = new Size(390, 138);
            groupBox1.TabIndex = 6;
            groupBox1.TabStop = false;
            groupBox1.Text = "Datos Medicion";
            // 
            // tableLayoutPanel3
            // 
            tableLayoutPanel3.ColumnCount = 3;
            tableLayoutPanel3.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            tableLayoutPanel3.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 99F));
            tableLayoutPanel3.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            tableLayoutPanel3.Controls.Add(LBL_M, 2, 1);
            tableLayoutPanel3.Controls.Add(LBL_KG, 2, 0);
            tableLayoutPanel3.Controls.Add(TXTB_WD, 1, 1);
            tableLayoutPanel3.Controls.Add(LBL_WD, 0, 1);
            tableLayoutPanel3.Controls.Add(TXTB_W, 1, 0);
            tableLayoutPanel3.Controls.Add(LBL_W, 0, 0);
            tableLayoutPanel3.Dock = DockStyle.Fill;
            tableLayoutPanel3.Location = new Point(3, 30);
            tableLayoutPanel3.Margin = new Padding(3, 6, 3, 6);
            tableLayoutPanel3.MinimumSize = new Size(30, 0);
            tableLayoutPanel3.Name = "tableLayoutPanel3";
            tableLayoutPanel3.RowCount = 2;
            tableLayoutPanel3.RowStyles.Add(new RowStyle());
            tableLayoutPanel3.RowStyles.Add(new RowStyle());
            tableLayoutPanel3.Size = new Size(384, 102);
            tableLayoutPanel3.TabIndex = 6;
            // 
            // LBL_M
            // 
            LBL_M.AutoSize = true;
            LBL_M.Dock = DockStyle.Left;
            LBL_M.Location = new Point(241, 57);
            LBL_M.Margin = new Padding(0);
            LBL_M.Name = "LBL_M";
            LBL_M.Size = new Size(28, 45);
            LBL_M.TabIndex = 11;
            LBL_M.Text = "m";
            LBL_M.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // LBL_KG
            // 
            LBL_KG.AutoSize = true;
            LBL_KG.Dock = DockStyle.Left;
            LBL_KG.Location = new Point(241, 0);
            LBL_KG.Margin = new Padding(0);
            LBL_KG.Name = "LBL_KG";
            LBL_KG.Size = new Size(33, 57);
            LBL_KG.TabIndex = 10;
            LBL_KG.Text = "Kg";
            LBL_KG.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // TXTB_WD
            // 
            TXTB_WD.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            TXTB_WD.BorderStyle = BorderStyle.FixedSingle;
            TXTB_WD.Location = new Point(145, 68);
            TXTB_WD.MaximumSize = new Size(209, 2);
            TXTB_WD.MaxLength = 5;
            TXTB_WD.MinimumSize = new Size(20, 23);
            TXTB_WD.Name = "TXTB_WD";
            TXTB_WD.Size = new Size(93, 23);
            TXTB_WD.TabIndex = 3;
            // 
            // LBL_WD
            // 
            LBL_WD.AutoSize = true;
            LBL_WD.Dock = DockStyle.Right;
            LBL_WD.Location = new Point(80, 57);
            LBL_WD.Name = "LBL_WD";
            LBL_WD.Size = new Size(59, 45);
            LBL_WD.TabIndex = 7;
            LBL_WD.Text = "WD =";
            LBL_WD.TextAlign = ContentAlignment.MiddleRight;
            // 
            // TXTB_W
            // 
            TXTB_W.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            TXTB_W.BorderStyle = BorderStyle.FixedSingle;
            TXTB_W.Location = new Point(145, 17);
            TXTB_W.MaximumSize = new Size(209, 2);
            TXTB_W.MaxLength = 5;
            TXTB_W.MinimumSize = new Size(20, 23);
            TXTB_W.Name = "TXTB_W";
            TXTB_W.Size = new Size(93, 23);
            TXTB_W.TabIndex = 3;
            // 
            // LBL_W
            // 
            LBL_W.Dock = DockStyle.Right;
            LBL_W.Location = new Point(76, 0);
            LBL_W.Name = "LBL_W";
            LBL_W.Size = new Size(63, 57);
            LBL_W.TabIndex = 0;
            LBL_W.Text = "W =";
            LBL_W.TextAlign = ContentAlignment.MiddleRight;
            // 
            // groupBox2
            // 
            groupBox2.Controls.Add(tableLayoutPanel4);
            groupBox2.Dock = DockStyle.Fill;
            groupBox2.Location = new Point(3, 156);
            groupBox2.Margin = new Padding(3, 6, 3, 6);
            groupBox2.Name = "groupBox2";
            groupBox2.Padding = new Padding(3, 6, 3, 6);
            groupBox2.Size = new Size(390, 178);
            groupBox2.TabIndex = 7;
            groupBox2.TabStop = false;
            groupBox2.Text = "Resultados";
            // 
            // tableLayoutPanel4
            // 
            tableLayoutPanel4.ColumnCount = 3;
            tableLayoutPanel4.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 19.047619F));
            tableLayoutPanel4.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 40.47619F));
            tableLayoutPanel4.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 40.47619F));
            tableLayoutPanel4.Controls.Add(label1, 0, 0);
            tableLayoutPanel4.Controls.Add(TXTB_RNG_PD, 1, 5);
            tableLayoutPanel4.Controls.Add(label7, 0, 5);
            tableLayoutPanel4.Controls.Add(LBL_PD4, 0, 4);
            tableLayoutPanel4.Controls.Add(LBL_PD3, 0, 3);
            tableLayoutPanel4.Controls.Add(LBL_PD2, 0, 2);
            tableLayoutPanel4.Controls.Add(LBL_DATOS_B, 1, 0);
            tableLayoutPanel4.Controls.Add(LBL_DATOS_E, 2, 0);
            tableLayoutPanel4.Controls.Add(TXTB_PD1B, 1, 1);
            tableLayoutPanel4.Controls.Add(TXTB_PD2B, 1, 2);
            tableLayoutPanel4.Controls.Add(TXTB_PD1E, 2, 1);
            tableLayoutPanel4.Controls.Add(TXTB_PD2E, 2, 2);
            tableLayoutPanel4.Controls.Add(TXTB_PD3B, 1, 3);
            tableLayoutPanel4.Controls.Add(TXTB_PD3E, 2, 3);
            tableLayoutPanel4.Controls.Add(TXTB_PD4B, 1, 4);
            tableLayoutPanel4.Controls.Add(TXTB_PD4E, 2, 4);
            tableLayoutPanel4.Controls.Add(LABL_PD1, 0, 1);
            tableLayoutPanel4.Dock = DockStyle.Fill;
            tableLayoutPanel4.Location = new Point(3, 30);
            tableLayoutPanel4.Margin = new Padding(3, 6, 3, 6);
            tableLayoutPanel4.Name = "tableLayoutPanel4";
            tableLayoutPanel4.RowCount = 6;
            tableLayoutPanel4.RowStyles.Add(new RowStyle(SizeType.Percent, 15.006003F));
            tableLayoutPanel4.RowStyles.Add(new RowStyle(SizeType.Percent, 14.165668F));
            tableLayoutPanel4.RowStyles.Add(new RowStyle(SizeType.Percent, 14.165668F));
            tableLayoutPanel4.RowStyles.Add(new RowStyle(SizeType.Percent, 14.165668F));
            tableLayoutPanel4.RowStyles.Add(new RowStyle(SizeType.Percent, 14.165668F));
            tableLayoutPanel4.RowStyles.Add(new RowStyle(SizeType.Percent, 14.165668F));
            tableLayoutPanel4.Size = new Size(384, 142);
            tableLayoutPanel4.TabIndex = 0;
            tableLayoutPanel4.CellPaint += tableLayoutPanel4_CellPaint;
            // 
            // label1
            // 
            label1.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            label1.AutoSize = true;
            label1.Font = new Font("MS Reference Sans Serif", 11F, FontStyle.Bold, GraphicsUnit.Point, 0);
            label1.Location = new Point(45, 0);
            label1.Name = "label1";
            label1.Size = new Size(25, 21);
            label1.TabIndex = 44;
            label1.Text = "°";
            label1.TextAlign = ContentAlignment.BottomRight;
            // 
            // TXTB_RNG_PD
            // 
            TXTB_RNG_PD.BackColor = SystemColors.ButtonHighlight;
            TXTB_RNG_PD.BorderStyle = BorderStyle.None;
            tableLayoutPanel4.SetColumnSpan(TXTB_RNG_PD, 2);
            TXTB_RNG_PD.Dock = DockStyle.Fill;
            TXTB_RNG_PD.Font = new Font("MS Reference Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            TXTB_RNG_PD.Location = new Point(76, 107);
            TXTB_RNG_PD.Margin = new Padding(3, 6, 3, 6);
            TXTB_RNG_PD.Name = "TXTB_RNG_PD";
            TXTB_RNG_PD.ReadOnly = true;
            TXTB_RNG_PD.Size = new Size(305, 22);
            TXTB_RNG_PD.TabIndex = 43;
            TXTB_RNG_PD.TextAlign = HorizontalAlignment.Center;

            // 
            // label7
            // 
            label7.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            label7.AutoSize = true;
            label7.Font = new Font("Segoe UI Semibold", 9F, FontStyle.Bold);
            label7.Location = new Point(3, 101);
            label7.Name = "label7";
            label7.Size = new Size(67, 20);
            label7.TabIndex = 36;
            label7.Text = "RNG";
            label7.TextAlign = ContentAlignment.MiddleRight;
            // 
            // LBL_PD4
            // 
            LBL_PD4.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            LBL_PD4.AutoSize = true;
            LBL_PD4.Font = new Font("Segoe UI Semibold", 9F, FontStyle.Bold);
            LBL_PD4.Location = new Point(3, 81);
            LBL_PD4.Name = "LBL_PD4";
            LBL_PD4.Size = new Size(67, 20);
            LBL_PD4.TabIndex = 14;
            LBL_PD4.Text = "S4";
            LBL_PD4.TextAlign = ContentAlignment.MiddleRight;
            // 
            // LBL_PD3
            // 
            LBL_PD3.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            LBL_PD3.AutoSize = true;
            LBL_PD3.Font = new Font("Segoe UI Semibold", 9F, FontStyle.Bold);
            LBL_PD3.Location = new Point(3, 61);
            LBL_PD3.Name = "LBL_PD3";
            LBL_PD3.Size = new Size(67, 20);
            LBL_PD3.TabIndex = 13;
            LBL_PD3.Text = "S3";
            LBL_PD3.TextAlign = ContentAlignment.MiddleRight;
            // 
            // LBL_PD2
            // 
            LBL_PD2.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            LBL_PD2.AutoSize = true;
            LBL_PD2.Font = new Font("Segoe UI Semibold", 9F, FontStyle.Bold);
            LBL_PD2.Location = new Point(3, 41);
            LBL_PD2.Name = "LBL_PD2";
            LBL_PD2.Size = new Size(67, 20);
            LBL_PD2.TabIndex = 12;
            LBL_PD2.Text = "S2";
            LBL_PD2.TextAlign = ContentAlignment.MiddleRight;
            // 
            // LBL_DATOS_B
            // 
            LBL_DATOS_B.AutoSize = true;
            LBL_DATOS_B.Dock = DockStyle.Fill;
            LBL_DATOS_B.Font = new Font("MS Reference Sans Serif", 9F, FontStyle.Bold);
            LBL_DATOS_B.Location = new Point(76, 0);
            LBL_DATOS_B.Name = "LBL_DATOS_B";
            LBL_DATOS_B.Size = new Size(149, 21);
            LBL_DATOS_B.TabIndex = 0;
            LBL_DATOS_B.Text = "BABOR";
            LBL_DATOS_B.TextAlign = ContentAlignment.BottomCenter;
            // 
            // LBL_DATOS_E
            // 
            LBL_DATOS_E.AutoSize = true;
            LBL_DATOS_E.Dock = DockStyle.Fill;
            LBL_DATOS_E.Font = new Font("MS Reference Sans Serif", 9F, FontStyle.Bold);
            LBL_DATOS_E.Location = new Point(231, 0);
            LBL_DATOS_E.Name = "LBL_DATOS_E";
            LBL_DATOS_E.Size = new Size(150, 21);
            LBL_DATOS_E.TabIndex = 1;
            LBL_DATOS_E.Text = "ESTRIBOR";
            LBL_DATOS_E.TextAlign = ContentAlignment.BottomCenter;
            // 
            // TXTB_PD1B
            // 
            TXTB_PD1B.BackColor = SystemColors.ButtonHighlight;
            TXTB_PD1B.BorderStyle = BorderStyle.None;
            TXTB_PD1B.Dock = DockStyle.Fill;
            TXTB_PD1B.Font = new Font("MS Reference Sans Serif", 9F);
            TXTB_PD1B.Location = new Point(76, 27);
            TXTB_PD1B.Margin = new Padding(3, 6, 3, 6);
            TXTB_PD1B.Name = "TXTB_PD1B";
            TXTB_PD1B.ReadOnly = true;
            TXTB_PD1B.Size = new Size(149, 22);
            TXTB_PD1B.TabIndex = 2;
            TXTB_PD1B.TextAlign = HorizontalAlignment.Center;
            // 
            // TXTB_PD2B
            // 
            TXTB_PD2B.BackColor = SystemColors.ButtonHighlight;
            TXTB_PD2B.BorderStyle = BorderStyle.None;
            TXTB_PD2B.Dock = DockStyle.Fill;
            TXTB_PD2B.Font = new Font("MS Reference Sans Serif", 9F);
            TXTB_PD2B.Location = new Point(76, 47);
            TXTB_PD2B.Margin = new Padding(3, 6, 3, 6);
            TXTB_PD2B.Name = "TXTB_PD2B";
            TXTB_PD2B.ReadOnly = true;
            TXTB_PD2B.Size = new Size(149, 22);
            TXTB_PD2B.TabIndex = 3;
            TXTB_PD2B.TextAlign = HorizontalAlignment.Center;
            // 
            // TXTB_PD1E
            // 
            TXTB_PD1E.BackColor = SystemColors.ButtonHighlight;
            TXTB_PD1E.BorderStyle = BorderStyle.None;
            TXTB_PD1E.Dock = DockStyle.Fill;
            TXTB_PD1E.Font = new Font("MS Reference Sans Serif", 9F);
            TXTB_PD1E.Location = new Point(231, 27);
            TXTB_PD1E.Margin = new Padding(3, 6, 3, 6);
            TXTB_PD1E.Name = "TXTB_PD1E";
            TXTB_PD1E.ReadOnly = true;
            TXTB_PD1E.Size = new Size(150, 22);
            TXTB_PD1E.TabIndex = 4;
            TXTB_PD1E.TextAlign = HorizontalAlignment.Center;
            // 
            // TXTB_PD2E
            // 
            TXTB_PD2E.BackColor = SystemColors.ButtonHighlight;
            TXTB_PD2E.BorderStyle = BorderStyle.None;
            TXTB_PD2E.Dock = DockStyle.Fill;
            TXTB_PD2E.Font = new Font("MS Reference Sans Serif", 9F);
            TXTB_PD2E.Location = new Point(231, 47);
            TXTB_PD2E.Margin = new Padding(3, 6, 3, 6);
            TXTB_PD2E.Name = "TXTB_PD2E";
            TXTB_PD2E.ReadOnly = true;
            TXTB_PD2E.Size = new Size(150, 22);
            TXTB_PD2E.TabIndex = 5;
            TXTB_PD2E.TextAlign = HorizontalAlignment.Center;

            // 
            // TXTB_PD3B
            // 
            TXTB_PD3B.BackColor = SystemColors.ButtonHighlight;
            TXTB_PD3B.BorderStyle = BorderStyle.None;
            TXTB_PD3B.Dock = DockStyle.Fill;
            TXTB_PD3B.Font = new Font("MS Reference Sans Serif", 9F);
            TXTB_PD3B.Location = new Point(76, 67);
            TXTB_PD3B.Margin = new Padding(3, 6, 3, 6);
            TXTB_PD3B.Name = "TXTB_PD3B";
            TXTB_PD3B.ReadOnly = true;
            TXTB_PD3B.Size = new Size(149, 22);
            TXTB_PD3B.TabIndex = 6;
            TXTB_PD3B.TextAlign = HorizontalAlignment.Center;
            // 
            // TXTB_PD3E
            // 
            TXTB_PD3E.BackColor = SystemColors.ButtonHighlight;
            TXTB_PD3E.BorderStyle = BorderStyle.None;
            TXTB_PD3E.Dock = DockStyle.Fill;
            TXTB_PD3E.Font = new Font("MS Reference Sans Serif", 9F);
            TXTB_PD3E.Location = new Point(231, 67);
            TXTB_PD3E.Margin = new Padding(3, 6, 3, 6);
            TXTB_PD3E.Name = "TXTB_PD3E";
            TXTB_PD3E.ReadOnly = true;
            TXTB_PD3E.Size = new Size(150, 22);
            TXTB_PD3E.TabIndex = 7;
            TXTB_PD3E.TextAlign = HorizontalAlignment.Center;
            // 
            // TXTB_PD4B
            // 
            TXTB_PD4B.BackColor = SystemColors.ButtonHighlight;
            TXTB_PD4B.BorderStyle = BorderStyle.None;
            TXTB_PD4B.Dock = DockStyle.Fill;
            TXTB_PD4B.Font = new Font("MS Reference Sans Serif", 9F);
            TXTB_PD4B.Location = new Point(76, 87);
            TXTB_PD4B.Margin = new Padding(3, 6, 3, 6);
            TXTB_PD4B.Name = "TXTB_PD4B";
            TXTB_PD4B.ReadOnly = true;
            TXTB_PD4B.Size = new Size(149, 22);
            TXTB_PD4B.TabIndex = 8;
            TXTB_PD4B.TextAlign = HorizontalAlignment.Center;
            // 
            // TXTB_PD4E
            // 
            TXTB_PD4E.BackColor = SystemColors.ButtonHighlight;
            TXTB_PD4E.BorderStyle = BorderStyle.None;
            TXTB_PD4E.Dock = DockStyle.Fill;
            TXTB_PD4E.Font = new Font("MS Reference Sans Serif", 9F);
            TXTB_PD4E.Location = new Point(231, 87);
            TXTB_PD4E.Margin = new Padding(3, 6, 3, 6);
            TXTB_PD4E.Name = "TXTB_PD4E";
            TXTB_PD4E.ReadOnly = true;
            TXTB_PD4E.Size = new Size(150, 22);
            TXTB_PD4E.TabIndex = 9;
            TXTB_PD4E.TextAlign = HorizontalAlignment.Center;
            // 
            // LABL_PD1
            // 
            LABL_PD1.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            LABL_PD1.AutoSize = true;
            LABL_PD1.Font = new Font("Segoe UI Semibold", 9F, FontStyle.Bold);
            LABL_PD1.Location = new Point(3, 21);
            LABL_PD1.Name = "LABL_PD1";
            LABL_PD1.Size = new Size(67, 20);
            LABL_PD1.TabIndex = 10;
            LABL_PD1.Text = "S1";
            LABL_PD1.TextAlign = ContentAlignment.MiddleRight;
            // 
            // formsPlot1
            // 
            formsPlot1.BackColor = SystemColors.ButtonHighlight;
            formsPlot1.Dock = DockStyle.Fill;
            formsPlot1.Location = new Point(0, 0);
            formsPlot1.Margin = new Padding(3, 3, 51, 3);
            formsPlot1.Name = "formsPlot1";
            formsPlot1.Size = new Size(852, 640);
            formsPlot1.TabIndex = 0;
            // 
            // Form1
            // 
            AutoScaleDimensions = new SizeF(144F, 144F);
            AutoScaleMode = AutoScaleMode.Dpi;
            ClientSize = new Size(1260, 779);
            Controls.Add(main_split);
            Controls.Add(statusStrip1);
            Controls.Add(toolStrip1);
            Controls.Add(menuStrip1);
            MainMenuStrip = menuStrip1;
            Margin = new Padding(3, 6, 3, 6);
            Name = "Form1";
            Text = "HeelMetrics";
            WindowState = FormWindowState.Maximized;
            Load += Form1_Load;
            menuStrip1.ResumeLayout(false);
            menuStrip1.PerformLayout();
            toolStrip1.ResumeLayout(false);
            toolStrip1.PerformLayout();
            main_split.Panel1.ResumeLayout(false);
            main_split.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)main_split).EndInit();
            main_split.ResumeLayout(false);
            tableLayoutPanel1.ResumeLayout(false);
            GROUPBOX_SERIES.ResumeLayout(false);
            PANEL_SERIES.ResumeLayout(false);
            PANEL_SERIES.PerformLayout();
            tableLayoutPanel2.ResumeLayout(false);
            groupBox1.ResumeLayout(false);
            tableLayoutPanel3.ResumeLayout(false);
            tableLayoutPanel3.PerformLayout();
            groupBox2.ResumeLayout(false);
            tableLayoutPanel4.ResumeLayout(false);
            tableLayoutPanel4.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }

        private MenuStrip menuStrip1;
        private ToolStripMenuItem archivoToolStripMenuItem;
        private ToolStripMenuItem nuevoToolStripMenuItem;
        private ToolStripMenuItem abrirToolStripMenuItem;
        private ToolStripMenuItem guardarToolStripMenuItem;
        private ToolStripMenuItem TS_GUARDARCOMO;
        private ToolStripMenuItem TS_PDF;
        private ToolStripMenuItem medicionToolStripMenuItem;
        private ToolStripMenuItem metodoToolStripMenuItem;
        private ToolStripMenuItem botavaraStripMenuItem1;
        private ToolStripMenuItem tangonesToolStripMenuItem;
        private ToolStrip toolStrip1;
        private ToolStripButton BTN_MEDICION;
        private ToolStripButton BTN_RESULT;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripButton BTN_PLAY;
        private ToolStripButton BTN_PAUSE;
        private ToolStripButton BTN_BASURA;
        private ToolStripLabel LBL_TIME;
        private ToolStripSeparator toolStripSeparator5;
        private ToolStripLabel LBL_SIGNO;
        private ToolStripLabel LBL_NAME;
        private ToolStripLabel LBL_ANG;
        private StatusStrip statusStrip1;
        private UI.SplitContainerConBuffer main_split;
        private TableLayoutPanel tableLayoutPanel1;
        private GroupBox GROUPBOX_SERIES;
        private TableLayoutPanel PANEL_SERIES;
        private UI.BotonSerie ESTRIBOR_2;
        private UI.BotonSerie BABOR_3;
        private UI.BotonSerie ESTRIBOR_1;
        private UI.BotonSerie BABOR_1;
        private UI.BotonSerie BABOR_2;
        private UI.BotonSerie ESTRIBOR_3;
        private UI.BotonSerie BABOR_4;
        private UI.BotonSerie ESTRIBOR_4;
        private Panel panel3;
        private TableLayoutPanel tableLayoutPanel2;
        private GroupBox groupBox1;
        private TableLayoutPanel tableLayoutPanel3;
        private Label LBL_M;
        private Label LBL_KG;
        private UI.TextBoxConPlaceholder TXTB_WD;
        private Label LBL_WD;
        private UI.TextBoxConPlaceholder TXTB_W;
        private Label LBL_W;
        private GroupBox groupBox2;
        private TableLayoutPanel tableLayoutPanel4;
        private Label label1;
        private TextBox TXTB_RNG_PD;
        private Label label7;
        private Label LBL_PD4;
        private Label LBL_PD3;
        private Label LBL_PD2;
        private Label LBL_DATOS_B;
        private Label LBL_DATOS_E;
        private TextBox TXTB_PD1B;
        private TextBox TXTB_PD2B;
        private TextBox TXTB_PD1E;
        private TextBox TXTB_PD2E;
        private TextBox TXTB_PD3B;
        private TextBox TXTB_PD3E;
        private TextBox TXTB_PD4B;
        private TextBox TXTB_PD4E;
        private Label LABL_PD1;
        private ScottPlot.WinForms.FormsPlot formsPlot1;
    }
}
