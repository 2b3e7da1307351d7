using System.Runtime.InteropServices;

namespace IniIO
{
	/// <summary>
	/// Unveränderte Definition von Funktionen aus der kernel32.dll
	/// </summary>
	public class Kernel32
	{
		/// <summary>
		/// Liefert alle Sectionnames einer INI-Datei
		/// </summary>
		/// <param name="lpSectionNames">lpEntryName;PAS: lpSectionNames</param>
		/// <param name="nSize">Größe der Rückgabe-Variable</param>
		/// <param name="lpFileName">INI-Datei</param>
		/// <returns>Anzahl der eingelesenen Bytes</returns>
		[DllImport("Kernel32.dll",CharSet=CharSet.Ansi)]
		public static extern int GetPrivateProfileSectionNames(
		byte[] lpSectionNames,
		int nSize,
		byte[] lpFileName);

		/// <summary>
		/// Liest den Wert einer Option der INI-Datei aus
		/// </summary>
		/// <param name="lpAppName">Die übergeordnete Gruppe, wie z.B. [ausrichtung]</param>
		/// <param name="lpKeyName">Optionsname, dessen Ausprägung ausgelesen werden soll</param>
		/// <param name="lpDefault">Standard-Ausprägung, falls die angegebene Option nicht existiert</param>
		/// <param name="lpReturnedString">Die Variable, in der die Ausprägung gespeichert werden soll</param>
		/// <param name="nSize">Länge der Ausprägung</param>
		/// <param name="lpFileName">Name und Pfad der auszulesenden INI-Datei</param>
		/// <returns>Anzahl der gelesenen bytes</returns>
		[DllImport("Kernel32.dll",CharSet=CharSet.Ansi)]
		public static extern int GetPrivateProfileString(
		byte[] lpAppName,
		byte[] lpKeyName,
		byte[] lpDefault,
		byte[] lpReturnedString,
		int nSize,
		byte[] lpFileName);


		/// <summary>
		/// Liest eine Ganzzahl vom inhalt einer INI-Datei aus
		/// </summary>
		/// <param name="lpAppName">Die übergeordnete Gruppe, wie z.B. [ausrichtung]</param>
		/// <param name="lpKeyName">Optionsname, dessen Ausprägung ausgelesen werden soll</param>
		/// <param name="lpDefault">Standard-Ausprägung, falls die angegebene Option nicht existiert</param>
		/// <param name="lpFileName">Name und Pfad der auszulesenden INI-Datei</param>
		/// <returns>Wert der Ausprägung</returns>
		[DllImport("Kernel32.dll",CharSet=CharSet.Ansi)]
		public static extern int GetPrivateProfileIntA(
		byte[] lpAppName,
		byte[] lpKeyName,
		int lpDefault,
		byte[] lpFileName);


		/// <summary>
		/// Trägt einen Wert in die INI-Datei ein
		/// </summary>
		/// <param name="lpAppName">Die übergeordnete Gruppe, wie z.B. [ausrichtung]</param>
		/// <param name="lpKeyName">Optionsname, der eingerichtet werden soll</param>
		/// <param name="lpString">Ausprägung, welche die Option haben soll</param>
		/// <param name="lpFileName">Name und Pfad mit Namen der INI-Datei</param>
		/// <returns>einen Wahrheitswert über den Ausgang der Operation</returns>
		[DllImport("Kernel32.dll",CharSet=CharSet.Ansi)]
		public static extern bool WritePrivateProfileStringA(
		byte[] lpAppName,
		byte[] lpKeyName,
		byte[] lpString,
		byte[] lpFileName);
	}

}
