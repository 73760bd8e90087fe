namespace Sims4.Common.Enums
{
    /// <summary>
    /// Kind of a pack, as tuned in the pack tuning's <c>pack_type</c> column. The upper-case names
    /// and the short names are two spellings of the same values; the values not in the tuning
    /// (Deluxe, Pseudo, PackTypeNotSet) mark the extra entries of the pack list.
    /// </summary>
    public enum GamePackType
    {
        PackTypeNotSet = -1,
        BASE = 0,
        FREE = 1,
        EXPANSION = 2,
        GAME = 3,
        STUFF = 4,
        Base = BASE,
        FP = FREE,
        EP = EXPANSION,
        GP = GAME,
        SP = STUFF,
        Deluxe = 5,
        Pseudo = 6
    }
}
