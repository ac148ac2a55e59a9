/*
 * Keeps a list with one category per character and applies each append, insert, removal or clear
 * to it, so only categories are held. GetBitStrength gathers the list into a CharsetStruct and
 * passes it, with the list length, to the inherited calculation.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace LanraTro.BitStrength
{
	public class SecureBitStrengthWatcher : BitStrength
	{
		List<CharsetEnum> charSetList = new List<CharsetEnum>();

		public void AppendChar(char c)
		{
			CharsetEnum charsetEnum = GetCharsetEnumOfChar(c);
			charSetList.Add(charsetEnum);
		}

		public void InsertAt(int index, char c)
		{
			CharsetEnum charsetEnum = GetCharsetEnumOfChar(c);
			charSetList.Insert(index, charsetEnum);
		}

		public void RemoveAt(int index)
		{
			charSetList.RemoveAt(index);
		}

		public void RemoveLast()
		{
			// The check makes removing from an empty list a no-op, whereas RemoveAt throws on an
			// out-of-range index.
			if (charSetList.Count > 0)
			{
				charSetList.RemoveAt(charSetList.Count - 1);
			}
		}

		public void Clear()
		{
			charSetList.Clear();
		}

		public int GetBitStrength()
		{
			return GetBitStrength(GetCharsetPerCharacter(GetCharsetStruct()), charSetList.Count);
		}

		private CharsetStruct GetCharsetStruct()
		{
			CharsetStruct charsetStruct = new CharsetStruct();

			foreach (CharsetEnum charsetEnum in charSetList)
			{
				charsetStruct.AddCharsetEnum(charsetEnum);
			}

			return charsetStruct;
		}
	}
}
