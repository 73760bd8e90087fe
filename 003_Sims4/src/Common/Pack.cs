/*
 * Keeps a static registry of pack release orders and of the mapping between pack names and
 * GamePackIDs. Other code uses it to resolve names, display packs and sort them by release. The
 * static constructor seeds the name maps from the GamePackID members. Update later adds any
 * entries still missing from parsed GamePackIDEx values, so lookups reflect everything merged so
 * far. PackComparer and PackComparerEx sort by release order and place packs with no order (-1)
 * after ordered ones.
 */
namespace Sims4.Common
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Sims4.Common.Enums;

    public static class Pack
    {
        #region Fields

        /// <summary>
        /// The number is a release position, not the enum value. For example, EP02 and EP03 come
        /// before EP01. Update may add entries, but it never changes existing ones.
        /// </summary>
        private static readonly Dictionary<GamePackID, int> _releaseOrders = new Dictionary<GamePackID, int>()
        {
            { GamePackID.Base, 0 },
            { GamePackID.FP01, 1 },

            { GamePackID.EP02, 2 },
            { GamePackID.EP03, 3 },
            { GamePackID.EP01, 4 },
            { GamePackID.EP04, 5 },
            { GamePackID.EP06, 6 },
            { GamePackID.EP07, 7 },
            { GamePackID.EP08, 8 },
            { GamePackID.EP09, 9 },
            { GamePackID.EP11, 10 },
            { GamePackID.EP12, 11 },
            { GamePackID.EP10, 12 },

            { GamePackID.GP01, 13 },
            { GamePackID.GP02, 14 },
            { GamePackID.GP12, 15 },
            { GamePackID.GP03, 16 },
            { GamePackID.GP05, 17 },
            { GamePackID.GP04, 18 },
            { GamePackID.GP06, 19 },

            { GamePackID.SP01, 20 },
            { GamePackID.SP02, 21 },
            { GamePackID.SP06, 22 },
            { GamePackID.SP03, 23 },
            { GamePackID.SP04, 24 },
            { GamePackID.SP05, 25 },
            { GamePackID.SP07, 26 },
            { GamePackID.SP08, 27 },
        };

        /// <summary>
        /// Name-to-ID lookup with default, case-sensitive string keys.
        /// </summary>
        private static readonly Dictionary<string, GamePackID> _packIds;

        /// <summary>
        /// ID-to-name lookup. Update leaves an existing name for an ID in place.
        /// </summary>
        private static readonly Dictionary<GamePackID, string> _packNames;

        #endregion Fields

        #region Constructors

        static Pack()
        {
            var allIds = Enum.GetValues(typeof(GamePackID));
            _packIds = new Dictionary<string, GamePackID>(allIds.Length + 10);
            _packNames = new Dictionary<GamePackID, string>(allIds.Length + 10);

            // Each member seeds both maps with its enum name.
            foreach (var id in allIds)
            {
                _packIds[id.ToString()] = (GamePackID)id;
                _packNames[(GamePackID)id] = id.ToString();
            }
        }

        #endregion Constructors

        #region Static Methods

        /// <summary>
        /// Listed codes match case-insensitively, so "ep02" gives EP02. Other text goes to GetValue
        /// with its original casing: "EP07" resolves through _packIds, but "ep07" falls to the
        /// digit check and returns NOTDEFINED. Null and whitespace-only input both return
        /// NOTDEFINED.
        /// </summary>
        public static GamePackID GetPackID(string packId)
        {
            switch ((packId ?? String.Empty).ToUpperInvariant())
            {
                case "BASE":
                    return GamePackID.Base;
                case "FP01":
                    return GamePackID.FP01;
                case "EP01":
                    return GamePackID.EP01;
                case "EP02":
                    return GamePackID.EP02;
                case "EP03":
                    return GamePackID.EP03;
                case "EP04":
                    return GamePackID.EP04;
                case "EP05":
                    return GamePackID.EP05;
                case "EP06":
                    return GamePackID.EP06;
                case "GP01":
                    return GamePackID.GP01;
                case "GP02":
                    return GamePackID.GP02;
                case "GP03":
                    return GamePackID.GP03;
                case "GP04":
                    return GamePackID.GP04;
                case "GP05":
                    return GamePackID.GP05;
                case "GP06":
                    return GamePackID.GP06;
                case "SP01":
                    return GamePackID.SP01;
                case "SP02":
                    return GamePackID.SP02;
                case "SP03":
                    return GamePackID.SP03;
                case "SP04":
                    return GamePackID.SP04;
                case "SP05":
                    return GamePackID.SP05;
                case "SP06":
                    return GamePackID.SP06;
                case "SP07":
                    return GamePackID.SP07;
                case "SP08":
                    return GamePackID.SP08;
                case "SP09":
                    return GamePackID.SP09;
                case "SP10":
                    return GamePackID.SP10;
                case "SP11":
                    return GamePackID.SP11;
                case "SP12":
                    return GamePackID.SP12;
                case "SP13":
                    return GamePackID.SP13;
                case "SP14":
                    return GamePackID.SP14;
                default:
                    if (String.IsNullOrWhiteSpace(packId))
                        return GamePackID.NOTDEFINED;
                    else
                        return GetValue(packId);
            }
        }

        /// <summary>
        /// IDs missing from the map fall back to the enum's ToString, which gives digits for
        /// undefined values.
        /// </summary>
        public static string GetPackName(GamePackID packId)
        {
            string name;
            if (_packNames.TryGetValue(packId, out name))
                return name;
            return packId.ToString();
        }

        public static string GetPackName(int packId)
        {
            // The cast does no range check, so any int is accepted.
            return GetPackName((GamePackID)packId);
        }

        /// <summary>
        /// Tries an exact name match first and then a string made only of digits. "12" gives
        /// (GamePackID)12. "12a", "-3" and digit strings too large for Int32 all return NOTDEFINED.
        /// </summary>
        private static GamePackID GetValue(string name)
        {
            GamePackID value;
            if (_packIds.TryGetValue(name, out value))
                return value;
            var numLen = 0;
            for (var i = 0; i < name.Length; ++i)
            {
                if (!Char.IsDigit(name[i]))
                    break;
                ++numLen;
            }
            if (numLen > 0 && numLen == name.Length)
            {
                Int32 num;
                if (Int32.TryParse(name, out num))
                    return (GamePackID)num;
            }
            return GamePackID.NOTDEFINED;
        }

        #endregion Static Methods

        /// <summary>
        /// Returns -1 when the table has no entry. The comparers depend on that marker.
        /// </summary>
        public static int GetReleaseOrder(GamePackID packId)
        {
            int order;
            if (_releaseOrders.TryGetValue(packId, out order))
                return order;
            return -1;
        }

        public static int GetReleaseOrder(GamePackIDEx packId)
        {
            // Only a positive Order overrides the table. An Order of 0 or -1 falls through, so an
            // Order of 0 on a pack missing from the table gives -1.
            if (packId.Order > 0)
                return packId.Order;

            int order;
            if (_releaseOrders.TryGetValue(packId.Value, out order))
                return order;
            return -1;
        }

        public static Dictionary<GamePackID, int> GetReleaseOrders()
        {
            // Returns a copy built in ascending order, so callers cannot change the shared table
            // through it.
            var dict = new Dictionary<GamePackID, int>(_releaseOrders.Count);
            foreach (var kvp in _releaseOrders.OrderBy(k => k.Value))
            {
                dict[kvp.Key] = kvp.Value;
            }

            return dict;
        }

        public static GamePackID[] Sort(params GamePackID[] packIds)
        {
            // Copies the input, so the caller's array is not reordered. List.Sort is not stable,
            // so packs that compare equal, such as two unknown ones, may swap.
            var list = new List<GamePackID>(packIds);

            list.Sort(new PackComparer());

            return list.ToArray();
        }

        /// <summary>
        /// Adds entries only where a key is missing and never overwrites. Returns true if either
        /// table gained an entry.
        /// </summary>
        public static Boolean Update(IEnumerable<GamePackIDEx> packIds)
        {
            var changed = false;

            if (packIds.Any())
            {
                foreach (var packId in packIds)
                {
                    int order;
                    if (!_releaseOrders.TryGetValue(packId.Value, out order))
                    {
                        // The incoming Order is stored as given, including -1.
                        _releaseOrders[packId.Value] = packId.Order;
                        changed = true;
                    }

                    GamePackID id;
                    if (!_packIds.TryGetValue(packId.Name, out id))
                    {
                        _packIds[packId.Name] = packId.Value;
                        // When the ID already has a name, only the new name-to-ID mapping is
                        // added.
                        if (!_packNames.ContainsKey(packId.Value))
                            _packNames[packId.Value] = packId.Name;
                        changed = true;
                    }
                }
            }

            return changed;
        }
    }

    /// <summary>
    /// Orders packs by release position. For example, EP02 (2) sorts before EP01 (4). Any known
    /// pack sorts before an unknown one, and two unknown packs compare equal.
    /// </summary>
    public class PackComparer : Comparer<GamePackID>
    {
        public override int Compare(GamePackID x, GamePackID y)
        {
            if (x == y) return 0;

            var xO = Pack.GetReleaseOrder(x);
            var yO = Pack.GetReleaseOrder(y);

            if (xO == -1)
            {
                if (yO == -1) return 0;
                else return 1;
            }

            if (yO == -1) 
                return -1;
            else 
                return xO.CompareTo(yO);
        }
    }

    public class PackComparerEx : Comparer<GamePackIDEx>
    {
        public override int Compare(GamePackIDEx x, GamePackIDEx y)
        {
            // GamePackIDEx equality ignores Order for defined packs, so two values with the same
            // Value compare equal even when their Orders differ.
            if (x == y) return 0;

            // This overload lets a positive Order on the value override the table.
            var xO = Pack.GetReleaseOrder(x);
            var yO = Pack.GetReleaseOrder(y);

            if (xO == -1)
            {
                if (yO == -1) return 0;
                else return 1;
            }

            if (yO == -1)
                return -1;
            else
                return xO.CompareTo(yO);
        }
    }
}
