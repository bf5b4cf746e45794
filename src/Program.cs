/*
 * Builds the CookieTester form from six command-line arguments and runs it until it closes,
 * parsing numbers with the invariant culture so decimals always use a point; with any other
 * argument count it prints usage and returns 1.
 */
using System;
using System.Globalization;
using System.Windows.Forms;

namespace Scale_Tutor
{
    static class Program
    {
        [STAThread]
        static int Main(string[] args)
        {
            if (args.Length != 6)
            {
                Console.Error.WriteLine("Usage: ScaleTutor.exe cookieWeight tubMinimum tubMaximum maxCookieDifference timePerTub showResultPerTub");
                return 1;
            }

            CultureInfo culture = CultureInfo.InvariantCulture;
            Application.Run(new CookieTester(double.Parse(args[0], culture), double.Parse(args[1], culture), double.Parse(args[2], culture), int.Parse(args[3], culture), int.Parse(args[4], culture), bool.Parse(args[5])));
            return 0;
        }
    }
}
