/*
 * A serialized reward bundle of XP, hard and soft currency and an item list, exposed through
 * read-only properties.
 */
using UnityEngine;

[System.Serializable]
public class Reward
{
	public int _xp;
	public int _hardCurrency;
	public int _softCurrency;
    public ItemData[] _item;

	public Reward()
	{
	}

    public int XP { get { return _xp; } }
    public int HardCurrency { get { return _hardCurrency; } }
    public int SoftCurrency { get { return _softCurrency; } }
    public ItemData[] Item { get { return _item; } }
}
