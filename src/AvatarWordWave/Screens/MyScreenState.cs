/*
 * Declares an empty screen-state class; its parameterless constructor sets no state.
 */
namespace AvatarWordWave.Screens
{
	class MyScreenState
	{
		public MyScreenState()
		{
		}
	}
}
