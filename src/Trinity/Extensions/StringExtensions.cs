/*
 * Turns a dotted version into one digit string. Every group after the first is zero-padded to
 * requiredPlaceholderDigits, and all-zero groups are appended up to requiredDigitGroups.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Trinity.Extensions
{
	public static class StringExtensions
	{
		public static string ToNumericVersionString (this string str, int requiredPlaceholderDigits, int requiredDigitGroups)
		{
			StringBuilder builder = new StringBuilder (requiredPlaceholderDigits * requiredDigitGroups);
			List<string> splitStrings = new List<string> (str.Split ('.'));
			builder.Append (splitStrings [0]);

			for (int i = 1; i < splitStrings.Count; i++) {
				int origStrLength = splitStrings [i].Length;

				for (int j = origStrLength; j < requiredPlaceholderDigits; j++) {
					builder.Append ('0');
				}

				builder.Append (splitStrings [i]);
			}

			// With 2 digits and 4 groups, "1.2.3" gives "1" + "02" + "03" + "00" = "1020300"; the
			// first group is never padded, and longer groups are kept whole.
			for (int i = splitStrings.Count; i < requiredDigitGroups; i++) {
				for (int j = 0; j < requiredPlaceholderDigits;  j++) {
					builder.Append ('0');
				}
			}

			return builder.ToString ();
		}
	}
}
