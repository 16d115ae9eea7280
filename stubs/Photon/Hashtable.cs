// Stand-in for ExitGames.Client.Photon.Hashtable (Photon's property table): a dictionary whose indexer
// gives null for a missing key, as Photon's does.
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get => TryGetValue(key, out object value) ? value : null;
            set => base[key] = value;
        }
    }
}
