namespace Sims4.GameData.Enums
{
	/// <summary>
	/// Body slot code of a CAS part.
	/// </summary>
	public enum BodyType
	{
	}
}
