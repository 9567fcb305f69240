/*
 * Signal carrying a temperature value; below zero it drives the cold gauge, and above zero the hot
 * gauge.
 */
namespace Game.UI.ColdTemperature
{
	public class TemperatureChangedSignal
	{
		public float Temperature;
	}
}
