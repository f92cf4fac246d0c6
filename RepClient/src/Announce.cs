using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.Xml.Serialization;

using logger;
using TemplateObjet;
using NetworkLayer;
using NetworkLayer.Utilitaires;


namespace RepClient
{
	/// <summary>
	/// Annonce d'un serveur de réplication
	/// </summary>
	[Serializable]
	public class Announce : SerializableXml<Announce>
	{
		/// <summary>
		/// Classe des réplicateurs
		/// </summary>
		public const string class_research = "1";
		/// <summary>
		/// Announcement topic built from the replicator class, so a class_research of "1" yields
		/// "discover.polaris.class.1".
		/// </summary>
		public const string announce = "discover.polaris.class."+class_research;

		private bool _IsLoopBack = false;
		public bool IsLoopback
		{
			get
			{
				return _IsLoopBack;
			}
		}

		private bool _SentInIPv6 = false;
		public bool SentInIPv6
		{
			get
			{
				return _SentInIPv6;
			}
		}

		/// <summary>
		/// Hashcode de la licence
		/// </summary>
		public string LicenceID = "";
		public string LicenceName = "n/d";
		public string Hostname = "";

		private string _SenderIP = "";
		public string SenderIP
		{
			get
			{
				// Falls back to Hostname until an address has been resolved or supplied by
				// SetSenderIP.
				if (_SenderIP!="")
					return _SenderIP;
				return Hostname;
			}
		}

		public string Alias = "";
		public int Port = 0;

		private string _ServiceIPs = "";
		/// <summary>
		/// addresses séparées par virgules, points-virgules ou espaces. Spécifiées dans la configuration. Peuvent être des DNS, pas juste des IPs.
		/// </summary>
		public string ServiceIPs
		{
			get
			{
				// Null or empty configuration means the service is reached only at the sender's
				// own address.
				if (_ServiceIPs == null || _ServiceIPs=="")
					return SenderIP;
				return _ServiceIPs;
			}
			set
			{
				_ServiceIPs = value;
				// Any change to the address list invalidates the cached result of GetHostsList.
				_CacheHostsLists = null;
			}
		}

		public Announce()
		{
		}

		public Announce(string url, int port)
		{
			Hostname = url;
			Port = port;
			SetSenderIP(url);
		}

		internal Announce(string url, int port, IPAddress senderIP)
		{
			Hostname = url;
			Port = port;
			SetSenderIP(senderIP);
		}

