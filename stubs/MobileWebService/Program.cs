// Stand-in for the app's mobile web service: the command-line start.
using System;
using System.Collections.Generic;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Hosting;

namespace MobileWebService
{
    /// <summary>
    /// Starts the stand-in service from the command line and runs it until it is stopped.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Options: --port N --db FILE --cert FILE.pem --sql FILE (--sql may repeat, run in order).
        /// </summary>
        public static int Main(string[] args)
        {
            int intPort = 8443;
            string strDatabase = "mobilewebservice.db";
            string strCertificate = "mobilewebservice.pem";
            List<string> sqlFiles = new List<string>();
            for (int i = 0; i < args.Length; i++)
            {
                string strValue = i + 1 < args.Length ? args[i + 1] : null;
                switch (strValue == null ? null : args[i])
                {
                    case "--port":
                        intPort = int.Parse(strValue);
                        break;
                    case "--db":
                        strDatabase = strValue;
                        break;
                    case "--cert":
                        strCertificate = strValue;
                        break;
                    case "--sql":
                        sqlFiles.Add(strValue);
                        break;
                    default:
                        Console.Error.WriteLine("Usage: MobileWebService --port N --db FILE --cert FILE.pem [--sql FILE]...");
                        return 2;
                }
                i++;
            }

            WebApplication app = StubServer.Start(intPort, strDatabase, strCertificate, sqlFiles);
            Console.WriteLine($"MobileWebService stand-in listening on https://localhost:{intPort}{StubServer.ServicePath} (database {strDatabase}, certificate {strCertificate})");
            app.WaitForShutdown();
            return 0;
        }
    }
}
