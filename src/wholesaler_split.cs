/*
 * A settings dialog lets the user turn on a per-attribute warehouse split and pick two warehouses
 * from the sl_Magazyn table, each paired with a goods attribute text. The constructor runs
 * Refresh, which reads the connection details and saved choices through SYSTEM.LoadIni and calls
 * WS_Fill for each list. WS_Fill rebuilds a list from the database and reselects the saved
 * warehouse by its id. Each change handler enables the save button, and saving writes the choices
 * back through SYSTEM.SaveIni and SaveMagInfo. List entries are MyComboBoxItem objects, so the
 * lists show names while the code reads ids.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlClient;

namespace FenbeNia
{
	public class wholesaler_split : System.Windows.Forms.Form
	{
        /// <summary>
        /// Replaced on every WS_Fill call, so only the adapter and data set of the last fill
        /// remain.
        /// </summary>
        private SqlDataAdapter da;
        private System.Data.DataSet ds;
        private System.Windows.Forms.CheckBox ws_move;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox ws_cecha1;
        private System.Windows.Forms.ComboBox ws_mag1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox ws_cecha2;
        private System.Windows.Forms.ComboBox ws_mag2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.GroupBox groupBox1;

        /// <summary>
        /// Filled by Refresh and read by WS_Fill when it builds the connection string, so Refresh
        /// must load them before any fill.
        /// </summary>
        private string navireo_server = null;
        private string navireo_user = null;
        private string navireo_pass = null;
        private string navireo_base = null;
        private System.Windows.Forms.Button zamknij_button;
        private System.Windows.Forms.Button zapisz_zmiany_button;
        private System.Windows.Forms.Panel panel1;
        private System.ComponentModel.IContainer components = null;

        // Klasa do obsługi tego co jest wyświetlane w listboxie ale interpretowane jak ValueMember
        public class MyComboBoxItem
        {
            public MyComboBoxItem(String name, Int32 value)
            {
                this._name = name;
                this._value = value;
            }
            // klasa musi nadpisać metodę ToString aby wyświetliły się właściwe dane
            public override String ToString()
            {
                return this._name;
            }
            /// <summary>
            /// The warehouse id: 0 for the placeholder, otherwise mag_Id. WS_Fill matches it
            /// against the saved id, and SaveMagInfo writes it.
            /// </summary>
            public Int32 Value
            {
                get { return this._value; }
                set { this._value = value; }
            }
            private String _name;
            private Int32 _value;
        }

        public wholesaler_split()
		{
            // The controls and their event wiring must exist before Refresh touches them.
            InitializeComponent();
            Refresh();
        }

        private void Refresh()
        {
            navireo_server=SYSTEM.LoadIni("setup","navireo_server");
            navireo_base=SYSTEM.LoadIni("setup", "navireo_baza");
            navireo_user=SYSTEM.LoadIni("setup", "navireo_user");
            navireo_pass=SYSTEM.LoadIni("setup", "navireo_pass");
            try
            {
                // A missing value, or text other than "True"/"False", makes bool.Parse throw. The
                // empty catch then leaves the check box unchecked and the controls as the designer
                // set them.
                bool tmp = bool.Parse(SYSTEM.LoadIni("setup", "navireo_move_ws"));
                if (tmp == true)
                {
                    WS_Fill(1);
                    WS_Fill(2);
                    // Setting Checked raises ws_move_change, which fills both lists again and
                    // enables the save button.
                    ws_move.Checked = true;
                    ws_cecha1.Text = SYSTEM.LoadIni("setup", "navireo_ws_cecha1");
                    ws_cecha2.Text = SYSTEM.LoadIni("setup", "navireo_ws_cecha2");
                }
                else
                {
                    // The lists need no change here, because the designer already starts them
                    // disabled.
                    ws_cecha1.Enabled = false;
                    ws_cecha2.Enabled = false;
                }
            }
            catch
            {
            }
            // Loading the saved values raised the change handlers; nothing has been changed yet.
            zapisz_zmiany_button.Enabled = false;
        }

        private void Zamknij_buttonClick(object sender, System.EventArgs e)
        {
            Close();
        }

        private void Zapisz_zmiany_buttonClick(object sender, System.EventArgs e)
        {
            try
            {
                // With the split on, every key is written. With it off, only the flag is written,
                // so the earlier warehouse and attribute values stay stored and come back on the
                // next fill.
                if (ws_move.Checked == true)
                {
                    // The selected index and the warehouse id are saved separately. WS_Fill
                    // restores the selection by the id.
                    SYSTEM.SaveIni("navireo_move_ws", ws_move.Checked.ToString());
                    SYSTEM.SaveIni("navireo_ws_mag1_index", ws_mag1.SelectedIndex.ToString());
                    SYSTEM.SaveIni("navireo_ws_mag2_index", ws_mag2.SelectedIndex.ToString());
                    SYSTEM.SaveIni("navireo_ws_cecha1", ws_cecha1.Text);
                    SYSTEM.SaveIni("navireo_ws_cecha2", ws_cecha2.Text);
                    SaveMagInfo();
                }
                else
                {
                    SYSTEM.SaveIni("navireo_move_ws", ws_move.Checked.ToString());
                }
                // Reached only when every save succeeded. If a save throws, the button stays
                // enabled so the user can try again.
                zapisz_zmiany_button.Enabled = false;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Nie udało się zapisać ustawień: " + ex.Message, "FenbeNia", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }      

        private void SaveMagInfo()
        {
            // Index 0 is the " -Brak - " placeholder. For it the id "0" is saved.
            if (ws_mag1.SelectedIndex == 0)
            {
                SYSTEM.SaveIni("navireo_ws_mag1_magazyn", "0");
            }
            else
            {
                // The selected item holds its warehouse's own id, also where names repeat. With
                // nothing selected, Items[-1] throws and the save handler reports it.
                SYSTEM.SaveIni("navireo_ws_mag1_magazyn", ((MyComboBoxItem)ws_mag1.Items[ws_mag1.SelectedIndex]).Value.ToString());
            }
            if (ws_mag2.SelectedIndex == 0)
            {
                SYSTEM.SaveIni("navireo_ws_mag2_magazyn", "0");
            }
            else
            {
                SYSTEM.SaveIni("navireo_ws_mag2_magazyn", ((MyComboBoxItem)ws_mag2.Items[ws_mag2.SelectedIndex]).Value.ToString());
            }           
        }

        private void WS_Fill(int type)
        {
            // The switch picks the list, the text box and the settings key for that list. The rest
            // of the method is shared by both lists.
            ComboBox ws_mag = ws_mag1;
            TextBox ws_cecha = ws_cecha1;
            string SYSTEM_save_magazyn = null;
            switch (type)
            {
                case 1:
                    ws_mag = ws_mag1;
                    ws_cecha = ws_cecha1;
                    SYSTEM_save_magazyn = "navireo_ws_mag1_magazyn";
                    break;
                case 2:
                    ws_mag = ws_mag2;
                    ws_cecha = ws_cecha2;
                    SYSTEM_save_magazyn = "navireo_ws_mag2_magazyn";
                    break;
            }
            try
            {
                // SqlDataAdapter.Fill opens the closed connection itself and closes it again
                // afterwards.
                SqlConnection conn = new SqlConnection("Server=" + navireo_server + ";Database=" + navireo_base + ";User ID=" + navireo_user + ";Password=" + navireo_pass + ";");
                // Position 0 is " -Brak - " (id 0), then the warehouses in mag_Symbol order.
                da=new SqlDataAdapter("select * from sl_Magazyn order by mag_Symbol",conn);
                ds=new DataSet();
                da.Fill(ds,"sl_Magazyn");
                // For example, with 3 warehouses in the table, the list ends with 4 items, and
                // indexes 1 to 3 hold the rows.
                int tmp1=ds.Tables["sl_Magazyn"].Rows.Count;
                ws_mag.Enabled=true;
				ws_mag.Items.Clear();
				// dodanie Brak
                ws_mag.Items.Add(new MyComboBoxItem(" -Brak - ", 0));
                
				for(int ii=0; ii<tmp1; ii=ii+1)
				{
                    // The id is parsed from its string form. A value that is not an integer throws
                    // into the outer catch, which empties and disables this list.
                    ws_mag.Items.Add(new MyComboBoxItem(ds.Tables["sl_Magazyn"].Rows[ii]["mag_Nazwa"].ToString(), int.Parse(ds.Tables["sl_Magazyn"].Rows[ii]["mag_Id"].ToString())));
                }
				try
				{
                    // The saved warehouse id selects its own entry, wherever the warehouse now
                    // stands in the list. This raises SelectedIndexChanged and so enables the save
                    // button. A missing id leaves SelectedIndex at -1, and since -1 is not 0, the
                    // attribute box below is enabled.
                    int zapisany = int.Parse(SYSTEM.LoadIni("setup", SYSTEM_save_magazyn));
                    // The loop does not stop at the first match, so if an id appears twice, the
                    // last matching entry is selected.
                    for (int ii = 0; ii < ws_mag.Items.Count; ii++)
                    {
                        if (((MyComboBoxItem)ws_mag.Items[ii]).Value == zapisany)
                        {
                            ws_mag.SelectedIndex = ii;
                        }
                    }
				}
				catch
				{
				}
                // Example: a saved id of 0 selects index 0, the placeholder, so the attribute box
                // is disabled. Any real warehouse enables it.
                if (ws_mag.SelectedIndex == 0)
                {
                    ws_cecha.Enabled = false;
                }
                else
                {
                    ws_cecha.Enabled = true;
                }
            }
            catch (Exception)
            {
                ws_mag.Enabled = false;
                ws_mag.Items.Clear();
            }
        }

		/// <summary>
		/// Checking the box rebuilds both lists from the database and restores the saved
		/// selections. Unchecking clears and disables all four inputs.
		/// </summary>
		private void ws_move_change(object sender, System.EventArgs e)
		{
            if (ws_move.Checked == true)
            {
                WS_Fill(1);
                WS_Fill(2);
            }
            else
            {
                ws_mag1.Enabled = false;
                ws_mag1.Items.Clear();

                ws_mag2.Enabled = false;
                ws_mag2.Items.Clear();

                ws_cecha1.Enabled = false;
                ws_cecha2.Enabled = false;
            }
            // Any toggle counts as a change, including the one Refresh causes while it loads.
            zapisz_zmiany_button.Enabled = true;
		}

        /// <summary>
        /// Shared by both lists. It picks the matching text box by the control's Name, so the
        /// strings below must match the designer names. Any other name only enables the save
        /// button.
        /// </summary>
        private void ComboBoxSelectionChange(object sender, System.EventArgs e)
		{
            ComboBox _cb = (ComboBox)sender;
            switch (_cb.Name)
            {
                case "ws_mag1":
                    // Index 0 is the placeholder entry, which needs no attribute.
                    if (_cb.SelectedIndex == 0)
                    {
                        ws_cecha1.Enabled = false;
                    }
                    else
                    {
                        ws_cecha1.Enabled = true;
                    }
                    break;
                case "ws_mag2":
                    if (_cb.SelectedIndex == 0)
                    {
                        ws_cecha2.Enabled = false;
                    }
                    else
                    {
                        ws_cecha2.Enabled = true;
                    }
                    break;
            }
            zapisz_zmiany_button.Enabled = true;
		}

		/// <summary>
		/// Any edit to either attribute text marks the form as changed.
		/// </summary>
		private void ws_cecha1_text_change(object sender, System.EventArgs e)
		{
            zapisz_zmiany_button.Enabled = true;
		}

		private void ws_cecha2_text_change(object sender, System.EventArgs e)
		{
            zapisz_zmiany_button.Enabled = true;
		}

		protected override void Dispose( bool disposing )
		{
			// Only on an explicit dispose are the designer components released. The base class
			// then disposes the form and its controls.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Designer layout: both lists and the save button start disabled, and all event handlers
		/// are wired here, before Refresh runs.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(wholesaler_split));
            this.panel1 = new System.Windows.Forms.Panel();
            this.zapisz_zmiany_button = new System.Windows.Forms.Button();
            this.zamknij_button = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.ws_mag2 = new System.Windows.Forms.ComboBox();
            this.ws_cecha2 = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.ws_mag1 = new System.Windows.Forms.ComboBox();
            this.ws_cecha1 = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.ws_move = new System.Windows.Forms.CheckBox();
            this.panel1.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(102)))), ((int)(((byte)(153)))));
            this.panel1.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("panel1.BackgroundImage")));
            this.panel1.Controls.Add(this.zapisz_zmiany_button);
            this.panel1.Controls.Add(this.zamknij_button);
            this.panel1.Location = new System.Drawing.Point(-4, 197);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(528, 32);
            this.panel1.TabIndex = 2;
            // 
            // zapisz_zmiany_button
            // 
            this.zapisz_zmiany_button.Enabled = false;
            this.zapisz_zmiany_button.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.zapisz_zmiany_button.Location = new System.Drawing.Point(311, 5);
            this.zapisz_zmiany_button.Name = "zapisz_zmiany_button";
            this.zapisz_zmiany_button.Size = new System.Drawing.Size(84, 23);
            this.zapisz_zmiany_button.TabIndex = 100;
            this.zapisz_zmiany_button.Text = "Zapisz zmiany";
            this.zapisz_zmiany_button.Click += new System.EventHandler(this.Zapisz_zmiany_buttonClick);
            // 
            // zamknij_button
            // 
            this.zamknij_button.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.zamknij_button.Location = new System.Drawing.Point(400, 5);
            this.zamknij_button.Name = "zamknij_button";
            this.zamknij_button.Size = new System.Drawing.Size(72, 23);
            this.zamknij_button.TabIndex = 101;
            this.zamknij_button.Text = "Zamknij";
            this.zamknij_button.Click += new System.EventHandler(this.Zamknij_buttonClick);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.ws_mag2);
            this.groupBox1.Controls.Add(this.ws_cecha2);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.ws_mag1);
            this.groupBox1.Controls.Add(this.ws_cecha1);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.ws_move);
            this.groupBox1.Location = new System.Drawing.Point(5, 2);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(463, 188);
            this.groupBox1.TabIndex = 3;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Konfiguracja podziału";
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(26, 104);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(162, 19);
            this.label1.TabIndex = 17;
            this.label1.Text = "Pobierz stany z magazynu";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // ws_mag2
            // 
            this.ws_mag2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ws_mag2.Enabled = false;
            this.ws_mag2.Location = new System.Drawing.Point(194, 104);
            this.ws_mag2.Name = "ws_mag2";
            this.ws_mag2.Size = new System.Drawing.Size(226, 21);
            this.ws_mag2.TabIndex = 16;
            this.ws_mag2.SelectedIndexChanged += new System.EventHandler(this.ComboBoxSelectionChange);
            // 
            // ws_cecha2
            // 
            this.ws_cecha2.Location = new System.Drawing.Point(194, 131);
            this.ws_cecha2.Name = "ws_cecha2";
            this.ws_cecha2.Size = new System.Drawing.Size(226, 20);
            this.ws_cecha2.TabIndex = 15;
            this.ws_cecha2.TextChanged += new System.EventHandler(this.ws_cecha2_text_change);
            // 
            // label4
            // 
            this.label4.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.label4.Location = new System.Drawing.Point(26, 131);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(162, 19);
            this.label4.TabIndex = 14;
            this.label4.Text = "dla towarów z cechą";
            this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(26, 51);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(162, 19);
            this.label2.TabIndex = 13;
            this.label2.Text = "Pobierz stany z magazynu";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // ws_mag1
            // 
            this.ws_mag1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ws_mag1.Enabled = false;
            this.ws_mag1.Location = new System.Drawing.Point(194, 51);
            this.ws_mag1.Name = "ws_mag1";
            this.ws_mag1.Size = new System.Drawing.Size(226, 21);
            this.ws_mag1.TabIndex = 12;
            this.ws_mag1.SelectedIndexChanged += new System.EventHandler(this.ComboBoxSelectionChange);
            // 
            // ws_cecha1
            // 
            this.ws_cecha1.Location = new System.Drawing.Point(194, 78);
            this.ws_cecha1.Name = "ws_cecha1";
            this.ws_cecha1.Size = new System.Drawing.Size(226, 20);
            this.ws_cecha1.TabIndex = 11;
            this.ws_cecha1.TextChanged += new System.EventHandler(this.ws_cecha1_text_change);
            // 
            // label3
            // 
            this.label3.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.label3.Location = new System.Drawing.Point(26, 78);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(162, 19);
            this.label3.TabIndex = 10;
            this.label3.Text = "dla towarów z cechą";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // ws_move
            // 
            this.ws_move.Location = new System.Drawing.Point(10, 17);
            this.ws_move.Name = "ws_move";
            this.ws_move.Size = new System.Drawing.Size(444, 24);
            this.ws_move.TabIndex = 0;
            this.ws_move.Text = "Wymuszaj inny magazyn dla stanów magazynowych w zależności od cechy towaru";
            this.ws_move.UseVisualStyleBackColor = true;
            this.ws_move.CheckedChanged += new System.EventHandler(this.ws_move_change);
            // 
            // wholesaler_split
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(475, 229);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "wholesaler_split";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Podział magazynów";
            this.panel1.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);

		}
	}
}
