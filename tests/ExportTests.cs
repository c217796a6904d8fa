/*
 * Exercises the exports of customers, document payment states and customer terms against the ERP
 * database, checking both the requests the shop recorded and what is left in the ElreLor_user and
 * ElreLor_DocChange queue tables. Each test empties both queue tables first, so any marks an
 * export leaves there come from that test alone. ShopUnreachable points sending at a port nothing
 * listens on and reloads the setup afterwards, so a test can see what a refused send leaves
 * behind.
 */
using System;
using NUnit.Framework;

namespace FenbeNia.Tests
{
    [TestFixture]
    public class ExportTests : InRunFolder
    {
        /// <summary>
        /// The exports under test create their own senders, so the changed host link has to outlive
        /// this SEND instance. READ_SETUP sits in finally so the configured link comes back even
        /// when the action throws, and later tests still reach the shop.
        /// </summary>
        static void ShopUnreachable(Action action)
        {
            new SEND().SetHostLink("http://127.0.0.1:1");
            try { action(); }
            finally { new SEND().READ_SETUP(); }
        }

        /// <summary>
        /// Clearing both queues before every test means the sent-once checks count only rows that
        /// the test itself caused.
        /// </summary>
        [SetUp]
        public void EmptyQueues()
        {
            Erp.Run("delete from ElreLor_user");
            Erp.Run("delete from ElreLor_DocChange");
        }

        [Test]
        public void CustomersAreSentOneACallOnceEach()
        {
            // The first export sends one customer only, customer 2, and its row in ElreLor_user is
            // then marked inserted=1.
            new USER().Export();
            var first = Shop.Latest("INSERT_USER");
            Assert.AreEqual("2", first["a"]);
            Assert.AreEqual("jan.kowalski@example.com", first["b"]);
            Assert.AreEqual("Jan", first["imie"]);
            Assert.AreEqual("Kowalski", first["nazwisko"]);
            Assert.AreEqual("małopolskie", first["l"]);
            Assert.AreEqual("2", first["price_level"]);
            Assert.AreEqual("1", Erp.Value("select inserted from ElreLor_user where kh_Id=2"));
            // sent holds the count so far. The second export must add exactly one request, for the
            // next customer (Anna), which shows that each call sends one customer.
            int sent = Shop.Requests("INSERT_USER").Count;
            new USER().Export();
            Assert.AreEqual("Anna", Shop.Tags(Shop.Requests("INSERT_USER")[sent])["imie"]);
            // A third export finds nobody left to send, because blocked customers, the SKLEP one
            // and customers without e-mail are never sent. The count therefore stays one above
            // sent rather than two.
            new USER().Export();
            Assert.AreEqual(sent + 1, Shop.Requests("INSERT_USER").Count, "blocked, SKLEP and customers without e-mail stay");
        }

        [Test]
        public void CustomerOptionsNarrowTheChoice()
        {
            // With exp_user_opt1 on, only customers of kind 1 are queued, so the single row left
            // in ElreLor_user is customer 3.
            using (Setting.Set("exp_user_opt1", "True"))
                new USER().Export();
            Assert.AreEqual("3", Erp.Value("select kh_Id from ElreLor_user"), "kind 1 only");
            Erp.Run("delete from ElreLor_user");
            // exp_user_opt5 with text id 1 limits the export to customers bearing attribute 1. The
            // second export finds no further match, so the queue holds only 2, and the attribute
            // name travels as cecha.
            using (Setting.Set("exp_user_opt5", "True"))
            using (Setting.Set("exp_user_opt5_text_id", "1"))
            {
                new USER().Export();
                new USER().Export();
            }
            Assert.AreEqual("2", Erp.Value("select group_concat(kh_Id) from ElreLor_user"), "attribute 1 only");
            Assert.AreEqual("Hurtownik", Shop.Latest("INSERT_USER")["cecha"]);
        }

        [Test]
        public void RejectedCustomerIsNotRetried()
        {
            // A refused send still writes the customer's queue row, but with inserted=0. The next
            // export moves on to customer 3 instead of retrying customer 2.
            ShopUnreachable(() => new USER().Export());
            Assert.AreEqual("0", Erp.Value("select inserted from ElreLor_user where kh_Id=2"));
            new USER().Export();
            Assert.AreEqual("3", Erp.Value("select kh_Id from ElreLor_user where inserted=1"));
        }

