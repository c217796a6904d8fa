-- Sample ERP database for the SQL Server stand-in (sqlserver_stub.py): every table and column
-- that the program reads, with a few rows for each job. The ElreLor_* tables are not here: the
-- program creates them.

CREATE TABLE sl_Magazyn(mag_Id INT PRIMARY KEY, mag_Symbol NVARCHAR(20), mag_Nazwa NVARCHAR(50), mag_Glowny BIT, mag_Opis NVARCHAR(255));
INSERT INTO sl_Magazyn VALUES(1, 'MAG', 'Magazyn główny', 1, 'Magazyn sklepu');
INSERT INTO sl_Magazyn VALUES(2, 'HURT', 'Magazyn hurtowy', 0, 'Magazyn dostawcy');

CREATE TABLE sl_GrupaTw(grt_Id INT PRIMARY KEY, grt_Nazwa NVARCHAR(50));
INSERT INTO sl_GrupaTw VALUES(1, 'Podstawowa');
INSERT INTO sl_GrupaTw VALUES(2, 'Oświetlenie');
INSERT INTO sl_GrupaTw VALUES(3, 'ELRELOR - gratisy');

CREATE TABLE sl_CechaTw(ctw_Id INT PRIMARY KEY, ctw_Nazwa NVARCHAR(50));
INSERT INTO sl_CechaTw VALUES(1, 'Nowość');
INSERT INTO sl_CechaTw VALUES(2, 'Hurt');
INSERT INTO sl_CechaTw VALUES(3, 'Promocja');

CREATE TABLE tw_CechaTw(cht_Id INT PRIMARY KEY, cht_IdTowar INT, cht_IdCecha INT);
INSERT INTO tw_CechaTw VALUES(1, 1, 1);
INSERT INTO tw_CechaTw VALUES(2, 1, 2);
INSERT INTO tw_CechaTw VALUES(3, 5, 3);

CREATE TABLE sl_StawkaVAT(vat_Id INT PRIMARY KEY, vat_Nazwa NVARCHAR(10), vat_Stawka MONEY);
INSERT INTO sl_StawkaVAT VALUES(1, '23%', 23);

CREATE TABLE sl_KrajPochodzenia(krp_Id INT PRIMARY KEY, krp_Nazwa NVARCHAR(50));
INSERT INTO sl_KrajPochodzenia VALUES(1, 'Polska');

CREATE TABLE tw__Towar(tw_Id INT PRIMARY KEY, tw_Zablokowany BIT, tw_Rodzaj INT, tw_Symbol NVARCHAR(20), tw_Nazwa NVARCHAR(50),
  tw_Opis NVARCHAR(255), tw_PKWiU NVARCHAR(20), tw_SWW NVARCHAR(20), tw_IdGrupa INT, tw_SklepInternet BIT, tw_SprzedazMobilna BIT,
  tw_IdVatSp INT, tw_Masa MONEY, tw_IdProducenta INT, tw_Pole1 NVARCHAR(50), tw_Pole2 NVARCHAR(50), tw_Pole3 NVARCHAR(50),
  tw_Pole4 NVARCHAR(50), tw_Pole5 NVARCHAR(50), tw_Pole6 NVARCHAR(50), tw_Pole7 NVARCHAR(50), tw_Pole8 NVARCHAR(50),
  tw_DostSymbol NVARCHAR(20), tw_JednMiary NVARCHAR(10), tw_JednMiarySprz NVARCHAR(10), tw_IdOpakowanie INT,
  tw_IdKrajuPochodzenia INT, tw_CzasDostawy INT, tw_PodstKodKresk NVARCHAR(20), tw_Charakter NTEXT, tw_Uwagi NVARCHAR(255),
  tw_WWW NVARCHAR(255));
INSERT INTO tw__Towar VALUES(1, 0, 1, 'LAMPA-01', 'Lampa biurkowa', 'Lampa biurkowa LED', '27.40.22', '', 2, 1, 0, 1, 1.2, 1,
  'Czarny', '5W', '', '', '', '', '', '', 'LX-100', 'szt.', 'szt.', 0, 1, 3, '5901234567890',
  '<html><head><meta http-equiv="Content-Type" content="text/html; charset=windows-1250"></head><body><p>Lampa biurkowa z ramieniem.</p></body></html>',
  'Uwagi do lampy', '');
