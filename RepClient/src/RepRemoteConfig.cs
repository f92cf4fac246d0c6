using System.Data.Common;

namespace RepClient
{
    /// <summary>
    /// Configuration of a service kept by its parent (RepConfig.RemoteConfiguration).
    /// </summary>
    public class RepRemoteConfig
    {
    }

    public delegate void RepConfigChangeEventHandler(RepConfig Config);

    public delegate void RepRemoteConfigChangeEventHandler(RepConfig Config, RepRemoteConfig OldConf, DbConnection SqlConnection);
}
