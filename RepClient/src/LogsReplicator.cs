using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Net;
using System.Threading;

using TemplateObjet;
using NetworkLayer;
using NetworkLayer.Utilitaires;

using logger;
using LoadResources;
using System.Collections.Concurrent;

namespace RepClient
{
	/// <summary>
	/// Envoi les logs des LogSystems spécifiés au réplicateur
	/// </summary>
	internal class LogsReplicator : IDisposable
	{
		/// <summary>
		/// Position sauvegardée dans un fichier XML
		/// </summary>
		public class Position : SerializableXml<Position>
		{
			/// <summary>
			/// Index des fichiers de log généré incrémentalement.
			/// </summary>
			public int Index = 0;
			
			/// <summary>
			/// Nombre de ligne dans le fichier de log
			/// </summary>
			public int Ligne = 0;

			/// <summary>
			/// Expects "index.line", for example "3.120"; any other number of parts leaves both at
			/// 0. Non-numeric parts throw.
			/// </summary>
			public static Position CreateFromString(string str)
			{
				Position pos = new Position();

				string[] parts = str.Split('.');
				if (parts.Length == 2)
				{
					pos.Index = Convert.ToInt32(parts[0]);
					pos.Ligne = Convert.ToInt32(parts[1]);
				}

				return pos;
			}
		}

		private readonly logger.ULogSystem _LogSystem;
		private readonly RepStream _Replicateur;

		/// <summary>
		/// Timer pour l'envoi régulier.
		/// </summary>
		private System.Threading.Timer _RecurrentSendTimer;

		private class Work
		{
			/// <summary>
			/// Lecteur des logs sur disque
			/// </summary>
			public logger.LogReader LogReader = null;

			/// <summary>
			/// Dernière modification locale vue sur le journal
			/// </summary>
			public DateTime DateChanged = DateTime.UtcNow;
			/// <summary>
			/// Dernière lecture du journal
			/// </summary>
			public DateTime DateLoaded = DateTime.MinValue;
		}
		private ConcurrentDictionary<int, Work> _Positions = new ConcurrentDictionary<int, Work>();
		private bool _Sending = false;
		private ProgressTraitment _Traitment;

		public LogsReplicator(logger.ULogSystem logSystem, RepStream repStream)
		{
			// Period of the send timer in milliseconds, also used as the initial delay.
			int ms = 10000;

			_LogSystem = logSystem;
			_Replicateur = repStream;
			_Traitment = new ProgressTraitment(
				LString.From("Réplication des journaux"), null, ULog.AppLog.CreateLogOperation("send-logs"));

			using (_Traitment.Doing("Initialisation du système d'envoi de journalisation"))
			{
				_LogSystem.LogFileOpened += _LogSystem_LogFileOpened;

				// Journal number 0 is never replicated, here or in the file-opened handler.
				foreach (int nur in _LogSystem.ListLogNURs())
					if (nur != 0)
					{
						_Positions.TryAdd(nur, new Work());
					}
			}

			//Démarre un timer généralement en background pour envoyer
			//périodiquement les logs disponibles.
			_RecurrentSendTimer = new Timer((o) =>
			{
				// Skips a tick while a send is still running; the flag is reset at the end of
				// SendLogs.
				if (!_Sending)
				{
					_Sending = true;
					ThreadPool.QueueUserWorkItem(SendLogs);
				}
			}, null, ms, ms);
		}

		private void _LogSystem_LogFileOpened(ULogSystem logSystem, ULogSystem.OpenedLogFileEventArgs args)
		{
			try
			{
				// A new file marks the journal changed so its reader is rebuilt on the next pass.
				if (args.IsNewFile && args.NUR != 0)
					_Positions.GetOrAdd(args.NUR, new Work())
								.DateChanged = DateTime.UtcNow;
			}
			catch
			{
			}
		}

		/// <summary>
		/// Static lock, so sends are serialised across all instances, not just this one.
		/// </summary>
		private static object _MultiExecPreventObj = new object();

		public void Dispose()
		{
			if (_RecurrentSendTimer != null)
			{
				_LogSystem.LogFileOpened -= _LogSystem_LogFileOpened;

				_RecurrentSendTimer.Dispose();
				_Traitment.SystemCancel();
				_RecurrentSendTimer = null;
				_Traitment.Dispose();
			}
		}

