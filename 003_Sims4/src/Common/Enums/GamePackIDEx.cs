/*
 * Pairs a GamePackID with a display name and a release order, and converts between that pair, the
 * bare enum, integers and "Name:Id:Order" text. FromName parses text and falls back to
 * Pack.GetPackID when no numeric id is found. The conversions from GamePackID or Int32 take Name
 * from the enum's ToString and Order from Pack.GetReleaseOrder. Equality looks at Value, and at
 * Name only for NOTDEFINED. The ordering operators compare the numeric Value, not Order.
 */
namespace Sims4.Common.Enums
{
    using System;
    using System.Diagnostics;

    [DebuggerDisplay("{Name}:{Value}")]
    public struct GamePackIDEx
    {
        public GamePackID Value;
        public String Name;
        /// <summary>
        /// Release position. -1 marks it as unknown, as in NOTDEFINED and as Pack.GetReleaseOrder
        /// returns for packs missing from its table.
        /// </summary>
        public Int32 Order;

        #region Presets

        /// <summary>
        /// Each read builds a new value, so FromName can overwrite the fields of its copy without
        /// affecting later reads.
        /// </summary>
        public static GamePackIDEx NOTDEFINED
        {
            get
            {
                return new GamePackIDEx
                {
                    Value = GamePackID.NOTDEFINED,
                    Name = "NOTDEFINED",
                    Order = -1
                };
            }
        }

        #endregion Presets

        #region To

        public override string ToString()
        {
            return this.Name;
        }

        /// <summary>
        /// Gives the same layout that FromName parses. With Name "X", Value 5 and Order 3 the
        /// result is "X:5:3", and FromName("X:5:3") gives back Value 5 and Order 3.
        /// </summary>
        public string ToLongString()
        {
            return this.Name + ":" + (Int32)this.Value + ":" + this.Order;
        }

        #endregion To

        #region From

        /// <summary>
        /// Null input returns NOTDEFINED unchanged. For "GP01" there is no digit part, so the id is
        /// null and Order stays -1. Name becomes "GP01" and Value comes from Pack.GetPackID. For
        /// "5" the id is 5, and Name stays "5" unless 5 is a named enum member.
        /// </summary>
        public static GamePackIDEx FromName(String name)
        {
            var gameId = GamePackIDEx.NOTDEFINED;

            var splitted = name?.Split(':');
            if (splitted != null && splitted.Length > 0)
            {
                var nameOfValue = splitted[0];

                // The id comes from the second part, or from a lone first part that starts with a
                // digit. Otherwise it is null.
                var id = splitted.Length > 1 ? splitted[1] : (splitted.Length == 1 && nameOfValue.Length > 0 && Char.IsDigit(nameOfValue[0]) ? nameOfValue : null);
                Int32 idInt;
                if (!String.IsNullOrWhiteSpace(id) && Int32.TryParse(id, out idInt))
                {
                    var gpId = (GamePackID)idInt;
                    gameId.Value = gpId;

                    // A parsed id that is a named member replaces the given name, so "Foo:5" takes
                    // member 5's own name.
                    if (gpId != GamePackID.NOTDEFINED)
                    {
                        var gpValName = gpId.ToString();
                        if (!Char.IsDigit(gpValName[0]) && nameOfValue != gpValName) nameOfValue = gpValName;
                    }
                }

                Int32 order;
                if (splitted.Length > 2 && Int32.TryParse(splitted[2], out order))
                {
                    gameId.Order = order;
                }
                else if (name == "Base" || name == "BASE")
                {
                    gameId.Order = 0; // this case when TGI table title of DBPF is defined as Game Packs Base
                }

                if (!String.IsNullOrWhiteSpace(nameOfValue))
                {
                    gameId.Name = nameOfValue;
                    // The name is looked up only when no numeric id set Value.
                    if (gameId.Value == GamePackID.NOTDEFINED) gameId.Value = Common.Pack.GetPackID(nameOfValue);
                }
            }

            return gameId;
        }

        #endregion From

        public override bool Equals(object obj)
        {
            return this.Equals((GamePackIDEx)obj);
        }

        /// <summary>
        /// Defined packs compare by Value alone. NOTDEFINED also compares Name. GetHashCode mixes
        /// in Name only for NOTDEFINED, in line with this comparison.
        /// </summary>
        public bool Equals(GamePackIDEx other)
        {
            if (this.Value != GamePackID.NOTDEFINED)
                return this.Value == other.Value;
            else
                return this.Value == other.Value && this.Name == other.Name;
        }

        public override int GetHashCode()
        {
            int hashCode = 483585195;
            hashCode = hashCode * -1521134295 + this.Value.GetHashCode();
            // A null Name hashes as an empty string, so a NOTDEFINED value without a name still
            // hashes.
            if (this.Value == GamePackID.NOTDEFINED) hashCode = hashCode * -1521134295 + (this.Name ?? String.Empty).GetHashCode();
            return hashCode;
        }

        #region Conversion, Operators

        public static implicit operator GamePackIDEx(Int32 s)
        {
            // The value is narrowed to Int16 first, so only the low 16 bits count: 65537 becomes
            // 1.
            return new GamePackIDEx { Value = (GamePackID)(Int16)s, Name = ((GamePackID)(Int16)s).ToString(), Order = Common.Pack.GetReleaseOrder((GamePackID)(Int16)s) };
        }

        public static implicit operator GamePackID(GamePackIDEx s)
        {
            return s.Value;
        }

        public static implicit operator GamePackIDEx (GamePackID s)
        {
            return new GamePackIDEx { Value = s, Name = s.ToString(), Order = Common.Pack.GetReleaseOrder(s) };
        }

        /// <summary>
        /// This goes through Int16, as the conversion from Int32 does, so a round trip keeps the
        /// narrowed value.
        /// </summary>
        public static explicit operator Int32(GamePackIDEx s)
        {
            return (Int16)s.Value;
        }

        public static Boolean operator ==(GamePackIDEx x, GamePackIDEx y)
        {
            return x.Equals(y);
        }

        public static Boolean operator !=(GamePackIDEx x, GamePackIDEx y)
        {
            return !x.Equals(y);
        }

        /// <summary>
        /// These comparisons use the numeric enum value. Sorting by release order needs
        /// PackComparerEx.
        /// </summary>
        public static Boolean operator >=(GamePackIDEx x, GamePackIDEx y)
        {
            return (Int16)x.Value >= (Int16)y.Value;
        }

        public static Boolean operator <=(GamePackIDEx x, GamePackIDEx y)
        {
            return (Int16)x.Value <= (Int16)y.Value;
        }

        public static Boolean operator >(GamePackIDEx x, GamePackIDEx y)
        {
            return (Int16)x.Value > (Int16)y.Value;
        }

        public static Boolean operator <(GamePackIDEx x, GamePackIDEx y)
        {
            return (Int16)x.Value < (Int16)y.Value;
        }

        #endregion Conversion, Operators
    }
}
