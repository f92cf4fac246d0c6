// Stand-in for the maker's TemplateObjet library (XML-serialisable objects, cancellable progress
// tracking), which no registry serves: only the members that the project calls.
using System;
using System.IO;
using System.Threading;
using System.Xml.Serialization;
using LoadResources;
using logger;

namespace TemplateObjet
{
    /// <summary>Called on an object right after LoadFromXML has read it.</summary>
    public interface IOperationAfterXmlLoad
    {
        void OnXmlLoad();
    }

    public abstract class SerializableXml<T> where T : class
    {
        /// <summary>Null for empty or unreadable XML.</summary>
        public static T LoadFromXML(string xml)
        {
            if (string.IsNullOrWhiteSpace(xml))
                return null;
            T result;
            try
            {
                using (var reader = new StringReader(xml))
                    result = (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
            catch (InvalidOperationException)
            {
                return null;
            }
            (result as IOperationAfterXmlLoad)?.OnXmlLoad();
            return result;
        }

        public string ToXml()
        {
            using (var writer = new StringWriter())
            {
                new XmlSerializer(typeof(T)).Serialize(writer, this);
                return writer.ToString();
            }
        }
    }

    public class CancelException : Exception
    {
        public CancelException() : base("Traitement annulé")
        {
        }
    }

    /// <summary>A named piece of work with a progress text, its logs and a cancel flag.</summary>
    public class ProgressTraitment : IDisposable
    {
        private readonly ProgressTraitment _Parent;
        private readonly ManualResetEvent _Cancelled = new ManualResetEvent(false);

        public LString Name { get; }
        public ULog Logs { get; }
        public string Progress { get; private set; } = "";

        public ProgressTraitment(LString name, ProgressTraitment parent, ULog logs)
        {
            Name = name;
            _Parent = parent;
            Logs = logs ?? parent?.Logs ?? ULog.AppLog;
        }

        public bool IsCancelled => _Cancelled.WaitOne(0) || (_Parent != null && _Parent.IsCancelled);

        /// <summary>Starts a step; disposing it brings back the progress text shown before.</summary>
        public Step Doing(string what)
        {
            return new Step(this, what);
        }

        public void CancelCheck()
        {
            if (IsCancelled)
                throw new CancelException();
        }

        public void CancelableSleep(int ms)
        {
            CancelCheck();
            if (_Cancelled.WaitOne(ms))
                throw new CancelException();
            CancelCheck();
        }

        public void SystemCancel()
        {
            _Cancelled.Set();
        }

        public void Dispose()
        {
            _Cancelled.Set();
        }

        public sealed class Step : IDisposable
        {
            private readonly ProgressTraitment _Owner;
            private readonly string _Before;
            private readonly string _What;

            internal Step(ProgressTraitment owner, string what)
            {
                _Owner = owner;
                _Before = owner.Progress;
                _What = what;
                owner.Progress = what;
            }

            public void SetProgress(string format, params object[] args)
            {
                _Owner.Progress = _What + " : " + string.Format(format, args);
            }

            public void Dispose()
            {
                _Owner.Progress = _Before;
            }
        }
    }

    public static class OsVersionHelper
    {
        public static bool Is64BitOperatingSystem()
        {
            return Environment.Is64BitOperatingSystem;
        }
    }
}