INSERT INTO tw__Towar VALUES(2, 1, 1, 'LAMPA-02', 'Lampa stojąca', 'Zablokowana lampa', '', '', 2, 1, 0, 1, 4.5, 1,
  '', '', '', '', '', '', '', '', '', 'szt.', 'szt.', 0, 1, 5, '', '', '', '');
INSERT INTO tw__Towar VALUES(3, 0, 1, 'KABEL-01', 'Kabel zasilający', 'Nie do sklepu', '', '', 1, 0, 0, 1, 0.1, 1,
  '', '', '', '', '', '', '', '', '', 'szt.', 'szt.', 0, 1, 1, '', '', '', '');
INSERT INTO tw__Towar VALUES(4, 0, 2, 'WYSYLKA', 'WYSYŁKA', 'Usługa wysyłki', '', '', 1, 1, 0, 1, 0, 0,
  '', '', '', '', '', '', '', '', '', 'usł.', 'usł.', 0, 1, 1, '', '', '', '');
INSERT INTO tw__Towar VALUES(5, 0, 8, 'ZESTAW-01', 'Zestaw lamp', 'Komplet dwóch lamp', '', '', 3, 1, 0, 1, 5.7, 1,
  '', '', '', '', '', '', '', '', '', 'kpl.', 'kpl.', 0, 1, 7, '', '', '', '');

CREATE TABLE tw_Cena(tc_Id INT PRIMARY KEY, tc_IdTowar INT, tc_WalutaId NVARCHAR(3),
  tc_CenaNetto0 MONEY, tc_CenaNetto1 MONEY, tc_CenaNetto2 MONEY, tc_CenaNetto3 MONEY, tc_CenaNetto4 MONEY, tc_CenaNetto5 MONEY,
  tc_CenaNetto6 MONEY, tc_CenaNetto7 MONEY, tc_CenaNetto8 MONEY, tc_CenaNetto9 MONEY, tc_CenaNetto10 MONEY,
  tc_CenaBrutto0 MONEY, tc_CenaBrutto1 MONEY, tc_CenaBrutto2 MONEY, tc_CenaBrutto3 MONEY, tc_CenaBrutto4 MONEY, tc_CenaBrutto5 MONEY,
  tc_CenaBrutto6 MONEY, tc_CenaBrutto7 MONEY, tc_CenaBrutto8 MONEY, tc_CenaBrutto9 MONEY, tc_CenaBrutto10 MONEY);
INSERT INTO tw_Cena VALUES(1, 1, 'PLN', 0, 100, 90, 0, 0, 0, 0, 0, 0, 0, 0, 0, 123, 110.7, 0, 0, 0, 0, 0, 0, 0, 0);
INSERT INTO tw_Cena VALUES(2, 2, 'PLN', 0, 250, 230, 0, 0, 0, 0, 0, 0, 0, 0, 0, 307.5, 282.9, 0, 0, 0, 0, 0, 0, 0, 0);
INSERT INTO tw_Cena VALUES(3, 3, 'PLN', 0, 10, 9, 0, 0, 0, 0, 0, 0, 0, 0, 0, 12.3, 11.07, 0, 0, 0, 0, 0, 0, 0, 0);
INSERT INTO tw_Cena VALUES(4, 4, 'PLN', 0, 15, 15, 0, 0, 0, 0, 0, 0, 0, 0, 0, 18.45, 18.45, 0, 0, 0, 0, 0, 0, 0, 0);
INSERT INTO tw_Cena VALUES(5, 5, 'PLN', 0, 320, 300, 0, 0, 0, 0, 0, 0, 0, 0, 0, 393.6, 369, 0, 0, 0, 0, 0, 0, 0, 0);

CREATE TABLE tw_Stan(st_Id INT PRIMARY KEY, st_TowId INT, st_MagId INT, st_Stan DECIMAL(19,4), st_StanRez DECIMAL(19,4));
INSERT INTO tw_Stan VALUES(1, 1, 1, 12, 2);
INSERT INTO tw_Stan VALUES(2, 1, 2, 40, 5);
INSERT INTO tw_Stan VALUES(3, 2, 1, 3, 0);
INSERT INTO tw_Stan VALUES(4, 3, 1, 100, 0);
INSERT INTO tw_Stan VALUES(5, 5, 1, 4, 1);
INSERT INTO tw_Stan VALUES(6, 5, 2, 0, 0);