		/// <summary>
		/// Resolution failures are swallowed, leaving the previous sender address unchanged when
		/// nothing resolves.
		/// </summary>
		internal void SetSenderIP(string hostname)
		{
			List<IPAddress> ips = new List<IPAddress>();
			try
			{
				ips.AddRange(Dns.GetHostAddresses(hostname));
			}
			catch
			{
			}

			if (ips.Count > 0)
			{
				// Ordering puts non-loopback before loopback and IPv4 before IPv6 within each
				// group, so ips[0] is the preferred address.
				ips.Sort(
				(a, b) =>
				{
					if (IPAddress.IsLoopback(a) && IPAddress.IsLoopback(b))
					{
						if (a.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork && b.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
							return 0;
						if (a.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork && b.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6)
							return -1;
						return 1;
					}

					if (IPAddress.IsLoopback(a)) return 1;
					if (IPAddress.IsLoopback(b)) return -1;

					if (a.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork && b.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6)
						return -1;
					if (a.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6 && b.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
						return 1;
					return 0;
				});

				SetSenderIP(ips[0]);
			}
		}

		/// <summary>
		/// Records the address text together with its family and loopback flags, which Update and
		/// GetHostsList rely on.
		/// </summary>
		internal void SetSenderIP(IPAddress senderIP)
		{
			_SenderIP = senderIP.ToString();
			_SentInIPv6 = senderIP.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6;
			_IsLoopBack = IPAddress.IsLoopback(senderIP);
		}

		/// <summary>
		/// string equivalent de cette annonce
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			if (Alias != "")
				return Alias;
			return Hostname + ":" + Port.ToString();
		}

		/// <summary>
		/// Affichage uniquement de l'url
		/// </summary>
		/// <returns></returns>
		public string URLToString()
		{
			return Hostname + ":" + Port.ToString();
		}

		/// <summary>
		/// Indique si deux annonces correspondent au même emplacement
		/// </summary>
		/// <param name="Other"></param>
		/// <returns></returns>
		public bool IsSameHost(Announce Other)
		{
			if (Other == null)
				return false;

			// Comparison ignores case and surrounding spaces of Hostname but requires the same
			// port.
			if (Other.Hostname.Trim().ToLower() == this.Hostname.Trim().ToLower()
				&& Other.Port == this.Port)
				return true;

			return false;
		}

		/// <summary>
		/// Met à jour les informations d'une annonce avec une autre
		/// </summary>
		/// <param name="OtherAnnounce">l'annonce provenant d'un paquet UDP reçu</param>
		public void Update(Announce OtherAnnounce)
		{
			LicenceName = OtherAnnounce.LicenceName;
			Alias = OtherAnnounce.Alias;
			Port = OtherAnnounce.Port;
			// The port is part of every entry of the cached host list.
			_CacheHostsLists = null;
			// Address fields are kept when the incoming announce came over IPv6 or this one is
			// loopback; name, alias and port are always copied.
			if (!OtherAnnounce.SentInIPv6 && !IsLoopback)
			{
				Hostname = OtherAnnounce.Hostname;
				_SenderIP = OtherAnnounce._SenderIP;
				_SentInIPv6 = OtherAnnounce._SentInIPv6;
				_IsLoopBack = OtherAnnounce._IsLoopBack;
				// Goes through the property setter so the cached host list is cleared.
				ServiceIPs = OtherAnnounce.ServiceIPs;
			}
		}

		/// <summary>
		/// Sort comparison for GetHostsList: a negative result puts A first. Resolution runs on
		/// every comparison; a host that fails to resolve counts as resolving to nothing.
		/// </summary>
		private int MeilleureIP(VNWURL A, VNWURL B)
		{
			IPAddress[] ipsA = new IPAddress[0];
			IPAddress[] ipsB = new IPAddress[0];
			try { ipsA = Dns.GetHostAddresses(A.Host); } catch { }
			try { ipsB = Dns.GetHostAddresses(B.Host); } catch { }

			// A host that resolves to nothing sorts after one that resolves.
			if (ipsA.Length == 0 || ipsB.Length == 0)
			{
				if (ipsA.Length == 0 && ipsB.Length == 0)
					return 0;
				else if (ipsA.Length == 0)
					return 1;
				else
					return -1;
			}

			// Préférence pour une adresse IPv4
			bool ipv6A = false;
			bool ipv6B = false;
			foreach (IPAddress adr in ipsA)
				ipv6A |= (adr.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6);
			foreach (IPAddress adr in ipsB)
				ipv6B |= (adr.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6);
			// Any IPv6 address among a host's addresses is enough to move it behind a host without
			// one.
			if (ipv6A && !ipv6B)
				return 1;
			if (ipv6B && !ipv6A)
				return -1;

			// Préférence pour une adresse non-loop
			bool loopA = false;
			bool loopB = false;
			foreach (IPAddress adr in ipsA)
				loopA |= System.Net.IPAddress.IsLoopback(adr);
			foreach (IPAddress adr in ipsB)
				loopB |= System.Net.IPAddress.IsLoopback(adr);

			if (loopA && !loopB)
				return 1;
			if (loopB && !loopA)
				return -1;

			// Préférence pour une adresse non IPv6 link local
			bool ll6A = false;
			bool ll6B = false;
			foreach (IPAddress adr in ipsA)
				ll6A |= adr.IsIPv6LinkLocal;
			foreach (IPAddress adr in ipsB)
				ll6B |= adr.IsIPv6LinkLocal;
			if (ll6A && !ll6B)
				return 1;
			if (ll6B && !ll6A)
				return -1;

			return 0;
		}

		private string _CacheHostsLists = null;

		/// <summary>
		/// Calcule la liste (à la JSON) des IPs et des ports, telle qu'attendue par le boitier de réplication de la base des Licences
		/// </summary>
		/// <returns></returns>
		public string GetHostsList()
		{
			string result = _CacheHostsLists;
			if (result == null)
			{
			List<VNWURL> hostport = new List<VNWURL>();
			foreach (string adr_string in ServiceIPs.Split(new char[] { ',', ';', ' ' }))
			{
				// Empty tokens come from consecutive separators such as ", " and are skipped.
				if (adr_string.Trim() != "")
					try
					{
						List<IPAddress> adresses = new List<IPAddress>();
						IPAddress fixadr = null;
						if (IPAddress.TryParse(adr_string, out fixadr))
							adresses.Add(fixadr);
						else
							adresses.AddRange(Dns.GetHostAddresses(adr_string));

						foreach (IPAddress adr in adresses)
						{
							VNWURL aURL = new VNWURL();
							aURL.Protocol = "null";
							aURL.Port = (ushort)this.Port;
							// A loopback entry is kept only when no sender is known or the sender
							// is this machine, since it would otherwise point at the wrong host.
							if (IPAddress.IsLoopback(adr))
							{
								if (this._SenderIP == "")
									aURL.Host = adr.ToString();
								else if (Comm.TALDABEXNetworks.IsLocalMachine(this._SenderIP))
									aURL.Host = adr.ToString();
								else
									aURL = null;
							}
							else if (adr.Equals(IPAddress.Any))
								aURL.Host = SenderIP;
							else if (adr.Equals(IPAddress.IPv6Any))
								aURL.Host = SenderIP;
							else
								aURL.Host = adr.ToString();

							if (aURL != null)
								hostport.Add(aURL);
						}
					}
					catch { }
			}

			StringBuilder sb = new StringBuilder();
			//ajout par valeur décroissante de préférence pour l'adresse IP
			//enleve les doublons en cours
			hostport.Sort(MeilleureIP);
			Dictionary<string, bool> ajoute = new Dictionary<string, bool>();
			foreach (VNWURL hp in hostport)
			{
				// Duplicates are removed after sorting, so the best-ranked copy is kept.
				string v = hp.ToString(false);
				if (!ajoute.ContainsKey(v))
				{
					sb.Append(",");
					sb.Append(hp.ToString(false));
					ajoute.Add(v, true);
				}
			}

			// Drops the leading comma added before the first entry.
			if (sb.Length > 0)
				sb.Remove(0, 1);

			result = sb.ToString();
				_CacheHostsLists = result;
			}
			return result;
		}
	}
}
