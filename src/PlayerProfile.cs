using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// This is an object that represents a player profile, this contains the inventory the level table
/// and soon the account information.
/// </summary>
[Serializable]
public class PlayerProfile
{
    /// <summary>
    /// THIS IS STATIC. DO NOT ASSIGN VALUES TO THESE
    /// </summary>
    private const int _hpMax = 40000;
    /// <summary>
    /// The caps apply to the scaled total, (spent + base) * proportion. With the default Hp
    /// proportion of 50, HP points stop at 800 base-plus-spent.
    /// </summary>
    private const int _attackMax = 1000;
    private const int _staminaMax = 250;
    /// <summary>
    /// Upper bound on the unspent stat point buffer.
    /// </summary>
    private const int _statsMax = 99999;
    /// <summary>
    /// The constructor replaces this with a fresh PlayerConfig, so any value assigned before
    /// construction is lost.
    /// </summary>
    private PlayerConfig _playerConfig;

    public PlayerConfig PlayerConfig
    {
        get { return _playerConfig; }
        set { _playerConfig = value; }
    }

   
    /// <summary>
    /// The account balances
    /// </summary>
    private int _currentSoftCurrency;
    private int _currentHardCurrency;
    private int _currentLevel = 1;
    private int _currentXp = 0;
    /// <summary>
    /// Store the amount of stat points the player has spent
    /// </summary>
    private int _spentPointsHP;
    private int _spentPointsAttack;
    private int _spentPointsStamina;

    /// <summary>
    /// Unused stat points the player has earned.
    /// </summary>
    private int _statPointsBuffer;

    #region SAVELOAD VARIABLES
    /// <summary>
    /// SAVELOAD VARIABLES
    /// </summary>
    private const string SAVE_TAG_CURRENT_HP = "CurrentHP";
    private const string SAVE_TAG_CURRENT_XP = "CurrentXP";
    private const string SAVE_TAG_STAT_HP = "StatHP";
    private const string SAVE_TAG_STAT_ATTACK = "StatAttack";
    private const string SAVE_TAG_STAT_STAMINA = "StatStamina";
    private const string SAVE_TAG_CURRENT_SOFT_CURRENCY = "CurrentSoftCurrency";
    private const string SAVE_TAG_CURRENT_HARD_CURRENCY = "CurrentHardCurrency";
    private const string SAVE_TAG_CURRENT_SUBSCRIPTION = "CurrentSubscription";
    private const string SAVE_TAG_STAT_POINTS_BUFFER = "StatPointBuffer";
    private const string SAVE_TAG_CURRENT_LEVEL = "CurrentLevel";
    private const string SAVE_TAG_INVENTORY = "Inventory";
    private const string SAVE_TAG_PLAYER_EQUIPMENT = "PlayerEquipment";
    private const string SAVE_TAG_STAMINA_POTION_USED = "StaminaPotionUsed";
    private const string SAVE_TAG_ATTACK_POTION_USED = "AttackPotionUsed";
    private const string SAVE_TAG_TIMES_DEFEATED_TUTORIAL = "DefeatedTimesTutorial";
    #endregion

    /// <summary>
    /// Storage for player tags. Tags are used to keep track of certain events 
    /// happening or not in the player profile. It can also hold values for things 
    /// such as monster kill count, dungeon completions etc. Different parts of 
    /// the game can add or remove tags, and can query the profile for existing 
    /// tags in order to determine outcomes.
    /// </summary>
    private Dictionary<string, int> _tags = new Dictionary<string, int>();


    /// <summary>
    /// Data containers, for configuration and attributes such as player equipment 
    /// and the player items.
    /// </summary>
    private LevelTable _levelTable;
    private PlayerStatsProportion _statsProportion;
    /// <summary>
    /// Comes from PlayerStatsTable and is only read here. UpdatePlayerStats rebuilds the config
    /// stats from it on every call.
    /// </summary>
    private PlayerConfig.PlayerStats _initialStats;
    private PlayerInventory _playerInventory;
    private PlayerEquipment _playerEquipment = new PlayerEquipment();
    private bool _attackPotionUsed;
    private bool _staminaPotionUsed;
    private int _timesDefeatedOnTutorial;

    /// <summary>
    /// The subcription loaded by the billing system
    /// IMORTANT NOTE: THIS SHOULD BE HARDLY CODED TO ONLY 2 SUBSCRIPTIONS FOR NOW.
    /// ORDER MATTERS HERE. [0] ALLWAYS CONTAINS A GOLD SUBSCRIPTION AND [1] CONTAINS A SILVER ONE
    /// </summary>
    private string[] _currentSubscription = new string[] { string.Empty, string.Empty };

