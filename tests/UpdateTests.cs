/*
 * Drives product updates end to end: the full run started by akt_line, single-product UPDATE
 * calls, stock and engine options, dictionaries, FTP uploads, and watchdog and retry timers. Each
 * test checks recorded shop requests, uploaded files and values written back into the ERP tables.
 * Runs are driven by timers on the UI thread, so Pump keeps the message loop turning until a
 * condition holds or time runs out, and some tests reach private timers by reflection. Settings
 * changed for a test are followed by Reload so updates read them, and Reload runs again after the
 * scope restores them.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using NUnit.Framework;

namespace FenbeNia.Tests
{
    [TestFixture]
    public class UpdateTests : InRunFolder
    {
        /// <summary>
        /// Pump processes window messages every 20 ms until done() is true or the deadline passes.
        /// It never fails by itself, so callers assert afterwards, and Pump(() =&gt; false, 1) just
        /// lets one second of timer ticks run.
        /// </summary>
        static void Pump(Func<bool> done, int seconds)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!done() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        [Test]
        public void RunSendsEveryProductUploadsFilesAndWritesBack()
        {
            // Completion is counted from the UPDATE_END requests already recorded, so five more
            // mean each of the five products finished.
            new LOG().clear_last_update();
            int ends = Shop.Requests("UPDATE_END").Count;
            UPDATE_TOWAR update = new UPDATE_TOWAR();
            update.akt_line();
            Pump(() => Shop.Requests("UPDATE_END").Count >= ends + 5, 120);
            Assert.AreEqual(ends + 5, Shop.Requests("UPDATE_END").Count);

            // Product 1 is active and receives every section command, and error 0 in UPDATE_END
            // marks a clean finish.
            Assert.AreEqual("True", Shop.Last("ACTIVE", 1)["active"]);
            foreach (string command in new[] { "UPDATE_1", "UPDATE_2", "UPDATE_3", "UPDATE_4", "UPDATE_5", "UPDATE_6", "UPDATE_7", "UPDATE_9", "UPDATE_13", "CHECK_ITEMID" })
                Assert.IsNotNull(Shop.Last(command, 1), command);
            Assert.AreEqual("0", Shop.Last("UPDATE_END", 1)["error"]);
            Assert.AreEqual("10", Shop.Last("UPDATE_3", 1)["avl"]);
            // The description is not sent in UPDATE_4 but uploaded as an HTML file with a UTF-8
            // charset, and the picture as 1_0.jpg. CRCs are stored for both, and the product's web
            // address is written back into tw_WWW.
            Assert.IsFalse(Shop.Last("UPDATE_4", 1).ContainsKey("tw_Charakter"), "the description goes by FTP alone");
            Assert.IsTrue(File.ReadAllText("ftp/sklep/_opisy/1.html").Contains("charset=UTF-8"));
            Assert.IsTrue(File.Exists("ftp/sklep/_pic/1_0.jpg"));
            Assert.IsNotNull(Erp.Value("select crc from ElreLor_description where itemId=1"));
            Assert.IsNotNull(Erp.Value("select crc from ElreLor_Pic where Pic_Id=1"));
            Assert.AreEqual("http://127.0.0.1:18080/show.php?id=1", Erp.Value("select tw_WWW from tw__Towar where tw_Id=1"));
            // Products 2 and 3 are switched off, 4 gets UPDATE_10, and 5 is flagged is_gratis with
            // kpl_avl 2.
            Assert.AreEqual("False", Shop.Last("ACTIVE", 2)["active"]);
            Assert.AreEqual("False", Shop.Last("ACTIVE", 3)["active"]);
            Assert.IsNotNull(Shop.Last("UPDATE_10", 4));
            Assert.AreEqual("True", Shop.Last("UPDATE_9", 5)["is_gratis"]);
            Assert.IsTrue(((string)Shop.Last("UPDATE_1", 5)["kpl_avl"]) == "2");
        }

        static int Count(string command) { return Shop.Requests(command).Count; }

        static void Update(int itemId)
        {
            new UPDATE_TOWAR().UPDATE(itemId);
        }

        static void Reload()
        {
            new RELOAD_ALL().RELOAD();
        }

        [Test]
        public void UnchangedPicturesAndDescriptionsAreSkipped()
        {
            // A second update of unchanged product 1 sends no picture and uploads no description,
            // because the stored CRCs still match. The deleted file is not uploaded again, which
            // shows that the CRC rather than the file decides.
            Update(1);
            int pictures = Count("UPDATE_8");
            File.Delete("ftp/sklep/_opisy/1.html");
            Update(1);
            Assert.AreEqual(pictures, Count("UPDATE_8"));
            Assert.IsFalse(File.Exists("ftp/sklep/_opisy/1.html"));

            // A changed description and a second picture change the CRCs. The new text is
            // uploaded, UPDATE_8 goes out for both pictures, and the local _pic copy is removed
            // after upload. The extra picture row is deleted so later tests see one picture.
            Erp.Run("update tw__Towar set tw_Charakter='<p>Nowy opis</p>' where tw_Id=1");
            Erp.Run("insert into tw_ZdjecieTw select 2, 1, 0, zd_Zdjecie from tw_ZdjecieTw where zd_Id=1");
            Update(1);
            Erp.Run("delete from tw_ZdjecieTw where zd_Id=2");
            Assert.AreEqual("<p>Nowy opis</p>", File.ReadAllText("ftp/sklep/_opisy/1.html"));
            Assert.AreEqual(pictures + 2, Count("UPDATE_8"));
            Assert.IsTrue(File.Exists("ftp/sklep/_pic/1_1.jpg"));
            Assert.IsFalse(File.Exists("_pic/1_1.jpg"), "uploaded pictures are removed");
        }

        [Test]
        public void StockComesFromOneSeveralOrTheFeatureChosenWarehouse()
        {
            // A sale in warehouse 2 is added for the update only. avl stays 10 for the chosen
            // warehouse while all_avl drops to 7, counting sales from both warehouses.
            Erp.Run("insert into dok_Pozycja values(10, 3, 1, 2, 4)");
            Update(1);
            Erp.Run("delete from dok_Pozycja where ob_Id=10");
            Assert.AreEqual("10", Shop.Last("UPDATE_3", 1)["avl"]);
            Assert.AreEqual("7", Shop.Last("UPDATE_3", 1)["all_avl"], "sold from both warehouses");

            // With navireo_move_ws on, a product bearing feature Hurt takes its stock from
            // warehouse 2, giving 35. These keys are saved directly rather than scoped, and only
            // navireo_move_ws is switched back.
            SYSTEM.SaveIni("navireo_move_ws", "True");
            SYSTEM.SaveIni("navireo_ws_cecha1", "Promocja,Hurt");
            SYSTEM.SaveIni("navireo_ws_mag1_magazyn", "2");
            Reload();
            Update(1);
            Assert.AreEqual("35", Shop.Last("UPDATE_3", 1)["avl"], "feature Hurt takes warehouse 2");
            SYSTEM.SaveIni("navireo_move_ws", "False");

            // The warehouse list for ERP_DEMO gets two active entries. With all_mag_akt on,
            // UPDATE_17 sends both stocks, and avl becomes 45 across both warehouses.
            new Ini.IniFile("\\fenbenia.ini").IniWriteValue("magazynyERP_DEMO", "num", "2");
            new Ini.IniFile("\\fenbenia.ini").IniWriteValue("magazynyERP_DEMO", "0", "1|True");
            new Ini.IniFile("\\fenbenia.ini").IniWriteValue("magazynyERP_DEMO", "1", "2|True");
            using (Setting.Set("all_mag_akt", "True"))
            {
                Reload();
                Update(1);
            }
            Reload();
            var all = Shop.Last("UPDATE_17", 1);
            Assert.AreEqual("2", all["num"]);
            Assert.AreEqual("40", all["st_Stan1"]);
            Assert.AreEqual("45", Shop.Last("UPDATE_3", 1)["avl"]);
        }

        [Test]
        public void SwitchesAndOptionsShapeTheUpdate()
        {
            // Turning off upd3 and upd6 sends UPDATE_4_remove and UPDATE_7_remove for those
            // sections. price_recount sends the unit, and with state_mag_recount avl is still 10
            // here.
            using (Setting.Set("upd3", "False"))
            using (Setting.Set("upd6", "False"))
            using (Setting.Set("price_recount", "True"))
            using (Setting.Set("state_mag_recount", "True"))
            {
                Reload();
                Update(1);
            }
            Assert.IsNotNull(Shop.Last("UPDATE_4_remove", 1));
            Assert.IsNotNull(Shop.Last("UPDATE_7_remove", 1));
            Assert.AreEqual("szt.", Shop.Last("UPDATE_2", 1)["price_recount"]);
            Assert.AreEqual("10", Shop.Last("UPDATE_3", 1)["avl"]);

            // export_adt_c_opt with Promocja makes only products bearing that feature active: 5
            // has it and is activated, 1 lacks it and is deactivated.
            using (Setting.Set("export_adt_c_opt", "True"))
            using (Setting.Set("export_adt_c_desc", "Promocja"))
            {
                Reload();
                Update(1);
                Update(5);
            }
            Reload();
            Assert.AreEqual("False", Shop.Last("ACTIVE", 1)["active"], "without the feature");
            Assert.AreEqual("True", Shop.Last("ACTIVE", 5)["active"], "with the feature");

            // An id with no product behind it gets SWITCH_OFF.
            Update(99);
            Assert.IsNotNull(Shop.Last("SWITCH_OFF", 99));
        }

        [Test]
        public void RejectedNameEndsTheProductWithAnError()
        {
            // An empty name is refused: ERROR_NAME is sent, the first info row shows the update
            // error, and update_error_reason starts with the validation message. The name is
            // restored before the assertions so that a failure leaves the data intact.
            Erp.Run("update tw__Towar set tw_Nazwa='' where tw_Id=3");
            Update(3);
            Erp.Run("update tw__Towar set tw_Nazwa='Kabel zasilający' where tw_Id=3");
            Assert.IsNotNull(Shop.Last("ERROR_NAME", 3));
            Assert.AreEqual("błąd aktualizacji", Program.Form.listView1.Items[0].SubItems[1].Text);
            StringAssert.StartsWith("Blad walidacji kodu", MainForm.update_error_reason.Trim());
            Reload();
        }

        /// <summary>
        /// The watchdog is the private timer field of UPDATE_TOWAR, read by reflection.
        /// </summary>
        static System.Windows.Forms.Timer Watchdog(UPDATE_TOWAR update)
        {
            return (System.Windows.Forms.Timer)typeof(UPDATE_TOWAR).GetField("timer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(update);
        }

        /// <summary>Runs the action, answering each question box that it shows.</summary>
        static void Answer(DialogResult answer, MethodInvoker action)
        {
            // Every 50 ms the timer closes each modal form with the given answer. Its ticks run
            // while action is blocked in a dialog, because the modal loop keeps processing
            // messages. It is stopped in finally so it never answers boxes shown by later tests.
            System.Windows.Forms.Timer answering = new System.Windows.Forms.Timer { Interval = 50 };
            answering.Tick += delegate
            {
                foreach (Form form in new ArrayList(Application.OpenForms))
                    if (form.Modal) form.DialogResult = answer;
            };
            answering.Start();
            try { action(); }
            finally { answering.Stop(); }
        }

        [Test]
        public void WatchdogNeitherStartsAProductAgainNorOutlivesItsRun()
        {
            new LOG().clear_last_update();
            int ends = Count("UPDATE_END");
            UPDATE_TOWAR update = new UPDATE_TOWAR();
            System.Windows.Forms.Timer watchdog = Watchdog(update);
            // shorten cuts the watchdog interval to 20 ms whenever the watchdog runs, so it ticks
            // many times during each product. Exactly five UPDATE_END requests must still follow,
            // so a tick never restarts a product, and the watchdog must be off once the run ends.
            System.Windows.Forms.Timer shorten = new System.Windows.Forms.Timer { Interval = 5 };
            shorten.Tick += delegate { if (watchdog.Enabled && watchdog.Interval != 20) watchdog.Interval = 20; };
            shorten.Start();
            update.akt_line();
            Pump(() => Count("UPDATE_END") >= ends + 5 && !watchdog.Enabled, 120);
            // One more second of ticks would expose any late extra request.
            Pump(() => false, 1);
            shorten.Stop();
            Assert.AreEqual(ends + 5, Count("UPDATE_END"), "ticks during a product");
            Assert.IsFalse(watchdog.Enabled);

            Label status = (Label)Program.Form.Controls.Find("status_label", true)[0];
            // A minimum price of 100000 leaves no product to update, so the status reports none
            // and the watchdog is not left running.
            using (Setting.Set("akt_min_price", "100000"))
            {
                Reload();
                update = new UPDATE_TOWAR();
                update.akt_line();
                Pump(() => status.Text.Contains("Brak towarów"), 10);
            }
            Reload();
            Assert.IsFalse(Watchdog(update).Enabled, "nothing to update");

            // With the watchdog started, any question box that COMM shows is answered OK. The run
            // then stops and the watchdog is off.
            update = new UPDATE_TOWAR();
            Watchdog(update).Start();
            Answer(DialogResult.OK, () => update.COMM(0));
            Assert.IsFalse(Watchdog(update).Enabled, "run stopped");
        }

        [Test]
        public void OnlyBlockedProductsAreUpdatedWhenChosen()
        {
            new LOG().clear_last_update();
            int ends = Count("UPDATE_END");
            // update_non_active_only limits the run to blocked products, so only product 2 ends.
            // The flag is reset before asserting so other tests run over all products.
            Program.Form.update_non_active_only = true;
            new UPDATE_TOWAR().akt_line();
            Pump(() => Count("UPDATE_END") > ends, 60);
            Pump(() => false, 1);
            Program.Form.update_non_active_only = false;
            Assert.AreEqual(ends + 1, Count("UPDATE_END"));
            Assert.IsNotNull(Shop.Last("UPDATE_END", 2));
        }

        [Test]
        public void OrdersParcelsAndRemovedTransactionsAreSentOnce()
        {
            // Two invoices for order 1003 carry parcel numbers PN1 and PN2 in the subtitle. Across
            // three updates the numbers go out twice in all, and the last reply shows that the
            // shop already holds one. The removed transaction is sent once, and its queue row is
            // deleted.
            Erp.Run("insert into dok__Dokument(dok_Id,dok_Typ,dok_NrPelny,dok_NrPelnyOryg,dok_Podtytul,dok_PlatnikId) values(10,2,'FS 9/2026','ID zamówienia:1003','NP:PN1',3)");
            Erp.Run("insert into dok__Dokument(dok_Id,dok_Typ,dok_NrPelny,dok_NrPelnyOryg,dok_Podtytul,dok_PlatnikId) values(11,2,'FS 10/2026','ID zamówienia:1003','NP:PN2',3)");
            new DBASE().insert("ElreLor_removed_tran", "tran_name", "'ZK 5/2026'");
            int parcels = Count("TRAN_SEND_SHIPP_NUMBER");
            Update(1);
            Update(1);
            Update(1);
            var replies = Shop.Requests("TRAN_SEND_SHIPP_NUMBER");
            Assert.AreEqual(parcels + 2, replies.Count);
            Assert.AreEqual("|PN1", replies[replies.Count - 1]["reply"], "the shop already holds a number");
            Assert.AreEqual(1, Shop.Requests("TRAN_REMOVED").FindAll(r => (string)Shop.Tags(r)["tran_name"] == "ZK 5/2026").Count);
            Assert.IsNull(Erp.Value("select tran_name from ElreLor_removed_tran"));
        }

        [Test]
        public void EnginesChosenBySetupIni()
        {
            // setup.ini picks the update engine by name. PrepareDataDoDo sends
            // SpecialLocalization, while PrepareDataSpec sends UPDATE_18 filter options, UPDATE_19
            // and the description in UPDATE_20. Deleting the picture CRC makes the picture go out
            // again, and setup.ini is removed and reloaded so later tests use the default engine.
            File.WriteAllText("setup.ini", "[setup]\nupdate_towar=PrepareDataDoDo\n");
            Reload();
            Update(1);
            Assert.AreEqual("2", Shop.Last("SpecialLocalization", 1)["x"]);
            Assert.AreEqual("1", Shop.Last("SpecialLocalization", 1)["h_RodzicId_1"]);

            File.WriteAllText("setup.ini", "[setup]\nupdate_towar=PrepareDataSpec\n");
            Erp.Run("delete from ElreLor_Pic where Pic_Id=1");
            Reload();
            Update(1);
            File.Delete("setup.ini");
            Reload();
            var filters = Shop.Last("UPDATE_18", 1);
            Assert.AreEqual("E27", filters["options1"]);
            Assert.AreEqual("M", filters["options2"]);
            Assert.IsNotNull(Shop.Last("UPDATE_19", 1));
            StringAssert.Contains("Lampa biurkowa", (string)Shop.Last("UPDATE_20", 1)["opis"]);
            // Under this engine, tw_symbol is taken from tw_Pole1.
            Assert.AreEqual("Q3phcm55", Shop.Last("UPDATE_1", 1)["tw_symbol"], "symbol from tw_Pole1");
        }

        [Test]
        public void DictionariesReachTheShop()
        {
            // cecha, opis_cen and storage each send dictionaries, and storage accounts for the
            // last two requests. In order, the last four carry feature names, price names,
            // warehouse names and warehouse addresses, the final one being UPDATE_MAG_DATA.
            UPDATE_TOWAR update = new UPDATE_TOWAR();
            update.cecha();
            update.opis_cen();
            update.storage();
            var last = Shop.Requests(null);
            Assert.AreEqual("Kolor", Shop.Tags(last[last.Count - 4])["twp_Nazwa1"]);
            Assert.AreEqual("Hurtowa", Shop.Tags(last[last.Count - 3])["twp_NazwaCeny2"]);
            Assert.AreEqual("Magazyn hurtowy", Shop.Tags(last[last.Count - 2])["mag_Nazwa2"]);
            Assert.AreEqual("Gdańsk", Shop.Tags(last[last.Count - 1])["adr_Miejscowosc2"]);
            Assert.AreEqual("UPDATE_MAG_DATA", last[last.Count - 1]["command"]);

            // upload_data splits rows on | and fields on ^. The trailing | adds no row, so num is
            // 2 and data_1_1 is the second field of the second row, b.
            update.upload_data("UPDATE_7", "1^a|2^b|");
            var rows = Shop.Latest("UPDATE_7");
            Assert.AreEqual("2", rows["num"]);
            Assert.AreEqual("b", rows["data_1_1"]);
        }

        [Test]
        public void FtpFailureIsLoggedAndTheDescriptionTriedAgain()
        {
            // With the description's CRC and file gone and the FTP host unreachable, the failure
            // is written to the day's _ftp_ log and no CRC is stored. The next update therefore
            // uploads the file.
            Erp.Run("delete from ElreLor_description where itemId=1");
            File.Delete("ftp/sklep/_opisy/1.html");
            string log = "_log/_ftp_" + DateTime.Now.ToString("MM_dd_yy") + ".log";
            File.Delete(log);
            using (Setting.Set("host", "127.0.0.1:1"))
            {
                Reload();
                Update(1);
            }
            Reload();
            Assert.IsTrue(File.Exists(log));
            Assert.IsNull(Erp.Value("select crc from ElreLor_description where itemId=1"));
            Update(1);
            Assert.IsTrue(File.Exists("ftp/sklep/_opisy/1.html"));
        }

        [Test]
        public void ShopWithoutAnswerIsShownAndRetried()
        {
            // With the shop unreachable, the run shows the missing connection and a 10-second
            // resume in the status label and arms the private Clock_update timer. That timer is
            // stopped so it cannot fire during later tests, and the link is restored in finally.
            new LOG().clear_last_update();
            UPDATE_TOWAR update = new UPDATE_TOWAR();
            Label status = (Label)Program.Form.Controls.Find("status_label", true)[0];
            new SEND().SetHostLink("http://127.0.0.1:1");
            try
            {
                update.akt_line();
                Pump(() => status.Text.Contains("Brak połączenia ze sklepem"), 30);
                StringAssert.Contains("Wznawianie za 10 sekund", status.Text);
                System.Windows.Forms.Timer retry = (System.Windows.Forms.Timer)typeof(UPDATE_TOWAR).GetField("Clock_update", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(update);
                Assert.IsTrue(retry.Enabled);
                retry.Stop();
            }
            finally { new SEND().READ_SETUP(); }
        }
    }
}
