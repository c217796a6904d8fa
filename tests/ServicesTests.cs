/*
 * Checks the lower services one at a time: DBASE statement helpers and their failure counter,
 * trigger removal and re-creation, the SEND command round trip including an unreachable host, and
 * PLAY_SOUND driven by its setup key. NativeStderr captures what native code writes to descriptor
 * 2 by redirecting that descriptor into a file around an action. Such output does not pass through
 * Console.Error, so it cannot be caught any other way.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using NUnit.Framework;

namespace FenbeNia.Tests
{
    [TestFixture]
    public class ServicesTests : InRunFolder
    {
        [Test]
        public void DatabaseSelectsInsertsUpdatesDeletesAndCountsFailures()
        {
            // The row goes through insert and update and is then looked up with SA, after which
            // GET_ROWS_COUNT reports 1. After delete, EXECUTE_SELECT returns 0 rows for the same
            // name.
            DBASE dbase = new DBASE();
            dbase.insert("ElreLor_removed_tran", "tran_name", "'ZK 9/2026'");
            dbase.update("ElreLor_removed_tran", "tran_name='ZK 10/2026'", "tran_name='ZK 9/2026'");
            dbase.SA("ElreLor_removed_tran", "tran_name='ZK 10/2026'");
            Assert.AreEqual(1, dbase.GET_ROWS_COUNT());
            dbase.delete("ElreLor_removed_tran", "tran_name='ZK 10/2026'");
            Assert.AreEqual(0, dbase.EXECUTE_SELECT("select * from ElreLor_removed_tran where tran_name='ZK 10/2026'", "ElreLor_removed_tran"));
            // No statement has failed so far. The two calls on a missing table then raise
            // GET_FAILURES to 2 rather than throwing out of the test.
            Assert.AreEqual(0, dbase.GET_FAILURES());
            Assert.AreEqual("12,0000", dbase.SO("st_Stan", "tw_Stan", "st_TowId=1 and st_MagId=1"));
            dbase.SA("brak_tabeli", "1=1");
            dbase.insert("brak_tabeli", "a", "1");
            Assert.AreEqual(2, dbase.GET_FAILURES());
        }

        [Test]
        public void TriggersAreRemovedEvenWhenOneIsGoneAndCreatedAgainOnce()
        {
            DBASE dbase = new DBASE();
            string tables = "select count(*) from sysobjects where type='U' and name like 'ElreLor%'";
            string count = Erp.Value(tables);
            // One trigger is dropped beforehand, so removal has to carry on past a trigger that is
            // already gone. Afterwards no trigger with the ElreLor prefix remains.
            Erp.Run("DROP TRIGGER ElreLor_TwTowar_Update");
            dbase.REMOVE_TRIGGER();
            dbase.RemoveTriggerUpd10();
            dbase.RemoveTriggerUpdUserData();
            Assert.AreEqual("0", Erp.Value("select count(*) from sysobjects where type='TR' and name like 'ElreLor%'"));
            // Every create runs twice, and the count of 6 shows that the second pass adds no
            // duplicates. The unchanged table count shows that creating triggers adds no ElreLor
            // tables.
            for (int start = 0; start < 2; start++)
            {
                dbase.CREATE_TRIGGER_TWTOWAR();
                dbase.CREATE_TRIGGER_DOKPOZYCJA();
                dbase.CreateTriggerUpd10();
                dbase.CreateTriggerUpdUserData();
            }
            Assert.AreEqual("6", Erp.Value("select count(*) from sysobjects where type='TR' and name like 'ElreLor%'"));
            Assert.AreEqual(count, Erp.Value(tables));
        }

        [Test]
        public void ShopAnswersCommandsAndFailuresGiveError()
        {
            SEND send = new SEND();
            // Response returns the answer to the last SEND_AND_LOAD: the value for STAT and
            // CHECK_ITEMID, OK for ACTIVE, and something other than OK for an unknown command.
            send.SEND_AND_LOAD("STAT", "<data>1</data>");
            Assert.AreEqual("1", send.Response());
            send.SEND_AND_LOAD("ACTIVE", "<active>True</active><itemId>77</itemId>");
            Assert.AreEqual("OK", send.Response());
            send.SEND_AND_LOAD("CHECK_ITEMID", "<itemId>77</itemId>");
            Assert.AreEqual("1", send.Response());
            send.SEND_AND_LOAD("BRAK_POLECENIA", "");
            Assert.AreNotEqual("OK", send.Response());

            // A 20000-character Polish text ending in &, +, % and # must arrive unchanged through
            // PostData. That requires the body to be encoded for these characters and sent without
            // truncation.
            string text = new string('ż', 20000) + " & + % #";
            send.PostData("UPDATE_20", "<opis>" + text + "</opis><itemId>77</itemId>");
            Assert.AreEqual("OK", send.Response());
            Assert.AreEqual(text, Shop.Last("UPDATE_20", 77)["opis"]);

            // With the log emptied and an unreachable host, the failed send yields ERROR and the
            // command name is written to the log. READ_SETUP restores the link before any
            // assertion can stop the test.
            File.WriteAllText("_log/_log.log", "");
            send.SetHostLink("http://127.0.0.1:1");
            send.SEND_AND_LOAD("STAT", "<data>1</data>");
            send.READ_SETUP();
            Assert.AreEqual("ERROR", send.Response());
            StringAssert.Contains("STAT", File.ReadAllText("_log/_log.log"));
        }

        [DllImport("libc")] static extern int dup(int fd);
        [DllImport("libc")] static extern int dup2(int fd, int fd2);
        [DllImport("libc")] static extern int open(string path, int flags, int mode);
        [DllImport("libc")] static extern int close(int fd);

        /// <summary>What native code writes to standard error while the action runs.</summary>
        static string NativeStderr(Action action)
        {
            // Descriptor 2 is saved with dup and then replaced by stderr.txt. The extra descriptor
            // is closed at once because descriptor 2 now holds the file, and finally puts the
            // saved one back even if the action throws.
            int saved = dup(2);
            int fd = open("stderr.txt", 0x241, 420);
            dup2(fd, 2);
            close(fd);
            try { action(); }
            finally { dup2(saved, 2); close(saved); }
            return File.ReadAllText("stderr.txt");
        }

        [Test]
        public void SoundPlaysOnlyWhenSwitchedOn()
        {
            PLAY_SOUND sound = new PLAY_SOUND();
            sound.READ_SETUP();
            // With the default setup, the sound call reports the wav file on native stderr.
            // play_sound=0 silences it only after READ_SETUP reloads the settings, and the final
            // READ_SETUP picks up the restored value.
            StringAssert.Contains("PlaySound: powiadomienie.wav", NativeStderr(sound.PLAY));
            using (Setting.Set("play_sound", "0"))
            {
                sound.READ_SETUP();
                Assert.AreEqual("", NativeStderr(sound.PLAY));
            }
            sound.READ_SETUP();
        }
    }
}
