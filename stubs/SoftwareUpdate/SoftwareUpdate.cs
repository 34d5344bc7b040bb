// 替身: 代替厂家的升级程序 SoftwareUpdate.exe (无法获得), 只做它最简单的实际工作。
// 用法: SoftwareUpdate.exe <下载位置> <程序文件名>
// 把本目录下的程序文件换成下载位置的文件的副本: 先删除再复制, 不覆盖正在运行的程序映像。不联网。
using System;
using System.IO;

namespace SoftwareUpdate
{
    static class Program
    {
        static void Main(string[] args)
        {
            string my_program = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, args[1]);
            File.Delete(my_program);
            File.Copy(args[0], my_program);
        }
    }
}
