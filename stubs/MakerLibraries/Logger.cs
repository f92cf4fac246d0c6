// Stand-in for the maker's logger library (journals written to disk and read back), which no
// registry serves: only the members that the project calls.
// A journal is a numbered folder "journal-N" of numbered files "I.log"; each line reads
// "date|journal|level|operation|text", so that a parent service can file propagated lines.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace logger
{
    public class ULog
    {
        private static ULog _AppLog;
        private readonly string _Operation;

        /// <summary>The application log, in journal 1 of a "logs" folder beside the program, unless the host sets another.</summary>
        public static ULog AppLog
        {
            get
            {
                if (_AppLog == null)
                    _AppLog = new ULog(new ULogSystem(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "logs")), 1);
                return _AppLog;
            }
            set { _AppLog = value; }
        }

        public ULogSystem LogSystem { get; }
        public int NUR { get; }

        public ULog(ULogSystem logSystem, int nur, string operation = "")
        {
            LogSystem = logSystem;
            NUR = nur;
            _Operation = operation;
        }

        public ULog CreateLogOperation(string name)
        {
            return new ULog(LogSystem, NUR, name);
        }

        public void Warning(string message)
        {
            LogSystem.Write(NUR, "Warning", _Operation, message);
        }

        public void Warning(Exception exception, string format, params object[] args)
        {
            Warning(string.Format(format, args) + " : " + exception.Message);
        }

        public void Error(Exception exception, string message)
        {
            LogSystem.Write(NUR, "Error", _Operation, message + " : " + exception.Message);
        }
    }

    public class ULogSystem
    {
        public class OpenedLogFileEventArgs : EventArgs
        {
            public bool IsNewFile;
            public int NUR;
        }

        public delegate void LogFileOpenedEventHandler(ULogSystem logSystem, OpenedLogFileEventArgs args);

        public event LogFileOpenedEventHandler LogFileOpened;

        /// <summary>A journal moves on to a new file once its current one reaches this size.</summary>
        public long MaxFileSize = 1024 * 1024;

        /// <summary>The file that a journal writes to.</summary>
        private class OpenFile
        {
            public StreamWriter Writer;
            public int Index;
            public long Size;
        }

        private readonly Dictionary<int, OpenFile> _Writers = new Dictionary<int, OpenFile>();

        public string Folder { get; }

        public ULogSystem(string folder)
        {
            Folder = folder;
            Directory.CreateDirectory(folder);
            AppDomain.CurrentDomain.ProcessExit += (sender, args) => Flush();
        }

        internal string JournalFolder(int nur)
        {
            return Path.Combine(Folder, "journal-" + nur);
        }

        internal string FilePath(int nur, int index)
        {
            return Path.Combine(JournalFolder(nur), index + ".log");
        }

        /// <summary>File numbers of a journal, in order.</summary>
        internal List<int> ListFiles(int nur)
        {
            var folder = JournalFolder(nur);
            if (!Directory.Exists(folder))
                return new List<int>();
            return Directory.GetFiles(folder, "*.log")
                .Select(f => int.TryParse(Path.GetFileNameWithoutExtension(f), out int i) ? i : -1)
                .Where(i => i >= 0).OrderBy(i => i).ToList();
        }

        public int[] ListLogNURs()
        {
            return Directory.GetDirectories(Folder, "journal-*")
                .Select(d => int.TryParse(Path.GetFileName(d).Substring(8), out int n) ? n : -1)
                .Where(n => n >= 0).OrderBy(n => n).ToArray();
        }

        internal void Write(int nur, string level, string operation, string text)
        {
            var line = string.Join("|", DateTime.Now.ToString(ULogParsedLine.DateFormat, CultureInfo.InvariantCulture),
                nur, level, operation, text.Replace("\r", " ").Replace("\n", " "));
            lock (_Writers)
            {
                _Writers.TryGetValue(nur, out OpenFile file);
                if (file != null && file.Size >= MaxFileSize)
                {
                    file.Writer.Dispose();
                    file = Open(nur, file.Index + 1);
                }
                if (file == null)
                {
                    var files = ListFiles(nur);
                    file = Open(nur, files.Count > 0 ? files.Last() : 0);
                }
                file.Writer.Write(line + "\n");
                file.Size += Encoding.UTF8.GetByteCount(line) + 1;
            }
        }

        private OpenFile Open(int nur, int index)
        {
            Directory.CreateDirectory(JournalFolder(nur));
            var path = FilePath(nur, index);
            bool isNew = !File.Exists(path);
            var stream = new FileStream(path, FileMode.Append, FileAccess.Write, FileShare.ReadWrite | FileShare.Delete);
            var file = new OpenFile { Writer = new StreamWriter(stream, new UTF8Encoding(false)), Index = index, Size = stream.Length };
            _Writers[nur] = file;
            LogFileOpened?.Invoke(this, new OpenedLogFileEventArgs { IsNewFile = isNew, NUR = nur });
            return file;
        }

        /// <summary>Writes to disk what the journals hold in memory.</summary>
        public void Flush()
        {
            lock (_Writers)
                foreach (var file in _Writers.Values)
                    file.Writer.Flush();
        }
    }

    public class ULogParsedLine
    {
        internal const string DateFormat = "yyyy-MM-dd HH:mm:ss.fffffff";

        public DateTime Date { get; }
        public string OriginalLine { get; }

        public ULogParsedLine(string line)
        {
            OriginalLine = line;
            var date = line.Split('|')[0];
            Date = DateTime.ParseExact(date, DateFormat, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>Reads a journal line by line across its files, and goes on as they grow.</summary>
    public class LogReader
    {
        private readonly ULogSystem _System;
        private readonly int _NUR;
        private FileStream _Stream;

        public int CurrentIndex { get; private set; }
        /// <summary>Line number in the current file.</summary>
        public int CurrentPosition { get; private set; }
        public ULogParsedLine CurrentParsedLine { get; private set; }

        private LogReader(ULogSystem system, int nur, int fileIndex)
        {
            _System = system;
            _NUR = nur;
            CurrentIndex = fileIndex;
        }

        /// <summary>Placed before the journal's first line.</summary>
        public static LogReader CreateForNUR(ULogSystem system, int nur)
        {
            return new LogReader(system, nur, 0);
        }

        /// <summary>Placed from file fileIndex on, at the first line dated at or after date.</summary>
        public static LogReader CreateForNUR(ULogSystem system, int nur, int fileIndex, DateTime date)
        {
            var reader = new LogReader(system, nur, fileIndex);
            reader.JumpToDateTime(date);
            return reader;
        }

        /// <summary>Moves on to the first line dated at or after date; at the end when there is none.</summary>
        public void JumpToDateTime(DateTime date)
        {
            // Skips the files whose next one already starts at or before that date.
            var files = _System.ListFiles(_NUR).Where(i => i >= CurrentIndex).ToList();
            for (int f = files.Count - 1; f > 0; f--)
            {
                var first = FirstLine(files[f]);
                if (first != null && first.Date < date)
                {
                    if (files[f] != CurrentIndex)
                        MoveToFile(files[f]);
                    break;
                }
            }
            while ((CurrentParsedLine == null || CurrentParsedLine.Date < date) && ReadNext())
            {
            }
            if (CurrentParsedLine != null && CurrentParsedLine.Date < date)
                CurrentParsedLine = null;
        }

        private ULogParsedLine FirstLine(int index)
        {
            using (var stream = new FileStream(_System.FilePath(_NUR, index), FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
            {
                var line = ReadLine(stream);
                return line == null ? null : new ULogParsedLine(line);
            }
        }

        private void MoveToFile(int index)
        {
            _Stream?.Dispose();
            _Stream = null;
            CurrentIndex = index;
            CurrentPosition = 0;
        }

        /// <summary>Reads the next whole line, going on to the journal's next file at the end of one.</summary>
        public bool ReadNext()
        {
            while (true)
            {
                if (_Stream == null)
                {
                    var path = _System.FilePath(_NUR, CurrentIndex);
                    if (File.Exists(path))
                        _Stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete);
                }
                var line = _Stream == null ? null : ReadLine(_Stream);
                if (line != null)
                {
                    CurrentPosition++;
                    CurrentParsedLine = new ULogParsedLine(line);
                    return true;
                }
                var next = _System.ListFiles(_NUR).Where(i => i > CurrentIndex).DefaultIfEmpty(-1).First();
                if (next < 0)
                    return false;
                MoveToFile(next);
            }
        }

        /// <summary>A line ending with a line feed, or null, the stream left where it was, when there is none yet.</summary>
        private static string ReadLine(FileStream stream)
        {
            long start = stream.Position;
            var bytes = new List<byte>();
            int b;
            while ((b = stream.ReadByte()) >= 0)
            {
                if (b == '\n')
                    return Encoding.UTF8.GetString(bytes.ToArray());
                bytes.Add((byte)b);
            }
            stream.Position = start;
            return null;
        }
    }
}
