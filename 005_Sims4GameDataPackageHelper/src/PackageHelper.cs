/*
 * Declares the enumerations the package helper uses: resource types named by their numeric type
 * ID, game folders and search paths as bit flags that can be combined, and the override mode,
 * search priority and source location of a resource.
 */
namespace Sims4.GameData.PackageHelper
{
	/// <summary>
	/// Each value is a resource type ID held as a 32-bit unsigned number, so a type read from a
	/// package can be cast straight to this enum; an ID with no member still casts but matches no
	/// name.
	/// </summary>
	public enum CommonFileTypes : uint
	{
		/// <summary>
		/// Zero, so an unset field of this type reads as NONE.
		/// </summary>
		NONE = 0u,
		/// <summary>
		/// All bits set, the far end of the range from NONE.
		/// </summary>
		INVALID = uint.MaxValue,
		MODEL = 23466547u,
		RIG = 2393838558u,
		FOOTPRINT = 3548561239u,
		SLOT = 3540272417u,
		OBJECTDEFINITION = 3235601127u,
		OBJCATALOG = 832458525u,
		MAGAZINECOLLECTION = 1946487583u,
		GPINI = 2249506521u,
		PNG = 796721156u,
		TGA = 796721158u,
		STATEMACHINE = 47570707u,
		PROPX = 968010314u,
		VP6 = 929579223u,
		BC_CACHE = 479834948u,
		AC_CACHE = 3794048034u,
		XML = 53690476u,
		TRACKMASK = 53633251u,
		CLIP = 1797309683u,
		CLIP_HEADER = 3158986820u,
		OBJDEF = 3625704905u,
		SIMINFO = 39769844u,
		CASPART = 55242443u,
		SKINTONE = 55867754u,
		COMBINED_TUNING = 1659456824u,
		DATA = 1415235194u,
		DDS = 11720834u,
		WALKSTYLE = 666901909u,
		HOUSEHOLD_DESCRIPTION = 1923050575u,
		REGION_DESCRIPTION = 3596464121u,
		WORLD_DESCRIPTION = 2793466443u,
		LOT_DESCRIPTION = 26488364u,
		FRIEZE = 2690089244u,
		BLOCK = 127102176u,
		CEILING_RAILING = 1057772186u,
		FENCE = 68746794u,
		FLOOR_TRIM = 2227319321u,
		FLOOR_PATTERN = 3036111561u,
		POOL_TRIM = 2782919923u,
		ROOF = 2448276798u,
		ROOF_TRIM = 2956008719u,
		ROOF_PATTERN = 4058889606u,
		STAIRS = 2585840924u,
		RAILING = 471658999u,
		STYLE = 2673671952u,
		WALL = 2438063804u,
		WALL_PATTERN = 3589339425u,
		GENERIC_MTX = 2885921078u,
		TRAY_METADATA = 713711138u,
		HALFWALL_TRIM = 2851789917u,
		MTX_BUNDLE = 2377243942u,
		DECOTRIM = 332336850u,
		FENCE_TRIM = 3886917533u,
		COLUMN_PILLAR = 493744591u,
		FENCE_PATTERN = 799971390u,
		TERRAIN_PATTERN = 4283826444u,
		WALL_TRIM = 4264756878u,
		MOOD = 3128647864u,
		BUFF = 1612179606u,
		TRAIT = 3412057543u,
		ASPIRATION = 683034229u,
		ASPIRATION_TRACK = 3223387309u,
		OBJECTIVE = 6899006u,
		MESH = 22681673u,
		MATD = 30467933u,
		CTHB = 1008398834u,
		OTHB = 1009419847u,
		STBL = 570775514u,
		MLOD = 30478132u,
		LITE = 62178845u,
		RMAP = 2887187436u,
		TXTR = 877907861u,
		TXTM = 3129306232u,
		BLUEPRINT_IMAGE = 3543935006u,
		UnidentifiedFileType = 2688883901u,
		SOURCEOBJECT = 20281636u,
		KEYS = 23462796u
	}
	/// <summary>
	/// Values can be joined with bitwise OR and tested by masking or HasFlag.
	/// </summary>
	[System.Flags]
	public enum GameDirectories
	{
		Default = 0,
		Common = 1,
		Deltas = 2,
		GamePacks = 4,
		Purchased = 5,
		UserData = 8,
		UserMods = 0x10,
		/// <summary>
		/// The game's own folders: Common, Deltas and GamePacks.
		/// </summary>
		Main = Common | Deltas | GamePacks,
		/// <summary>
		/// Every folder, the user's saves and mods included.
		/// </summary>
		All = Main | UserData | UserMods
	}
	/// <summary>
	/// None is zero and so the default.
	/// </summary>
	public enum SearchForOverride
	{
		None,
		First,
		MultiInUserDataMods
	}
	/// <summary>
	/// Each member from DataClient to Custom is its own bit, so one value can hold several search
	/// paths; Default, being zero, holds none.
	/// </summary>
	[System.Flags]
	public enum SearchPath
	{
		Default = 0,
		DataClient = 1,
		DataSimulation = 2,
		UserData = 4,
		UserDataMods = 8,
		Delta = 0x10,
		Custom = 0x20
	}
	public enum SearchPriority
	{
		Default,
		UserDataMods
	}
	/// <summary>
	/// Unknown is zero, so a location that was never set reads as Unknown.
	/// </summary>
	public enum SourceLocation
	{
		Unknown,
		DataClient,
		DataSimulation,
		UserData,
		UserDataMods,
		UserDataOthers,
		Custom
	}
}
