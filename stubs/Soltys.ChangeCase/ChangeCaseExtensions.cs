// Stand-in for the Soltys.ChangeCase package (only PascalCase and CamelCase, as common.ToPascalCase and
// common.ToCamelCase call them). Hand-written: the text is split into words at characters that are not
// letters or digits, between a lower case and an upper case letter and between a letter and a digit; each
// word is capitalised (camel case: the first word lower case), and a word that starts with a digit is
// joined with "_".
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Soltys.ChangeCase
{
	public static class ChangeCaseExtensions
	{
		public static string PascalCase(string input, string locale = null) => Join(input, locale, true);

		public static string CamelCase(string input, string locale = null) => Join(input, locale, false);

		static string Join(string input, string locale, bool pascal)
		{
			CultureInfo culture = locale == null ? CultureInfo.InvariantCulture : new CultureInfo(locale);
			var result = new StringBuilder();
			foreach (string word in Words(input ?? "")) {
				if (result.Length > 0 && char.IsDigit(word[0]))
					result.Append('_');
				result.Append(pascal || result.Length > 0 ? word.Substring(0, 1).ToUpper(culture) : word.Substring(0, 1).ToLower(culture));
				result.Append(word.Substring(1).ToLower(culture));
			}
			return result.ToString();
		}

		static List<string> Words(string input)
		{
			var words = new List<string>();
			var word = new StringBuilder();
			for (int i = 0; i < input.Length; i++) {
				char c = input[i];
				bool boundary = i > 0 && (char.IsLower(input[i - 1]) && char.IsUpper(c) || char.IsLetter(input[i - 1]) && char.IsDigit(c));
				if (!char.IsLetterOrDigit(c) || boundary) {
					if (word.Length > 0)
						words.Add(word.ToString());
					word.Clear();
				}
				if (char.IsLetterOrDigit(c))
					word.Append(c);
			}
			if (word.Length > 0)
				words.Add(word.ToString());
			return words;
		}
	}
}
