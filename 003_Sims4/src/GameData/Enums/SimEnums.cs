namespace Sims4.GameData.Enums
{
	/// <summary>
	/// Age of a sim, with the flag values of the game's age masks.
	/// </summary>
	public enum SimAge
	{
		YoungAdult = 0x10
	}

	/// <summary>
	/// Gender of a sim, with the flag values of the game's gender masks.
	/// </summary>
	public enum SimGender
	{
		Male = 0x1000,
		Female = 0x2000
	}

	/// <summary>
	/// Species of a sim.
	/// </summary>
	public enum SpecieType
	{
	}
}
