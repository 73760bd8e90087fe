using System;

namespace Sims4.GameData.Resources
{
    /// <summary>
    /// Age and gender bits of a sim, laid out like PartDataResource.AgeGenderFlags: ages in the
    /// low bits, genders from 0x1000.
    /// </summary>
    [Flags]
    public enum SimAgeGender
    {
    }
}
