using UnityEngine;

/// <summary>
/// The store's offer tag: a tap opens Link when it is set, else scrolls to PromoItem.
/// </summary>
public class ButtonOffer : MonoBehaviour
{
	public UIButton _hitArea;
	public string _link;
	public ItemData _promoItem;

	public UIButton HitArea
	{
		get { return _hitArea; }
	}

	public string Link
	{
		get { return _link; }
	}

	public ItemData PromoItem
	{
		get { return _promoItem; }
	}
}
