namespace Sims4.GameData.Enums
{
	/// <summary>
	/// Catalog tag value; it pairs with a TagCategory. Stored as 16 bits in older resource
	/// versions and as 32 bits in newer ones.
	/// </summary>
	public enum Tag : uint
	{
	}
}
