/*
 * Enumerations that give fixed integer values to the game's tag categories, product and platform
 * kinds, user folder names and locales, plus an interface for finding the documents folder. Every
 * language in LocaleName has its LocaleCode value plus one, so LocaleName keeps 0 for Auto and
 * Default, and Unknown is -1 in both.
 */
namespace Sims4.GameData.Enums
{
	public enum TagCategory
	{
		INVALID,
		/// <summary>
		/// Members after Mood count up from 64 without their own values, so Color is 65 and
		/// VampireArchetype is 114; inserting a member shifts every later value.
		/// </summary>
		Mood = 64, // 0x00000040
		Color,
		Style,
		Theme,
		AgeAppropriate,
		Archetype,
		OutfitCategory,
		Skill,
		EyeColor,
		Persona,
		Special,
		HairColor,
		ColorPalette,
		Hair,
		FacialHair,
		Hat,
		FaceMakeup,
		Top,
		Bottom,
		FullBody,
		Shoes,
		BottomAccessory,
		BuyCatEE,
		BuyCatPA,
		BuyCatLD,
		BuyCatSS,
		BuyCatVO,
		Uniform,
		Accessories,
		BuyCatMAG,
		FloorPattern,
		WallPattern,
		Fabric,
		Build,
		Pattern,
		HairLength,
		HairTexture,
		TraitGroup,
		SkinHue,
		Reward,
		TerrainPaint,
		EyebrowThickness,
		EyebrowShape,
		Ensemble,
		SkintoneType,
		Occult,
		SkintoneBlend,
		GenderAppropriate,
		NudePart,
		FaceDetail,
		VampireArchetype
	}
}

namespace Sims4.GameSetup
{
	/// <summary>
	/// Unknown is 2 here, after Demo, rather than 0 or -1 as in the other enums.
	/// </summary>
	public enum GameInfoProduct
	{
		Base,
		Demo,
		Unknown
	}

	public enum GamePlatformID
	{
		Unknown,
		Windows,
		MacOS,
		Xbox,
		PlayStation,
		Linux
	}

	public enum GameUserFolderName
	{
		None,
		Mods,
		Tray,
		saves,
		/// <summary>
		/// The user folder itself; the same value as None, which GetUserFolder tests by value.
		/// </summary>
		Sims4UserDir = None
	}
}

namespace Sims4.Localization
{
	public enum LocaleCode
	{
		English = 0,
		Chinese = 2,
		Czech = 3,
		Danish = 4,
		Dutch = 5,
		Finnish = 6,
		French = 7,
		German = 8,
		Italian = 11,
		Japanese = 12,
		Korean = 13,
		Norwegian = 14,
		Polish = 15,
		Portuguese = 17,
		Russian = 18,
		Spanish = 19,
		Swedish = 21,
		ChineseSimplified_NotUsed = 1,
		Greek_NotUsed = 9,
		Hugarian_NotUsed = 10,
		Portuguese_Portugal_NotUsed = 16,
		Spanish_Mexico_NotUsed = 20,
		Thai_NotUsed = 22,
		/// <summary>
		/// Other names of Chinese and Portuguese. Enum.GetValues lists these values twice.
		/// </summary>
		Chinese_Traditional = Chinese,
		Portuguese_Brazil = Portuguese,
		Unknown = -1
	}

	public enum LocaleName
	{
		/// <summary>
		/// Auto and Default share 0, so converting 0 to text may give either name.
		/// </summary>
		Auto = 0,
		Default = 0,
		English = 1,
		Chinese = 3,
		Czech = 4,
		Danish = 5,
		Dutch = 6,
		Finnish = 7,
		French = 8,
		German = 9,
		Italian = 12,
		Japanese = 13,
		Korean = 14,
		Norwegian = 15,
		Polish = 16,
		Portuguese = 18,
		Russian = 19,
		Spanish = 20,
		Swedish = 22,
		ChineseSimplified_NotUsed = 2,
		Greek_NotUsed = 10,
		Hugarian_NotUsed = 11,
		Portuguese_Portugal_NotUsed = 17,
		Spanish_Mexico_NotUsed = 21,
		Thai_NotUsed = 23,
		Unknown = -1
	}

	/// <summary>
	/// Each member is a single bit and members can be combined; for example, Installed | Active is
	/// 24, and no member holds 0x20.
	/// </summary>
	[System.Flags]
	public enum LocaleTypes
	{
		None = 0b00,
		KnownLocale = 0b01,
		Installed = 0b1000,
		Active = 0b10000,
		System = 0b10,
		Neutral = 0b100,
		Custom = 0x40
	}
}

namespace Sims4.Runtime.Handlers
{
	/// <summary>
	/// Contract through which the environment supplies the documents folder path as a string.
	/// </summary>
	public interface IGameEnvironmentHandler
	{
		string GetDocumentsFolder();
	}
}