		private void SendLogs(object obj)
		{
			const bool STOP_ON_BUFFER_END = true;

			using (var dolog = _Traitment.Doing("Envoi des journaux au superviseur"))
				try
				{
					// Without a connected link nothing is sent and the flag is released so a later
					// tick can retry.
					if ((_Replicateur.LinkState & Constantes.RepLinkStatus.Connected) != Constantes.RepLinkStatus.Connected)
					{
						_Sending = false;
						return;
					}

					dolog.SetProgress("attente dispo");

					lock (_MultiExecPreventObj)
					{
						HttpClient wc = _Replicateur.WebAPI.GetHttpClient();
						// Flushes pending entries to disk before they are read back.
						_LogSystem.Flush();

						bool more = true;

						while (more)
						{
							dolog.SetProgress("init.");
							more = false;

							try
							{
								foreach (KeyValuePair<int, Work> nurAndWork in _Positions)
									try
									{
										_Traitment.CancelCheck();

										var logReader = nurAndWork.Value.LogReader;
										// Set when the reader stops on a later line than the server's last one.
										bool sendCurrent = false;

										// Asks the server for its last position when there is no
										// reader yet or the journal changed since the last load.
										if (logReader == null || nurAndWork.Value.DateChanged > nurAndWork.Value.DateLoaded)
										{
											nurAndWork.Value.DateLoaded = DateTime.UtcNow; //la date enregistrée avant le chargement du fichier, par sécurité si le job de log tourne en parallèle

											dolog.SetProgress("question superviseur sur les journaux à envoyer");
											string nurPosition = _Replicateur.WebAPI.GetString(_Traitment, $"Logs.RetrievePosition?NUR={nurAndWork.Key}");

											// An empty answer means the server has no position, so
											// the whole journal is resent from the start.
											if (nurPosition == "")
											{
												_Traitment.Logs.Warning("Piste de journalisation non trouvée sur le service de réplication parent, nous renvoyons tout !");
												logReader = LogReader.CreateForNUR(_LogSystem, nurAndWork.Key);
											}
											else
											{
												dolog.SetProgress("calcul des journaux à envoyer");
												ULogParsedLine moved = new ULogParsedLine(nurPosition);
												logReader = LogReader.CreateForNUR(_LogSystem, nurAndWork.Key, 0, moved.Date);

												logReader.JumpToDateTime(moved.Date);
												// Advances past lines up to the server's last date
												// until its exact last line is reached, so that line
												// is not sent again; a later-dated line that stops it is
												// sent first.
												if (logReader.CurrentParsedLine != null)
													while (logReader.CurrentParsedLine.Date <= moved.Date
														&& logReader.CurrentParsedLine.OriginalLine != moved.OriginalLine)
														if (!logReader.ReadNext())
															break;
												sendCurrent = logReader.CurrentParsedLine != null && logReader.CurrentParsedLine.Date > moved.Date;
											}

											nurAndWork.Value.LogReader = logReader;
										}

										// Caps a single POST at about 10000 lines.
										int linesLeft = 10000;

										dolog.SetProgress("envoi des journaux ({0}/{1})", nurAndWork.Key, logReader.CurrentPosition);
										HttpWebRequest wr = wc.GetWebRequest("/core/api/Logs.Propagate");
										wr.Method = "POST";
										using (var requestStream = new StreamWriter(wr.GetRequestStream()))
										{
											int logIdx = logReader.CurrentIndex;
											if (sendCurrent)
												requestStream.WriteLine(logReader.CurrentParsedLine.OriginalLine);
											while (logReader.ReadNext())
											{
												requestStream.WriteLine(logReader.CurrentParsedLine.OriginalLine);

												// Stopping at the cap or at a file change sets more,
												// so the outer loop runs another pass.
												if (linesLeft-- <= 0 || logReader.CurrentIndex != logIdx)
												{
													more |= STOP_ON_BUFFER_END;
													break;
												}
											}
										}
										wr.GetResponse().Close();
									}
									catch
									{
										// Marks the journal changed so a failed send reloads its
										// position from the server next time.
										nurAndWork.Value.DateChanged = DateTime.UtcNow;
										throw;
									}
							}
							catch (CancelException)
							{
							}
							catch (Exception ex)
							{
								// After a failure the loop waits five minutes, or until cancelled,
								// then retries.
								TimeSpan recycle = new TimeSpan(0, 5, 0);
								_Traitment.Logs.Error(ex, "erreur dans l'envoi des journaux");
								dolog.SetProgress("attente de {0} avant réessai", recycle);
								_Traitment.CancelableSleep((int)recycle.TotalMilliseconds);
							}
						}
					}
				}
				catch (CancelException)
				{
				}
				catch (Exception ex)
				{
					_Traitment.Logs.Error(ex, "erreur dans l'envoi des journaux généraux");
				}

			_Sending = false;
		}
	}
}
