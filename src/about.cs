/*
 * Shows a borderless, topmost splash window centred on screen. It fades in on a timer, stays at
 * full opacity for three seconds and then closes itself, and a click closes it at any time.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

namespace FenbeNia
{
    public class about : System.Windows.Forms.Form
    {
        private IContainer components;
        private System.Windows.Forms.Timer timer1;
        /// <summary>
        /// Counts from 0 to 100, and one more closes the form. Opacity is fOpacity / 100.
        /// </summary>
        private float fOpacity = 0;

        public about(int swith)
        {
            InitializeComponent();
            // Starts fully transparent, so nothing shows before the first timer tick raises the
            // opacity.
            this.Opacity = 0;
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(about));
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // timer1
            // 
            this.timer1.Enabled = true;
            this.timer1.Interval = 10;
            this.timer1.Tick += new System.EventHandler(this.timer_tick);
            // 
            // about
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.BackColor = System.Drawing.Color.Black;
            this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
            this.ClientSize = new System.Drawing.Size(450, 250);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MinimizeBox = false;
            this.Name = "about";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.TopMost = true;
            this.Load += new System.EventHandler(this.AboutLoad);
            this.Click += new System.EventHandler(this.splash_click);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Each 10 ms tick adds 1%, so the fade takes about 100 ticks. At full opacity the next
        /// tick comes after 3 seconds and closes the form, which meanwhile still takes a click.
        /// </summary>
        private void timer_tick(object sender, EventArgs e)
        {
            try
            {
                fOpacity++;
                if (fOpacity > 100)
                {
                    timer1.Enabled = false;
                    this.Close();
                    return;
                }
                // fOpacity is a float, so 37 / 100 gives 0.37. With integer division, every step
                // below 100 would give 0.
                this.Opacity = fOpacity / 100;

                if (fOpacity == 100)
                {
                    timer1.Interval = 3000;
                }
            }
            catch
            {
                // Any failure while fading closes the form rather than leaving it on screen.
                this.Close();
            }
        }

        private void splash_click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void AboutLoad(object sender, EventArgs e)
        {
        }
    }
}
