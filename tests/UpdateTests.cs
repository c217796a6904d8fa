using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using NUnit.Framework;

namespace FenbeNia.Tests
{
    [TestFixture]
    public class UpdateTests : InRunFolder
    {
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
            new LOG().clear_last_update();
            int ends = Shop.Requests("UPDATE_END").Count;
            UPDATE_TOWAR update = new UPDATE_TOWAR();
            update.akt_line();
            Pump(() => Shop.Requests("UPDATE_END").Count >= ends + 5, 120);
            Assert.AreEqual(ends + 5, Shop.Requests("UPDATE_END").Count);

            Assert.AreEqual("True", Shop.Last("ACTIVE", 1)["active"]);
            foreach (string command in new[] { "UPDATE_1", "UPDATE_2", "UPDATE_3", "UPDATE_4", "UPDATE_5", "UPDATE_6", "UPDATE_7", "UPDATE_9", "UPDATE_13", "CHECK_ITEMID" })
                Assert.IsNotNull(Shop.Last(command, 1), command);
            Assert.AreEqual("0", Shop.Last("UPDATE_END", 1)["error"]);
            Assert.AreEqual("10", Shop.Last("UPDATE_3", 1)["avl"]);
            Assert.IsTrue(File.ReadAllText("ftp/sklep/_opisy/1.html").Contains("charset=UTF-8"));
            Assert.IsTrue(File.Exists("ftp/sklep/_pic/1_0.jpg"));
            Assert.IsNotNull(Erp.Value("select crc from ElreLor_description where itemId=1"));
            Assert.IsNotNull(Erp.Value("select crc from ElreLor_Pic where Pic_Id=1"));
            Assert.AreEqual("http://127.0.0.1:18080/show.php?id=1", Erp.Value("select tw_WWW from tw__Towar where tw_Id=1"));
            Assert.AreEqual("False", Shop.Last("ACTIVE", 2)["active"]);
            Assert.AreEqual("False", Shop.Last("ACTIVE", 3)["active"]);
            Assert.IsNotNull(Shop.Last("UPDATE_10", 4));
            Assert.AreEqual("True", Shop.Last("UPDATE_9", 5)["is_gratis"]);
            Assert.IsTrue(((string)Shop.Last("UPDATE_1", 5)["kpl_avl"]) == "2");
        }
    }
}
