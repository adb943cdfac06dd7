/// <summary>
/// Names each kind of resource as a constant numbered from zero in declaration order, so inserting
/// or reordering members shifts the values of later ones.
/// </summary>
public enum ResourceType
{
    /// <summary>
    /// NONE holds zero, the default value of this enum.
    /// </summary>
    NONE,
    REAL,
    COIN,
    DIAMOND,
    FOOD,
    PIRIT,
    LIQUANUM,
    ILMETIN,
    MEDAL,
    SPELL_LIGHT,
    SPELL_HEAL,
    SPELL_RESURRECTION,
    LIFE,
    QUEST_POINT,
    ENERGY_WATER,
    SHARDS_OF_CLOCK,
    SAGE_LEAVES,
    GATHER,
    BRIDGE,
    TRAP,
    CAMP_ATTACK,
    TEST_CONTRACT,
    CONTRACT_WARRIOR,
    CONTRACT_WIZARD,
    CONTRACT_ARCHER,
    CONTRACT_ASSASIN,
    CONTRACT_BOMBARDIER,
    CONTRACT_COMMANDOR,
    CONTRACT_GIPSY,
    CONTRACT_MUSKETEER,
    CONTRACT_NINJAH,
    CONTRACT_SMITH,
    ANY
}
