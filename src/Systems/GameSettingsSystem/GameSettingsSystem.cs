/*
 * Game-wide settings shipped with the client: the colours a skin can be painted with.
 */
using UnityEngine;

namespace Game.Systems.GameSettingsSystem
{
    public class GameSettingsSystem
    {
        public readonly Color[] SkinColors =
        {
            new Color(0.9f, 0.2f, 0.2f), new Color(0.95f, 0.6f, 0.1f), new Color(0.95f, 0.9f, 0.2f), new Color(0.3f, 0.8f, 0.3f),
            new Color(0.2f, 0.7f, 0.9f), new Color(0.3f, 0.3f, 0.9f), new Color(0.7f, 0.3f, 0.9f), new Color(0.95f, 0.95f, 0.95f)
        };
    }
}
