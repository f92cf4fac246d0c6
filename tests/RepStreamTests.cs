/*
 * Checks RepStream, which sends log lines to the first master that answers. Real-time lines queued
 * while the service is down are sent once it is back, and journals already on disk are copied
 * across all their files exactly once, even after the stream is recreated. Each test replaces
 * ULog.AppLog with logger number 1 on a log system whose 200-byte file limit splits a journal into
 * several numbered files; Dispose restores the previous logger.
 */
using System;
using System.IO;
using System.Linq;
using logger;
using RepClient;
using Xunit;

public class RepStreamTests : IDisposable
{
    private readonly string _Folder = Helpers.NewFolder();
    private readonly int _Port = Helpers.FreePort();
    private readonly ULog _Before = ULog.AppLog;
    private readonly ULogSystem _Logs;

    public RepStreamTests()
    {
        _Logs = new ULogSystem(Helpers.NewFolder()) { MaxFileSize = 200 };
        ULog.AppLog = new ULog(_Logs, 1);
    }

    public void Dispose()
    {
        ULog.AppLog = _Before;
    }

    private RepConfig Config()
    {
        // The first master is a port nothing listens on and the second is the test service, so the
        // stream has to move past a master that does not answer.
        return new RepConfig { MasterAddresses = "127.0.0.1:" + Helpers.FreePort() + ", 127.0.0.1:" + _Port };
    }

    private string[] Stored(int nur)
    {
        // The service stores what it receives for each logger number as logs/journal-N.log in its
        // folder; a missing file means nothing has arrived yet.
        var file = Path.Combine(_Folder, "logs", "journal-" + nur + ".log");
        return File.Exists(file) ? File.ReadAllLines(file) : new string[0];
    }

    private string[] Local(int nur)
    {
        _Logs.Flush();
        var folder = Path.Combine(_Logs.Folder, "journal-" + nur);
        // Local journal files are named by number and sorted numerically, not as text where 10
        // would come before 2, before their lines are joined in that order.
        return Directory.GetFiles(folder).OrderBy(f => int.Parse(Path.GetFileNameWithoutExtension(f)))
            .SelectMany(File.ReadAllLines).ToArray();
    }

    [Fact]
    public void RealTimeLinesReachTheServiceInOrder()
    {
        var service = Helpers.StartService(_Port, _Folder);
        var stream = new RepStream(Config());
        Assert.Equal(Constantes.RepLinkStatus.Connected, stream.LinkState);
        stream.QueueLog("one");
        stream.QueueLog("two");
        Assert.True(Helpers.WaitFor(() => Stored(0).Length == 2, 10));

        service.Dispose();
        stream.QueueLog("three");
        // Line three is queued while no service answers and must still arrive, in order, after the
        // restart.
        System.Threading.Thread.Sleep(1000);
        service = Helpers.StartService(_Port, _Folder);
        stream.QueueLog("four");
        Assert.True(Helpers.WaitFor(() => Stored(0).Length == 4, 10));
        stream.QueueLog("five");
        // Disposing still delivers what is queued, since five is expected to be stored straight
        // afterwards.
        stream.Dispose();
        service.Dispose();
        Assert.Equal(new[] { "one", "two", "three", "four", "five" }, Stored(0));
    }

    [Fact]
    public void JournalsAreReplicatedOnceAcrossFilesAndRestarts()
    {
        // Logger 0 writes to the same log system, but its lines must not be replicated: Stored(0)
        // is empty at the end.
        var local0 = new ULog(_Logs, 0);
        local0.Warning("local only");
        for (int i = 0; i < 10; i++)
            ULog.AppLog.Warning("line " + i);
        // Ten warnings go past the 200-byte limit, so journal 1 spans more than one file.
        Assert.True(_Logs.ListLogNURs().SequenceEqual(new[] { 0, 1 }));
        Assert.True(Directory.GetFiles(Path.Combine(_Logs.Folder, "journal-1")).Length > 1);

        // Nothing is sent while no master answers; the link comes up once one does.
        var stream = new RepStream(Config());
        Assert.NotEqual(Constantes.RepLinkStatus.Connected, stream.LinkState);
        var service = Helpers.StartService(_Port, _Folder);
        Assert.True(Helpers.WaitFor(() => Stored(1).Length >= 10, 30));
        // Once the lines have arrived, the stored copy must equal the local journal line for line,
        // with nothing repeated.
        Assert.True(Helpers.WaitFor(() => Stored(1).SequenceEqual(Local(1)), 30));
        stream.Dispose();

        for (int i = 10; i < 15; i++)
            ULog.AppLog.Warning("line " + i);
        stream = new RepStream(Config());
        Assert.True(Helpers.WaitFor(() => Stored(1).Contains(Local(1).Last()), 30));
        stream.Dispose();
        service.Dispose();
        Assert.Equal(Local(1), Stored(1));
        Assert.Empty(Stored(0));
    }
}
