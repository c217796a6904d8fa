/*
 * The main window stores itself in TheMainForm so other classes can reach its list, progress bar
 * and status label. It moves their updates onto the window thread through UI. On load it prepares
 * the settings file, reloads settings, creates database triggers, sends a start report and starts
 * a ten-second timer that runs three exports on each tick. The menu items start the goods update,
 * dictionary uploads, the database scanner, warehouse dialogs, trigger removal and error
 * reporting. Pressing Escape only sets ESCAPE_CLICKED, and the form itself never reads that flag.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace FenbeNia
{
    /// <summary>
    /// Główne okno: lista informacji, pasek postępu, status, dymki w zasobniku, menu z zadaniami
    /// programu i zegar eksportu kontrahentów, dokumentów i warunków handlowych.
    /// </summary>
    public class MainForm : Form
    {
        /// <summary>
        /// This is null until the constructor runs. Any code that reaches the controls through it
        /// before then fails.
        /// </summary>
        public static MainForm TheMainForm = null;
        public const string NAVIREO_VERSION = "1.0.0";
        public static string update_error_reason = "";
        public static string update_prod_additional_data = "";

        public DANE_ZE_SKLEPU dane = new DANE_ZE_SKLEPU();
        public string INI_wersja_navireo = null;
        public string INI_navireo_baza = null;
        public string INI_navireo_magazyn_nazwa = null;
        public bool tryb_LOGUJ_ZDARZENIA = false;
        /// <summary>
        /// The next show_baloon call reads this flag to pick its icon and then resets it to "". It
        /// must therefore be set just before that call.
        /// </summary>
        public string baloon_flag = "";
        public bool ESCAPE_CLICKED = false;
        /// <summary>
        /// This mirrors the checked state of the "Tylko zablokowane towary" item, which toggles
        /// itself on click.
        /// </summary>
        public bool update_non_active_only = false;

        private UPDATE_TOWAR update_towar = null;

        private IContainer components;
        internal ListView listView1;
        public TextBox textBox1;
        private ProgressBar progressBar1;
        private Label status_label;
        private NotifyIcon notifyIcon1;
        private System.Windows.Forms.Timer export_timer;
        private MenuStrip menuStrip1;
        private ToolStripMenuItem aktualizacja_menu;
        private ToolStripMenuItem aktualizuj_item;
        private ToolStripMenuItem tylko_zablokowane_item;
        private ToolStripMenuItem slowniki_item;
        private ToolStripMenuItem narzedzia_menu;
        private ToolStripMenuItem skaner_item;
        private ToolStripMenuItem magazyny_item;
        private ToolStripMenuItem podzial_item;
        private ToolStripMenuItem przeladuj_item;
        private ToolStripMenuItem usun_triggery_item;
        private ToolStripMenuItem raport_item;
        private ToolStripMenuItem pomoc_menu;
        private ToolStripMenuItem wersja_item;
        private ToolStripMenuItem about_item;

        public MainForm()
        {
            // It is assigned before InitializeComponent, so code that runs while the controls are
            // being built already finds the form.
            TheMainForm = this;
            InitializeComponent();
        }

        //Kod stworzony przez edytor wizualny
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.listView1 = new System.Windows.Forms.ListView();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.status_label = new System.Windows.Forms.Label();
            this.notifyIcon1 = new System.Windows.Forms.NotifyIcon(this.components);
            this.export_timer = new System.Windows.Forms.Timer(this.components);
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.aktualizacja_menu = new System.Windows.Forms.ToolStripMenuItem();
            this.aktualizuj_item = new System.Windows.Forms.ToolStripMenuItem();
            this.tylko_zablokowane_item = new System.Windows.Forms.ToolStripMenuItem();
            this.slowniki_item = new System.Windows.Forms.ToolStripMenuItem();
            this.narzedzia_menu = new System.Windows.Forms.ToolStripMenuItem();
            this.skaner_item = new System.Windows.Forms.ToolStripMenuItem();
            this.magazyny_item = new System.Windows.Forms.ToolStripMenuItem();
            this.podzial_item = new System.Windows.Forms.ToolStripMenuItem();
            this.przeladuj_item = new System.Windows.Forms.ToolStripMenuItem();
            this.usun_triggery_item = new System.Windows.Forms.ToolStripMenuItem();
            this.raport_item = new System.Windows.Forms.ToolStripMenuItem();
            this.pomoc_menu = new System.Windows.Forms.ToolStripMenuItem();
            this.wersja_item = new System.Windows.Forms.ToolStripMenuItem();
            this.about_item = new System.Windows.Forms.ToolStripMenuItem();
            this.menuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { this.aktualizacja_menu, this.narzedzia_menu, this.pomoc_menu });
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(684, 24);
            this.menuStrip1.TabIndex = 0;
            // 
            // aktualizacja_menu
            // 
            this.aktualizacja_menu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { this.aktualizuj_item, this.tylko_zablokowane_item, this.slowniki_item });
            this.aktualizacja_menu.Name = "aktualizacja_menu";
            this.aktualizacja_menu.Text = "Aktualizacja";
            this.aktualizuj_item.Name = "aktualizuj_item";
            this.aktualizuj_item.Text = "Aktualizuj towary";
            this.aktualizuj_item.Click += new System.EventHandler(this.aktualizuj_item_Click);
            this.tylko_zablokowane_item.CheckOnClick = true;
            this.tylko_zablokowane_item.Name = "tylko_zablokowane_item";
            this.tylko_zablokowane_item.Text = "Tylko zablokowane towary";
            this.tylko_zablokowane_item.CheckedChanged += new System.EventHandler(this.tylko_zablokowane_item_CheckedChanged);
            this.slowniki_item.Name = "slowniki_item";
            this.slowniki_item.Text = "Wyślij słowniki do sklepu";
            this.slowniki_item.Click += new System.EventHandler(this.slowniki_item_Click);
            // 
            // narzedzia_menu
            // 
            this.narzedzia_menu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { this.skaner_item, this.magazyny_item, this.podzial_item, this.przeladuj_item, this.usun_triggery_item, this.raport_item });
            this.narzedzia_menu.Name = "narzedzia_menu";
            this.narzedzia_menu.Text = "Narzędzia";
            this.skaner_item.Name = "skaner_item";
            this.skaner_item.Text = "Skaner bazy danych";
            this.skaner_item.Click += new System.EventHandler(this.skaner_item_Click);
            this.magazyny_item.Name = "magazyny_item";
            this.magazyny_item.Text = "Magazyny";
            this.magazyny_item.Click += new System.EventHandler(this.magazyny_item_Click);
            this.podzial_item.Name = "podzial_item";
            this.podzial_item.Text = "Podział stanów magazynowych";
            this.podzial_item.Click += new System.EventHandler(this.podzial_item_Click);
            this.przeladuj_item.Name = "przeladuj_item";
            this.przeladuj_item.Text = "Przeładuj ustawienia";
            this.przeladuj_item.Click += new System.EventHandler(this.przeladuj_item_Click);
            this.usun_triggery_item.Name = "usun_triggery_item";
            this.usun_triggery_item.Text = "Usuń triggery";
            this.usun_triggery_item.Click += new System.EventHandler(this.usun_triggery_item_Click);
            this.raport_item.Name = "raport_item";
            this.raport_item.Text = "Wyślij raport błędów";
            this.raport_item.Click += new System.EventHandler(this.raport_item_Click);
            // 
            // pomoc_menu
            // 
            this.pomoc_menu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { this.wersja_item, this.about_item });
            this.pomoc_menu.Name = "pomoc_menu";
            this.pomoc_menu.Text = "Pomoc";
            this.wersja_item.Name = "wersja_item";
            this.wersja_item.Text = "Najnowsza wersja";
            this.wersja_item.Click += new System.EventHandler(this.wersja_item_Click);
            this.about_item.Name = "about_item";
            this.about_item.Text = "O programie";
            this.about_item.Click += new System.EventHandler(this.about_item_Click);
            // 
            // listView1
            // 
            this.listView1.FullRowSelect = true;
            this.listView1.GridLines = true;
            this.listView1.Location = new System.Drawing.Point(8, 32);
            this.listView1.Name = "listView1";
            this.listView1.Size = new System.Drawing.Size(668, 260);
            this.listView1.TabIndex = 1;
            this.listView1.UseCompatibleStateImageBehavior = false;
            this.listView1.View = System.Windows.Forms.View.Details;
            // 
            // textBox1
            // 
            this.textBox1.Location = new System.Drawing.Point(8, 300);
            this.textBox1.Multiline = true;
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(668, 40);
            this.textBox1.TabIndex = 2;
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(8, 348);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(668, 18);
            this.progressBar1.TabIndex = 3;
            // 
            // status_label
            // 
            this.status_label.Location = new System.Drawing.Point(8, 372);
            this.status_label.Name = "status_label";
            this.status_label.Size = new System.Drawing.Size(668, 60);
            this.status_label.TabIndex = 4;
            // 
            // notifyIcon1
            // 
            this.notifyIcon1.Icon = System.Drawing.SystemIcons.Application;
            this.notifyIcon1.Text = "FenbeNia";
            this.notifyIcon1.Visible = true;
            // 
            // export_timer
            // 
            this.export_timer.Interval = 10000;
            this.export_timer.Tick += new System.EventHandler(this.export_timer_Tick);
            // 
            // MainForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(684, 440);
            this.Controls.Add(this.status_label);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.listView1);
            this.Controls.Add(this.menuStrip1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.KeyPreview = true;
            this.MainMenuStrip = this.menuStrip1;
            this.MaximizeBox = false;
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "FenbeNia " + NAVIREO_VERSION;
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.MainForm_KeyDown);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.MainForm_FormClosed);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Wykonuje pracę w wątku okna; wywołana z innego wątku przekazuje ją do kolejki okna.
        /// </summary>
        public void UI(MethodInvoker work)
        {
            // Before the window handle exists, the work runs directly on the calling thread.
            // BeginInvoke queues the work without waiting, so the caller returns before the
            // control has changed.
            if (this.IsHandleCreated && this.InvokeRequired)
            {
                this.BeginInvoke(work);
            }
            else
            {
                work();
            }
        }

        public void READ_SETUP()
        {
            MAIN_DATA main_data = new MAIN_DATA();
            INI_wersja_navireo = main_data.load_inistring("setup", "wersja_navireo");
            INI_navireo_baza = main_data.load_inistring("setup", "navireo_baza");
            INI_navireo_magazyn_nazwa = main_data.load_inistring("setup", "navireo_magazyn_nazwa");
            // Only the exact text "True" turns logging on. Values such as "true" or "" leave it
            // off.
            tryb_LOGUJ_ZDARZENIA = main_data.load_inistring("setup", "loguj_zdarzenia") == "True";
        }

        public void act_proc(int procent, string text)
        {
            UI(delegate
            {
                // The value is clamped to the bar's default range of 0 to 100, because a value
                // outside that range throws. For example, 130 shows as 100 and -5 shows as 0.
                progressBar1.Value = Math.Max(0, Math.Min(100, procent));
                status_label.Text = text;
            });
        }

        /// <summary>
        /// Dymek w zasobniku z ikoną według baloon_flag ("error", "warning", inaczej informacja);
        /// flaga wraca do pustej. Ten sam tekst trafia do paska statusu.
        /// </summary>
        public void show_baloon(string type, string text)
        {
            // The flag is read and cleared on the calling thread before the work is queued. The
            // icon therefore reflects the flag as it was at call time, even if the balloon appears
            // later.
            ToolTipIcon icon = baloon_flag == "error" ? ToolTipIcon.Error : (baloon_flag == "warning" ? ToolTipIcon.Warning : ToolTipIcon.Info);
            baloon_flag = "";
            UI(delegate
            {
                status_label.Text = text;
                notifyIcon1.ShowBalloonTip(3000, "FenbeNia", text, icon);
                new PLAY_SOUND().PLAY();
            });
        }

        private void MainForm_Load(object sender, EventArgs e)
        {
            MAIN_DATA main_data = new MAIN_DATA();
            main_data.create_ini();
            // A zero result only triggers a warning. Startup carries on either way.
            if (main_data.check_ini() == 0)
            {
                MessageBox.Show("Nie ustawiono adresu sklepu (url) w pliku ustawień fenbenia.ini.", "FenbeNia", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            // Startup runs in this order: settings file, settings reload, triggers, start report,
            // then the timer. The first export therefore runs ten seconds after all of these have
            // finished.
            new RELOAD_ALL().RELOAD();
            DBASE dbase = new DBASE();
            dbase.CREATE_TRIGGER_TWTOWAR();
            dbase.CREATE_TRIGGER_DOKPOZYCJA();
            dbase.CreateTriggerUpd10();
            dbase.CreateTriggerUpdUserData();
            new ELRELOR_RAPORT().send("start");
            // The timer ticks on the window thread every 10000 ms. The three exports run one after
            // another on that thread, so a slow export holds up the window.
            export_timer.Start();
        }

        private void export_timer_Tick(object sender, EventArgs e)
        {
            new USER().Export();
            new ExportDocStatus().export();
            new ExportDiscountUser().export();
        }

        private void MainForm_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                // KeyPreview lets the form see Escape even when a child control has focus. Nothing
                // here ever clears the flag.
                ESCAPE_CLICKED = true;
            }
        }

        private void MainForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // The icon is hidden before it is disposed so it leaves the tray at once.
            notifyIcon1.Visible = false;
            notifyIcon1.Dispose();
        }

        private void aktualizuj_item_Click(object sender, EventArgs e)
        {
            update_towar = new UPDATE_TOWAR();
            update_towar.akt_line();
        }

        private void tylko_zablokowane_item_CheckedChanged(object sender, EventArgs e)
        {
            update_non_active_only = tylko_zablokowane_item.Checked;
        }

        private void slowniki_item_Click(object sender, EventArgs e)
        {
            // The three dictionary uploads run in this order on the window thread.
            UPDATE_TOWAR slowniki = new UPDATE_TOWAR();
            slowniki.cecha();
            slowniki.opis_cen();
            slowniki.storage();
        }

        private void skaner_item_Click(object sender, EventArgs e)
        {
            SKANER skaner = new SKANER();
            // The text box supplies the value to search for, and the scanner writes its results
            // into listView1.
            skaner.szukane = textBox1.Text;
            skaner.skan_schema();
            skaner.read_table();
        }

        private void magazyny_item_Click(object sender, EventArgs e)
        {
            new magazyny().ShowDialog(this);
        }

        private void podzial_item_Click(object sender, EventArgs e)
        {
            new wholesaler_split().ShowDialog(this);
        }

        private void przeladuj_item_Click(object sender, EventArgs e)
        {
            new RELOAD_ALL().RELOAD();
        }

        private void usun_triggery_item_Click(object sender, EventArgs e)
        {
            DBASE dbase = new DBASE();
            dbase.REMOVE_TRIGGER();
            // Errors from these two removals are swallowed, so one failing does not stop the
            // other. REMOVE_TRIGGER is not wrapped, so its errors still escape the handler.
            try { dbase.RemoveTriggerUpd10(); }
            catch { }
            try { dbase.RemoveTriggerUpdUserData(); }
            catch { }
        }

        private void raport_item_Click(object sender, EventArgs e)
        {
            // The report runs on a separate thread so the window stays responsive. Its status
            // updates therefore have to go through UI.
            new Thread(new LOG().report).Start();
        }

        private void wersja_item_Click(object sender, EventArgs e)
        {
            new act_none().ShowDialog(this);
        }

        private void about_item_Click(object sender, EventArgs e)
        {
            // This window is shown modeless, unlike the dialogs above, so the main window stays
            // usable.
            new about(0).Show();
        }
    }
}
