// Engine stand-in: the hooks the player's commands use to find controls to tap and texts to show (not part of the real engine).
namespace UnityEngine
{
	// A control the player's `tap`/`press`/`release` commands can reach, by object name/path or by its shown text.
	public interface IPlayerControl
	{
		string ShownText { get; }   // text shown on the control, or null
		bool Tappable { get; }      // enabled and able to take input
		void Press();               // finger down on the control
		void Release();             // finger up on the control (a tap is Press then Release)
	}
	// Something that shows text on screen, for the `look` command.
	public interface IPlayerText
	{
		string ShownText { get; }
	}
}
