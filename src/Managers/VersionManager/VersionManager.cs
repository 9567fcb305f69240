/*
 * The client version that servers in the announcement list must match.
 */
using UnityEngine;

namespace Game.Managers.VersionManager
{
    public class VersionManager
    {
        public string Version => Application.version;
    }
}
