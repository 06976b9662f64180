/*
 * Starts the service process by configuring log4net, reading the command-line flag and
 * initializing the domain layer and configuration. With the flag it writes an update-info XML file
 * and exits. Otherwise it checks the licence, sets up timers, starts a REST host on port 9090 and
 * initializes hardware. A supervision loop then polls the host, logs memory and collects garbage
 * periodically, and restarts after exceptions until two consecutive failures end it.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Fentevo.Rest;
using Fentevo.DomainMaps;
using Fentevo.Application.Managers;
using Fentevo.Domain;
using log4net;
using Fentevo.FentevoLib.Logger;

namespace TorlaTia
{
    class Program
    {
        static IMessageLog programLog = MessageLogFactory.GetMessageLogger(typeof(Program), "");

        static async Task Main(string[] args)
        {
            bool requestPrintUpdatesExpiryDate = false;

            log4net.Config.XmlConfigurator.Configure();
            programLog.LogMessage(Message.CODEKS_START, "Codeks application starting.", "");

            foreach (string arg in args)
            {
                // Only an exact, case-sensitive match sets the flag; every other argument is
                // ignored.
                if (arg == "-printUpdatesInfo") requestPrintUpdatesExpiryDate = true;
            }
            
            DomainInitializer dinit = new DomainInitializer(null, CodeksConfigManager.GetCryptoKeyFileLocation(), null, false, Fentevo.Application.TA.TAUtils.RecalculateDailySums);
            
            CodeksConfigManager.Configure(true);
            // This branch runs before the licence check, so the info file can be written without a
            // valid core licence.
            if (requestPrintUpdatesExpiryDate)
            {
                PrintUpdatesInfoFile();
                return;
            }

            if (!CodeksConfigManager.hasValidCoreProductLicense)
            {
                programLog.LogMessage(Message.EXCEPTION, "Missing Codeks core product licence. Abort Codeks service start.", "", "Main", null, -1);
                Console.WriteLine("Press any key to exit...");
                Console.ReadKey();
                Environment.Exit(-1);
            }

            TimerManager.SetupTimers();

            // The thread is created but not started; an unstarted thread reports IsAlive as false,
            // so the first periodic check starts a fresh one.
            Thread gcCollect = new Thread(GC.Collect);

            RestInitializer n = new RestInitializer(9090);
            int myTry = 0;
            int i = 0;
            // myTry counts consecutive failures. If the host stops without throwing, the try block
            // ends normally and the loop restarts the service without counting a failure.
            while (myTry < 2)
            {
                try
                {
                    n.StartService();
                    programLog.LogMessage(Message.CODEKS_START, "Codeks application started.", "");
                    
                    HardwareManager hm = HardwareManager.Instance;
                    await hm.Init();
                    Console.WriteLine("Done!");

                    bool ok = n.isRunning;
                    GC.KeepAlive(hm);
                    GC.KeepAlive(myTry);
                    GC.KeepAlive(i);
                    GC.KeepAlive(ok);
                    while (ok)
                    {
                        Thread.Sleep(2000);
                        i++;
                        ok = n.isRunning;
                        // With a 2-second sleep, i passes 300 after 301 polls, about 602 seconds.
                        if (i > 300)
                        {
                            long usedMemory = GC.GetTotalMemory(false);
                            // The division is integer, so 157,286,400 bytes becomes 150 and is
                            // logged as "150.00".
                            programLog.LogMessage(Message.DIAGNOSTIC, "Memory used: " + (usedMemory / (1024 * 1024)).ToString("N2"), "");
                            // A new collection thread starts only when the previous one has
                            // finished.
                            if (!gcCollect.IsAlive)
                            {
                                gcCollect = new Thread(GC.Collect);
                                gcCollect.Start();
                            }
                            i = 0;
                            // A healthy ten-minute stretch clears the failure count, so only
                            // failures close together end the loop.
                            if (ok) myTry = 0;
                        }
                    }
                }
                catch (Exception e)
                {
                    string msg = e.Message;
                    programLog.LogMessage(Message.EXCEPTION, "!!! SERVICE ERROR" + msg, e);
                    Console.WriteLine(msg);
                    n.StopService();
                    long usedMemory = GC.GetTotalMemory(false);
                    programLog.LogMessage(Message.EXCEPTION, "!!! All used memory: " + usedMemory.ToString(), "");
                    GC.Collect();
                    // A second consecutive failure makes myTry 2, which ends the outer loop.
                    myTry++;
                    Thread.Sleep(1000);
                }
            }
            n.StopService();
            programLog.LogMessage(Message.CODEKS_START, "Codeks application exit.", "");
        }

        /// <summary>
        /// Builds an XML document holding the version, the local time in sortable "s" format and
        /// the updates expiry date as yyyy-MM-dd. It saves the document under a relative file name,
        /// which resolves against the current working directory and overwrites any existing file.
        /// </summary>
        static void PrintUpdatesInfoFile ()
        {
            string filename = "CodeksInfo.xml";

            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            System.Xml.XmlElement rootElt = doc.CreateElement("CodeksInfo");
            doc.AppendChild(rootElt);

            System.Xml.XmlElement verElt = doc.CreateElement("CodeksVersion");
            verElt.InnerText = CodeksConfigManager.CodeksVersion;
            rootElt.AppendChild(verElt);

            System.Xml.XmlElement timeElt = doc.CreateElement("Timestamp");
            timeElt.InnerText = DateTime.Now.ToString("s");
            rootElt.AppendChild(timeElt);

            System.Xml.XmlElement updElt = doc.CreateElement("UpdatesExpireDate");
            updElt.InnerText = CodeksConfigManager.UpdatesExpiryDate.ToString("yyyy-MM-dd");
            rootElt.AppendChild(updElt);

            doc.Save(filename);
        }
    }
}
