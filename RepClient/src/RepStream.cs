using System;
using System.Net;
using logger;

namespace RepClient
{
    public static class Constantes
    {
        [Flags]
        public enum RepLinkStatus
        {
            None = 0,
            Connected = 1
        }
    }

    /// <summary>
    /// Lien d'un service vers son réplicateur parent : l'API web du premier maître qui répond,
    /// la réplication des journaux de l'application et l'envoi des journaux en temps réel.
    /// </summary>
    public class RepStream : IDisposable
    {
        private readonly LogsReplicator _LogsReplicator;
        private readonly LogsPipeline _LogsPipeline;

        private readonly RepConfig _Config;
        private Constantes.RepLinkStatus _LinkState;

        /// <summary>
        /// L'API du maître connecté ; avant toute réponse, celle du premier maître.
        /// </summary>
        public WebAPI WebAPI { get; private set; }

        /// <summary>
        /// Connecté dès qu'un maître a répondu ; tant qu'aucun n'a répondu, chaque lecture les réessaie.
        /// </summary>
        public Constantes.RepLinkStatus LinkState
        {
            get
            {
                if (_LinkState != Constantes.RepLinkStatus.Connected)
                    Connect();
                return _LinkState;
            }
        }

        public RepStream(RepConfig config)
        {
            _Config = config;
            Connect();
            _LogsReplicator = new LogsReplicator(ULog.AppLog.LogSystem, this);
            _LogsPipeline = new LogsPipeline(this);
        }

        private void Connect()
        {
            lock (_Config)
                foreach (var master in _Config.GetMasterAddressesList())
                {
                    var api = new WebAPI(master.Host, master.Port);
                    if (WebAPI == null)
                        WebAPI = api;
                    try
                    {
                        api.GetHttpClient();
                    }
                    catch (WebException exp)
                    {
                        ULog.AppLog.Warning(exp, "Réplicateur maître {0} injoignable", master.ToString(false));
                        continue;
                    }
                    WebAPI = api;
                    _LinkState = Constantes.RepLinkStatus.Connected;
                    return;
                }
        }

        /// <summary>
        /// Envoie une ligne de journal en temps réel au réplicateur parent.
        /// </summary>
        public void QueueLog(string logLine)
        {
            _LogsPipeline.QueueLog(logLine);
        }

        public void Dispose()
        {
            _LogsReplicator.Dispose();
            try
            {
                _LogsPipeline.Dispose();
            }
            catch (WebException exp)
            {
                ULog.AppLog.Warning(exp, "Journaux temps réel non envoyés");
            }
        }
    }
}
