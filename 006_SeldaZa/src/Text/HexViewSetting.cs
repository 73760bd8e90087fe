/*
 * Holds output settings for a hex view: column alignment, numeric expansion, field length, indent,
 * items per row, a row limit, text wrapping, a binary value maximum and an array-type suffix flag.
 * Every public setter first throws InvalidOperationException if the instance is read-only. Setters
 * for numeric values also reject values below a lower bound with ArgumentOutOfRangeException. Only
 * the cached Default instance is marked read-only, so callers who need different values must
 * construct their own instance. The constructors check the same bounds as the setters and then
 * assign the fields directly.
 */
using System;
namespace SeldaZa.Text
{
    /// <summary>
    /// 出力設定を格納するクラスです。
    /// </summary>
    public class HexViewSetting
    {
        /// <summary>
        /// The fields are internal, so code in the same assembly can change them directly and skip
        /// the read-only check that the properties enforce.
        /// </summary>
        internal bool alignColumn;

        /// <summary>
        /// 出力する数値を展開して表示するかどうかを取得、または、設定します。
        /// </summary>
        internal bool expandNumericValue;

        /// <summary>
        /// 各フィールドの長さを取得、または、設定します。
        /// <seealso cref="HexViewSetting.ItemsPerRow"/>を256にすれば、非常に見やすい結果を得られます。
        /// </summary>
        internal int fieldLength;

        /// <summary>
        /// 左端から見て何文字分インデントをつけるかを取得、または、設定します。
        /// </summary>
        internal int indent;

        /// <summary>
        /// No constructor assigns this field, so it starts as false unless AppendArrayType is set.
        /// </summary>
        internal bool appendArrayType;

        /// <summary>
        /// 出力する1行辺りのバイト数を取得、または、設定します。
        /// </summary>
        internal int itemsPerRow;

        /// <summary>
        ///	アウトプットを行う最大行を取得、または、設定します。
        /// </summary>
        internal int maxRow;

        /// <summary>
        /// Every constructor sets this to true by default.
        /// </summary>
        internal bool wrapText;

        /// <summary>
        /// Every constructor sets this to 256000. The setter accepts -1 as its lowest value.
        /// </summary>
        internal int binaryMax;

        /// <summary>
        /// Set only on the shared Default instance; every setter checks it and throws once it is
        /// true.
        /// </summary>
        private bool _readOnly;

        /// <summary>
        /// Cached by the Default getter: the first access creates the instance and later accesses
        /// return that same object.
        /// </summary>
        private static HexViewSetting sDefault;

        /// <summary>
        /// 初期設定のインスタンスを取得します。
        /// </summary>
        public static HexViewSetting Default
        {
            get
            {
                // The object initializer sets _readOnly only after the parameterless constructor
                // has assigned the fields, so those assignments succeed, while any later call to a
                // setter on Default throws.
                if( sDefault == null ) { sDefault = new HexViewSetting() { _readOnly = true }; }
                return sDefault;
            }
        }

        public bool AlignColumn { get { return alignColumn; } set { if( _readOnly ) { throw new InvalidOperationException( "This object is marked as read only !" ); } alignColumn = value; } }

        /// <summary>
        /// Like the other setters, this one throws InvalidOperationException on the shared Default
        /// instance.
        /// </summary>
        public int BinaryValueMaximum
        {
            get { return binaryMax; }
            // The read-only check comes before the range check, so on Default even a valid value
            // throws InvalidOperationException.
            set { if( _readOnly ) { throw new InvalidOperationException( "This object is marked as read only !" ); } if( value < -1 ) { throw new ArgumentOutOfRangeException( "value" ); } binaryMax = value; }
        }

