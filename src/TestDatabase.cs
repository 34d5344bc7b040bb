/*
 * Wraps a MySQL database used by production test stations. Each public method builds one INSERT,
 * DELETE, UPDATE or SELECT and hands it to one of two private helpers: QuerySql for reads, which
 * returns a DataTable, and ExecuteSql for writes, which returns the affected row count. Both
 * helpers use the instance's single connection and show the errors they catch in message boxes, so
 * a caller may get null, 0 or an earlier table instead of an exception. Inserts put the local time
 * into a realtime column in the SQL text and bind every other value as a parameter.
 * software_update compares a program's version against softinfo and can launch an updater, while
 * Sn_Create and CRC8 rewrite a serial's check digit without touching the database.
 */
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Linq;
using System.Net.NetworkInformation;
using System.Windows.Forms;


namespace CYVENEX
{
    public class TestDatabase
    {
        /// <summary>
        /// Reassigned to the table filled by each successful QuerySql call and returned from it.
        /// When Fill throws the caught exception, the previous table comes back instead: an empty
        /// one if no query has succeeded yet.
        /// </summary>
        public System.Data.DataTable mytable_all;
        /// <summary>
        /// Shared by every instance and set once by the static constructor.
        /// </summary>
        static string ConnStr;
        /// <summary>
        /// One connection per instance, used by both helpers. ExecuteSql opens and closes it around
        /// each command. The data adapter in QuerySql opens it itself when it finds it closed, and
        /// closes it again afterwards.
        /// </summary>
        MySqlConnection Conn;
        /// <summary>
        /// Holds the softinfo lookup inside software_update.
        /// </summary>
        DataTable dataTable_Temp;
        /// <summary>
        /// These three fields receive columns 2, 3 and 4 of the softinfo row and are read only
        /// inside software_update.
        /// </summary>
        string my_softversion;
        string my_ChangeRemarks;
        string my_DownLocation;
        /// <summary>
        /// Character copy of the last 19-character serial given to Sn_Create, with position 13
        /// already rewritten. It is overwritten on every call with a valid-length input.
        /// </summary>
        public char[] charbuf;
        /// <summary>
        /// Digits followed by upper-case letters, 36 entries. A character's index here selects the
        /// byte at the same index in SnValueTable, so the two arrays must keep the same length and
        /// order.
        /// </summary>
        public char[] SnCharTable;
        public byte[] SnValueTable;
        /// <summary>
        /// Mapped bytes of the last serial. Its length of 19 matches the only serial length
        /// Sn_Create accepts, and CRC8 runs over all of it.
        /// </summary>
        public byte[] sn_byte;

        /// <summary>
        /// Runs once per process before the first instance is built. The connection string comes
        /// from the TEST_DB_CONNSTR environment variable, or from the built-in string when that
        /// variable is unset.
        /// </summary>
        static TestDatabase()
        {
            ConnStr = Environment.GetEnvironmentVariable("TEST_DB_CONNSTR") ?? "server=db.example;port=3306;database=test_db;user id=<user>;password=<password>;Charset=utf8";
        }

        /// <summary>
        /// Each instance gets its own connection object built from the shared string. Nothing is
        /// opened here; the helpers open the connection on demand.
        /// </summary>
        public TestDatabase()
        {
            mytable_all = new DataTable();
            Conn = new MySqlConnection(ConnStr);
            my_softversion = "";
            my_ChangeRemarks = "";
            my_DownLocation = "";
            SnCharTable = new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F', 'G', 'H', 'I', 'J', 'K', 'L', 'M', 'N', 'O', 'P', 'Q', 'R', 'S', 'T', 'U', 'V', 'W', 'X', 'Y', 'Z' };
            SnValueTable = new byte[] { 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 31, 32, 43, 44, 45, 46, 57, 58, 61, 62, 63, 74, 75, 76, 77, 78, 79, 82, 83, 84, 85, 86, 87, 88, 89 };
            sn_byte = new byte[19];
        }

