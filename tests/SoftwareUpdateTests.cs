/*
 * Checks TestDatabase.software_update end to end against a seeded softinfo row and the
 * SoftwareUpdate stub, which copies the download location into the output directory under the
 * given program name. Each test starts with that file deleted, so its appearance proves the
 * updater ran. Answer from TestDatabaseTests answers the message boxes.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using static CYVENEX.TestDatabaseTests;

namespace CYVENEX
{
    /// <summary>
    /// 升级检查: SoftwareUpdate.exe (替身) 在测试输出目录, 程序文件名为测试 AppDomain 的名字
    /// </summary>
    public class SoftwareUpdateTests
    {
        readonly TestDatabase db = new TestDatabase();
        readonly Form fm = new Form();
        readonly string my_program = Path.Combine(Application.StartupPath, AppDomain.CurrentDomain.FriendlyName);
        readonly string my_download = Path.Combine(Application.StartupPath, "Tests.dll");

        public SoftwareUpdateTests()
        {
            File.Delete(my_program);
            fm.Show();
            // The stored version 1.10.0 must count as newer than 1.9.0, which a plain string
            // comparison would not give.
            Sql("delete from softinfo where softwarename='UPD-SOFT'; insert softinfo(softwarename,softversion,ChangeRemarks,DownLocation) values('UPD-SOFT','1.10.0','修复','" + my_download + "')");
        }

        [Fact]
        public void Newer_version_answered_ok_starts_the_updater_and_closes_the_form()
        {
            Assert.Equal(new[] { "有新的升级程序最新版本号1.10.0，当前版本为1.9.0，更新内容为：修复是否升级！" },
                Answer(DialogResult.OK, () => db.software_update("UPD-SOFT", "1.9.0", fm)));
            Assert.True(fm.IsDisposed);
            // The updater runs as a separate process, so this waits up to 100 × 100 ms for the
            // copy to appear before comparing bytes.
            for (int i = 0; i < 100 && !File.Exists(my_program); i++) Thread.Sleep(100);
            Assert.Equal(File.ReadAllBytes(my_download), File.ReadAllBytes(my_program));
        }

        [Fact]
        public void Cancel_same_version_or_unknown_name_start_nothing()
        {
            Assert.Single(Answer(DialogResult.Cancel, () => db.software_update("UPD-SOFT", "1.9.0", fm)));
            Assert.Equal(new[] { "当前程序为最新版本!" }, Answer(DialogResult.OK, () => db.software_update("UPD-SOFT", "1.10.0", fm)));
            Assert.StartsWith("软件升级模块出错", Assert.Single(Answer(DialogResult.OK, () => db.software_update("NO-SOFT", "1.0.0", fm))));
            // Gives any updater that was started time to copy, so the absence check below means
            // nothing was launched.
            Thread.Sleep(1000);
            Assert.False(fm.IsDisposed);
            Assert.False(File.Exists(my_program));
        }
    }
}
