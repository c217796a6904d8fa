/*
 * Sends customer and document data from the local database to a remote service, driven by the
 * queue table ElreLor_DocChange, whose rows carry an itemId and a type. ExportDiscountUser builds
 * a tagged text fragment of a customer's discount and credit fields and sends it as
 * UpdateUserData. It does so either for a given id or for the next queued type 2 entry.
 * ExportDocStatus sends a queued new document as InsertDoc and switches its entry to type 1. On
 * later calls it reports payments for type 1 entries as UpdateDoc until they are paid in full.
 * Results are read through dbase.dax() right after the query they belong to.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace FenbeNia
{
    /// <summary>
    /// Builds one customer's settings fragment and sends it under the UpdateUserData name.
    /// </summary>
    public class ExportDiscountUser
    {
        /// <summary>
        /// One instance serves every query in the class, including those made by getData and
        /// getFormaP.
        /// </summary>
        DBASE dbase = new DBASE();
        SEND send = new SEND();
        LOG log = new LOG();

        public ExportDiscountUser()
        { }

        /// <summary>
        /// Returns the named column of the first row of the first table in dbase.dax() as text. It
        /// returns null when any step throws, such as an empty table or an unknown column. The
        /// kh__Kontrahent query has to run before it is called.
        /// </summary>
        string getData(string column)
        {
            string output = null;
            try
            {
                output = dbase.dax().Tables[0].Rows[0][column].ToString();
            }
            catch
            { }

            return output;
        }
        /// <summary>
        /// Returns fp_Termin from sl_FormaPlatnosci for the given fp_Id, or null if the call
        /// throws; the id is quoted as a string literal in the condition.
        /// </summary>
        string getFormaP(string data)
        {
            string output = null;
            try
            {
                output = dbase.SO("fp_Termin", "sl_FormaPlatnosci", "fp_Id='" + data + "'");
            }
            catch (Exception e)
            {
            }
            return output;
        }

        /// <summary>
        /// Sends one customer's settings, tagged with the caller's command_id, and shows a balloon
        /// on an OK response. Unlike export, it does not touch the queue table. An exception
        /// anywhere ends the method silently, with nothing sent after that point.
        /// </summary>
        public void exportByUserId(int kh_id, int command_id)
        {
            string trace = null;
            string khName = null;
            try
            {
                dbase.SA("kh__Kontrahent", "kh_Id=" + kh_id.ToString());

                // When getData returns null or empty for both parts, null concatenates as empty
                // and khName ends up as a single space; the balloon check below relies on that.
                khName = getData("kh_Imie") + " " + getData("kh_Nazwisko");

                // trace starts as null, and the first += treats it as empty, so the fragment
                // begins with the command_id tag.
                trace += "<command_id>" + command_id.ToString() + "</command_id>";
                trace += "<kh_id>" + kh_id + "</kh_id>";
                trace += "<kh_ProcPrzelew>" + getData("kh_ProcPrzelew") + "</kh_ProcPrzelew>";
                trace += "<kh_ProcKredyt>" + getData("kh_ProcKredyt") + "</kh_ProcKredyt>";

                trace += "<kh_ProcKarta>" + dbase.dax().Tables[0].Rows[0]["kh_ProcKredyt"].ToString() + "</kh_ProcKarta>";
                trace += "<kh_ProcGotowka>" + dbase.dax().Tables[0].Rows[0]["kh_ProcKredyt"].ToString() + "</kh_ProcGotowka>";

                // These reads index row 0 directly, so unlike getData a missing customer row
                // throws here, and the outer catch drops the whole send.
                trace += "<kh_MaxDokKred>" + dbase.dax().Tables[0].Rows[0]["kh_MaxDokKred"].ToString() + "</kh_MaxDokKred>";
                trace += "<kh_MaxWartDokKred>" + dbase.dax().Tables[0].Rows[0]["kh_MaxWartDokKred"].ToString() + "</kh_MaxWartDokKred>";
                trace += "<kh_MaxWartKred>" + dbase.dax().Tables[0].Rows[0]["kh_MaxWartKred"].ToString() + "</kh_MaxWartKred>";
                trace += "<kh_ProcPozostalo>" + dbase.dax().Tables[0].Rows[0]["kh_ProcPozostalo"].ToString() + "</kh_ProcPozostalo>";
                trace += "<kh_MaxDniSp>" + dbase.dax().Tables[0].Rows[0]["kh_MaxDniSp"].ToString() + "</kh_MaxDniSp>";
                // The payment form is sent as its fp_Termin value, whereas export sends the raw
                // kh_IdFormaP.
                trace += "<kh_IdFormaP>" + getFormaP(dbase.dax().Tables[0].Rows[0]["kh_IdFormaP"].ToString()) + "</kh_IdFormaP>";

                // The outcome is read afterwards from send.getResponse, and only the exact string
                // OK counts as success.
                send.SEND_AND_LOAD("UpdateUserData", trace);

                if (send.getResponse == "OK")
                {
                    // A single space means both name parts were empty or missing, so the balloon
                    // leaves out the name.
                    if (khName != " ")
                    {
                        MainForm.TheMainForm.show_baloon("Zaktualizowano dane kontrahenta", "Zaktualizowano dane\no kontrahencie: " + khName);
                    }
                    else
                    {
                        MainForm.TheMainForm.show_baloon("Zaktualizowano dane kontrahenta", "Zaktualizowano dane\no kontrahencie");
                    }
                }
            }
            catch (Exception e)
            { }
        }

        /// <summary>
        /// Takes one queued customer change of type 2 per call, sends its discount percent and
        /// credit settings, and removes the entry only on an OK response. A failed send is
        /// therefore retried with the same entry on the next call.
        /// </summary>
        public void export()
        {
            // This lookup is outside the try, so an exception from it reaches the caller; an empty
            // result skips all work.
            string id = dbase.SO_TOP("1", "itemId", "ElreLor_DocChange", "type='2'");
            try
            {
                string trace = "";
                string percent;
                string[] get;
                percent = null;

                if (id != "")
                {
                    try
                    {
                        // The percent comes from sl_Rabat joined on kh_IdRabat, and get[1] is
                        // rt_Procent by the order of the column list. If the call throws or
                        // returns too few values, percent stays null and the percent tag is left
                        // out.
                        get = dbase.SOA("kh_Id,rt_Procent", "kh__Kontrahent inner join sl_Rabat on kh__Kontrahent.kh_IdRabat = sl_Rabat.rt_id", "kh_Id=" + id);

                        percent = get[1];
                    }
                    catch
                    { }

                    trace += "<kh_id>" + id + "</kh_id>";

                    if (percent != null)
                    {
                        trace += "<percent>" + percent + "</percent>";
                    }

                    try
                    {
                        // A failure here is ignored, but the row reads below run in the outer try
                        // only. If they throw, the send is skipped and the queue entry stays.
                        dbase.SA("kh__Kontrahent", "kh_Id=" + id);
                    }
                    catch
                    { }

                    trace += "<kh_ProcPrzelew>" + dbase.dax().Tables[0].Rows[0]["kh_ProcPrzelew"].ToString() + "</kh_ProcPrzelew>";
                    trace += "<kh_ProcKredyt>" + dbase.dax().Tables[0].Rows[0]["kh_ProcKredyt"].ToString() + "</kh_ProcKredyt>";

                    trace += "<kh_ProcKarta>" + dbase.dax().Tables[0].Rows[0]["kh_ProcKredyt"].ToString() + "</kh_ProcKarta>";
                    trace += "<kh_ProcGotowka>" + dbase.dax().Tables[0].Rows[0]["kh_ProcKredyt"].ToString() + "</kh_ProcGotowka>";

                    trace += "<kh_MaxDokKred>" + dbase.dax().Tables[0].Rows[0]["kh_MaxDokKred"].ToString() + "</kh_MaxDokKred>";
                    trace += "<kh_MaxWartDokKred>" + dbase.dax().Tables[0].Rows[0]["kh_MaxWartDokKred"].ToString() + "</kh_MaxWartDokKred>";
                    trace += "<kh_MaxWartKred>" + dbase.dax().Tables[0].Rows[0]["kh_MaxWartKred"].ToString() + "</kh_MaxWartKred>";
                    trace += "<kh_ProcPozostalo>" + dbase.dax().Tables[0].Rows[0]["kh_ProcPozostalo"].ToString() + "</kh_ProcPozostalo>";
                    trace += "<kh_MaxDniSp>" + dbase.dax().Tables[0].Rows[0]["kh_MaxDniSp"].ToString() + "</kh_MaxDniSp>";
                    // The raw kh_IdFormaP is sent here, not the fp_Termin lookup used by
                    // exportByUserId.
                    trace += "<kh_IdFormaP>" + dbase.dax().Tables[0].Rows[0]["kh_IdFormaP"].ToString() + "</kh_IdFormaP>";

                    send.SEND_AND_LOAD("UpdateUserData", trace);

                    if (send.getResponse == "OK")
                    {
                        // The delete matches both the itemId and type 2, so a type 0 or type 1
                        // entry for the same itemId is left in place.
                        dbase.delete("ElreLor_DocChange", "itemId='" + id + "' and type='2'");
                        MainForm.TheMainForm.show_baloon("Zaktualizowano dane kontrahenta", "Zaktualizowano dane\no kontrahencie");
                    }
                }
            }
            catch
            { }
        }
    }

    /// <summary>
    /// Reports documents and their payments from the queue table; each export call does at most one
    /// of its two jobs.
    /// </summary>
    public class ExportDocStatus
    {
        DBASE dbase = new DBASE();
        SEND send = new SEND();
        LOG log = new LOG();
        /// <summary>
        /// Static, so it is shared by all instances. export increments it on every call and the
        /// payment branch resets it. Unless another call reset it in between, it is at least 1 at
        /// the check, so the payment branch runs whenever no new document is queued.
        /// </summary>
        static int check_payment = 0;

        public ExportDocStatus()
        { }

        // type 0 = nowy dokument
        // type 1 = update platnosc dla nowego dokumentu
        // type 2 = update user

        public void export()
        {           
            // A new document entry (type 0 or null) is handled first, and the method returns after
            // it. Payments are checked only on calls that find no such entry.
            string id = dbase.SO_TOP("1", "itemId", "ElreLor_DocChange", "type='0' or type is null");

            check_payment++;

            string trace;
            string number;
            string type;
            string subtype;

            try
            {
                number = "";
                type   = "";
                subtype = "";

                trace = "";

                if (id != "")
                {
                    // The inner join adds the payer's kh_ columns to each document row, so a
                    // document whose dok_PlatnikId matches no customer returns no row. The loop
                    // appends a full set of tags for every returned row, and number, type and
                    // subtype keep the last row's values.
                    dbase.SA("dok__Dokument inner join kh__Kontrahent on dok__Dokument.dok_PlatnikId =  kh__Kontrahent.kh_Id", "dok_Id='" + id + "'");

                    int maxi = dbase.GET_ROWS_COUNT();
                    if (maxi > 0)
                    {

                        for (int i = 0; i < maxi; i++)
                        {
                            number = dbase.dax().Tables[0].Rows[i]["dok_NrPelny"].ToString();
                            type = dbase.dax().Tables[0].Rows[i]["dok_Typ"].ToString();
                            subtype = dbase.dax().Tables[0].Rows[i]["dok_Podtyp"].ToString();

                            trace += "<dok_NrPelny>" + number + "</dok_NrPelny>";

                            trace += "<dok_KwWartosc>" + dbase.dax().Tables[0].Rows[i]["dok_KwWartosc"].ToString() + "</dok_KwWartosc>";
                            trace += "<dok_KwPrzelew>" + dbase.dax().Tables[0].Rows[i]["dok_KwPrzelew"].ToString() + "</dok_KwPrzelew>";
                            trace += "<dok_KwGotowka>" + dbase.dax().Tables[0].Rows[i]["dok_KwGotowka"].ToString() + "</dok_KwGotowka>";
                            trace += "<dok_KwKarta>" + dbase.dax().Tables[0].Rows[i]["dok_KwKarta"].ToString() + "</dok_KwKarta>";
                            trace += "<dok_KwDoZaplaty>" + dbase.dax().Tables[0].Rows[i]["dok_KwDoZaplaty"].ToString() + "</dok_KwDoZaplaty>";
                            trace += "<dok_KwKredyt>" + dbase.dax().Tables[0].Rows[i]["dok_KwKredyt"].ToString() + "</dok_KwKredyt>";
                            trace += "<dok_PlatTermin>" + dbase.dax().Tables[0].Rows[i]["dok_PlatTermin"].ToString() + "</dok_PlatTermin>";
                            trace += "<dok_WartNetto>" + dbase.dax().Tables[0].Rows[i]["dok_WartNetto"].ToString() + "</dok_WartNetto>";
                            trace += "<dok_WartBrutto>" + dbase.dax().Tables[0].Rows[i]["dok_WartBrutto"].ToString() + "</dok_WartBrutto>";
                            trace += "<dok_Typ>" + type + "</dok_Typ>";
                            trace += "<dok_Podtyp>" + subtype + "</dok_Podtyp>";
                            trace += "<dok_DataWyst>" + dbase.dax().Tables[0].Rows[i]["dok_DataWyst"].ToString() + "</dok_DataWyst>";
                            trace += "<dok_PlatnikId>" + dbase.dax().Tables[0].Rows[i]["dok_PlatnikId"].ToString() + "</dok_PlatnikId>";
                            trace += "<dok_Id>" + dbase.dax().Tables[0].Rows[i]["dok_Id"].ToString() + "</dok_Id>";

                            trace += "<kh_MaxWartKred>" + dbase.dax().Tables[0].Rows[i]["kh_MaxWartKred"].ToString() + "</kh_MaxWartKred>";
                            trace += "<kh_ProcPozostalo>" + dbase.dax().Tables[0].Rows[i]["kh_ProcPozostalo"].ToString() + "</kh_ProcPozostalo>";
                            trace += "<kh_MaxDniSp>" + dbase.dax().Tables[0].Rows[i]["kh_MaxDniSp"].ToString() + "</kh_MaxDniSp>";
                            trace += "<kh_IdFormaP>" + dbase.dax().Tables[0].Rows[i]["kh_IdFormaP"].ToString() + "</kh_IdFormaP>";
                        }

                        send.SEND_AND_LOAD("InsertDoc", trace);

                        if (send.getResponse == "OK")
                        {
                            // On OK the entry becomes type 1, which queues it for the payment
                            // branch. On any other response it stays type 0 and is sent again on
                            // the next call.
                            dbase.update("ElreLor_DocChange", "type='1'", "itemId='" + id + "'");
                            MainForm.TheMainForm.show_baloon("Wysłano dokument", "Wysłano dokument\ndo sklepu - " + number);
                        }
                    }
                    else
                    {
                        // With no joined row, the queue entry is deleted without sending anything.
                        dbase.delete("ElreLor_DocChange", "itemId='" + id + "'");
                    }

                    // Returning here skips the payment branch even when the send failed, so one
                    // call handles at most one document.
                    return;
                }
            }
            catch (Exception e)
            {
                // Errors in the document branch are shown in a message box. The method then falls
                // through, but id is not empty, so the payment branch does not run on this call.
                MessageBox.Show(e.ToString());
            }

            if (id == "" && check_payment > 0)
            {
                // Seconds since the Unix epoch in UTC; the int cast holds while that count stays
                // below int.MaxValue.
                int unix_time = (int)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;

                check_payment = 0;
                
                // isDept becomes 1 only when some payment is found, and it is also sent as
                // doc_pay_status.
                int isDept = 0;
                trace = "";
                string payment_date = null;
                // Only entries whose LastUpdate is more than an hour old qualify; for example, at
                // unix_time 1000000 the cutoff is 996400.
                int waiting_time = unix_time - 3600;
                decimal doc_finances = 0;
                int numrec = 0;

                // The condition ends in order by LastUpdate, so the least recently stamped
                // qualifying entry is the one picked.
                id = dbase.SO_TOP("1", "itemId", "ElreLor_DocChange", "type='1' and LastUpdate<" + waiting_time.ToString() + " order by LastUpdate");
                try
                {
                    if (id != "")
                    {
                        log.saveTraceLog("export_doc_simple - jest itemId : " + id);

                        // The document's receivable (type 39) and its payments (types 19 and 17)
                        // are sorted by nzf_WartoscPierwotna descending, so row 0 is the largest
                        // original amount. Its id, number, date and value are used below.
                        // If there are no rows, Rows[0] throws and the catch only pushes
                        // LastUpdate forward.
                        dbase.SA("nz__Finanse", "nzf_IdDokumentAuto='" + id + "' and nzf_Typ in ('39','19','17') order by nzf_WartoscPierwotna desc");

                        numrec = dbase.GET_ROWS_COUNT();

                        string nzf_Id = dbase.dax().Tables["nz__Finanse"].Rows[0]["nzf_Id"].ToString();
                        string nzf_NumerPelny = dbase.dax().Tables["nz__Finanse"].Rows[0]["nzf_NumerPelny"].ToString();
                        payment_date = dbase.dax().Tables["nz__Finanse"].Rows[0]["nzf_Data"].ToString();
                        // Decimal.Parse uses the current culture, so the stored text must match
                        // its decimal separator. A parse failure lands in the catch, which only
                        // moves LastUpdate forward.
                        decimal nzf_WartoscPierwotna = Decimal.Parse(dbase.dax().Tables["nz__Finanse"].Rows[0]["nzf_WartoscPierwotna"].ToString());

                        // With exactly one row, the amount paid is the sum of its nz_FinanseSplata
                        // repayments. With more rows, only rows of type 19 and 17 add their
                        // nzf_SplataWaluta.
                        if (numrec == 1)
                        {
                            log.saveTraceLog("export_doc_simple - numrec 1 : nzf_Id : " + nzf_Id);

                            // Repayments are looked up by the receivable's nzf_Id, and numrec is
                            // reused to hold their count.
                            dbase.SA("nz_FinanseSplata", "nzs_IdDlugu='" + nzf_Id + "'");

                            numrec = dbase.GET_ROWS_COUNT();
                            if (numrec > 0)
                            {
                                for (int i = 0; i < numrec; i++)
                                {
                                    doc_finances = doc_finances + Decimal.Parse(dbase.dax().Tables["nz_FinanseSplata"].Rows[i]["nzs_WartoscWaluta"].ToString());
                                }

                            }

                            // A sum of zero means nothing has been paid, so no UpdateDoc is sent
                            // for this entry.
                            if (doc_finances > 0)
                            {
                                isDept = 1;
                            }
                            else
                            {
                                isDept = 0;
                            }

                            log.saveTraceLog("export_doc_simple - numrec 1 : nzf_Wartosc : " + doc_finances.ToString());
                        }
                        else
                        {
                            // Type 39 rows match no case and add nothing. For example, rows of
                            // type 39 for 1000, type 19 with 300 and type 17 with 100 give
                            // doc_finances 400 and isDept 1. An empty nzf_Typ is skipped before
                            // int.Parse, which would throw on it.
                            if (numrec > 0)
                            {
                                for (int i = 0; i < numrec; i++)
                                {
                                    string nzf_Typ = dbase.dax().Tables["nz__Finanse"].Rows[i]["nzf_Typ"].ToString();

                                    if (nzf_Typ != "")
                                    {
                                        switch (int.Parse(nzf_Typ))
                                        {
                                            case 19:
                                                doc_finances = doc_finances + Decimal.Parse(dbase.dax().Tables["nz__Finanse"].Rows[i]["nzf_SplataWaluta"].ToString());
                                                isDept = 1;
                                                break;
                                            case 17:
                                                doc_finances = doc_finances + Decimal.Parse(dbase.dax().Tables["nz__Finanse"].Rows[i]["nzf_SplataWaluta"].ToString());
                                                isDept = 1;
                                                break;
                                        }
                                    }
                                }
                            }

                            log.saveTraceLog("export_doc_simple - numrec >0 : nzf_Wartosc : " + doc_finances.ToString());
                        }

                        if (isDept == 1)
                        {
                            try
                            {
                                // If the due-date lookup fails, only the dok_PlatTermin tag is
                                // dropped, and the update is still sent.
                                string PlatTermin = dbase.SO("dok_PlatTermin", "dok__Dokument", "dok_Id='" + id + "'");
                                trace += "<dok_PlatTermin>" + PlatTermin + "</dok_PlatTermin>";
                            }
                            catch
                            { }

                            // Sends the remaining balance, for example 1000.00 original minus
                            // 400.00 paid gives 600.00. The entry is removed once the paid sum
                            // reaches the original.
                            trace += "<nzf_Wartosc>" + (nzf_WartoscPierwotna - doc_finances).ToString() + "</nzf_Wartosc>";
                            trace += "<nzf_Data>" + payment_date + "</nzf_Data>";
                            trace += "<external_doc_id>" + id + "</external_doc_id>";
                            // Always 1 here, because this branch runs only when isDept is 1.
                            trace += "<doc_pay_status>" + isDept.ToString() + "</doc_pay_status>";
                            send.SEND_AND_LOAD("UpdateDoc", trace);
                            
                            log.saveTraceLog("export_doc_simple - response : " + send.getResponse);
                            if (send.getResponse == "OK")
                            {
                                if (id != "")
                                {
                                    // Stamping LastUpdate keeps the entry out of the lookup above
                                    // for the next hour.
                                    dbase.update("ElreLor_DocChange", "LastUpdate=" + unix_time, "itemId=" + id);
                                }
                                MainForm.TheMainForm.show_baloon("Zaktualizowano dokument", "Zaktualizowano platnosc dla\ndokumentu : " + nzf_NumerPelny);

                                // The test uses <=, so an overpayment also removes the entry.
                                if (nzf_WartoscPierwotna <= doc_finances)
                                {
                                    dbase.delete("ElreLor_DocChange", "itemId='" + id + "' and type='1'");
                                }
                            }
                            else
                            {
                                // A failed send is retried after the same one-hour wait, not on
                                // the next call.
                                dbase.update("ElreLor_DocChange", "LastUpdate=" + unix_time, "itemId=" + id);
                            }
                        }
                        else
                        {
                            log.saveTraceLog("export_doc_simple - brak zapłaty, oznaczanie do czekania");

                            // With nothing paid yet, the entry waits an hour before it is checked
                            // again.
                            dbase.update("ElreLor_DocChange", "LastUpdate=" + unix_time, "itemId=" + id);
                        }
                    }
                }
                catch (Exception e)
                {
                    if (id != "")
                    {
                        // Any failure in the branch, including no nz__Finanse rows or a parse
                        // error, defers the entry by an hour rather than dropping it. If this
                        // update itself throws, the exception leaves export.
                        dbase.update("ElreLor_DocChange", "LastUpdate=" + unix_time, "itemId=" + id);
                    }
                }
            }
        }
    }
}
