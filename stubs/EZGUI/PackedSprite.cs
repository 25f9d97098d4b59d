// Stands in for EZGUI's PackedSprite: a sprite that plays named or numbered frame animations (keeps which one plays).
public class PackedSprite : SpriteRoot
{
	string _animation;

	public void PlayAnim(string name)
	{
		_animation = name;
	}

	public void PlayAnim(int index)
	{
		_animation = index.ToString();
	}
}
