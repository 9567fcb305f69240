/*
 * Warning overlay that starts hidden on Initialize and is shown or hidden by toggling its
 * GameObject.
 */
using UnityEngine;
using Zenject;

namespace Game.UI.BorderWarning
{
	public class BorderWarning : MonoBehaviour, IInitializable
	{
		public void Initialize()
		{
			Toggle(false);
		}
		
		[Inject]
		public void Construct()
		{

		}

		public void Toggle(bool b)
		{
			gameObject.SetActive(b);
		}
	}
}
