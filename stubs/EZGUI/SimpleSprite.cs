// Stands in for EZGUI's SimpleSprite: a single-image sprite.
public class SimpleSprite : SpriteRoot
{
}
