/*
 * Checks what the main window, opened once for the whole run, leaves after starting: four info
 * rows, event logging on, six triggers, settings written and the export timer started. It also
 * checks how MAIN_DATA keeps, validates and parses the setup file.
 */
using System;
using System.IO;
using NUnit.Framework;

namespace FenbeNia.Tests
{
    [TestFixture]
    public class StartTests : InRunFolder
    {
        [Test]
        public void StartReadsSettingsFillsInfoListPreparesDatabaseAndStartsExportTimer()
        {
            // The rows come in a fixed order, with the value in column 2: the version, 1.4, the
            // database name, then the warehouse name.
            var items = Program.Form.listView1.Items;
            Assert.AreEqual(4, items.Count);
            Assert.AreEqual(MainForm.NAVIREO_VERSION, items[0].SubItems[2].Text);
            Assert.AreEqual("1.4", items[1].SubItems[2].Text);
            Assert.AreEqual("ERP_DEMO", items[2].SubItems[2].Text);
            Assert.AreEqual("Magazyn główny", items[3].SubItems[2].Text);
            Assert.IsTrue(Program.Form.tryb_LOGUJ_ZDARZENIA);
            foreach (string trigger in new[] { "ElreLor_TwTowar_Update", "ElreLor_DokPozycja_insert", "ElreLor_tw_Stan_update", "ElreLor_kh_CechaKh_update", "ElreLor_kh_CechaKh_delete", "ElreLor_khKontrahent_update" })
                Assert.AreEqual(trigger, Erp.Value("select name from sysobjects where type='TR' and name='" + trigger + "'"));
            Assert.AreEqual("True", SYSTEM.LoadIni("setup", "tytul_zamowienia_bool"));
            Assert.IsTrue(Program.TimerStarted);
        }

        [Test]
        public void SettingsKeepExistingValuesAndRejectBadOnes()
        {
            MAIN_DATA main_data = new MAIN_DATA();
            using (Setting.Set("tytul_zamowienia_bool", "False"))
            {
                // create_ini keeps a value that is already present instead of writing the default
                // over it.
                main_data.create_ini();
                Assert.AreEqual("False", main_data.load_inistring("setup", "tytul_zamowienia_bool"));
            }
            // check_ini returns 1 for a usable setup and 0 once url is empty. load_ini throws
            // FormatException on non-numeric text, a missing section reads as empty, and section
            // and key names match regardless of case.
            Assert.AreEqual(1, main_data.check_ini());
            using (Setting.Set("url", ""))
                Assert.AreEqual(0, main_data.check_ini());
            using (Setting.Set("option_step1", "abc"))
                Assert.Throws<FormatException>(delegate { main_data.load_ini("setup", "option_step1"); });
            Assert.AreEqual("", main_data.load_inistring("brak_sekcji", "url"));
            Assert.AreEqual(main_data.load_inistring("setup", "url"), main_data.load_inistring("SETUP", "URL"));
        }
    }
}
