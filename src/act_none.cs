/*
 * Shows version information fetched through SEND in a fixed-size window. The constructor expects a
 * pipe-separated reply of version, date and download path, and fills both labels from it. If the
 * call or the split fails, the download picture is hidden and a connection error text is shown
 * instead. Clicking the picture opens the download path in iexplore.exe and closes the window,
 * while Anuluj only closes it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using FenbeNia;
namespace FenbeNia
{
    public class act_none : Form
    {
        string NAVIREO_VERSION = null;
        
        string[] NAVIREO_DATA = null;
        private IContainer components;
        private GroupBox groupBox3;
        private Button button2;
        private Label label1;
        private PictureBox pictureBox1;
        private PictureBox pictureBox2;
        private ToolTip toolTip1;
        private Label label10;
        string NAVIREO_WERSJA = null;
        string NAVIREO_DATA_P = null;
        string NAVIREO_LINK = null;
        public act_none()
        {
            InitializeComponent();
            
            SEND send = new SEND();
            try
            {
                send.GetNavireoVersion();
                // A reply with fewer than three parts throws at the missing index and lands in the
                // catch; "a|b" fails at index 2.
                NAVIREO_DATA = send.Response().Split('|');
                NAVIREO_WERSJA = NAVIREO_DATA[0];
                NAVIREO_DATA_P = NAVIREO_DATA[1];
                NAVIREO_LINK=NAVIREO_DATA[2];
                label1.Text = "Najnowsza wersja " + NAVIREO_WERSJA + " z dnia " + NAVIREO_DATA_P;
                label10.Text = "Twój sklep nie jest już kompatybilny z programem FenbeNia. System sklepu został zaktualizowany, nowa aplikacja jest przygotowana do pobrania i jest dostępna pod adresem: https://downloads.example/"+NAVIREO_LINK;
            }
            catch 
            {
                pictureBox2.Visible=false;
                label10.Text = "Wystąpił bład przy połączeniu z serwerem weryfikacji, prosimy odczekać kilka minut i spróbować ponownie";
            }
        }
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(act_none));
            this.label10 = new System.Windows.Forms.Label();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.label1 = new System.Windows.Forms.Label();
            this.button2 = new System.Windows.Forms.Button();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.groupBox3.SuspendLayout();
            this.SuspendLayout();
            this.label10.Location = new System.Drawing.Point(8, 24);
            this.label10.Name = "label10";	
            this.label10.Size = new System.Drawing.Size(320, 67);
            this.label10.TabIndex = 0;
            this.pictureBox2.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("pictureBox2.BackgroundImage")));
            this.pictureBox2.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pictureBox2.Location = new System.Drawing.Point(71, 115);
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.Size = new System.Drawing.Size(200, 64);
            this.pictureBox2.TabIndex = 2;
            this.pictureBox2.TabStop = false;
            this.toolTip1.SetToolTip(this.pictureBox2, "Kliknij tutaj aby pobrać program FenbeNia");
            this.pictureBox2.Click += new System.EventHandler(this.click);
            this.pictureBox1.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("pictureBox1.BackgroundImage")));
            this.pictureBox1.Location = new System.Drawing.Point(0, 0);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(164, 275);
            this.pictureBox1.TabIndex = 1;
            this.pictureBox1.TabStop = false;
            this.label1.Location = new System.Drawing.Point(8, 208);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(320, 24);
            this.label1.TabIndex = 3;
            this.button2.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.button2.Location = new System.Drawing.Point(424, 241);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(75, 23);
            this.button2.TabIndex = 9;
            this.button2.Text = "Anuluj";
            this.button2.Click += new System.EventHandler(this.Button2Click);
            this.groupBox3.Controls.Add(this.label1);
            this.groupBox3.Controls.Add(this.pictureBox2);
            this.groupBox3.Controls.Add(this.label10);
            this.groupBox3.Cursor = System.Windows.Forms.Cursors.Default;
            this.groupBox3.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.groupBox3.Location = new System.Drawing.Point(169, 0);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(329, 237);
            this.groupBox3.TabIndex = 8;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Uwaga";
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(504, 268);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.pictureBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.Name = "act_none";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "FenbeNia";
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.groupBox3.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        void Button2Click(object sender, EventArgs e)
        {
            this.Close();
        }

        void Button1Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// The picture is hidden whenever the constructor's fetch fails, so a click here comes
        /// after the link part was set.
        /// </summary>
        void click(object sender, EventArgs e)
        {
            System.Diagnostics.Process p = new System.Diagnostics.Process();
            p.StartInfo.FileName = "iexplore.exe";
            p.StartInfo.Arguments = "https://downloads.example/" + NAVIREO_LINK;
            p.Start();
            p.Dispose();
            this.Close();
        }
    }
}
