/*
 * These tests drive the warehouse dialogs, the scanner, settings reload, the error log and reports
 * through real controls and menu items. They then check the settings file, list contents and log
 * files that result. Controls are found by name anywhere in a form's tree, and menu items are
 * clicked through the main form's menu strip. Several tests change database rows or settings and
 * put them back before they end, so later tests see the expected data.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using NUnit.Framework;

namespace FenbeNia.Tests
{
    [TestFixture]
    public class DialogTests : InRunFolder
    {
        static T Find<T>(Control form, string name) where T : Control
        {
            // The search is recursive and takes the first match. A missing name makes index 0
            // throw instead of returning null.
            return (T)form.Controls.Find(name, true)[0];
        }

        static void Click(string menuItem)
        {
            foreach (ToolStripMenuItem menu in Program.Form.MainMenuStrip.Items)
                foreach (ToolStripItem item in menu.DropDownItems)
                    if (item.Name == menuItem) { item.PerformClick(); return; }
            // This is reached only when no drop-down item has that name, and the failure message
            // is the name itself.
            Assert.Fail(menuItem);
        }

        [Test]
        public void WarehousesSaveTheirTicksForTheUpdate()
        {
            using (magazyny dialog = new magazyny())
            {
                dialog.Show();
                ListView list = Find<ListView>(dialog, "listView1");
                Assert.AreEqual(2, list.Items.Count);
                Assert.AreEqual("Magazyn hurtowy", list.Items[1].SubItems[2].Text);
                list.Items[1].Checked = true;
                Button save = Find<Button>(dialog, "zapisz_zmiany_button");
                save.PerformClick();
                // The save button disabling itself is taken as the sign that the save finished.
                Assert.IsFalse(save.Enabled);
            }
            // Each list row is stored under its index as "id|checked". Index 0 keeps warehouse 1
            // unticked and index 1 holds warehouse 2, now ticked. A fresh dialog must then show
            // the tick again.
            Assert.AreEqual("1|False", SYSTEM.LoadIni("magazynyERP_DEMO", "0"));
            Assert.AreEqual("2|True", SYSTEM.LoadIni("magazynyERP_DEMO", "1"));
            using (magazyny dialog = new magazyny())
                Assert.IsTrue(Find<ListView>(dialog, "listView1").Items[1].Checked);
        }

        [Test]
        public void WarehouseSplitSavesAndRestoresBothPairs()
        {
            using (wholesaler_split dialog = new wholesaler_split())
            {
                dialog.Show();
                ComboBox mag1 = Find<ComboBox>(dialog, "ws_mag1");
                // The combo stays disabled until ws_move is ticked. Index 0 is the "none" entry,
                // so index 1 picks the first real warehouse.
                Assert.IsFalse(mag1.Enabled);
                Find<CheckBox>(dialog, "ws_move").Checked = true;
                Assert.AreEqual(" -Brak - ", mag1.Items[0].ToString());
                mag1.SelectedIndex = 1;
                Assert.IsTrue(Find<TextBox>(dialog, "ws_cecha1").Enabled);
                Find<TextBox>(dialog, "ws_cecha1").Text = "Hurt";
                Find<ComboBox>(dialog, "ws_mag2").SelectedIndex = 0;
                // The warehouse is renamed before the save and renamed back after it. The saved
                // value must therefore be the id 2, not a name.
                Erp.Run("update sl_Magazyn set mag_Nazwa='Hurtownia' where mag_Id=2");
                Find<Button>(dialog, "zapisz_zmiany_button").PerformClick();
                Erp.Run("update sl_Magazyn set mag_Nazwa='Magazyn hurtowy' where mag_Id=2");
            }
            Assert.AreEqual("True", SYSTEM.LoadIni("setup", "navireo_move_ws"));
            Assert.AreEqual("2", SYSTEM.LoadIni("setup", "navireo_ws_mag1_magazyn"), "Magazyn hurtowy, renamed meanwhile");
            // Picking the "none" entry, index 0, saves "0".
            Assert.AreEqual("0", SYSTEM.LoadIni("setup", "navireo_ws_mag2_magazyn"));
            // An extra warehouse is present while the second dialog loads. The restored selection
            // must still be "Magazyn hurtowy", so it is matched by id rather than by list
            // position.
            Erp.Run("insert into sl_Magazyn values(3, 'AAA', 'Magazyn zewnętrzny', 0, '')");
            using (wholesaler_split dialog = new wholesaler_split())
            {
                dialog.Show();
                Erp.Run("delete from sl_Magazyn where mag_Id=3");
                Assert.AreEqual("Magazyn hurtowy", Find<ComboBox>(dialog, "ws_mag1").SelectedItem.ToString(), "a warehouse added before it");
                Assert.AreEqual("Hurt", Find<TextBox>(dialog, "ws_cecha1").Text);
                Find<CheckBox>(dialog, "ws_move").Checked = false;
                Find<Button>(dialog, "zapisz_zmiany_button").PerformClick();
            }
            Assert.AreEqual("False", SYSTEM.LoadIni("setup", "navireo_move_ws"));
        }

        [Test]
        public void ScannerListsWhereAValueIsHeld()
        {
            Program.Form.textBox1.Text = "Hurtownik";
            Click("skaner_item");
            ListView list = Program.Form.listView1;
            // Only one cell holds "Hurtownik", and it is shown as table, column and key
            // "ckh_Id=1".
            Assert.AreEqual(1, list.Items.Count);
            Assert.AreEqual("sl_CechaKh|ckh_Nazwa|ckh_Id=1", list.Items[0].Text + "|" + list.Items[0].SubItems[1].Text + "|" + list.Items[0].SubItems[2].Text);
            Program.Form.textBox1.Text = "Nie ma takiej wartości";
            Click("skaner_item");
            Assert.AreEqual(0, list.Items.Count);
            // The scanner replaced the list's columns and rows, so a reload brings back the
            // settings list that later tests read.
            new RELOAD_ALL().RELOAD();
        }

        [Test]
        public void ReloadShowsChangedSettings()
        {
            using (Setting.Set("navireo_magazyn_nazwa", "Magazyn hurtowy"))
            {
                Click("przeladuj_item");
                // Row 3, third column, shows navireo_magazyn_nazwa. Once the using block restores
                // the setting, a second reload must show the old value again.
                Assert.AreEqual("Magazyn hurtowy", Program.Form.listView1.Items[3].SubItems[2].Text);
            }
            Click("przeladuj_item");
            Assert.AreEqual("Magazyn główny", Program.Form.listView1.Items[3].SubItems[2].Text);
        }

        [Test]
        public void ErrorLogIsSavedWholeAndKeptWhenTheReportCannotBeSent()
        {
            LOG log = new LOG();
            File.Delete("_error_log/_errorlog.log");
            log.save_error_log("Blad aktualizacji towaru 12345");
            // The shorter second text must replace the first completely, with no leftover tail
            // from the longer save.
            Assert.AreEqual("Blad aktualizacji towaru 12345", File.ReadAllText("_error_log/_errorlog.log"), "first save");
            log.save_error_log("Blad aktualizacji towaru 1");
            Assert.AreEqual("Blad aktualizacji towaru 1", File.ReadAllText("_error_log/_errorlog.log"), "shorter save");

            foreach (string copy in Directory.GetFiles("_error_log", "_error_log*")) File.Delete(copy);
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // Under en-US the date contains slashes, yet exactly one copy of the log must still be
            // created.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            try { log.report(); }
            finally { Thread.CurrentThread.CurrentCulture = culture; }
            Assert.AreEqual(1, Directory.GetFiles("_error_log", "_error_log*").Length, "copy made with a slash as date separator");
            // Sending is expected to fail here. The log keeps its content and the status label
            // reports the failure.
            Assert.AreEqual("Blad aktualizacji towaru 1", File.ReadAllText("_error_log/_errorlog.log"));
            StringAssert.StartsWith("Nie udało się wysłać raportu", Find<Label>(Program.Form, "status_label").Text);
        }

        [Test]
        public void ReportsAreWrittenAndReadBack()
        {
            RAPORT raport = new RAPORT();
            raport.SAVE("akt", "Zaktualizowano 5 towarów");
            raport.SAVE("akt", "Zaktualizowano 1 towar");
            // SAVE overwrites the file, so only the last text remains, followed by a newline.
            // Opening a missing report throws FileNotFoundException.
            Assert.AreEqual("Zaktualizowano 1 towar" + Environment.NewLine, raport.open("_akt_log.log"));
            Assert.Throws<FileNotFoundException>(delegate { raport.open("_brak_log.log"); });
        }
    }
}
