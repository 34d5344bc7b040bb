/*
 * Exercises the TestDatabase insert, find, update and delete methods against the MySQL database
 * named by TEST_DB_CONNSTR, checking returned counts and stored columns. Sql seeds or reads tables
 * directly where a test needs data another station would write. Answer runs a call while
 * automatically answering and recording the message boxes it raises. Each test uses its own SNs
 * and MACs as keys, and parallel runs are disabled because all tests share one database and the UI
 * message loop.
 */
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CYVENEX
{
    public class TestDatabaseTests
    {
        readonly TestDatabase db = new TestDatabase();

        /// <summary>
        /// 直接在 test_db 上执行SQL (准备其他站写入的数据, 核对没有查询方法的表)
        /// </summary>
        public static DataTable Sql(string my_sql)
        {
            DataTable table = new DataTable();
            // MySqlDataAdapter opens and closes the connection itself. Statements with no result
            // set, such as the insert and delete seeds, leave the table empty.
            new MySqlDataAdapter(my_sql, Environment.GetEnvironmentVariable("TEST_DB_CONNSTR")).Fill(table);
            return table;
        }

        /// <summary>
        /// 执行 call, 记下其间弹出的每个 MessageBox 的文字, 并以 answer 应答
        /// </summary>
        public static List<string> Answer(DialogResult answer, Action call)
        {
            List<string> texts = new List<string>();
            // This WinForms timer ticks on the UI thread, so it fires only while a message loop
            // runs. A modal box shown inside call provides that loop, and every 50 ms the timer
            // looks for open boxes.
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                foreach (Form fm in Application.OpenForms.Cast<Form>().ToList())
                {
                    // Message boxes are recognised as forms with a private msgbox_text instance
                    // field; all other open forms are skipped.
                    FieldInfo text = fm.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                    // A box whose DialogResult is already set is closing, so skipping it keeps
                    // each box from being recorded twice.
                    if (text == null || fm.DialogResult != DialogResult.None) continue;
                    texts.Add((string)text.GetValue(fm));
                    // Setting DialogResult on a modal form closes it and hands this answer back to
                    // the code that showed it.
                    fm.DialogResult = answer;
                }
            };
            timer.Start();
            // Disposing in finally stops the polling even when call throws, so no later box is
            // answered by this timer.
            try { call(); }
            finally { timer.Dispose(); }
            // Texts come in the order the boxes appeared; an empty list means none was shown.
            return texts;
        }

        [Fact]
        public void Box_label_record_is_inserted_and_deleted()
        {
            // Insert and delete methods return the number of affected rows, 1 for a single record.
            Assert.Equal(1, db.Insert_Box_LabeL_Data("BATCH-01", "BOX-SN-01"));
            Assert.Equal("BATCH-01", Sql("select batch_no from box_label_data where sn='BOX-SN-01'").Rows[0][0]);
            Assert.Equal(1, db.Del_Box_LabeL_Data("BOX-SN-01"));
            Assert.Equal(0, Sql("select * from box_label_data where sn='BOX-SN-01'").Rows.Count);
        }

        [Fact]
        public void Bp_box_label_record_is_inserted_and_deleted()
        {
            Assert.Equal(1, db.Insert_Bp_Box_LabeL_Data("BATCH-02", "BP-SN-01", "IMEI-01", "ICCID-01", "WIFI-01", "V1.2"));
            DataRow row = Sql("select batch_no,imei,iccid,wifi_mac,product_ver from bp_box_label_data where sn='BP-SN-01'").Rows[0];
            Assert.Equal(new object[] { "BATCH-02", "IMEI-01", "ICCID-01", "WIFI-01", "V1.2" }, row.ItemArray);
            Assert.Equal(1, db.Del_Bp_Box_LabeL_Data("BP-SN-01"));
            Assert.Equal(0, Sql("select * from bp_box_label_data where sn='BP-SN-01'").Rows.Count);
        }

        [Fact]
        public void Team_up_results_are_found_by_sn_and_newest_first()
        {
            Assert.Equal(1, db.Insert_Aid_Team_Up_Rst("TEAM-SN-01", "GRS-01", "L-01", "R-01"));
            Assert.Equal(1, db.Insert_Team_Up_Rst("TEAM-SN-02", "GRS-02", "L-02", "R-02"));
            DataRow row = db.Find_Aid_Team_Up_By_Sn("TEAM-SN-01").Rows[0];
            Assert.Equal(new[] { "GRS-01", "L-01", "R-01" }, new[] { row["grs_mac"], row["l_mac"], row["r_mac"] });
            Assert.Equal("L-02", db.Find_Team_Up_Rst_By_Sn("TEAM-SN-02").Rows[0]["l_mac"]);
            DataTable all = db.Find_Team_Up_Rst_ALL();
            // Both insert methods write to the table read here, and the rows come back newest
            // first, so TEAM-SN-02 precedes TEAM-SN-01.
            Assert.Equal(new[] { "TEAM-SN-02", "TEAM-SN-01" }, all.Rows.Cast<DataRow>().Select(r => r["sn"]).ToArray());
        }

        [Fact]
        public void Full_battery_removal_is_recorded()
        {
            Assert.Equal(1, db.Insert_Aid_Remove_Bat_Limit_Rst("BAT-SN-01"));
            Assert.Equal(1, db.Find_Aid_Remove_Bat_Limit_By_Sn("BAT-SN-01").Rows.Count);
            // An SN that was never inserted gives an empty table rather than null.
            Assert.Equal(0, db.Find_Aid_Remove_Bat_Limit_By_Sn("BAT-SN-02").Rows.Count);
        }

        [Fact]
        public void Battery_check_keeps_each_voltage_in_its_column()
        {
            Assert.Equal(1, db.Insert_Aid_Battery_Check_Rst("CHK-SN-01", "MB-01", "4.10", "3.90", "3.80", "PASS"));
            DataRow row = db.Find_Aid_Battery_Check_By_Sn("CHK-SN-01").Rows[0];
            // Three voltages with different values show that each lands in its own column;
            // swapping L_volt and R_volt would fail here.
            Assert.Equal(new[] { "MB-01", "4.10", "3.90", "3.80", "PASS" },
                new[] { row["mainboard_sn"], row["box_volt"], row["L_volt"], row["R_volt"], row["Rst"] });
        }

        [Fact]
        public void Written_sn_is_found_and_last_id_is_returned()
        {
            Assert.Equal(1, db.Insert_Write_Aid_Sn_Rst("AID-SN-01", "L-MAC-01", "R-MAC-01", "CC-BAT-01", "CC-MB-01"));
            Assert.Equal(1, db.Insert_Write_Aid_Sn_Rst("AID-SN-02", "L-MAC-02", "R-MAC-02", "CC-BAT-02", "CC-MB-02"));
            DataRow row = db.Find_Aid_Sn_By_Sn("AID-SN-01").Rows[0];
            Assert.Equal(new[] { "L-MAC-01", "R-MAC-01", "CC-BAT-01", "CC-MB-01" },
                new[] { row["L_mac"], row["R_mac"], row["cc_battery_sn"], row["cc_mainboard_sn"] });
            // Find_Aid_Sn_All returns a single row, the newest, identified by matching the ID of
            // AID-SN-02.
            DataTable last = db.Find_Aid_Sn_All();
            Assert.Equal(1, last.Rows.Count);
            Assert.Equal(db.Find_Aid_Sn_By_Sn("AID-SN-02").Rows[0]["ID"], last.Rows[0]["ID"]);
        }

        [Fact]
        public void Batch_sn_generation_is_recorded()
        {
            Assert.Equal(1, db.Insert_Sn_Generator_Rst("GEN-ST-01", "GEN-END-01", "GEN-MAC-01"));
            Assert.Equal(new object[] { "GEN-ST-01", "GEN-END-01" },
                Sql("select St_sn,End_sn from sn_generator_record where mac='GEN-MAC-01'").Rows[0].ItemArray);
        }

        [Fact]
        public void Only_listed_machines_are_authorised()
        {
            Sql("insert sn_generator_user(machine_mac) values('AA-BB-CC-DD-EE-01')");
            Assert.Equal(1, db.Find_Sn_Generator_User("AA-BB-CC-DD-EE-01").Rows.Count);
            // Only an exact listed MAC matches; an address differing in its last part returns no
            // row.
            Assert.Equal(0, db.Find_Sn_Generator_User("AA-BB-CC-DD-EE-02").Rows.Count);
        }

        [Fact]
        public void Product_model_is_inserted_updated_and_found()
        {
            Assert.Equal(1, db.Insert_Sn_Generator_Product("MODEL-01", "耳机", "A", "001", "B", "助听器", "首批", "P69-01", "2030-01-01"));
            // Find_Sn_Generator_All_Product takes a whole where clause, not just a value.
            DataRow row = db.Find_Sn_Generator_All_Product("where 注册型号='MODEL-01'").Rows[0];
            Assert.Equal("助听器", row["注册名称"]);
            // The update finds its row by the UID read back from the inserted record and replaces
            // the remark, P69 code and expiry date.
            Assert.Equal(1, db.Update_Sn_Generator_Product("MODEL-01", "耳机", "A", "001", "B", "助听器", "第二批",
                row["UID"].ToString(), "P69-02", "2031-01-01"));
            row = db.Find_Sn_Generator_All_Product("where 注册型号='MODEL-01'").Rows[0];
            Assert.Equal(new[] { "第二批", "P69-02", "2031-01-01" }, new[] { row["备注"], row["p69code"], row["失效日期"] });
        }

        [Fact]
        public void Sn_create_sets_the_check_character()
        {
            // Sn_Create replaces only the fourteenth character (index 13) with a check character:
            // N becomes 0 here, and 0 becomes 8 in the next case.
            Assert.Equal("ABCDEFGHIJKLM0OPQRS", db.Sn_Create("ABCDEFGHIJKLMNOPQRS"));
            Assert.Equal("CY2026121100080001A", db.Sn_Create("CY2026121100000001A"));
            // An 18-character input returns the error text in place of an SN instead of throwing.
            Assert.Equal("sn length is error!", db.Sn_Create("CY202612110000001A"));
        }

        [Fact]
        public void Pcba_lighting_result_is_recorded()
        {
            Assert.Equal(1, db.Insert_Pcba_Test_Rst("BT-PCBA-01", "SPP-PCBA-01", "BLE-PCBA-01", "PASS"));
            Assert.Equal(new object[] { "BT-PCBA-01", "BLE-PCBA-01", "PASS" },
                Sql("select bt_name,ble_mac,result from pcba_test_data where spp_mac='SPP-PCBA-01'").Rows[0].ItemArray);
        }

        [Fact]
        public void Bp_production_data_is_found_by_imei_and_wifi_mac()
        {
            Sql("insert bp_pro(bt_name,sn,wifi_mac,iccid,imei,product_ver) values('BT-BP-01','BP-PRO-01','WIFI-BP-01','ICCID-BP-01','IMEI-BP-01','V2')");
            Assert.Equal("BP-PRO-01", db.Find_Bp_Data_By_Imei("IMEI-BP-01").Rows[0]["sn"]);
            Assert.Equal("ICCID-BP-01", db.Find_Bp_Data_By_Wifimac("WIFI-BP-01").Rows[0]["iccid"]);
            // Looking up the IMEI column with a Wi-Fi MAC value finds nothing, so each lookup is
            // bound to its own column.
            Assert.Equal(0, db.Find_Bp_Data_By_Imei("WIFI-BP-01").Rows.Count);
        }

        [Fact]
        public void Aid_production_data_is_found_through_shared_ble_mac()
        {
            // PRO-SN-01 and PRO-SN-02 share BLE-PRO-01 while PRO-SN-03 does not, so a search by
            // SPP-PRO-01 must reach PRO-SN-02 through the shared BLE MAC.
            Sql("insert aid_pro_data(sn,spp_mac,ble_mac) values('PRO-SN-01','SPP-PRO-01','BLE-PRO-01'),"
                + "('PRO-SN-02','SPP-PRO-02','BLE-PRO-01'),('PRO-SN-03','SPP-PRO-03','BLE-PRO-03')");
            DataTable found = db.Find_Data_By_Btmac("SPP-PRO-01");
            // Sorted before comparing because the result order is not part of the check.
            Assert.Equal(new[] { "PRO-SN-01", "PRO-SN-02" }, found.Rows.Cast<DataRow>().Select(r => (string)r["sn"]).OrderBy(s => s));
        }

        [Fact]
        public void Bluetooth_scan_is_recorded()
        {
            Assert.Equal(1, db.Insert_Btmac("SCAN-MAC-01", "-60", "RACK-01", "TESTER-01"));
            Assert.Equal(new object[] { "-60", "RACK-01", "TESTER-01" },
                Sql("select rssi,rack_no,tester from scanf_btmac where mac='SCAN-MAC-01'").Rows[0].ItemArray);
        }

        [Fact]
        public void Software_info_is_found_by_name()
        {
            Sql("insert softinfo(softwarename,softversion,ChangeRemarks,DownLocation) values('INFO-SOFT','1.0.5','修复','/tmp/x.exe')");
            // Column index 2 of the returned row holds the version.
            Assert.Equal("1.0.5", db.Find_SoftWare_Info("INFO-SOFT").Rows[0][2]);
        }

        [Fact]
        public void Listening_calibration_is_recorded_and_found()
        {
            Assert.Equal(1, db.Insert_Aid_Cali_Data("L", "CALI-MAC-01", "12", "13", "PASS"));
            DataRow row = db.Find_Aid_Cali_Data("where mac='CALI-MAC-01'").Rows[0];
            Assert.Equal(new[] { "L", "12", "13", "PASS" },
                new[] { row["ear_l_r"], row["mic0_fog50_gain"], row["mic1_fog50_gain"], row["result"] });
        }

        [Fact]
        public void Speaker_fr_calibration_is_recorded_and_found()
        {
            Assert.Equal(1, db.Insert_Aid_Spk_Fr_Data("R", "BT-SPK-01", "SPK-MAC-01", "80", "FAIL"));
            DataRow row = db.Find_Aid_Spk_Fr_Data("SPK-MAC-01").Rows[0];
            Assert.Equal(new[] { "R", "BT-SPK-01", "80", "FAIL" }, new[] { row["ear_l_r"], row["bt_name"], row["battery"], row["result"] });
        }

        [Fact]
        public void Final_test_finds_the_newest_row_of_the_spp_mac()
        {
            Assert.Equal(1, db.Insert_Aid_Test_Data("L", "BT-FIN-01", "SPP-FIN-01", "BLE-FIN-01", "10", "11", "FAIL"));
            Assert.Equal(1, db.Insert_Aid_Test_Data("L", "BT-FIN-02", "SPP-FIN-01", "BLE-FIN-01", "20", "21", "PASS"));
            Assert.Equal(1, db.Insert_Aid_Test_Data("R", "BT-FIN-03", "SPP-FIN-02", "BLE-FIN-02", "30", "31", "PASS"));
            DataTable found = db.Find_Aid_Test_Data("SPP-FIN-01");
            // Three rows exist, but only the newest for SPP-FIN-01 comes back. Its ItemArray shows
            // the query returns exactly these four columns in this order.
            Assert.Equal(1, found.Rows.Count);
            Assert.Equal(new object[] { "L", "BT-FIN-02", "20", "21" }, found.Rows[0].ItemArray);
        }

        [Fact]
        public void Earphone_mainboard_binding_is_inserted_and_deleted()
        {
            Assert.Equal(1, db.Insert_Aid_Earphone_Mainbord_Bind("BIND-MAC-01", "EAR-MB-01", "BAT-01"));
            Assert.Equal(new object[] { "EAR-MB-01", "BAT-01" },
                Sql("select earphone_mainbord,battery from aid_earphone_mainbord_bind where mac='BIND-MAC-01'").Rows[0].ItemArray);
            Assert.Equal(1, db.Delete_Aid_Earphone_Mainbord_Bind("BIND-MAC-01"));
            Assert.Equal(0, Sql("select * from aid_earphone_mainbord_bind where mac='BIND-MAC-01'").Rows.Count);
        }

        [Fact]
        public void Sn_mac_status_finds_the_newest_row_of_the_sn()
        {
            Assert.Equal(1, db.Insert_Aid_Staus_Check_Data("STA-SN-01", "STA-MAC-01", "FAIL"));
            Assert.Equal(1, db.Insert_Aid_Staus_Check_Data("STA-SN-01", "STA-MAC-02", "PASS"));
            DataTable found = db.Find_Aid_Staus_Check_Data_By_Sn("STA-SN-01");
            Assert.Equal(1, found.Rows.Count);
            // The later PASS row with STA-MAC-02 wins over the earlier FAIL row for the same SN.
            Assert.Equal(new[] { "STA-MAC-02", "PASS" }, new[] { found.Rows[0]["spp_mac"], found.Rows[0]["result"] });
        }

        [Fact]
        public void Bp_board_test_is_recorded_and_found()
        {
            Assert.Equal(1, db.Insert_Bp_Test_Data("SID-01", "120", "118", "PASS"));
            DataRow row = db.Find_Bp_Test_Data("where sid='SID-01'").Rows[0];
            Assert.Equal(new[] { "120", "118", "PASS" }, new[] { row["set_bp"], row["bp"], row["result"] });
        }

        [Fact]
        public void Sql_holding_alert_is_refused_and_a_failing_statement_returns_0()
        {
            DataTable found = new DataTable();
            // A where clause containing Alert is refused: one box asks to check the SQL, and the
            // method returns null without running it.
            Assert.Equal(new[] { "请检查SQL语句!" }, Answer(DialogResult.OK, () => found = db.Find_Bp_Test_Data("where result='Alert'")));
            Assert.Null(found);

            int nums = -1;
            // A 65-character batch number makes the insert fail. The method then shows two boxes,
            // the exception and the statement text, and returns 0 instead of throwing.
            List<string> texts = Answer(DialogResult.OK, () => nums = db.Insert_Box_LabeL_Data(new string('9', 65), "BOX-SN-02"));
            Assert.Equal(0, nums);
            Assert.Equal(2, texts.Count);
            Assert.StartsWith("SQL执行过程中出现了异常信息：：", texts[0]);
            Assert.StartsWith("SQL语句：INSERT box_label_data", texts[1]);
        }
    }
}
