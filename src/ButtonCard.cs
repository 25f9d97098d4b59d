using UnityEngine;

/// <summary>
/// The label and price parts of a card button: either its own label, or a price with the soft or
/// hard currency icon.
/// </summary>
public class ButtonCard : MonoBehaviour
{
	public SpriteText _lblButton;
	public SpriteText _lblPrice;
	public PackedSprite _iconSoftCurrency;
	public PackedSprite _iconHardCurrency;

	public void HideComponents()
	{
		_lblButton.renderer.enabled = false;
		_lblPrice.renderer.enabled = false;
		_iconSoftCurrency.renderer.enabled = false;
		_iconHardCurrency.renderer.enabled = false;
	}

	public void Setup()
	{
		HideComponents();
		_lblButton.renderer.enabled = true;
	}

	public void Setup(bool isHardCurrency, int price)
	{
		HideComponents();
		_lblPrice.Text = price.ToString();
		_lblPrice.renderer.enabled = true;
		if (isHardCurrency)
			_iconHardCurrency.renderer.enabled = true;
		else
			_iconSoftCurrency.renderer.enabled = true;
	}
}