CREATE TABLE tw_Komplet(kpl_Id INT PRIMARY KEY, kpl_IdKomplet INT, kpl_IdSkladnik INT, kpl_Liczba DECIMAL(19,4));
INSERT INTO tw_Komplet VALUES(1, 5, 1, 2);
INSERT INTO tw_Komplet VALUES(2, 5, 3, 1);

CREATE TABLE tw_ZdjecieTw(zd_Id INT PRIMARY KEY, zd_IdTowar INT, zd_Glowne BIT, zd_Zdjecie IMAGE);
INSERT INTO tw_ZdjecieTw VALUES(1, 1, 1, X'ffd8ffe000104a46494600010100000100010000ffdb004300100b0c0e0c0a100e0d0e1211101318281a181616183123251d283a333d3c3933383740485c4e404457453738506d51575f626768673e4d71797064785c656763ffdb0043011112121815182f1a1a2f634238426363636363636363636363636363636363636363636363636363636363636363636363636363636363636363636363636363ffc00011080004000403012200021101031101ffc4001500010100000000000000000000000000000004ffc40014100100000000000000000000000000000000ffc4001501010100000000000000000000000000000506ffc40014110100000000000000000000000000000000ffda000c03010002110311003f008001aa07ffd9');

CREATE TABLE tw_Parametr(twp_Id INT PRIMARY KEY, twp_Nazwa1 NVARCHAR(50), twp_Nazwa2 NVARCHAR(50), twp_Nazwa3 NVARCHAR(50),
  twp_Nazwa4 NVARCHAR(50), twp_Nazwa5 NVARCHAR(50), twp_Nazwa6 NVARCHAR(50), twp_Nazwa7 NVARCHAR(50), twp_Nazwa8 NVARCHAR(50),
  twp_NazwaCeny1 NVARCHAR(50), twp_NazwaCeny2 NVARCHAR(50), twp_NazwaCeny3 NVARCHAR(50), twp_NazwaCeny4 NVARCHAR(50),
  twp_NazwaCeny5 NVARCHAR(50), twp_NazwaCeny6 NVARCHAR(50), twp_NazwaCeny7 NVARCHAR(50), twp_NazwaCeny8 NVARCHAR(50),
  twp_NazwaCeny9 NVARCHAR(50), twp_NazwaCeny10 NVARCHAR(50));
INSERT INTO tw_Parametr VALUES(1, 'Kolor', 'Moc', '', '', '', '', '', '', 'Detaliczna', 'Hurtowa', 'Specjalna', '', '', '', '', '', '', '');

CREATE TABLE sl_Wlasny(sw_Id INT PRIMARY KEY, sw_SlownikId INT, sw_Nazwa NVARCHAR(50));
INSERT INTO sl_Wlasny VALUES(1, 10000, 'LED');
INSERT INTO sl_Wlasny VALUES(2, 10002, 'E27');

CREATE TABLE pw_Pole(pwp_Id INT PRIMARY KEY, pwp_TypObiektu INT, pwp_Typ INT, pwp_Pole NVARCHAR(20), pwp_Nazwa NVARCHAR(50), pwp_Select NVARCHAR(255));
INSERT INTO pw_Pole VALUES(1, -14, 5, 'pwd_Fk01', 'Źródło światła', 'SELECT sw_Id,sw_Nazwa FROM sl_Wlasny WHERE sw_SlownikId=10000');

