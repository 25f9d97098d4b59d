/*
 * Fills a card from an item and a profile: the name, a freshly made thumbnail, and, for equippable
 * items, one stat label and its value. Fill can be called again on the same card.
 */
using UnityEngine;

/// <summary>
/// A reduced item card for the result windows: name, icon, and for equipment its main stat, scaled
/// by the profile's stat proportions as the store card does.
/// </summary>
public class SimplifiedCardController : MonoBehaviour
{
	public SpriteText _lblItemName;
	public SpriteText _lblStat;
	public SpriteText _lblStatValue;
	public Transform _itemIconAnchor;

	[TextId] public string _statHp;
	[TextId] public string _statAttack;
	[TextId] public string _statStamina;

	private GameObject _itemIcon;

	public void Fill(ItemData item, PlayerProfile profile)
	{
		_lblItemName.Text = item.Name;

		// Destroying the old icon first keeps a re-filled card from stacking icons.
		if (_itemIcon != null)
			GameObject.Destroy(_itemIcon);
		if (item.ThumbImagePrefab != null)
		{
			_itemIcon = GameObject.Instantiate(item.ThumbImagePrefab) as GameObject;
			Utils.SetParent(_itemIcon.transform, _itemIconAnchor);
		}

		PlayerStatsProportion proportion = profile.StatsProportion;
		string stat = null;
		int value = 0;
		// A non-equippable item reaches GetEquipType as null; unless one of the four listed types
		// comes back, stat stays null and both stat labels are hidden.
		switch (ItemEquippable.GetEquipType(item as ItemEquippable))
		{
		case ItemEquippable.EquipType.Armor:
			stat = _statHp;
			// The value is the base stat times the proportion, e.g. 10 hit points at Hp proportion
			// 3 show 30.
			value = ((ItemArmor)item).HitPoints * proportion.Hp;
			break;
		case ItemEquippable.EquipType.Helmet:
			stat = _statHp;
			value = ((ItemHelmet)item).HitPoints * proportion.Hp;
			break;
		case ItemEquippable.EquipType.Shield:
			stat = _statStamina;
			value = ((ItemShield)item).Stamina * proportion.Stamina;
			break;
		case ItemEquippable.EquipType.Weapon:
			stat = _statAttack;
			value = ((ItemWeapon)item).Attack * proportion.AttackPower;
			break;
		}

		// Hiding the renderer keeps the old text on a hidden label; it is set again whenever the
		// label shows.
		_lblStat.renderer.enabled = stat != null;
		_lblStatValue.renderer.enabled = stat != null;
		if (stat != null)
		{
			_lblStat.Text = stat;
			_lblStatValue.Text = value.ToString();
		}
	}
}