    /// <summary>
    /// An action called when the profile levels up
    /// </summary>
    public Action<Level> OnLevelUp;

    // Constructor, assigning the level data and player stats specified elsewhere
    public PlayerProfile(string name, LevelTable levelTable, PlayerStatsTable playerStatsTable)
    {
        // No null checks are made here, and later methods dereference all of these fields.
        _levelTable = levelTable;
        _statsProportion = playerStatsTable.StatsProportion;
        _initialStats = playerStatsTable.InitialStats;
        _playerConfig = new PlayerConfig();
        _playerInventory = new PlayerInventory();
    }

    /// <summary>
    /// Getters
    /// </summary>
    public int CurrentSoftCurrency { get { return _currentSoftCurrency; } }
    public int CurrentHardCurrency { get { return _currentHardCurrency; } }
    public int CurrentLevel { get { return _currentLevel; } }
    public int CurrentXp { get { return _currentXp; } }
    
    public int StatPointsBuffer
    {
        get { return _statPointsBuffer; }
        set { _statPointsBuffer = value; }
    }

    public LevelTable LevelsInfo { get { return _levelTable; } }
    public PlayerInventory PlayerInventory { get { return _playerInventory; } }
    public PlayerEquipment PlayerEquipment { get { return _playerEquipment; } }
    public Dictionary<string, int> Tags { get { return _tags; } }
    public PlayerStatsProportion StatsProportion { get { return _statsProportion; } }
    public bool AttackPotionUsed
    {
        get { return _attackPotionUsed; }
        set { _attackPotionUsed = value; }
    }
    public bool StaminaPotionUsed
    {
        get { return _staminaPotionUsed; }
        set { _staminaPotionUsed = value; }
    }
    public int TimesDefeatedOnTutorial
    {
        get { return _timesDefeatedOnTutorial; }
        set { _timesDefeatedOnTutorial = value; }
    }
    /// <summary>
    /// Metho call to add experience, it test if the player should level up
    /// as well
    /// </summary>
    /// <param name="xp"></param>
    public void AddXP(int xp)
    {
        // The highest usable index is Length - 1, so with 10 entries the level never goes above 9.
        int maxLevel = _levelTable.Table.Length - 1; // Get the max level, to make sure we don't try to from the range
        // The carried-over XP counts toward the next level, so the loop can gain several levels in
        // one call.
        int tempXp = _currentXp + xp; // Store the argument xp with the profile xp just in case we are leveling up
        int levelXp = 0;
        // XP equal to zero or below ends the loop. Zero xp with zero carried XP adds nothing.
        while (tempXp > 0) // Test if we have xp left to continue testing if we should level up (different from 0 XP)
        {
            // Get the amount of xp required to level up from the current level table
            levelXp = _levelTable.Table[_currentLevel].RequiredXP;

            // Substract from the temporal xp
            tempXp -= levelXp;

            // Test if the temporal xp is greater or equal to the required xp
            if (tempXp >= 0)
            {
                // Increment the level and testing if we don't exceed the level table
                _currentLevel++;

                // Test the condition mencioned above
                if (_currentLevel > maxLevel)
                {
                    //Reset the temporal xp and the current xp
                    tempXp = 0;

                    // Keep the level within the available range
                    _currentLevel = maxLevel;
                    
                    /// NOTE: For now this is ok. But when the player reaches the max level
                    /// the game should keep sending xp in a different way.
                    break;
                }

                // Rewards come from the table entry of the level just reached, not the level that
                // was left.
                _currentHardCurrency += _levelTable.Table[_currentLevel].LevelReward.HardCurrency;
                _statPointsBuffer += _levelTable.Table[_currentLevel].AdditionalStatPoints;
            
                // Restore player hp
                _playerConfig.Stats.Hp = _playerConfig.Stats.BaseHp;

                

                #region ACHIEVEMENTS
                // This runs once for each level gained, so a multi-level jump reports each level
                // separately.
                AchievementsManager.Instance.LevelUp();
                #endregion
            }
        }

        // A short level gives its required xp back to the temporal xp; a level reached exactly leaves none
        _currentXp = tempXp < 0 ? tempXp + levelXp : tempXp;
    }

