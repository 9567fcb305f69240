/*
 * Reads where the player looks: the mouse position relative to the centre of the screen.
 */
using UnityEngine;

namespace Game.Managers.InputManager
{
    public interface IInputManager
    {
        Vector3 GetLookDirection();
    }

    public class InputManager : IInputManager
    {
        public Vector3 GetLookDirection()
        {
            return Input.mousePosition - new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
        }
    }
}
