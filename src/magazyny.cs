/*
 * Shows a checklist of warehouses. initialize_list fills a ListView from sl_Magazyn rows with
 * mag_Id>0. It ticks each row whose symbol is stored as true in the ini section named magazyny
 * plus the navireo_baza setting. Clicking the list enables Zapisz zmiany, which writes every row
 * back to that section by symbol and by row index, adds a count, and disables the button again.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using FenbeNia;
namespace FenbeNia
{
    public class magazyny : Form
    {

        private Button zamknij_button;
        private Panel panel1;
        private Button zapisz_zmiany_button;
        private ListView listView1;
        string baza = null;
        /// <summary>
        /// The ini file is opened inside the system folder, so every save goes to fenbenia.ini
        /// there.
        /// </summary>
        string folderini = Environment.GetFolderPath(Environment.SpecialFolder.System);
        /// <summary>
        /// Numbers rows from 1 and is never reset; it matches the row index because initialize_list
        /// runs only from the constructor.
        /// </summary>
        int next = 0;
        private DBASE dbase = new DBASE();

        public magazyny()
        {
            InitializeComponent();
            initialize_list();
        }
        //Kod stworzony przez edytor wizualny
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(magazyny));
            this.listView1 = new System.Windows.Forms.ListView();
            this.zapisz_zmiany_button = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.zamknij_button = new System.Windows.Forms.Button();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // listView1
            // 
            this.listView1.Location = new System.Drawing.Point(7, 7);
            this.listView1.Name = "listView1";
            this.listView1.Size = new System.Drawing.Size(483, 201);
            this.listView1.TabIndex = 3;
            this.listView1.UseCompatibleStateImageBehavior = false;
            this.listView1.Click += new System.EventHandler(this.listView1_Click);
            // 
            // zapisz_zmiany_button
            // 
            this.zapisz_zmiany_button.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.zapisz_zmiany_button.Location = new System.Drawing.Point(335, 5);
            this.zapisz_zmiany_button.Name = "zapisz_zmiany_button";
            this.zapisz_zmiany_button.Size = new System.Drawing.Size(84, 23);
            this.zapisz_zmiany_button.TabIndex = 102;
            this.zapisz_zmiany_button.Text = "Zapisz zmiany";
            this.zapisz_zmiany_button.Click += new System.EventHandler(this.zapisz_zmiany_button_Click);
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(102)))), ((int)(((byte)(153)))));
            this.panel1.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("panel1.BackgroundImage")));
            this.panel1.Controls.Add(this.zapisz_zmiany_button);
            this.panel1.Controls.Add(this.zamknij_button);
            this.panel1.Location = new System.Drawing.Point(-4, 216);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(528, 32);
            this.panel1.TabIndex = 2;
            // 
            // zamknij_button
            // 
            this.zamknij_button.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.zamknij_button.Location = new System.Drawing.Point(426, 5);
            this.zamknij_button.Name = "zamknij_button";
            this.zamknij_button.Size = new System.Drawing.Size(72, 23);
            this.zamknij_button.TabIndex = 101;
            this.zamknij_button.Text = "Zamknij";
            this.zamknij_button.Click += new System.EventHandler(this.zamknij_button_click);
            // 
            // magazyny
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(498, 248);
            this.Controls.Add(this.listView1);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "magazyny";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Dostępne magazyny";
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        private void zamknij_button_click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void initialize_list()
        {
            try
            {
                listView1.Visible = true;
                listView1.LabelEdit = true;
                listView1.Enabled = true;
                listView1.FullRowSelect = true;
                listView1.GridLines = true;
                listView1.View = View.Details;
                listView1.Columns.Clear();
                listView1.Items.Clear();
                listView1.CheckBoxes = true;

                listView1.Columns.Add("L.P.", 40, HorizontalAlignment.Left);
                listView1.Columns.Add("Kod magazynu", 100, HorizontalAlignment.Left);
                listView1.Columns.Add("Nazwa magazynu", 320, HorizontalAlignment.Left);
                // The zero-width fourth column holds mag_Id, which saving reads back as
                // SubItems[3].
                listView1.Columns.Add("", 0, HorizontalAlignment.Left);
                
                baza = SYSTEM.LoadIni("setup", "navireo_baza");

                dbase.SA("sl_Magazyn", "mag_Id>0");
                int rows_count = dbase.GET_ROWS_COUNT();
                if (rows_count > 0)
                {
                    for (int i = 0; i < rows_count; i++)
                    {
                        next++;
                        listView1.Items.Add(next.ToString());
                        try
                        {
                            // A missing or non-boolean ini value throws in bool.Parse and leaves
                            // the row unticked; Items[i] is the item just added because the list
                            // was cleared above.
                            string ini = SYSTEM.LoadIni("magazyny" + baza, dbase.dax().Tables[0].Rows[i]["mag_Symbol"].ToString());
                            bool ini_t = bool.Parse(ini);
                            if (ini_t)
                            {
                                listView1.Items[i].Checked = true;
                            }
                        }
                        catch { }
                        // SubItems[0] is the item text, so these three become SubItems 1 to 3:
                        // symbol, name and id.
                        listView1.Items[listView1.Items.Count - 1].SubItems.Add(dbase.dax().Tables[0].Rows[i]["mag_Symbol"].ToString());
                        listView1.Items[listView1.Items.Count - 1].SubItems.Add(dbase.dax().Tables[0].Rows[i]["mag_Nazwa"].ToString());
                        listView1.Items[listView1.Items.Count - 1].SubItems.Add(dbase.dax().Tables[0].Rows[i]["mag_Id"].ToString());
                    }
                }
            }
            catch { }
        }
        private void zapisz_zmiany_button_Click(object sender, EventArgs e)
        {
            int num_w = listView1.Items.Count;
            for (int i = 0; i < num_w; i++)
            {
                // Each row is stored twice, under its symbol as True or False and under its index
                // as id|flag; row 0 with mag_Id 5 ticked gives key 0 = "5|True", and num tells
                // readers how many index keys exist.
                save_INI(listView1.Items[i].SubItems[1].Text, listView1.Items[i].Checked.ToString());
                save_INI(i.ToString(), listView1.Items[i].SubItems[3].Text+"|"+listView1.Items[i].Checked.ToString());
            }
            save_INI("num", num_w.ToString());
            zapisz_zmiany_button.Enabled = false;
        }


        public void save_INI(string what, string val)
        {
            Ini.IniFile ini = new Ini.IniFile(folderini + "\\fenbenia.ini");
            // The section name is reread from setup on every write, so it matches the one
            // initialize_list used only while navireo_baza stays unchanged.
            ini.IniWriteValue("magazyny"+SYSTEM.LoadIni("setup", "navireo_baza"), what, val);
        }

        void listView1_Click(object sender, EventArgs e)
        {
            // Saving is disabled after each save and becomes possible again after any click on the
            // list.
            zapisz_zmiany_button.Enabled = true;
        }
    }
}
