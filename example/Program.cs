/*
 * Runs a small station window. On load it has TestDatabase.software_update check for a newer
 * version of "Example". Each click turns the typed source SN into an SN with Sn_Create, records it
 * with Insert_Write_Aid_Sn_Rst and shows the outcome in the label.
 */
using System;
using System.Windows.Forms;

namespace CYVENEX
{
    /// <summary>
    /// 示例测试站: 启动时检查升级, 由源SN生成SN并记录
    /// </summary>
    public class ExampleForm : Form
    {
        const string my_softversion = "1.0.0";   //本程序版本号
        readonly TestDatabase db = new TestDatabase();
        readonly TextBox txt_source_sn = new TextBox { Left = 10, Top = 10, Width = 180 };
        readonly Button btn_create = new Button { Left = 200, Top = 8, Width = 80, Text = "生成SN" };
        readonly Label lbl_rst = new Label { Left = 10, Top = 40, Width = 270 };

        public ExampleForm()
        {
            Text = "Example " + my_softversion;
            Controls.AddRange(new Control[] { txt_source_sn, btn_create, lbl_rst });
            Load += (s, e) => db.software_update("Example", my_softversion, this);
            btn_create.Click += (s, e) =>
            {
                string source_sn = txt_source_sn.Text.Trim();
                // Sn_Create runs before the length check, so a wrong-length input shows the text
                // it returned (for 18 characters, "sn length is error!") and no row is written.
                string sn = db.Sn_Create(source_sn);
                if (source_sn.Length != 19) { lbl_rst.Text = sn; return; }   //长度错误, 不记录
                lbl_rst.Text = db.Insert_Write_Aid_Sn_Rst(sn, "", "", "", "") == 1 ? "已记录 " + sn : "记录失败 " + sn;
            };
        }

        [STAThread]
        static void Main()
        {
            Application.Run(new ExampleForm());
        }
    }
}