        /// <summary>
        /// Runs a SELECT through a data adapter, then stores and returns the filled table. Any SQL
        /// text containing the case-sensitive substring Alert is refused with a message box and
        /// null before the database is touched. Only ArgumentNullException is caught; other
        /// failures, such as bad syntax or an unreachable server, propagate to the caller.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private DataTable QuerySql(string my_sql, params MySqlParameter[] parameters)
        {
            if (my_sql.Contains("Alert"))
            {
                MessageBox.Show("请检查SQL语句!");
                return null;
            }

            try
            {
                DataSet ds = new DataSet();
                MySqlDataAdapter sda = new MySqlDataAdapter(my_sql, Conn); ds.Clear();
                // One parameter object serves every occurrence of its name in the SQL, which lets
                // Find_Aid_Test_Data use @spp_mac twice.
                sda.SelectCommand.Parameters.AddRange(parameters);
                // The table is added under the name [OK] and read back by that same name on the
                // next line, so the two strings must match.
                sda.Fill(ds, "[OK]");
                mytable_all = ds.Tables["[OK]"];
            }
            catch (ArgumentNullException ae)
            {
                MessageBox.Show(ae.Message);
            }
            // After a caught ArgumentNullException this returns the prior query's table, not an
            // empty one.
            return mytable_all;
        }

        /// <summary>
        /// Runs a non-query statement and returns the affected row count. The same Alert check as
        /// in QuerySql returns 0 without running anything. Every exception is caught: the
        /// connection is closed, the exception and the statement are shown in two message boxes,
        /// and 0 is returned. Callers therefore cannot tell a failure from a statement that matched
        /// no rows.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private int ExecuteSql(string my_sql, params MySqlParameter[] parameters)
        {
            if (my_sql.Contains("Alert"))
            {
                MessageBox.Show("请检查SQL语句!");
                return 0;
            }
            int nums = 0; //返回值
            try
            {
                // Opens only when the connection is not already open, because Open on an open
                // connection throws.
                if (Conn.State != ConnectionState.Open)
                    Conn.Open();

                MySqlCommand my_MysqlCmd = new MySqlCommand();
                my_MysqlCmd.Connection = Conn;
                my_MysqlCmd.CommandText = my_sql;
                my_MysqlCmd.Parameters.AddRange(parameters);
                nums = my_MysqlCmd.ExecuteNonQuery(); //返回受影响行数
                my_MysqlCmd.Dispose();

                // Closed after each successful command, so every write gets its own open/close
                // cycle.
                if (Conn.State == ConnectionState.Open)
                    Conn.Close();
            }
            catch (Exception ex)
            {
                // Also closed on failure, so the next call starts from a closed connection.
                if (Conn.State == ConnectionState.Open)
                    Conn.Close();

                MessageBox.Show("SQL执行过程中出现了异常信息：：" + ex);
                MessageBox.Show("SQL语句：" + my_sql);
            }
            return nums;
        }

        /// <summary>
        /// 软件版本检测
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void software_update(string softwarename, string softversion_me, Form fm)
        {
            // Looks up the named program in softinfo and compares the stored version with
            // softversion_me. If the stored one is newer, it asks the user; on OK it starts the
            // updater and closes fm. An unknown name makes Rows[0] throw on the empty table, and
            // that exception lands in the catch below as a message.
            try
            {
                dataTable_Temp = QuerySql("SELECT * from  softinfo where softwarename=@softwarename",
                    new MySqlParameter("@softwarename", softwarename));
                my_softversion = dataTable_Temp.Rows[0][2].ToString();   //软件版本号
                my_ChangeRemarks = dataTable_Temp.Rows[0][3].ToString(); //软件更新修改内容
                my_DownLocation = dataTable_Temp.Rows[0][4].ToString();  //软件的下载位置
                // The numeric path needs both strings to parse; if either fails, the pair is
                // compared as text. Example: server 2.0.1 against local 2.0 parses and counts as
                // newer. Server V2 against local V10 falls back to text, where V2 sorts after V10
                // because 2 follows 1, so it also counts as newer.
                if (Version.TryParse(my_softversion, out Version v_server) && Version.TryParse(softversion_me, out Version v_me)
                    ? v_server > v_me : string.Compare(my_softversion, softversion_me) > 0)//版本号按数字逐段比较 (1.10 大于 1.9), 不是数字版本号时按字符串比较  相同返回0  大于返回1  小于返回-1
                {
                    DialogResult res;
                    res = MessageBox.Show("有新的升级程序最新版本号" + my_softversion + "，当前版本为" + softversion_me + "，更新内容为：" + my_ChangeRemarks + "是否升级！", "升级提示", MessageBoxButtons.OKCancel);
                    // Cancel leaves the form open and starts nothing.
                    if (res == DialogResult.Cancel) return;

                    Process upgrade = new Process();
                    upgrade.StartInfo.UseShellExecute = false;
                    upgrade.StartInfo.RedirectStandardOutput = true;
                    // The updater is resolved in the running executable's folder, not the working
                    // directory.
                    upgrade.StartInfo.FileName = System.IO.Path.Combine(Application.StartupPath, "SoftwareUpdate.exe");//升级路径
                    upgrade.StartInfo.CreateNoWindow = true;
                    // The download location and this executable's file name are joined with two
                    // spaces and neither is quoted, so the updater's argument parsing decides how
                    // any spaces inside them split.
                    upgrade.StartInfo.Arguments = my_DownLocation + "  " + System.AppDomain.CurrentDomain.FriendlyName;
                    upgrade.Start();
                    // Closing the passed form lets the updater take over; if fm is the
                    // application's main form, this ends the program.
                    fm.Close();
                }
                else
                {
                    MessageBox.Show("当前程序为最新版本!");
                }
            }
            catch (Exception ee)
            {
                MessageBox.Show("软件升级模块出错" + ee.Message);
            }
        }

