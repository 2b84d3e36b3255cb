/*
 * The program's start: the main window, or one of the host's short jobs named on the command line:
 *   Reporter.exe                       the main window
 *   Reporter.exe import <export.xml>   the settings import tool
 *   Reporter.exe schedule <id>         the scheduling service's run of one scheduled report
 */
using System;
using System.Windows.Forms;

namespace Reporter.App
{
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            if (args.Length == 2 && args[0] == "import")
                return ImportCommand.Run(args[1]);
            if (args.Length == 2 && args[0] == "schedule")
                return ScheduleCommand.Run(args[1]);
            Application.EnableVisualStyles();
            Application.Run(new MainWindow());
            return 0;
        }
    }
}