    #region PUBLIC FUNCTIONS
    /// <summary>
    /// MODIFIER METHODS
    /// Adds and substracts the input from the current balance; a change that would make it negative is ignored
    /// </summary>
    /// <param name="hardCurrency"></param>
    public void AddHardCurrency(int hardCurrency)
    {
        // Test if we can subtract this amount right away
        if (_currentHardCurrency + hardCurrency < 0)
            return;

        // The change is all or nothing: a deduction larger than the balance leaves the balance
        // unchanged rather than clamping it to 0.
        _currentHardCurrency += hardCurrency;
    }
    
    public void AddSoftCurrency(int softCurrency)
    {
        // Test if we can subtract this amount right away
        if (_currentSoftCurrency + softCurrency < 0)
            return;

        _currentSoftCurrency += softCurrency;
    }

    public bool AddPointsHP(int hp)
    {
        // Test for the player not going over the maximum value for stats
        int totalPoints = (_spentPointsHP + hp + (int)_initialStats.BaseHp) * StatsProportion.Hp;
        if (totalPoints <= _hpMax)
        {
            _spentPointsHP += hp;
            // Runs only on success, so a rejected add leaves the stats as they were.
            UpdatePlayerStats();

            return true;
        }

        return false;
    }

    public bool AddPointsAttack(int attack)
    {
        // Test for the player not going over the maximum value for stats
        int totalPoints = (_spentPointsAttack + attack + (int)_initialStats.BaseAttackPower) * StatsProportion.AttackPower;
        if (totalPoints <= _attackMax)
        {
            _spentPointsAttack += attack;
            UpdatePlayerStats();

            return true;
        }

        return false;
    }

    public bool AddPointsStamina(int stamina)
    {
        // Test for the player not going over the maximum value for stats
        int totalPoints = (_spentPointsStamina + stamina + (int)_initialStats.BaseStamina) * StatsProportion.Stamina;
        if (totalPoints <= _staminaMax)
        {
            _spentPointsStamina += stamina;
            UpdatePlayerStats();

            return true;
        }

        return false;
    }

