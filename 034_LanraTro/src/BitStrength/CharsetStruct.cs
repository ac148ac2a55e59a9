/*
 * Records which character categories have been seen, with one flag per category; a flag starts
 * false and stays true once AddCharsetEnum sets it.
 */
namespace LanraTro.BitStrength
{
	public struct CharsetStruct
	{
		public bool hasNumber;
		public bool hasLowerCaseCharacter;
		public bool hasUpperCaseCharacter;
		public bool hasPunctuation;

		public void AddCharsetEnum(CharsetEnum charsetEnum)
		{
			// Or-ing with the old value keeps each flag set, so None changes nothing and repeats
			// add nothing.
			hasNumber = (charsetEnum == CharsetEnum.IsNumber) || hasNumber;
			hasLowerCaseCharacter = (charsetEnum == CharsetEnum.IsLowerCaseCharacter) || hasLowerCaseCharacter;
			hasUpperCaseCharacter = (charsetEnum == CharsetEnum.IsUpperCaseCharacter) || hasUpperCaseCharacter;
			hasPunctuation = (charsetEnum == CharsetEnum.IsPunctuation) || hasPunctuation;
		}
	}
}
