namespace Sims4.Common.Enums
{
    using System;

    /// <summary>
    /// 16-bit pack identifier as stored in catalog and CAS part resources. The member names are
    /// the pack codes (ToString gives "EP01" and so on), so every member has its own value. Ids
    /// that are not listed here format as digits. The game's own ids are read from its pack
    /// tuning at run time and handed to Pack.Update.
    /// </summary>
    public enum GamePackID : Int16
    {
        NOTDEFINED = -1,
        Base = 0,
        FP01,

        EP01,
        EP02,
        EP03,
        EP04,
        EP05,
        EP06,
        EP07,
        EP08,
        EP09,
        EP10,
        EP11,
        EP12,

        GP01,
        GP02,
        GP03,
        GP04,
        GP05,
        GP06,
        GP12,

        SP01,
        SP02,
        SP03,
        SP04,
        SP05,
        SP06,
        SP07,
        SP08,
        SP09,
        SP10,
        SP11,
        SP12,
        SP13,
        SP14
    }
}
