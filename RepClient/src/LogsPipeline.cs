using System;
using System.Collections.Generic;
using System.Threading;
using System.IO;
using TemplateObjet;
using NetworkLayer.Utilitaires;
using NetworkLayer;
using System.Net;

namespace RepClient
{
	/// <summary>
	/// Canalise en temps réel les logs des LogSystems spécifiés au réplicateur
	/// </summary>
	class LogsPipeline : IDisposable
	{
		private RepStream _RepStream;

		private Thread _LogsProcessThread;
		private object _FlushingQueueSync = new object();
		private Queue<string> _LogsToSend = new Queue<string>();
		/// <summary>
		/// Starts signalled so the first wait returns at once and flushes anything already queued.
		/// </summary>
		private AutoResetEvent _LogsRecorded = new AutoResetEvent(true);

		public LogsPipeline(RepStream repStream)
		{
			_RepStream = repStream;

			_LogsProcessThread = new Thread(this.ProcessThread);
			_LogsProcessThread.Start();
		}

		/// <summary>
		/// Enregistre un nouveau journal pour être réceptionné par le logserver.
		/// </summary>
		/// <param name="logLine"></param>
		public void QueueLog(string logLine)
		{
			lock (_LogsToSend)
			{
				_LogsToSend.Enqueue(logLine);
				// Wakes the processing thread right away rather than at its 30-second timeout.
				_LogsRecorded.Set();
			}
		}

		private HttpClient _HttpClient = null;

		public void Dispose()
		{
			// Clearing the field ends the thread loop; the signal wakes it so Join does not wait
			// out the timeout.
			var wait = _LogsProcessThread;
			_LogsProcessThread = null;
			if (wait != null)
			{
				_LogsRecorded.Set();
				wait.Join();
			}

			// Sends whatever was queued after the thread stopped.
			this.FlushQueueNow();
		}

		public void FlushQueueNow()
		{
			// Serialises flushes between the thread and Dispose. The queue lock is held only per
			// dequeue so QueueLog is never blocked for a whole request.
			lock (_FlushingQueueSync)
				while (true)
				{
					lock (_LogsToSend)
						if (_LogsToSend.Count == 0)
							break;

					var hc = _HttpClient;
					if (hc == null)
					{
						hc = _RepStream.WebAPI.GetHttpClient();
						_HttpClient = hc;
					}

					if (hc != null)
						try
						{
							// Postage des logs
							var wr = hc.GetWebRequest("/core/api/Logs.Propagate");
							wr.Method = "POST";
							using (var stm = new StreamWriter(wr.GetRequestStream()))
							{
								string ligne = null;
								do
								{
									lock (_LogsToSend)
										ligne = _LogsToSend.Count > 0 ?
												_LogsToSend.Dequeue() : null;

									if (ligne != null)
										stm.WriteLine(ligne);
								}
								while (ligne != null);
							}

							wr.GetResponse().Close();
						}
						catch (WebException)
						{
							// Drops the client so the next flush obtains a fresh one; lines
							// already dequeued are not requeued.
							_HttpClient = null;
							throw;
						}
					else
						break; // No client: the lines wait for the next flush.
				}
		}

		/// <summary>
		/// Thread de traitement des logs
		/// </summary>
		private void ProcessThread()
		{
			while (_LogsProcessThread != null)
				try
				{
					// Also wakes every 30 seconds so a failed flush is retried without new lines.
					_LogsRecorded.WaitOne(30000);
					this.FlushQueueNow();
				}
				catch
				{
				}
		}
	}
}