        /// <summary>
        /// 出力する数値を展開して表示するかどうかを取得、または、設定します。
        /// </summary>
        public bool ExpandNumericValue { get { return expandNumericValue; } set { if( _readOnly ) { throw new InvalidOperationException( "This object is marked as read only !" ); } expandNumericValue = value; } }
        /// <summary>
        /// 各フィールドの長さを取得、または、設定します。
        /// <seealso cref="HexViewSetting.ItemsPerRow"/>を256にすれば、非常に見やすい結果を得られます。
        /// </summary>
        public int FieldLength { get { return fieldLength; } set { if( _readOnly ) { throw new InvalidOperationException( "This object is marked as read only !" ); } if( value < -1 ) { throw new ArgumentOutOfRangeException( "ItemsPerRow" ); } fieldLength = value; } }
        /// <summary>
        /// 左端から見て何文字分インデントをつけるかを取得、または、設定します。
        /// </summary>
        public int Indent { get { return indent; } set { if( _readOnly ) { throw new InvalidOperationException( "This object is marked as read only !" ); } if( value < 0 ) { throw new ArgumentOutOfRangeException( "ItemsPerRow" ); } indent = value; } }
        /// <summary>
        /// ビット配列型、整数型、文字列型の接尾辞を付加するかどうか。
        /// </summary>
        public bool AppendArrayType { get { return appendArrayType; } set { if( _readOnly ) { throw new InvalidOperationException( "This object is marked as read only !" ); } appendArrayType = value; } }
        /// <summary>
        /// 出力する1行辺りのバイト数を取得、または、設定します。
        /// </summary>
        public int ItemsPerRow { get { return itemsPerRow; } set { if( _readOnly ) { throw new InvalidOperationException( "This object is marked as read only !" ); } if( value < 0 ) { throw new ArgumentOutOfRangeException( "ItemsPerRow" ); } itemsPerRow = value; } }
        /// <summary>
        ///	アウトプットを行う最大行を取得、または、設定します。
        /// </summary>
        public int MaximumRow { get { return maxRow; } set { if( _readOnly ) { throw new InvalidOperationException( "This object is marked as read only !" ); } if( value < 0 ) { throw new ArgumentOutOfRangeException( "MaximumRow" ); } maxRow = value; } }

        public bool WrapText { get { return wrapText; } set { if( _readOnly ) { throw new InvalidOperationException( "This object is marked as read only !" ); } wrapText = value; } }


        /// <summary>
        /// <see cref="T:SeldaZa.Text.HexViewSetting"/> クラスの新しいインスタンスを初期化します。
        /// </summary>
        public HexViewSetting()
        {
            // maxRow and appendArrayType are not assigned here and keep 0 and false. fieldLength
            // starts at -1, the lowest value FieldLength accepts.
            alignColumn = true;
            binaryMax = 256000;
            expandNumericValue = true;
            fieldLength = -1;
            indent = 0;
            itemsPerRow = 8;
            wrapText = true;
        }

        /// <summary>
        /// <see cref="T:SeldaZa.Text.HexViewSetting"/> クラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="fieldLength">各フィールドの長さ。</param>
        /// <param name="indent">行頭からのインデント。</param>
        public HexViewSetting( int fieldLength, int indent )
        {
            // These are the same bounds as the FieldLength and Indent setters: fieldLength must be
            // at least -1 and indent must be at least 0.
            if( fieldLength < -1 ) { throw new ArgumentOutOfRangeException( "fieldLength" ); }
            if( indent < 0 ) { throw new ArgumentOutOfRangeException( "indent" ); }

            alignColumn = true;
            binaryMax = 256000;
            expandNumericValue = true;
            this.fieldLength = fieldLength;
            this.indent = indent;
            itemsPerRow = 8;
            wrapText = true;
        }

        /// <summary>
        /// <see cref="T:SeldaZa.Text.HexViewSetting"/> クラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="fieldLength">各フィールドの長さ。</param>
        /// <param name="indent">行頭からのインデント。</param>
        /// <param name="alignColumn">列の幅を揃えるかどうか。</param>
        /// <param name="expandNumValue">INumeric 数値型を展開するかどうか。</param>
        /// <param name="itemsPerRow">各行に表示する項目の数。</param>
        /// <param name="maxRow">最大行数(0 = 無制限)</param>
        /// <param name="wrapText">長いテキストを折り返すかどうか。</param>
        public HexViewSetting( int fieldLength, int indent, bool alignColumn, bool expandNumValue = true, int itemsPerRow = 8, int maxRow = 0, bool wrapText = true )
        {
            // Zero passes for itemsPerRow and maxRow, matching the ItemsPerRow and MaximumRow
            // setters; only negative values throw.
            if( fieldLength < -1 ) { throw new ArgumentOutOfRangeException( "fieldLength" ); }
            if( indent < 0 ) { throw new ArgumentOutOfRangeException( "indent" ); }
            if( itemsPerRow < 0 ) { throw new ArgumentOutOfRangeException( "itemsPerRow" ); }
            if( maxRow < 0 ) { throw new ArgumentOutOfRangeException( "maxRow" ); }

            this.alignColumn = alignColumn;
            // binaryMax is fixed at 256000 whatever arguments are passed, and appendArrayType
            // stays false, so both can only be changed afterwards through their properties.
            binaryMax = 256000;
            expandNumericValue = expandNumValue;
            this.fieldLength = fieldLength;
            this.indent = indent;
            this.itemsPerRow = itemsPerRow;
            this.maxRow = maxRow;
            this.wrapText = wrapText;
        }

    }
}
