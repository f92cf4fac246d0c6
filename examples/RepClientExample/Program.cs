using System;
using System.IO;
using logger;
using RepClient;

// Loads a service configuration, opens its link to the parent replicator, and sends each line
// read from standard input to the application log and, in real time, to the parent.
static class Program
{
    static int Main(string[] args)
    {
        if (args.Length != 1)
        {
            Console.Error.WriteLine("usage: RepClientExample.exe CONFIG.conf < lines");
            return 2;
        }
        var config = RepConfig.LoadFromXML(File.ReadAllText(args[0]));
        if (config == null)
        {
            Console.Error.WriteLine("unreadable configuration: " + args[0]);
            return 1;
        }
        Console.WriteLine("service: " + config.ServiceId);
        Console.WriteLine("masters: " + RepConfig.IntoMasterAddressesString(config.GetMasterAddressesList()));
        using (var stream = new RepStream(config))
        {
            Console.WriteLine("link: " + stream.LinkState);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                ULog.AppLog.Warning(line);
                stream.QueueLog(line);
            }
        }
        Console.WriteLine("log journals in " + ULog.AppLog.LogSystem.Folder);
        return 0;
    }
}