        [Test]
        public void NewDocumentIsSentThenItsPaymentsUntilPaid()
        {
            // Document 4 enters the queue as new (type 0). While the shop refuses, its row stays
            // type 0 so that it is sent later.
            Erp.Run("insert into ElreLor_DocChange(itemId,type) values(4,0)");
            ShopUnreachable(() => new ExportDocStatus().export());
            Assert.AreEqual("0", Erp.Value("select type from ElreLor_DocChange where itemId=4"), "refused: stays new");

            // Once the shop answers, the document goes out as InsertDoc and its queue row moves to
            // type 1, which from then on only tracks payments.
            new ExportDocStatus().export();
            Assert.AreEqual("FS 2/2026", Shop.Latest("InsertDoc")["dok_NrPelny"]);
            Assert.AreEqual("1", Erp.Value("select type from ElreLor_DocChange where itemId=4"));

            // A refused payment update keeps type 1 but stamps LastUpdate, which puts the row
            // behind the others. The test zeroes LastUpdate to make it due again.
            ShopUnreachable(() => new ExportDocStatus().export());
            Assert.AreNotEqual("0", Erp.Value("select LastUpdate from ElreLor_DocChange where itemId=4"), "refused: waits behind the others");
            Erp.Run("update ElreLor_DocChange set LastUpdate=0");

            // UpdateDoc carries the outstanding amount, formatted with four decimals and a comma:
            // 246 total less 46 already paid gives 200,0000. The row is stamped again so it waits
            // before the next check.
            new ExportDocStatus().export();
            var update = Shop.Latest("UpdateDoc");
            Assert.AreEqual("4", update["external_doc_id"]);
            Assert.AreEqual("200,0000", update["nzf_Wartosc"], "246 less 46 paid");
            Assert.AreNotEqual("0", Erp.Value("select LastUpdate from ElreLor_DocChange where itemId=4"), "waits an hour");

            // A further payment of 200 brings the outstanding amount to 0,0000, and the paid
            // document is then deleted from the queue. The payment row is removed afterwards so
            // later tests see the original balance.
            Erp.Run("insert into nz_FinanseSplata values(2, 1, 200)");
            Erp.Run("update ElreLor_DocChange set LastUpdate=0");
            new ExportDocStatus().export();
            Assert.AreEqual("0,0000", Shop.Latest("UpdateDoc")["nzf_Wartosc"]);
            Assert.IsNull(Erp.Value("select itemId from ElreLor_DocChange where itemId=4"), "paid: removed");
            Erp.Run("delete from nz_FinanseSplata where nzs_Id=2");
        }

        [Test]
        public void UnpaidDocumentWaitsReceiptCountsAndVanishedDocumentIsDropped()
        {
            // Document 3, already sent (type 1), has nothing new to report, so no UpdateDoc goes
            // out. LastUpdate is still stamped, so it waits its turn.
            Erp.Run("insert into ElreLor_DocChange(itemId,type) values(3,1)");
            int updates = Shop.Requests("UpdateDoc").Count;
            new ExportDocStatus().export();
            Assert.AreEqual(updates, Shop.Requests("UpdateDoc").Count);
            Assert.AreNotEqual("0", Erp.Value("select LastUpdate from ElreLor_DocChange where itemId=3"));

            // A receipt tied to document 3 is inserted and the row made due. The update then
            // reports 23,0000 outstanding, so receipts of the document count as payment. The
            // receipt is deleted before the assertion so a failure leaves the data as it was.
            Erp.Run("insert into nz__Finanse values(3, 3, 19, 'KP 1/2026', '2026-12-05 10:00:00', 100, 100)");
            Erp.Run("update ElreLor_DocChange set LastUpdate=0");
            new ExportDocStatus().export();
            Erp.Run("delete from nz__Finanse where nzf_Id=3");
            Assert.AreEqual("23,0000", Shop.Latest("UpdateDoc")["nzf_Wartosc"], "paid by a receipt of the document");

            // A queued id with no matching document is dropped from the queue rather than kept.
            Erp.Run("insert into ElreLor_DocChange(itemId,type) values(99,0)");
            new ExportDocStatus().export();
            Assert.IsNull(Erp.Value("select itemId from ElreLor_DocChange where itemId=99"));
        }

        [Test]
        public void CustomerTermsAreSentAndDequeued()
        {
            // type 2 queues customer terms. The export sends percent, kh_IdFormaP and
            // kh_MaxDokKred for customer 2 and then deletes every type 2 row.
            Erp.Run("insert into ElreLor_DocChange(itemId,type) values(2,2)");
            new ExportDiscountUser().export();
            var terms = Shop.Latest("UpdateUserData");
            Assert.AreEqual("2", terms["kh_id"]);
            Assert.AreEqual("5,0000", terms["percent"]);
            Assert.AreEqual("1", terms["kh_IdFormaP"]);
            Assert.AreEqual("3", terms["kh_MaxDokKred"]);
            Assert.IsNull(Erp.Value("select itemId from ElreLor_DocChange where type=2"));

            // exportByUserId sends the same terms for one customer outside the queue, tagged with
            // command id 7. Here kh_IdFormaP holds the payment term of the form, 14, rather than
            // the form id 1 sent above.
            new ExportDiscountUser().exportByUserId(2, 7);
            terms = Shop.Latest("UpdateUserData");
            Assert.AreEqual("7", terms["command_id"]);
            Assert.AreEqual("14", terms["kh_IdFormaP"], "payment term of the payment form");
        }
    }
}
