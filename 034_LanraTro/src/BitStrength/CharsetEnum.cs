/*
 * Lists the character categories a character can be classed into, with None as zero.
 */
namespace LanraTro.BitStrength
{
	public enum CharsetEnum
	{
		None = 0,
		IsNumber = 1,
		IsLowerCaseCharacter = 2,
		IsUpperCaseCharacter = 3,
		IsPunctuation = 4,
	}
}
