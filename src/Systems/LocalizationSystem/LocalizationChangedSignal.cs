/*
 * Signal type with no payload; it carries only the fact that it was fired.
 */
namespace Game.Systems.LocalizationSystem
{
	public class LocalizationChangedSignal
	{
		
	}
}
