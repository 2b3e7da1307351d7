using System;

namespace IniIO.Example
{
	/// <summary>
	/// Beispiel: schreibt einen Text und eine Zahl in eine INI-Datei und liest sie wieder aus
	/// </summary>
	public class Program
	{
		/// <summary>
		/// Einstieg; das erste Argument ist der Pfad der INI-Datei, sonst example.ini
		/// </summary>
		public static void Main(string[] args)
		{
			IniFile ini = new IniFile(args.Length > 0 ? args[0] : "example.ini");
			ini.SetString("example", "greeting", "Hallo Welt");
			ini.SetInt("example", "answer", 42);

			Console.WriteLine("greeting = {0}", ini.GetString("example", "greeting"));
			Console.WriteLine("answer = {0}", ini.GetInt("example", "answer"));
			Console.WriteLine("sections: {0}", string.Join(", ", ini.GetSectionNames()));
		}
	}
}
