using System;

namespace Jalmeria.Steam
{
    /// <summary>
    /// A Steam stat (an integer kept by Steam), named as in the Steam back end.
    /// </summary>
    [Serializable]
    public class SteamStat
    {
        public string apiName;
    }
}