CREATE TABLE pw_Dane(pwd_Id INT PRIMARY KEY, pwd_IdObiektu INT, pwd_TypObiektu INT,
  pwd_Data01 DATETIME, pwd_Data02 DATETIME, pwd_Data03 DATETIME, pwd_Data04 DATETIME, pwd_Data05 DATETIME,
  pwd_Data06 DATETIME, pwd_Data07 DATETIME, pwd_Data08 DATETIME, pwd_Data09 DATETIME, pwd_Data10 DATETIME,
  pwd_Liczba01 INT, pwd_Liczba02 INT, pwd_Liczba03 INT, pwd_Liczba04 INT, pwd_Liczba05 INT,
  pwd_Liczba06 INT, pwd_Liczba07 INT, pwd_Liczba08 INT, pwd_Liczba09 INT, pwd_Liczba10 INT,
  pwd_Tekst01 NVARCHAR(255), pwd_Tekst02 NVARCHAR(255), pwd_Tekst03 NVARCHAR(255), pwd_Tekst04 NVARCHAR(255), pwd_Tekst05 NVARCHAR(255),
  pwd_Tekst06 NVARCHAR(255), pwd_Tekst07 NVARCHAR(255), pwd_Tekst08 NVARCHAR(255), pwd_Tekst09 NVARCHAR(255), pwd_Tekst10 NVARCHAR(255),
  pwd_Kwota01 MONEY, pwd_Kwota02 MONEY, pwd_Kwota03 MONEY, pwd_Kwota04 MONEY, pwd_Kwota05 MONEY,
  pwd_Kwota06 MONEY, pwd_Kwota07 MONEY, pwd_Kwota08 MONEY, pwd_Kwota09 MONEY, pwd_Kwota10 MONEY,
  pwd_Fk01 INT, pwd_Fk02 INT, pwd_Fk03 INT, pwd_Fk04 INT, pwd_Fk05 INT,
  pwd_Fk06 INT, pwd_Fk07 INT, pwd_Fk08 INT, pwd_Fk09 INT, pwd_Fk10 INT);
INSERT INTO pw_Dane(pwd_Id, pwd_IdObiektu, pwd_TypObiektu, pwd_Tekst01, pwd_Fk01, pwd_Fk03, pwd_Fk05) VALUES(1, 1, -14, 'Biały', 1, 2, 1);

CREATE TABLE kh__Kontrahent(kh_Id INT PRIMARY KEY, kh_Symbol NVARCHAR(20), kh_Rodzaj INT, kh_REGON NVARCHAR(20), kh_EMail NVARCHAR(255),
  kh_IdGrupa INT, kh_OdbDet BIT, kh_Zablokowany BIT, kh_Osoba BIT, kh_Imie NVARCHAR(50), kh_Nazwisko NVARCHAR(50), kh_Cena INT,
  kh_IdRabat INT, kh_ProcPrzelew MONEY, kh_ProcKredyt MONEY, kh_MaxDokKred INT, kh_MaxWartDokKred MONEY, kh_MaxWartKred MONEY,
  kh_ProcPozostalo MONEY, kh_MaxDniSp INT, kh_IdFormaP INT);
INSERT INTO kh__Kontrahent VALUES(1, 'LUMEX', 1, '', '', 0, 0, 0, 0, '', '', 1, 0, 0, 0, 0, 0, 0, 0, 0, 1);
INSERT INTO kh__Kontrahent VALUES(2, 'KOWALSKI', 0, '', 'jan.kowalski@example.com', 0, 1, 0, 1, '', 'Jan Kowalski', 2, 1, 1, 2, 3, 5000, 10000, 10, 30, 1);
INSERT INTO kh__Kontrahent VALUES(3, 'NOWAK', 1, '', 'anna.nowak@example.com', 0, 0, 0, 1, 'Anna', 'Nowak', 1, 0, 0, 0, 0, 0, 0, 0, 14, 1);
INSERT INTO kh__Kontrahent VALUES(4, 'SKLEP01', 0, '', 'sklep@example.com', 0, 0, 0, 0, '', 'Sklep', 1, 0, 0, 0, 0, 0, 0, 0, 0, 1);
INSERT INTO kh__Kontrahent VALUES(5, 'ZABLOK', 0, '', 'zablokowany@example.com', 0, 0, 1, 1, 'Piotr', 'Zając', 1, 0, 0, 0, 0, 0, 0, 0, 0, 1);

CREATE TABLE adr__Ewid(adr_Id INT PRIMARY KEY, adr_IdObiektu INT, adr_TypAdresu INT, adr_Symbol NVARCHAR(20), adr_Nazwa NVARCHAR(50),
  adr_NazwaPelna NVARCHAR(255), adr_Telefon NVARCHAR(20), adr_Faks NVARCHAR(20), adr_Ulica NVARCHAR(50), adr_NrDomu NVARCHAR(10),
  adr_NrLokalu NVARCHAR(10), adr_Adres NVARCHAR(255), adr_Kod NVARCHAR(10), adr_Miejscowosc NVARCHAR(50), adr_IdWojewodztwo INT,
  adr_IdPanstwo INT, adr_NIP NVARCHAR(20));
