using Sims4.GameSetup;
using System;

namespace Sims4.Runtime.Attributes
{
	/// <summary>
	/// Defines the <see cref="PlatformSupportAttribute"/> attribute
	/// </summary>
	[AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
	public class PlatformSupportAttribute : Attribute
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="PlatformSupportAttribute"/> class.
		/// </summary>
		public PlatformSupportAttribute()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PlatformSupportAttribute"/> class.
		/// </summary>
		/// <param name="platform">The supported platform</param>
		public PlatformSupportAttribute(GamePlatformID platform)
		{
			Platform = platform;
		}

		/// <summary>
		/// The supported platform
		/// </summary>
		public GamePlatformID Platform
		{
			get;
			set;
		}
	}
}