    /// <summary>
    /// Adds more stat points to the buffer.
    /// </summary>
    /// <param name="statPoints"></param>
    /// <returns></returns>
    public bool AddPointsStatPoints(int statPoints)
    {
        /// HACK! This will cause problems if we use the max amount
        /// Test for the player not going over the maximum amount of stat points.
        int totalPoints = _statPointsBuffer + statPoints;
        if (totalPoints <= _statsMax)
        {
            _statPointsBuffer += statPoints;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Respecs the stats.
    /// </summary>
    public void RespecStatPoints()
    {
        // Add up all the points that we spent on stats to the buffer
        _statPointsBuffer += _spentPointsHP;
        _spentPointsHP = 0;

        _statPointsBuffer += _spentPointsAttack;
        _spentPointsAttack = 0;

        _statPointsBuffer += _spentPointsStamina;
        _spentPointsStamina = 0;

        // Since we added points back to the player, we need to update the player.
        UpdatePlayerStats();
    }

    // Return a score, simple number that indicates how 'strong' the player is.
    // Used for combat etc.
    public float GetScore()
    {
        // An empty equipment slot adds nothing. Stats are counted raw and unscaled by proportion.
        float score = 0;

        // From equipment
        if (_playerEquipment.Armor)
            score += _playerEquipment.Armor.GetScore();
        if (_playerEquipment.Helmet)
            score += _playerEquipment.Helmet.GetScore();
        if (_playerEquipment.Shield)
            score += _playerEquipment.Shield.GetScore();
        if (_playerEquipment.Weapon)
            score += _playerEquipment.Weapon.GetScore();

        // From stats
        float stats = 0;
        stats += _initialStats.BaseHp + _spentPointsHP;
        stats += _initialStats.BaseAttackPower + _spentPointsAttack;
        stats += _initialStats.BaseStamina + _spentPointsStamina;
        score += stats;


        return score;
    }
    #endregion PUBLIC FUNCTIONS
    #region PRIVATE FUNCTIONS

    /// <summary>
    /// Zeroes everything except StartingHp. UpdatePlayerStats depends on StartingHp surviving for
    /// the first-load branch.
    /// </summary>
    private void ResetPlayerStats()
    {
        _playerConfig.Stats.Hp = 0.0f;
        _playerConfig.Stats.BaseHp = 0.0f;
        _playerConfig.Stats.AttackPower = 0.0f;
        _playerConfig.Stats.BaseAttackPower = 0.0f;
        _playerConfig.Stats.Stamina = 0.0f;
        _playerConfig.Stats.BaseStamina = 0.0f;
        _playerConfig.Stats.CriticalAttackChanceFactor = 0.0f;
        _playerConfig.Stats.XpBonusFactor = 0.0f;
        _playerConfig.Stats.SoftCurrencyBonusFactor = 0.0f;
	}

	// Update the player stats in the config
    public void UpdatePlayerStats()
    {
        /// HACK
        /// This is a little hack, as the player current health comes from the save load profile. This
        /// needs to be applied as a proportion, which is why the if statement.
        bool initialLoad = true;
        float proportion = 1.0f;
        if(_playerConfig.Stats.BaseHp > 0)
        {
            // Example: 600 of 800 gives 0.75. If the new BaseHp is 1000, Hp becomes 750.
            proportion = _playerConfig.Stats.Hp / _playerConfig.Stats.BaseHp;
            initialLoad = false;
        }

        // First reset the player stats
        ResetPlayerStats();

        // Add in the initial stats from the table, which acts as the starting point
        _playerConfig.Stats.BaseHp += _initialStats.BaseHp;
        _playerConfig.Stats.BaseAttackPower += _initialStats.BaseAttackPower;
        _playerConfig.Stats.BaseStamina += _initialStats.BaseStamina;
        _playerConfig.Stats.CriticalAttackChanceFactor += _initialStats.CriticalAttackChanceFactor;
        _playerConfig.Stats.XpBonusFactor += _initialStats.XpBonusFactor;
        _playerConfig.Stats.SoftCurrencyBonusFactor += _initialStats.SoftCurrencyBonusFactor;

        // Add in the player custom points
        _playerConfig.Stats.BaseHp += _spentPointsHP;
        _playerConfig.Stats.BaseAttackPower += _spentPointsAttack;
        _playerConfig.Stats.BaseStamina += _spentPointsStamina;
        
        // Add in the player items stats
        if (_playerEquipment != null)
        {
            ItemArmor armor = _playerEquipment.Armor;
            if (armor)
            {
                _playerConfig.Stats.BaseHp += armor.HitPoints;
            }

            ItemHelmet helmet = _playerEquipment.Helmet;
            if (helmet)
            {
                _playerConfig.Stats.BaseHp += helmet.HitPoints;
                _playerConfig.Stats.XpBonusFactor += helmet.XpFactor;
                _playerConfig.Stats.SoftCurrencyBonusFactor += helmet.SoftCurrencyFactor;
            }

            ItemShield shield = _playerEquipment.Shield;
            if (shield)
            {
                _playerConfig.Stats.BaseStamina += shield.Stamina;
            }

            ItemWeapon weapon = _playerEquipment.Weapon;
            if (weapon)
            {
                _playerConfig.Stats.BaseAttackPower += weapon.Attack;
                _playerConfig.Stats.CriticalAttackChanceFactor += weapon.CriticalAttackChanceFactor;
            }
        }
        
        //Calculate Hp, strength, and staminas through a proportion
        _playerConfig.Stats.BaseHp *= _statsProportion.Hp;
        _playerConfig.Stats.BaseAttackPower *= _statsProportion.AttackPower;
        _playerConfig.Stats.BaseStamina *= _statsProportion.Stamina;        

        /// HACK
        /// If this is the very first time loading the player, init
        /// the hp to be the exact same as the stat starting point.
        if (initialLoad)
        {
            // On the first load Hp takes StartingHp, which Load sets from the saved HP before
            // equipment triggers this method.
            _playerConfig.Stats.Hp = _playerConfig.Stats.StartingHp;
        }
        /// Added a little test here for the edge cases where updating
        /// the player stats when the player has full Hp will not cause
        /// the hp to generate a whole number, since when we will round
        /// the current hp, we wouldn't be having an exact Hp
        /// Example: 26904 * 0.97619045f = 26280.000212 // Here we don't have 26280 Hp exactly! PROBLEM!
        else if (proportion.Equals(1.0f))
        {
            _playerConfig.Stats.Hp = _playerConfig.Stats.BaseHp;
            _playerConfig.Stats.StartingHp = _playerConfig.Stats.Hp;
        }
        else
        {
            // Rounding keeps Hp whole after scaling by a fractional proportion.
            _playerConfig.Stats.Hp = Mathf.Round(_playerConfig.Stats.BaseHp * proportion);
            _playerConfig.Stats.StartingHp = _playerConfig.Stats.Hp;
        }
        
        //Update the char power values, since those are just copies of the base stats for now.
        //This will probably also change in the future.
        _playerConfig.Stats.AttackPower = _playerConfig.Stats.BaseAttackPower;
        _playerConfig.Stats.Stamina = _playerConfig.Stats.BaseStamina;
    }
    #endregion PRIVATE FUNCTIONS

    /// <summary>
    /// GAMEPLAY METHODS
    /// </summary>
    /// <param name="item"></param>
    /// <returns></returns>
    public bool IsEquipped(ItemData item)
    {
        // Only equippable items can match; an empty slot matches none.
        switch (ItemData.GetItemType(item))
        {
            case ItemData.ItemType.Equippable:
                ItemEquippable iEquip = (ItemEquippable)item;
                switch (ItemEquippable.GetEquipType(iEquip))
                {
                    case ItemEquippable.EquipType.Armor:
                        if (this.PlayerEquipment.Armor && this.PlayerEquipment.Armor.Id == iEquip.Id)
                            return true;
                        break;
                    case ItemEquippable.EquipType.Helmet:
                        if (this.PlayerEquipment.Helmet && this.PlayerEquipment.Helmet.Id == iEquip.Id)
                            return true;
                        break;
                    case ItemEquippable.EquipType.Weapon:
                        if (this.PlayerEquipment.Weapon && this.PlayerEquipment.Weapon.Id == iEquip.Id)
                            return true;
                        break;
                    case ItemEquippable.EquipType.Shield:
                        if (this.PlayerEquipment.Shield && this.PlayerEquipment.Shield.Id == iEquip.Id)
                            return true;
                        break;
                }
                break;
        }

        return false;
    }

    public ItemEquippable GetItemEquipped(ItemEquippable.EquipType type)
    {
        // Returns null for an EquipType none of these branches covers.
        ItemEquippable equipped = null;
        if (type == ItemEquippable.EquipType.Armor)
            equipped = _playerEquipment.Armor;
        if (type == ItemEquippable.EquipType.Helmet)
            equipped = _playerEquipment.Helmet;
        if (type == ItemEquippable.EquipType.Shield)
            equipped = _playerEquipment.Shield;
        if(type == ItemEquippable.EquipType.Weapon)
            equipped = _playerEquipment.Weapon;

        return equipped;
    }

    /// <summary>
    /// Subscription checker
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public bool HasSubscribed(string id)
    {
        return (_currentSubscription[0] == id || _currentSubscription[1] == id);
    }

    /// <summary>
    /// Add a custom subscription, you need to specify the SKU id
    /// </summary>
    /// <param name="sid"></param>
    public void Subscribe(string sid)
    {
        // Any other SKU is silently ignored.
        if (sid == "monthly.silver")
            _currentSubscription[1] = sid;
        else if (sid == "monthly.gold")
            _currentSubscription[0] = sid;
    }

    /// <summary>
    /// Allows the item to be equipped for the player. This should use EquipType: Remove, Add
    /// </summary>
    /// <param name="item"></param>
    public void EquipItem(ItemEquippable item)
    {
        // Each branch sets both the stat slot and the matching visual model path. Unknown types
        // change nothing, but stats are still rebuilt.
        switch (ItemEquippable.GetEquipType(item))
        {
            case ItemEquippable.EquipType.Armor:
                _playerEquipment.Armor = (ItemArmor)item;
                _playerConfig.Visual.ModelBody = item.AssetPath; 
                break;
            case ItemEquippable.EquipType.Helmet:
                _playerEquipment.Helmet = (ItemHelmet)item;
                _playerConfig.Visual.ModelHead = item.AssetPath; 
                break;
            case ItemEquippable.EquipType.Shield:
                _playerEquipment.Shield = (ItemShield)item;
                _playerConfig.Visual.ModelLeftHand = item.AssetPath; 
                break;
            case ItemEquippable.EquipType.Weapon:
                _playerEquipment.Weapon = (ItemWeapon)item;
                _playerConfig.Visual.ModelRightHand = item.AssetPath; 
                break;
            default:
                break;
        }

        UpdatePlayerStats();
    }

    public void AddRewardItem(ItemData item)
    {
        switch (ItemData.GetItemType(item))
        {
            case ItemData.ItemType.Equippable:

                // Equippables and potions share one path. Stat and currency rewards are applied
                // immediately instead of being stored.
                AddItem(item);
                break;

            case ItemData.ItemType.Potion:

                AddItem(item);
                break;

            case ItemData.ItemType.StatsModifier:

                ItemStatsModifier lootItem = (ItemStatsModifier)item;
                // Each add is checked against its own cap on its own, so one can fail while the
                // others succeed. Respec runs last, so points just added get refunded too.
                AddPointsStamina(lootItem.Stamina);
                AddPointsHP(lootItem.HitPoints);
                AddPointsAttack(lootItem.Attack);
                AddPointsStatPoints(lootItem.SkillPoints);

                if (lootItem.RespecPoints)
                {
                    RespecStatPoints();
                }

                break;

            case ItemData.ItemType.Currency:

                ItemCurrency lootCurrency = (ItemCurrency)item;
                AddSoftCurrency(lootCurrency.SoftCurrency);
                AddHardCurrency(lootCurrency.HardCurrency);

                break;
        }
    }

    /// <summary>
    /// Given a reward table, it returns the first item that you don't already have or the player's equipped
    /// </summary>
    /// <param name="prizes"></param>
    /// <returns></returns>
    public ItemData ValidatePrize(ItemData[] prizes)
    {
        // Order matters: the first non-equippable entry, or the first equippable entry with zero
        // owned, wins. An equipped item still counts as owned. Returns null if every entry is an
        // owned equippable.
        ItemData prize;
        for (int i = 0; i < prizes.Length; ++i)
        {
            prize = prizes[i];
            if (ItemData.GetItemType(prize) == ItemData.ItemType.Equippable)
            {
                if (_playerInventory.GetItemAmount(prize) == 0)
                {
                    return prize;
                }
            }
            else
            {
                return prize;
            }
        }

        return null;
    }

    #region TAGS
    /// <summary>
    /// Tags are reference counted. Returns true only when the tag is newly created.
    /// </summary>
    public bool AddTag(string tag)
    {
        int count = 0;
        bool res = !_tags.TryGetValue(tag, out count);
        _tags[tag] = count + 1;

        return res;
    }

    /// <summary>
    /// The result reflects only the last tag in the array. An empty array gives false.
    /// </summary>
    public bool AddTags(string[] tags)
    {
        bool res = false;
        foreach(string tag in tags)
        {
            res = AddTag(tag);
        }

        return res;
    }

    public bool RemoveTags(string[] tags)
    {
        bool res = false;
        foreach (string tag in tags)
        {
            res = RemoveTag(tag);
        }

        return res;
    }

    /// <summary>
    /// Decrements the count. Returns true only when the count reaches zero and the tag is removed.
    /// An unknown tag gives false.
    /// </summary>
    public bool RemoveTag(string tag)
    {
        int count;
        if(_tags.TryGetValue(tag, out count))
        {
            count--;
            if(count <= 0)
            {
                _tags.Remove(tag);

                return true;
            }

            _tags[tag] = count;
        }

        return false;
    }

    /// <summary>
    /// An absent tag reads as 0.
    /// </summary>
    public int GetTagValue(string tag)
    {
        int count = 0;
        _tags.TryGetValue(tag, out count);
        return count;
    }
    #endregion

    #region LoadSave

    public void Save(SaveObject saveObject, SaveDocument document)
    {
        // Hp is a float, but Load reads it back with an int cast.
        saveObject[SAVE_TAG_CURRENT_HP] = _playerConfig.Stats.Hp;
        saveObject[SAVE_TAG_CURRENT_XP] = _currentXp;
        saveObject[SAVE_TAG_STAT_HP] = _spentPointsHP;
        saveObject[SAVE_TAG_STAT_ATTACK] = _spentPointsAttack;
        saveObject[SAVE_TAG_STAT_STAMINA] = _spentPointsStamina;
        saveObject[SAVE_TAG_CURRENT_SOFT_CURRENCY] = _currentSoftCurrency;
        saveObject[SAVE_TAG_CURRENT_HARD_CURRENCY] = _currentHardCurrency;
        saveObject[SAVE_TAG_CURRENT_LEVEL] = _currentLevel;
        saveObject[SAVE_TAG_STAT_POINTS_BUFFER] = _statPointsBuffer;
        saveObject[SAVE_TAG_STAMINA_POTION_USED] = _staminaPotionUsed;
        saveObject[SAVE_TAG_ATTACK_POTION_USED] = _attackPotionUsed;
        saveObject[SAVE_TAG_TIMES_DEFEATED_TUTORIAL] = _timesDefeatedOnTutorial;

        SaveArray currentSubscriptionList = new SaveArray();
        foreach (string id in _currentSubscription)
            currentSubscriptionList.Add(id);
        saveObject[SAVE_TAG_CURRENT_SUBSCRIPTION] = currentSubscriptionList;
        
        SaveObject inventory = new SaveObject();
        _playerInventory.Save(inventory, document);
        saveObject[SAVE_TAG_INVENTORY] = inventory;

        // Slot order (armor, helmet, shield, weapon) must match the indices that Load reads. An
        // empty slot is saved as an empty string.
        SaveArray equiped = new SaveArray();

        if (_playerEquipment.Armor)
            equiped.Add(_playerEquipment.Armor.Id);
        else
            equiped.Add(string.Empty);

        if (_playerEquipment.Helmet)
            equiped.Add(_playerEquipment.Helmet.Id);
        else
            equiped.Add(string.Empty);

        if (_playerEquipment.Shield)
            equiped.Add(_playerEquipment.Shield.Id);
        else
            equiped.Add(string.Empty);

        if (_playerEquipment.Weapon)
            equiped.Add(_playerEquipment.Weapon.Id);
        else
            equiped.Add(string.Empty);

        saveObject[SAVE_TAG_PLAYER_EQUIPMENT] = equiped;
    }

    public void Load(SaveObject saveObject, SaveDocument document)
    {
        // HP is restored into both Hp and StartingHp, so the first UpdatePlayerStats keeps the
        // saved value.
        _playerConfig.Stats.Hp = (int)saveObject[SAVE_TAG_CURRENT_HP];
        _playerConfig.Stats.StartingHp = (int)saveObject[SAVE_TAG_CURRENT_HP];
        _currentXp = (int)saveObject[SAVE_TAG_CURRENT_XP];
        _spentPointsHP = (int)saveObject[SAVE_TAG_STAT_HP];
        _spentPointsAttack = (int)saveObject[SAVE_TAG_STAT_ATTACK];
        _spentPointsStamina = (int)saveObject[SAVE_TAG_STAT_STAMINA];
        _currentLevel = (int)saveObject[SAVE_TAG_CURRENT_LEVEL];
        _currentSoftCurrency = (int)saveObject[SAVE_TAG_CURRENT_SOFT_CURRENCY];
        _currentHardCurrency = (int)saveObject[SAVE_TAG_CURRENT_HARD_CURRENCY];
        _statPointsBuffer = (int)saveObject[SAVE_TAG_STAT_POINTS_BUFFER];
        _staminaPotionUsed = (bool)saveObject[SAVE_TAG_STAMINA_POTION_USED];
        _attackPotionUsed = (bool)saveObject[SAVE_TAG_ATTACK_POTION_USED];
        _timesDefeatedOnTutorial = (int)saveObject[SAVE_TAG_TIMES_DEFEATED_TUTORIAL];

        SaveArray currentSubscriptionList = (SaveArray)saveObject[SAVE_TAG_CURRENT_SUBSCRIPTION];
        if (currentSubscriptionList != null)
        {
            _currentSubscription[0] = (string)currentSubscriptionList[0];
            _currentSubscription[1] = (string)currentSubscriptionList[1];
        }

        // The inventory has to be loaded before the potion lookups, because they read amounts from
        // it.
        _playerInventory.Load(saveObject[SAVE_TAG_INVENTORY] as SaveObject, document);

        // Restore the potion buffs
		_playerConfig.ItemHealthPotion = GetItemPotion("HealthPotion");
		_playerConfig.ItemAttackPotion = GetItemPotion("AttackPotion");
		_playerConfig.ItemStaminaPotion = GetItemPotion("StaminaPotion");

        // Restore the equipment
        SaveArray equiped = (SaveArray)saveObject[SAVE_TAG_PLAYER_EQUIPMENT];
        string armorId = (string)equiped[0];
        string helmetId = (string)equiped[1];
        string shieldId = (string)equiped[2];
        string weaponId = (string)equiped[3];

            // Ids are resolved through the item database. Each equipped item then goes through
            // EquipItem to restore the visuals and rebuild the stats.
            _playerEquipment.Armor = (ItemArmor)GameManager.Instance.ItemDatabase[armorId];

            _playerEquipment.Helmet = (ItemHelmet)GameManager.Instance.ItemDatabase[helmetId];

            _playerEquipment.Shield = (ItemShield)GameManager.Instance.ItemDatabase[shieldId];

            _playerEquipment.Weapon = (ItemWeapon)GameManager.Instance.ItemDatabase[weaponId];
        if (_playerEquipment.Armor)
            EquipItem(_playerEquipment.Armor);
        if (_playerEquipment.Helmet)
            EquipItem(_playerEquipment.Helmet);
        if (_playerEquipment.Shield)
            EquipItem(_playerEquipment.Shield);
        if (_playerEquipment.Weapon)
            EquipItem(_playerEquipment.Weapon);

        // Just in case, ensure the values are no less than 0
        if (_currentSoftCurrency < 0) _currentSoftCurrency = 0;
        if (_currentHardCurrency < 0) _currentHardCurrency = 0;
    }

    public ItemInventory GetItemPotion(string potionItemId)
    {
        // Makes a fresh wrapper on every call, so callers hold separate copies.
        ItemInventory inventory = new ItemInventory();
        inventory.ItemData = (ItemPotion)GameManager.Instance.ItemDatabase[potionItemId];
        inventory.Amount = _playerInventory.GetItemAmount(inventory.ItemData);
        return inventory;
    }

    public void ApplyCost(Cost cost)
    {
        // Unlike AddHardCurrency, the balances clamp to zero here rather than rejecting the whole
        // cost.
        _currentHardCurrency -= cost.HardCurrency;
        _currentSoftCurrency -= cost.SoftCurrency;

        // Ensure no funny math may happen
        if (_currentHardCurrency < 0)
            _currentHardCurrency = 0;
        if (_currentSoftCurrency < 0)
            _currentSoftCurrency = 0;
    }

    public void RevertCost(Cost cost)
    {
        // Test if we can subtract this amount right away
        if (_currentHardCurrency + cost.HardCurrency >= 0)
            _currentHardCurrency += cost.HardCurrency;

        // Test if we can subtract this amount right away
        if (_currentSoftCurrency + cost.SoftCurrency >= 0)
            _currentSoftCurrency += cost.SoftCurrency;
    }

    public void AddItem(StoreData storeData)
    {
        if (storeData.ItemData != null)
        {
            if (ItemData.GetItemType(storeData.ItemData) == ItemData.ItemType.Potion)
            {
                ItemPotion potion = (storeData.ItemData) as ItemPotion;
                // The amount is added to the inventory and to the config counter, keeping the two
                // in step.
                AddPotion(potion);
            }
            else
            {
                _playerInventory.AddItem(storeData.ItemData);
            }
        }
    }

    public void AddItem(ItemData itemData)
    {
        if (itemData != null)
        {
            if (ItemData.GetItemType(itemData) == ItemData.ItemType.Potion)
            {
                ItemPotion potion = (itemData) as ItemPotion;
                AddPotion(potion);
            }
            else
            {
                _playerInventory.AddItem(itemData);
            }
        }
    }

    private void AddPotion(ItemPotion potion)
    {
        if (potion != null)
        {
            switch (potion.Type)
            {
                case PlayerPotionSystem.PotionTypes.AttackPowerBuff:
                    _playerInventory.AddItem(GetItemPotion("AttackPotion").ItemData, potion.Amount);
                    _playerConfig.ItemAttackPotion.Amount += potion.Amount;
                    break;
                case PlayerPotionSystem.PotionTypes.Health:
                    _playerInventory.AddItem(GetItemPotion("HealthPotion").ItemData, potion.Amount);
                    _playerConfig.ItemHealthPotion.Amount += potion.Amount;
                    break;
                case PlayerPotionSystem.PotionTypes.StaminaBuff:
                    _playerInventory.AddItem(GetItemPotion("StaminaPotion").ItemData, potion.Amount);
                    _playerConfig.ItemStaminaPotion.Amount += potion.Amount;
                    break;
            }
        }
    }

    public void RemoveItem(StoreData storeData)
    {
        RemoveItem(storeData, false);
    }

    public void RemoveItem(StoreData storeData, bool revertCost)
    {
        if (revertCost)
        {
            // The sell cost is credited before the item is removed.
            RevertCost(storeData.SellCost);
        }

        if (storeData.ItemData != null)
        {
            _playerInventory.RemoveItem(storeData.ItemData);
        }
    }

    #endregion LoadSave
}
