// Stand-in for Lean Localization (Lean.Localization): the phrases of one language, read from a
// file of `NAME = Text` lines that the scene loads. A name with no phrase gives the name itself.
using System.Collections.Generic;
using System.IO;

namespace Lean.Localization
{
	public static class LeanLocalization
	{
		static readonly Dictionary<string, string> phrases = new Dictionary<string, string>();

		public static void LoadPhrases(string path)
		{
			foreach (string line in File.ReadAllLines(path))
			{
				string[] pair = line.Split(" = ", 2);
				if (pair.Length == 2)
					phrases[pair[0].Trim()] = pair[1].Trim();
			}
		}

		public static string GetTranslationText(string name)
		{
			return phrases.TryGetValue(name, out string text) ? text : name;
		}
	}
}
