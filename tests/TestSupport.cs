using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Web.Script.Serialization;
using System.Windows.Forms;
using NUnit.Framework;

namespace FenbeNia.Tests
{
    /// <summary>
    /// The run folder of the test command (settings file, logs, stand-ins' files) holds the real
    /// main window, shown once as the program shows it.
    /// </summary>
    [SetUpFixture]
    public class Program
    {
        public static MainForm Form;
        public static bool TimerStarted;

        [SetUp]
        public void Start()
        {
            Environment.CurrentDirectory = Environment.GetEnvironmentVariable("FENBENIA_RUN");
            Form = new MainForm();
            Form.Show();
            Application.DoEvents();
            // The export timer is checked by the start test; the exports are called by their own tests.
            Timer timer = (Timer)typeof(MainForm).GetField("export_timer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Form);
            TimerStarted = timer.Enabled && timer.Interval == 10000;
            timer.Stop();
        }

        [TearDown]
        public void Stop()
        {
            Form.Close();
        }
    }

    /// <summary>
    /// NUnit restores the working folder after each test, so each test enters the run folder.
    /// </summary>
    public class InRunFolder
    {
        [SetUp]
        public void EnterRunFolder()
        {
            Environment.CurrentDirectory = Environment.GetEnvironmentVariable("FENBENIA_RUN");
        }
    }

    static class Shop
    {
        /// <summary>The requests that the shop stand-in recorded, oldest first.</summary>
        public static List<Dictionary<string, object>> Requests(string command)
        {
            var all = new List<Dictionary<string, object>>();
            if (!File.Exists("shop.json")) return all;
            var state = (Dictionary<string, object>)new JavaScriptSerializer { MaxJsonLength = int.MaxValue }.DeserializeObject(File.ReadAllText("shop.json"));
            foreach (Dictionary<string, object> r in (object[])state["requests"])
                if (command == null || (string)r["command"] == command) all.Add(r);
            return all;
        }

        public static Dictionary<string, object> Tags(Dictionary<string, object> request)
        {
            return (Dictionary<string, object>)request["tags"];
        }

        /// <summary>The tags of the last request of that command.</summary>
        public static Dictionary<string, object> Latest(string command)
        {
            var all = Requests(command);
            return Tags(all[all.Count - 1]);
        }

        /// <summary>The tags of the last request of that command for that item, or null.</summary>
        public static Dictionary<string, object> Last(string command, int itemId)
        {
            Dictionary<string, object> last = null;
            foreach (var r in Requests(command))
                foreach (string key in new[] { "itemId", "tw_Id", "tc_IdTowar", "tw_id" })
                    if (Tags(r).ContainsKey(key) && (string)Tags(r)[key] == itemId.ToString()) last = Tags(r);
            return last;
        }
    }

    static class Erp
    {
        public static string Value(string sql)
        {
            DBASE dbase = new DBASE();
            dbase.EXECUTE_SELECT(sql, "");
            return dbase.dax().Tables[0].Rows.Count == 0 ? null : dbase.dax().Tables[0].Rows[0][0].ToString();
        }

        public static void Run(string sql)
        {
            new DBASE().EXECUTE_UPDATE(sql, "x");
        }
    }

    static class Setting
    {
        /// <summary>Sets a setup key for the duration of the returned scope.</summary>
        public static IDisposable Set(string key, string value)
        {
            string old = SYSTEM.LoadIni("setup", key);
            SYSTEM.SaveIni(key, value);
            return new Restore(delegate { SYSTEM.SaveIni(key, old); });
        }

        class Restore : IDisposable
        {
            MethodInvoker undo;
            public Restore(MethodInvoker undo) { this.undo = undo; }
            public void Dispose() { undo(); }
        }
    }
}
