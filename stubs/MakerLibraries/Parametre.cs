// Stand-in for the maker's Parametre library and its system caches (the signed-in user and the
// stores that user may see), which no registry serves. Signing in belongs to the host program,
// which fills the cache through SignIn.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TemplateObjet.SystemCaches;

namespace Parametre
{
    public static class CurrentUser
    {
        public static UserParams Params { get; } = new UserParams();

        /// <summary>Makes these stores the signed-in user's.</summary>
        public static void SignIn(IEnumerable<Magasin> magasins)
        {
            Params.SystemCache.Magasins.Replace(magasins);
        }
    }

    public class UserParams
    {
        public SystemCache SystemCache { get; } = new SystemCache();
    }

    public class SystemCache
    {
        public MagasinsCache Magasins { get; } = new MagasinsCache();
    }
}

namespace TemplateObjet.SystemCaches
{
    public class Magasin
    {
        public int No;
        public string Nom = "";
    }

    public class MagasinsCache : IEnumerable<Magasin>
    {
        private List<Magasin> _Magasins = new List<Magasin>();

        internal void Replace(IEnumerable<Magasin> magasins)
        {
            _Magasins = magasins.ToList();
        }

        /// <summary>The store of that number; null when there is none, unless throwIfMissing.</summary>
        public Magasin GetByNo(int no, bool throwIfMissing)
        {
            var magasin = _Magasins.FirstOrDefault(m => m.No == no);
            if (magasin == null && throwIfMissing)
                throw new KeyNotFoundException("Magasin " + no + " inconnu");
            return magasin;
        }

        public IEnumerator<Magasin> GetEnumerator()
        {
            return _Magasins.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