        /// <summary>
        /// 箱体点灯检测
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int Insert_Box_LabeL_Data(string batch_no, string sn)
        {
            // The timestamp is the station's local clock at call time, formatted into the SQL text
            // rather than bound, so rows carry the client's time and not the server's. The other
            // inserts below follow the same pattern.
            string my_Sql = "INSERT box_label_data(realtime,batch_no,sn)VALUES('"
                 + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "',@batch_no,@sn)";
            return ExecuteSql(my_Sql, new MySqlParameter("@batch_no", batch_no), new MySqlParameter("@sn", sn));
        }
        /// <summary>
        /// Removes every box_label_data row with this sn and returns how many rows went. A return
        /// of 0 also covers a failed command.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int Del_Box_LabeL_Data(string sn)
        {
            string my_Sql = "delete from  box_label_data where sn=@sn";
            return ExecuteSql(my_Sql, new MySqlParameter("@sn", sn));
        }
        /// <summary>
        /// BP 箱体点灯检测
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int Insert_Bp_Box_LabeL_Data(string batch_no, string sn, string imei, string iccid, string wifi_mac, string product_ver)
        {
            // The column list orders wifi_mac, iccid and imei differently from the method's
            // parameters. Values bind by name, so the order of the MySqlParameter objects does not
            // matter.
            string my_Sql = "INSERT bp_box_label_data(realtime,batch_no,sn,wifi_mac,iccid,imei,product_ver)VALUES('"
                 + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "',@batch_no,@sn,@wifi_mac,"
                 + "@iccid,@imei,@product_ver)";
            return ExecuteSql(my_Sql, new MySqlParameter("@batch_no", batch_no), new MySqlParameter("@sn", sn),
                new MySqlParameter("@wifi_mac", wifi_mac), new MySqlParameter("@iccid", iccid),
                new MySqlParameter("@imei", imei), new MySqlParameter("@product_ver", product_ver));
        }
        /// <summary>
        /// Deletes all bp_box_label_data rows for the sn, mirroring Del_Box_LabeL_Data on the other
        /// table.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int Del_Bp_Box_LabeL_Data(string sn)
        {
            string my_Sql = "delete from  bp_box_label_data where sn=@sn";
            return ExecuteSql(my_Sql, new MySqlParameter("@sn", sn));
        }

        /// <summary>
        /// auto_team_up 协同测试记录
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public DataTable Find_Aid_Team_Up_By_Sn(string sn)
        {
            // Returns every aid_team_up row whose sn matches exactly; an empty table means none
            // was recorded.
            return QuerySql("select * from aid_team_up where sn =@sn", new MySqlParameter("@sn", sn));
        }

