/*
 * Gives an entity its equipment module. The module is built either from the entity's own rules and
 * object components when the entity initializes, or from an object definition passed to
 * InitializeEquipmentModule. Equip and unequip calls go straight to that module, and equipping
 * notifies the entity controller when there is one. The component links itself to its
 * ComponentAccessor on Awake and clears that link on destroy.
 */
using System.Collections.Generic;
using Rules;

/// <summary>
/// Wargear manager.
/// This entity component uses the server instance of wargear in order to correctly create the entity's
/// rules instance of wargear, which gives an entity the ability to use its equipment.
/// </summary>
public class WargearManager : EntityComponent
{
	#region Variables
	public List<WargearInstance> equippedGear;
	public ComponentAccessor accessor;

	private EquipmentModule m_equipment;
	#endregion

	#region Properties
	public EquipmentModule EquipmentModule
	{
		get { return m_equipment; }
	}
	#endregion

	#region Entity functions
	public override void Awake ()
	{
		base.Awake ();
		
		accessor = ComponentAccessor.OnAwake(this);
		accessor.wargearManager = this;
	}
	
	void OnDestroy()
	{
		accessor.wargearManager = null;
		ComponentAccessor.OnDestroy(this);
	}

	protected override void entityEvent_OnInitialize (System.Collections.Hashtable data)
	{
		base.entityEvent_OnInitialize (data);
		RulesMixin rules = GetComponent<RulesHandle>().RulesMixin;
		Rules.Object objectDef = GetComponent<ObjectDescription>().ObjectDefinitionReference;
		m_equipment = new EquipmentModule(gameObject, rules, objectDef);
		// equippedGear is read from each newly built module, so it follows whichever initializer
		// ran last.
		equippedGear = m_equipment.equipmentList;
	}

	public void InitializeEquipmentModule(Rules.Object objectDef)
	{
		RulesMixin rules = RulesSystemCallbacks.Instance.GetRulesMixin(gameObject);
		m_equipment = new EquipmentModule(gameObject, rules, objectDef);
		equippedGear = m_equipment.equipmentList;
	}

	protected override void entityEvent_OnReuse (System.Collections.Hashtable data)
	{
	}
	#endregion

	/// <summary>
	/// This and the equip and unequip methods need one of the two initializers to have run first,
	/// because m_equipment is null until then.
	/// </summary>
	public void ClearEquipment()
	{
		m_equipment.ClearAllSlots();
	}

	public void EquipWargear(string wargear, int level, int maxLevel, AugmentorInstance[] augmentors)
	{
		m_equipment.Equip(wargear, level, maxLevel, augmentors);
		// Equipping one item notifies the controller only when one exists; the list overload below
		// does the same.
		if(m_entityController != null)
		{
			m_entityController.OnEquipmentLoad(null);
		}
	}
    /// <summary>
    /// Holds the arguments of one Equip call so that a list of them can be equipped together.
    /// </summary>
    public class WargearData
    {
        public string id;
        public int level;
		public int maxLevel;
		public AugmentorInstance[] augmentors;
        public WargearData(string i, int l, int mLevel, AugmentorInstance[] incomingAugmentors)
        {
            id = i;
            level = l;
			maxLevel = mLevel;
			augmentors = incomingAugmentors;

        }
    }


    public void EquipWargear(List<WargearData> wargearList)
	{

        for (int i = 0; i < wargearList.Count; i++)
        {
			m_equipment.Equip(wargearList[i].id, wargearList[i].level, wargearList[i].maxLevel, wargearList[i].augmentors);
        }
      
		
        // Notifies the controller once after the whole list rather than once per item.
        if(m_entityController != null)
        {
            m_entityController.OnEquipmentLoad(null);
        }
	}

	public void UnequipWargear(string wargearName)
	{
		m_equipment.UnEquip( wargearName );
	}

	public int GetTopAverageLevel( int num )
	{
		return EquipmentModule.GetTopAverageLevel(num);
	}

	public int GetEquippedWargearCRC()
	{
		string wargearIDString = string.Empty;
		foreach(WargearInstance wargear in equippedGear)
		{
			// Appends wargearType + level for each gear in list order, so the same gear in a
			// different order builds a different string and usually a different hash.
			wargearIDString += wargear.wargearType + wargear.level;
		}
		
		return wargearIDString.GetHashCode();
	}
}
