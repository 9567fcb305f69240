/*
 * The game's main canvas and the views that live on it: the layout, the chat message line and the
 * point health bars are drawn at.
 */
using TMPro;
using UnityEngine;

namespace Game.UI.GameCanvas
{
    public class UIGameCanvas : MonoBehaviour
    {
        public Canvas GetCanvas() => GetComponent<Canvas>();
    }
}

namespace Game.UI.Layouts
{
    public class UIGameLayout : MonoBehaviour
    {
    }
}

namespace Game.UI.Health
{
    public interface IHealthPositionProvider
    {
        Vector3 GetHealthPosition();
    }
}

namespace Game.UI.UIChatMessage
{
    public class UIChatMessageManager : MonoBehaviour
    {
        public TextMeshProUGUI Text;

        public void Show(ulong id, string message)
        {
            Text.text = $"{id}: {message}";
        }
    }
}