        /// <summary>
        /// Writes the same table and columns as Insert_Team_Up_Rst; the two differ only in
        /// parameter casing.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int Insert_Aid_Team_Up_Rst(string sn, string grs_mac, string l_mac, string r_mac)
        {
            string my_Sql = "INSERT aid_team_up(realtime,sn,grs_mac,l_mac,r_mac)VALUES('"
                    + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "',@sn,@grs_mac,@l_mac,@r_mac)";
            return ExecuteSql(my_Sql, new MySqlParameter("@sn", sn), new MySqlParameter("@grs_mac", grs_mac),
                new MySqlParameter("@l_mac", l_mac), new MySqlParameter("@r_mac", r_mac));
        }

        /// <summary>
        /// aid_remove_battery 移除充满电池记录
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public DataTable Find_Aid_Remove_Bat_Limit_By_Sn(string sn)
        {
            return QuerySql("select * from aid_remove_battery where sn =@sn", new MySqlParameter("@sn", sn));
        }

        /// <summary>
        /// Records only the call time and the sn.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int Insert_Aid_Remove_Bat_Limit_Rst(string sn)
        {
            string my_Sql = "INSERT aid_remove_battery(realtime,sn)VALUES('"
                    + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "',@sn)";
            return ExecuteSql(my_Sql, new MySqlParameter("@sn", sn));
        }

        /// <summary>
        /// aid_battery_check 电池三电压检测
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public DataTable Find_Aid_Battery_Check_By_Sn(string sn)
        {
            return QuerySql("select * from aid_battery_check where sn =@sn", new MySqlParameter("@sn", sn));
        }

        /// <summary>
        /// Voltages and the result arrive as strings and are bound as string parameters.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int Insert_Aid_Battery_Check_Rst(string sn, string mainboard_sn, string box_volt, string L_volt, string R_volt, string Rst)
        {
            string my_Sql = "INSERT aid_battery_check(realtime,sn,mainboard_sn,box_volt,L_volt,R_volt,Rst)VALUES('"
                    + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "',@sn,@mainboard_sn,@box_volt,"
                    + "@L_volt,@R_volt,@Rst)";

            return ExecuteSql(my_Sql, new MySqlParameter("@sn", sn), new MySqlParameter("@mainboard_sn", mainboard_sn),
                new MySqlParameter("@box_volt", box_volt), new MySqlParameter("@L_volt", L_volt),
                new MySqlParameter("@R_volt", R_volt), new MySqlParameter("@Rst", Rst));
        }