INSERT INTO adr__Ewid VALUES(1, 1, 1, 'LUMEX', 'Lumex', 'Lumex Sp. z o.o.', '221112233', '', 'Fabryczna', '1', '', 'Fabryczna 1', '00-001', 'Warszawa', 1, 1, '5250000001');
INSERT INTO adr__Ewid VALUES(2, 2, 1, 'KOWALSKI', 'Jan Kowalski', 'Jan Kowalski Usługi', '501002003', '', 'Długa', '5', '2', 'Długa 5/2', '30-001', 'Kraków', 2, 1, '6760000002');
INSERT INTO adr__Ewid VALUES(3, 3, 1, 'NOWAK', 'Anna Nowak', 'Anna Nowak', '601002003', '', 'Krótka', '7', '', 'Krótka 7', '00-950', 'Warszawa', 1, 1, '5250000003');
INSERT INTO adr__Ewid VALUES(4, 4, 1, 'SKLEP01', 'Sklep', 'Sklep internetowy', '', '', '', '', '', '', '', '', 1, 1, '5250000004');
INSERT INTO adr__Ewid VALUES(5, 5, 1, 'ZABLOK', 'Piotr Zając', 'Piotr Zając', '', '', 'Polna', '3', '', 'Polna 3', '00-100', 'Warszawa', 1, 1, '5250000005');
INSERT INTO adr__Ewid VALUES(6, 1, 7, 'MAG', 'Magazyn główny', 'Magazyn główny', '', '', 'Składowa', '10', '', 'Składowa 10', '00-200', 'Warszawa', 1, 1, '');
INSERT INTO adr__Ewid VALUES(7, 2, 7, 'HURT', 'Magazyn hurtowy', 'Magazyn hurtowy', '', '', 'Portowa', '2', 'B', 'Portowa 2B', '80-001', 'Gdańsk', 1, 1, '');

CREATE TABLE sl_Wojewodztwo(woj_Id INT PRIMARY KEY, woj_Nazwa NVARCHAR(50));
INSERT INTO sl_Wojewodztwo VALUES(1, 'mazowieckie');
INSERT INTO sl_Wojewodztwo VALUES(2, 'małopolskie');

CREATE TABLE sl_CechaKh(ckh_Id INT PRIMARY KEY, ckh_Nazwa NVARCHAR(50));
INSERT INTO sl_CechaKh VALUES(1, 'Hurtownik');

CREATE TABLE kh_CechaKh(ck_Id INT PRIMARY KEY, ck_IdKhnt INT, ck_IdCecha INT);
INSERT INTO kh_CechaKh VALUES(1, 2, 1);

CREATE TABLE sl_Rabat(rt_Id INT PRIMARY KEY, rt_Nazwa NVARCHAR(50), rt_Procent MONEY);
INSERT INTO sl_Rabat VALUES(1, 'Stały klient', 5);

CREATE TABLE sl_FormaPlatnosci(fp_Id INT PRIMARY KEY, fp_Nazwa NVARCHAR(50), fp_Termin INT);
INSERT INTO sl_FormaPlatnosci VALUES(1, 'Przelew 14 dni', 14);

CREATE TABLE dok__Dokument(dok_Id INT PRIMARY KEY, dok_Typ INT, dok_Podtyp INT, dok_Status INT, dok_NrPelny NVARCHAR(30),
  dok_NrPelnyOryg NVARCHAR(60), dok_DoDokId INT, dok_DoDokNrPelny NVARCHAR(60), dok_Podtytul NVARCHAR(60), dok_PlatnikId INT,
  dok_DataWyst DATETIME, dok_PlatTermin DATETIME, dok_WartNetto MONEY, dok_WartBrutto MONEY, dok_KwWartosc MONEY,
  dok_KwPrzelew MONEY, dok_KwGotowka MONEY, dok_KwKarta MONEY, dok_KwDoZaplaty MONEY, dok_KwKredyt MONEY);
