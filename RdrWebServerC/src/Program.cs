/*
 * Reads the document root and port from the command line, falls back to a folder beside the
 * executable when no usable root is given, and starts RdrWebServer on a wildcard HTTP prefix. It
 * then reports the outcome and idles until Ctrl+C.
 */
using System;
using System.IO;

namespace RdrWebServerC
{
    internal class Program
    {
        private static void Main(string[] args)
        {
            Produire.WebServer.RdrWebServer webServer = new Produire.WebServer.RdrWebServer();
            string documentRoot = null;
            int port = 8080;
            for (int i = 0; i < args.Length; i++)
            {
                // An option with no value after it is ignored, and ++i skips the consumed value.
                if (IsOption(args[i], "droot") && (i + 1 < args.Length))
                {
                    documentRoot = args[++i];
                }
                else if (IsOption(args[i], "port") && (i + 1 < args.Length))
                {
                    // A value that is not a number leaves the port as it was.
                    if (int.TryParse(args[++i], out int value))
                    {
                        port = value;
                    }
                }
            }

            // The Samples subfolder is tried first, and the second path is used even if it does
            // not exist.
            if (string.IsNullOrEmpty(documentRoot) || !Directory.Exists(documentRoot))
            {
                string baseDir = Path.GetDirectoryName(Environment.GetCommandLineArgs()[0]);
                documentRoot = Path.Combine(baseDir, "Samples\\公開フォルダ") + "\\";
                if(!Directory.Exists(documentRoot))
                {
                    documentRoot = Path.Combine(baseDir, "公開フォルダ") + "\\";
                }
            }

            string prefix = string.Format("http://*:{0}/", port);
            try
            {
                webServer.Start(prefix, documentRoot);
            }
            catch(Exception e)
            {
                Console.WriteLine("error:");
                Console.WriteLine(e.Message);
            }
            // A failed Start is caught above, so this check still runs and reports it.
            if (webServer.IsLaunch)
            {
                Console.WriteLine("起動しました");
                Console.WriteLine("アドレス:" + prefix);
                Console.WriteLine("ドキュメントルート:" + documentRoot);
            }
            else
            {
                Console.WriteLine("起動できませんでした");
            }

            Console.CancelKeyPress += Console_CancelKeyPress;
            // This loop keeps the process alive until the Ctrl+C handler exits it.
            while (true)
            {
                System.Threading.Thread.Sleep(1000);
            }
        }

        private static bool IsOption(string arg, string name)
        {
            // Matching is exact and case-sensitive, so "-Port" or "--port" is not recognized.
            return (arg == ("/" + name)) || (arg == ("-" + name));
        }

        private static void Console_CancelKeyPress(object sender, ConsoleCancelEventArgs e)
        {
            Console.WriteLine("終了します");
            Environment.Exit(0);
        }
    }
}