        /// <summary>
        /// aid_sn_generator 软件生成SN
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public DataTable Find_Aid_Sn_All()
        {
            // Returns at most one row, whatever the name suggests: the ID and time of the entry
            // with the highest ID. An empty table means aid_sn_generator has no rows.
            return QuerySql("select ID,realtime from aid_sn_generator order by ID DESC limit 1 ");
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public DataTable Find_Aid_Sn_By_Sn(string sn)
        {
            return QuerySql("select * from aid_sn_generator where sn =@sn", new MySqlParameter("@sn", sn));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int Insert_Write_Aid_Sn_Rst(string sn, string L_mac, string R_mac, string cc_battery_sn, string cc_mainboard_sn)
        {
            string my_Sql = "INSERT aid_sn_generator(realtime,sn,L_mac,R_mac,cc_battery_sn,cc_mainboard_sn)VALUES('"
                    + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "',@sn,@L_mac,@R_mac,@cc_battery_sn,@cc_mainboard_sn)";
            return ExecuteSql(my_Sql, new MySqlParameter("@sn", sn), new MySqlParameter("@L_mac", L_mac),
                new MySqlParameter("@R_mac", R_mac), new MySqlParameter("@cc_battery_sn", cc_battery_sn),
                new MySqlParameter("@cc_mainboard_sn", cc_mainboard_sn));
        }

        /// <summary>
        /// 批量产生SN mac 记录
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int Insert_Sn_Generator_Rst(string st_sn, string end_sn, string mac)
        {
            // Logs one generated range by its first and last serial plus a mac, as one row per
            // range.
            string my_Sql = "INSERT sn_generator_record(realtime,St_sn,End_sn,mac)VALUES('"
                    + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "',@st_sn,@end_sn,@mac)";
            return ExecuteSql(my_Sql, new MySqlParameter("@st_sn", st_sn), new MySqlParameter("@end_sn", end_sn),
                new MySqlParameter("@mac", mac));
        }

        /// <summary>
        /// 查找用户是否为被授权用户
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public DataTable Find_Sn_Generator_User(string machine_mac)
        {
            // Exact match on machine_mac; an empty table means the machine is not listed.
            return QuerySql("select * from sn_generator_user where machine_mac =@machine_mac",
                new MySqlParameter("@machine_mac", machine_mac));
        }


        /// <summary>
        /// 查找所有型号的基础信息 
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public DataTable Find_Sn_Generator_All_Product(string sql)
        {
            // The argument is appended after the table name and one space without parameters. It
            // must be a complete clause, such as WHERE or ORDER BY, or an empty string to return
            // every row.
            return QuerySql("select * from sn_generator_product " + sql);
        }


        /// <summary>
        /// 产生一个SN
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string Sn_Create(string source_sn)
        {
            // This text is returned instead of a serial when the input is not exactly 19
            // characters, so callers must test the result rather than expect an exception.
            string rst_sn = "sn length is error!";
            if (source_sn.Length == 19)
            {
                charbuf = source_sn.ToArray();
                // Position 13 holds the check digit. Before hashing it is replaced by the
                // character at 17, so the old check digit never affects the result, and running
                // Sn_Create on its own output gives the same serial.
                charbuf[13] = charbuf[17];
                for (int i = 0; i < charbuf.Length; i++)
                {
                    // Each character is mapped through the two tables by position. A character
                    // missing from SnCharTable, such as a lower-case letter, makes IndexOf return
                    // -1, and the array access then throws IndexOutOfRangeException.
                    sn_byte[i] = SnValueTable[Array.IndexOf(SnCharTable, charbuf[i])];
                }
                // CRC8 returns 0 to 15, so ToString("X") yields one hex digit from 0 to F, which
                // converts to a single char. A CRC of 14, for example, becomes E.
                charbuf[13] = Convert.ToChar(CRC8(sn_byte, sn_byte.Length).ToString("X").Trim());
                rst_sn = new string(charbuf);
            }
            return rst_sn;
        }
        /// <summary>
        /// Bitwise CRC-8 over the first datalen bytes. It starts from 0, shifts right, and folds in
        /// 0x8C when the low bit was set (0x8C is polynomial 0x31 with its bits reversed). Only the
        /// low nibble is returned, giving 0 to 15. Example: a single byte 0x01 leaves crc at 0x5E
        /// after eight steps, so the result is 0x0E.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public byte CRC8(byte[] bdata, int datalen)
        {
            int crc = 0x00;

            for (int i = 0; i < datalen; i++)
            {
                crc ^= bdata[i];
                for (int j = 0; j < 8; j++)
                {

                    // A set low bit shifts and XORs; a clear one only shifts. Starting from 0 and
                    // mixing in bytes and 0x8C keeps crc within 0 to 0xFF.
                    if ((crc & 0x01) == 0x01)
                    {
                        crc = (crc >> 1) ^ 0x8c;
                    }
                    else
                    {
                        crc >>= 1;
                    }
                }
            }
            // Masking with 0x0F keeps 16 possible values, matching the one hex character Sn_Create
            // writes.
            return (byte)(crc & 0x0f);
        }


        /// <summary>
        /// 上传一个新的型号
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int Insert_Sn_Generator_Product(String 注册型号, String 产品类别, String 类别差异, String 型号流水, String 型号差异, String 注册名称, String 备注,
            String p69code, String 失效日期)
        {
            // Columns are named in Chinese in the statement while the parameters carry ASCII
            // names. They pair by position between the column list and the VALUES list, from 注册型号
            // with @reg_model through 失效日期 with @expiry.
            return ExecuteSql("INSERT sn_generator_product(注册型号,产品类别,类别差异,型号流水,型号差异,注册名称,备注,p69code,失效日期)VALUES("
                  + "@reg_model,@category,@category_diff,@model_serial,@model_diff,@reg_name,"
                  + "@remark,@p69code,@expiry)",
                  new MySqlParameter("@reg_model", 注册型号), new MySqlParameter("@category", 产品类别),
                  new MySqlParameter("@category_diff", 类别差异), new MySqlParameter("@model_serial", 型号流水),
                  new MySqlParameter("@model_diff", 型号差异), new MySqlParameter("@reg_name", 注册名称),
                  new MySqlParameter("@remark", 备注), new MySqlParameter("@p69code", p69code),
                  new MySqlParameter("@expiry", 失效日期));
        }

        /// <summary>
        /// 更新已经存在的型号信息
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int Update_Sn_Generator_Product(String 注册型号, String 产品类别, String 类别差异, String 型号流水, String 型号差异, String 注册名称, String 备注,
            String ID, String p69code, String 失效日期)
        {
            // Updates every listed column of the row whose UID equals the ID argument, and returns
            // 0 when no UID matches or the command fails. Here ID comes before p69code and 失效日期 in
            // the parameter list, unlike in Insert_Sn_Generator_Product.
            return ExecuteSql("Update sn_generator_product set 注册型号=@reg_model,产品类别=@category,类别差异=@category_diff,型号流水=@model_serial,"
                     + "型号差异=@model_diff,注册名称=@reg_name,备注=@remark,p69code=@p69code,失效日期=@expiry where UID=@ID",
                     new MySqlParameter("@reg_model", 注册型号), new MySqlParameter("@category", 产品类别),
                     new MySqlParameter("@category_diff", 类别差异), new MySqlParameter("@model_serial", 型号流水),
                     new MySqlParameter("@model_diff", 型号差异), new MySqlParameter("@reg_name", 注册名称),
                     new MySqlParameter("@remark", 备注), new MySqlParameter("@p69code", p69code),
                     new MySqlParameter("@expiry", 失效日期), new MySqlParameter("@ID", ID));
        }



        /// <summary>
        /// 左右耳 组队测试结果
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int Insert_Team_Up_Rst(string sn, string Grs_mac, string L_mac, string R_mac)
        {
            string my_Sql = "INSERT aid_team_up(realtime,sn,grs_mac,l_mac,r_mac)VALUES('"
                    + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "',@sn,@grs_mac,@l_mac,@r_mac)";
            return ExecuteSql(my_Sql, new MySqlParameter("@sn", sn), new MySqlParameter("@grs_mac", Grs_mac),
                new MySqlParameter("@l_mac", L_mac), new MySqlParameter("@r_mac", R_mac));
        }

        /// <summary>
        /// 左右耳 组队测试结果
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public DataTable Find_Team_Up_Rst_ALL()
        {
            // Newest 70 rows by ID, in descending order.
            return QuerySql("select * from aid_team_up order by ID DESC limit 70 ");
        }

        /// <summary>
        /// 查找组队数据
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public DataTable Find_Team_Up_Rst_By_Sn(string sn)
        {
            // Same query as Find_Aid_Team_Up_By_Sn.
            return QuerySql("select * from aid_team_up where sn =@sn", new MySqlParameter("@sn", sn));
        }

        /// <summary>
        /// 点灯记录
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int Insert_Pcba_Test_Rst(string Bt_name, string Spp_mac, string Ble_mac, string result)
        {
            string my_Sql = "INSERT pcba_test_data(realtime,bt_name,spp_mac,ble_mac,result)VALUES('"
                    + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "',@bt_name,@spp_mac," +
                     "@ble_mac,@result)";
            return ExecuteSql(my_Sql, new MySqlParameter("@bt_name", Bt_name), new MySqlParameter("@spp_mac", Spp_mac),
                new MySqlParameter("@ble_mac", Ble_mac), new MySqlParameter("@result", result));
        }

        /// <summary>
        /// Returns only the listed columns of bp_pro rows whose imei matches.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public DataTable Find_Bp_Data_By_Imei(string imei)
        {
            return QuerySql("select ID,realtime,bt_name,sn ,wifi_mac,iccid,imei,product_ver from bp_pro where imei =@imei ",
                new MySqlParameter("@imei", imei));
        }
        /// <summary>
        /// Same columns as Find_Bp_Data_By_Imei, matched on wifi_mac instead.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public DataTable Find_Bp_Data_By_Wifimac(string wifimac)
        {
            return QuerySql("select ID,realtime,bt_name,sn ,wifi_mac,iccid,imei,product_ver from bp_pro where wifi_mac =@wifimac ",
                new MySqlParameter("@wifimac", wifimac));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public DataTable Find_Data_By_Btmac(string btmac)
        {
            // Returns the rows with this spp_mac, plus every row that shares a ble_mac with them;
            // UNION drops rows that both halves return. Example: row A has spp_mac X and ble_mac
            // Y, and row B has a different spp_mac but ble_mac Y. Searching X then returns A once
            // and B once.
            return QuerySql("SELECT ID,realtime,sn,spp_mac,ble_mac,imei,batch_no FROM aid_pro_data where ble_mac IN(SELECT ble_mac from  aid_pro_data where"
                 + " spp_mac=@btmac) UNION SELECT ID,realtime,sn,spp_mac,ble_mac,imei,batch_no FROM  "
                 + "aid_pro_data where spp_mac=@btmac", new MySqlParameter("@btmac", btmac));
        }

        /// <summary>
        /// 查询蓝牙的信号强度 并记录  组队测试量产的时候使用
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int Insert_Btmac(string btmac,string rssi, string rack_no, string tester)
        {
            // Stores one scan of a mac with its signal strength, rack and tester; rssi is bound as
            // text.
            string my_Sql = "INSERT scanf_btmac(realtime,mac,rssi,rack_no,tester)VALUES('"
               + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "',@mac,@rssi,@rack_no,@tester)";
            return ExecuteSql(my_Sql, new MySqlParameter("@mac", btmac), new MySqlParameter("@rssi", rssi),
                new MySqlParameter("@rack_no", rack_no), new MySqlParameter("@tester", tester));
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public DataTable Find_SoftWare_Info(string softwarename)
        {
            // Same softinfo lookup as software_update, but it returns the table instead of acting
            // on it.
            return QuerySql("select *  from softinfo where softwarename =@softwarename",
                new MySqlParameter("@softwarename", softwarename));
        }



        /// <summary>
        /// 聆听测试
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int Insert_Aid_Cali_Data(string ear_l_r, string mac, string mic0_fog50_gain, string mic1_fog50_gain, string result)
        {
            string my_Sql = "INSERT aid_cali_data(realtime,ear_l_r,mac,mic0_fog50_gain,mic1_fog50_gain,result)VALUES('"
                     + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "',@ear_l_r,@mac," +
                     "@mic0_fog50_gain,@mic1_fog50_gain,@result)";
            return ExecuteSql(my_Sql, new MySqlParameter("@ear_l_r", ear_l_r), new MySqlParameter("@mac", mac),
                new MySqlParameter("@mic0_fog50_gain", mic0_fog50_gain), new MySqlParameter("@mic1_fog50_gain", mic1_fog50_gain),
                new MySqlParameter("@result", result));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public DataTable Find_Aid_Cali_Data(string pj_sql)
        {
            // pj_sql is appended unchanged after the table name, so pass a full clause or an empty
            // string.
            return QuerySql("select * from aid_cali_data " + pj_sql);
        }

        /// <summary>
        /// 蓝牙频谱校准记录
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int Insert_Aid_Spk_Fr_Data(string ear_l_r, string bt_name, string mac, string battery, string result)
        {
            string my_Sql = "INSERT aid_spk_fr_data(realtime,ear_l_r,bt_name,mac,battery,result)VALUES('"
                    + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "',@ear_l_r,@bt_name,@mac," +
                    "@battery,@result)";
            return ExecuteSql(my_Sql, new MySqlParameter("@ear_l_r", ear_l_r), new MySqlParameter("@bt_name", bt_name),
                new MySqlParameter("@mac", mac), new MySqlParameter("@battery", battery),
                new MySqlParameter("@result", result));
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public DataTable Find_Aid_Spk_Fr_Data(string spp_bt_mac)
        {
            // All aid_spk_fr_data rows for the mac, with no ORDER BY, so row order is up to the
            // server.
            return QuerySql("select * from aid_spk_fr_data where mac =@mac ", new MySqlParameter("@mac", spp_bt_mac));
        }

        /// <summary>
        /// 最后测试一站记录
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int Insert_Aid_Test_Data(string ear_l_r, string bt_name, string spp_mac, string ble_mac, string mic0_fog50_gain, string mic1_fog50_gain, string result)
        {
            string my_Sql = "INSERT aid_test_data(realtime,ear_l_r,bt_name,spp_mac,ble_mac,mic0_fog50_gain,mic1_fog50_gain,result)VALUES('"
                     + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "',@ear_l_r,@bt_name,@spp_mac," +
                     "@ble_mac,@mic0_fog50_gain,@mic1_fog50_gain,@result)";
            return ExecuteSql(my_Sql, new MySqlParameter("@ear_l_r", ear_l_r), new MySqlParameter("@bt_name", bt_name),
                new MySqlParameter("@spp_mac", spp_mac), new MySqlParameter("@ble_mac", ble_mac),
                new MySqlParameter("@mic0_fog50_gain", mic0_fog50_gain), new MySqlParameter("@mic1_fog50_gain", mic1_fog50_gain),
                new MySqlParameter("@result", result));
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public DataTable Find_Aid_Test_Data(string spp_bt_mac)
        {
            // Returns the newest row for the mac. The subquery picks the highest UID for that mac
            // and the outer filter repeats the mac. With no rows for the mac, MAX yields NULL and
            // the result is empty.
            return QuerySql("select ear_l_r,bt_name,mic0_fog50_gain,mic1_fog50_gain from aid_test_data where UID = "
                 + "(SELECT MAX(UID) FROM aid_test_data where spp_mac=@spp_mac) "
                 + " AND spp_mac=@spp_mac", new MySqlParameter("@spp_mac", spp_bt_mac));
        }


        /// <summary>
        /// 左右耳机与mainboard绑定 铝箱条码等
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int Insert_Aid_Earphone_Mainbord_Bind(string mac, string earphone_mainbord, string battery)
        {
            string my_Sql = "INSERT aid_earphone_mainbord_bind(realtime,mac,earphone_mainbord,battery)VALUES('"
                   + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "',@mac,@earphone_mainbord,@battery)";
            return ExecuteSql(my_Sql, new MySqlParameter("@mac", mac), new MySqlParameter("@earphone_mainbord", earphone_mainbord),
                new MySqlParameter("@battery", battery));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int Delete_Aid_Earphone_Mainbord_Bind(string mac)
        {
            // Deletes every bind row for the mac and returns the count removed.
            string my_Sql = "delete from  aid_earphone_mainbord_bind where mac=@mac";
            return ExecuteSql(my_Sql, new MySqlParameter("@mac", mac));
        }

        /// <summary>
        /// 状态记录 主要是记录MAC和SN码用的 
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int Insert_Aid_Staus_Check_Data(string sn, string spp_mac, string result)
        {
            string my_Sql = "INSERT aid_sn_mac(realtime,spp_mac,sn,result)VALUES('"
                    + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "',@spp_mac,@sn,@result)";
            return ExecuteSql(my_Sql, new MySqlParameter("@spp_mac", spp_mac), new MySqlParameter("@sn", sn),
                new MySqlParameter("@result", result));
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public DataTable Find_Aid_Staus_Check_Data_By_Sn(string sn)
        {
            // Same newest-row pattern as Find_Aid_Test_Data, keyed on sn instead of spp_mac.
            return QuerySql("select realtime,spp_mac,sn,result from aid_sn_mac where UID = "
                   + "(SELECT MAX(UID) FROM aid_sn_mac where sn=@sn) "
                  + " AND sn=@sn", new MySqlParameter("@sn", sn));
        }

        /// <summary>
        /// BP单板测试记录
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int Insert_Bp_Test_Data(string sid, string set_bp, string bp, string result)
        {
            string my_Sql = "INSERT bp_test_data(realtime,sid,set_bp,bp,result)VALUES('"
                    + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "',@sid,@set_bp,@bp,@result)";
            return ExecuteSql(my_Sql, new MySqlParameter("@sid", sid), new MySqlParameter("@set_bp", set_bp),
                new MySqlParameter("@bp", bp), new MySqlParameter("@result", result));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public DataTable Find_Bp_Test_Data(string sql)
        {
            // The argument is appended unchanged after the table name, as in Find_Aid_Cali_Data.
            return QuerySql("select * from bp_test_data " + sql);
        }
    }
}