INSERT INTO dok__Dokument VALUES(1, 15, 0, 6, 'ZD 1/2026', '', NULL, '', '', 1, '2026-12-01 10:00:00', '2026-12-15 00:00:00', 300, 369, 369, 369, 0, 0, 369, 0);
INSERT INTO dok__Dokument VALUES(2, 16, 0, 6, 'ZK 1/2026', '', 7, 'ID zamówienia:1001', '', 2, '2026-12-02 10:00:00', '2026-12-16 00:00:00', 100, 123, 123, 123, 0, 0, 123, 0);
INSERT INTO dok__Dokument VALUES(3, 2, 0, 6, 'FS 1/2026', 'ID zamówienia:1002', NULL, '', 'NP:PN123456789', 3, '2026-12-03 10:00:00', '2026-12-17 00:00:00', 100, 123, 123, 123, 0, 0, 123, 0);
INSERT INTO dok__Dokument VALUES(4, 2, 0, 6, 'FS 2/2026', '', NULL, '', '', 2, '2026-12-04 10:00:00', '2026-12-18 00:00:00', 200, 246, 246, 246, 0, 0, 246, 0);

CREATE TABLE dok_Pozycja(ob_Id INT PRIMARY KEY, ob_DokHanId INT, ob_TowId INT, ob_MagId INT, ob_Ilosc DECIMAL(19,4));
INSERT INTO dok_Pozycja VALUES(1, 1, 1, 1, 3);
INSERT INTO dok_Pozycja VALUES(2, 3, 1, 1, 1);
INSERT INTO dok_Pozycja VALUES(3, 4, 1, 1, 2);

CREATE TABLE nz__Finanse(nzf_Id INT PRIMARY KEY, nzf_IdDokumentAuto INT, nzf_Typ INT, nzf_NumerPelny NVARCHAR(30), nzf_Data DATETIME,
  nzf_WartoscPierwotna MONEY, nzf_SplataWaluta MONEY);
INSERT INTO nz__Finanse VALUES(1, 4, 39, 'FS 2/2026', '2026-12-04 10:00:00', 246, 0);
INSERT INTO nz__Finanse VALUES(2, 3, 39, 'FS 1/2026', '2026-12-03 10:00:00', 123, 0);

CREATE TABLE nz_FinanseSplata(nzs_Id INT PRIMARY KEY, nzs_IdDlugu INT, nzs_WartoscWaluta MONEY);
INSERT INTO nz_FinanseSplata VALUES(1, 1, 46);

CREATE TABLE VALREVIO_kat_Kategoria(kat_Id INT PRIMARY KEY, kat_Nazwa NVARCHAR(50));
INSERT INTO VALREVIO_kat_Kategoria VALUES(1, 'Oświetlenie');
INSERT INTO VALREVIO_kat_Kategoria VALUES(2, 'Lampy biurkowe');

CREATE TABLE VALREVIO_kat_Hierarchia(h_KategoriaId INT PRIMARY KEY, h_RodzicId INT, h_Poziom INT);
INSERT INTO VALREVIO_kat_Hierarchia VALUES(1, 0, 0);
INSERT INTO VALREVIO_kat_Hierarchia VALUES(2, 1, 1);

CREATE TABLE VALREVIO_tw_TowarKategoria(twk_Id INT PRIMARY KEY, twk_TowarId INT, twk_KategoriaId INT);
INSERT INTO VALREVIO_tw_TowarKategoria VALUES(1, 1, 1);
INSERT INTO VALREVIO_tw_TowarKategoria VALUES(2, 1, 2);

CREATE TABLE xprm_Opisy(op_Id INT PRIMARY KEY, op_IdTowaru INT, op_IdJezyka INT, op_Opis NTEXT);
INSERT INTO xprm_Opisy VALUES(1, 1, 1, '<p>Lampa&nbsp;biurkowa z ramieniem.</p>');

CREATE TABLE xprm_ZewnetrzneZdjecia(zz_Id INT PRIMARY KEY, zz_IdTowaru INT, zz_Glowne BIT, zz_AdresPliku NVARCHAR(255));
INSERT INTO xprm_ZewnetrzneZdjecia VALUES(1, 1, 1, 'https://img.example/lampa-01.jpg');

CREATE TABLE xprm_rozmiary(rz_Id INT PRIMARY KEY, rz_Nazwa NVARCHAR(20));
INSERT INTO xprm_rozmiary VALUES(1, 'M');
