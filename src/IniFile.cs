using System;


namespace IniIO
{
	/// <summary>
	/// diese Klasse stellt ein, vielleicht brauchbares, Interface zum auslesen und verändern von INI-Dateien dar
	/// </summary>
	public class IniFile
	{
		private byte[] FullIniFile = null;
		/// <summary>
		/// Der zu verwendende Zeichensatz
		/// </summary>
		private byte charset = 0;

		/// <summary>
		/// Registriert einmalig die Codepages (1252, 1251, 932, ...), die GetString zum Umwandeln braucht;
		/// unter .NET (nicht .NET Framework) gibt es sie erst danach
		/// </summary>
		static IniFile()
		{
			System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);
		}

		/// <summary>
		/// IniFile-Klasse ohne Pfadangaben erstellen - Pfad muss später mittels SetComplettIniFilePath gesetzt werden
		/// </summary>
		public IniFile()
		{
			this.FullIniFile = null;
		}

		/// <summary>
		/// IniFile-Klasse erstellen und den vollständigen Pfad (einschließlich Dateiname) angeben.
		/// </summary>
		/// <param name="ComplettIniFilePath">Vollständiger Pfad zur INI-Datei</param>
		public IniFile(string ComplettIniFilePath)
		{
			// The path is stored as a NUL-terminated byte array because every Kernel32 call takes
			// byte[] arguments.
			this.FullIniFile = this.StringToByte(ComplettIniFilePath);
		}

		/// <summary>
		/// Wandelt einen string in ein byte-Array um
		/// </summary>
		/// <param name="source">Zu wandelnder string</param>
		/// <returns>Umgewandeltes byte-Array</returns>
		private byte[] StringToByte(string source)
		{
			// The extra trailing byte stays 0 and terminates the string for the ANSI Win32 calls;
			// each char is truncated to its low byte, so characters above 255 lose their high
			// byte.
			byte[] bytes = new byte[source.Length+1];
			for (int i = 0; i < source.Length; ++i)
			{
				bytes[i] = (byte)source[i];
			}
			return bytes;
		}

		/// <summary>
		/// Wandelt ein byte-Array in einen string um
		/// </summary>
		/// <param name="source">Zu wandelndes byte-Array</param>
		/// <returns>Umgewandelter string</returns>
		private string ByteToString(byte[] source)
		{
			string result = "";
			for (int i = 0; i < source.Length; i++)
			{
				// Each byte becomes a char of the same numeric value, so ANSI bytes 128–255 land
				// in the Latin-1 range rather than their code page meaning.
				result += ((char)source[i]).ToString();
			}
			//problem: array is too long, because it was not filled up with more characters.
			//these characters mustn't be set to some special characters, but to spaces,
			//otherwise they will be skipped by the trim function.
			result = result.Replace("\0", " ");

			// Backslash-escaped backslashes, quotes and "\n" sequences in the stored value are unescaped
			// here in one pass, so reading returns a real backslash, quote or line break.
			result = System.Text.RegularExpressions.Regex.Replace(result, "\\\\([\\\\\"n])", m => m.Groups[1].Value == "n" ? "\n" : m.Groups[1].Value);

			//make sure, no whitespaces are left around string:
			//only ASCII ones, as the chars are still bytes and 0x85 or 0xA0 may belong to a character of the code page
			return result.Trim(' ', '\t', '\n', '\v', '\f', '\r');
		}

		/// <summary>
		/// Vollständigen Pfad zur INI-Datei festlegen
		/// </summary>
		/// <param name="ComplettIniFilePath">Vollständige Pfadangabe</param>
		/// <returns>0</returns>
		public int SetComplettIniFilePath(string ComplettIniFilePath)
		{
			FullIniFile = StringToByte(ComplettIniFilePath);
			return 0;
		}

		/// <summary>
		/// Zu benutzenden Zeichensatz setzen
		/// </summary>
		/// <param name="charset_val"></param>
		public void SetCharSet(byte charset_val)
		{
			charset = charset_val;
		}

		/// <summary>
		/// Diese Methode gibt die Codepage zurück
		/// </summary>
		/// <param name="charset_val">
		/// Der Zeichensatz, zu welchem die Codepage bestimmt werden soll
		/// </param>
		/// <returns>Codepage</returns>
		/// <remarks>
		/// doc:	Die Idee hinter dieser Methode ist, dass die Chars der von
		///			der INI-Datei geladenen Zeichenketten auf die richtigen
		///			Codepages geprüft werden sollen, denn .NET versucht die
		///			Chars anhand der aktuellen Systemcodepage wiederzugeben.
		///			Dies kann dazu führen dass ein 'ä' (Charcode 225)
		///			auf einem deutschen Windows als ß und auf einem System
		///			von anderer Landessprache als völlig falsches Zeichen wiedergeben wird.
		///			Daher werden hier unterschiedliche Codepages für die einzelnen ZeichenSätze
		///			definiert und danach zwangsläufig auf die richtige Codepage konvertiert.
		///			das funktioniert mit einem Apsostroph aber noch nicht.
		/// </remarks>
		public int GetCodePage(byte charset_val)
		{
			//hier werden die char-Sätze überprüft und die richtige Codepage zurückgegeben
			int res=1252;
			// Maps a Windows font charset byte to its ANSI code page; unlisted values fall back to
			// 1252. For example 204 gives 1251 and 128 gives 932.
			switch (charset_val)
			{
				case 255: res=1252; break;
				case 0: res = 1252; break;
				case 204: res = 1251; break;
				case 238: res = 1250; break;
				case 129: res = 949; break;
				case 128: res = 932; break;
				case 136: res = 950; break;
				case 134: res = 936; break;
				case 2: res = 1252; break;
				case 1: res = 1252; break;
				case 161: res = 1253; break;
				case 162: res = 1254; break;
				case 177: res = 1255; break;
				case 178: res = 1256; break;
				case 186: res = 1257; break;
				default: res=1252;break;
			}
			return res;
		}


		/// <summary>
		/// Holt einen Wert (string) aus der INI-Datei
		/// </summary>
		/// <param name="AppName">
		/// Die 'Section' (Abschnitt) in der die KeyValue definiert ist
		/// </param>
		/// <param name="KeyName">Name der zu suchenden OValue</param>
		/// <returns>Wert</returns>
		public string GetString(string AppName, string KeyName)
		{
			// A value is cut to fit 260 bytes including its terminator; longer values come back
			// truncated.
			byte[] ByteArray = new byte[260];
			int Rc = Kernel32.GetPrivateProfileString(
				this.StringToByte(AppName),
				this.StringToByte(KeyName),
				null,
				ByteArray,
				ByteArray.Length,
				this.FullIniFile);
            // Rc is the number of bytes copied; 0 means the key is missing or empty, and both give
            // null because the default is null.
            if (Rc > 0)
			{
			    string result = ByteToString(ByteArray);
				
				//convert the string from windows ANSI to the system's default charset
                string converted = System.Text.Encoding.GetEncoding(
					this.GetCodePage(this.charset)).GetString(System.Text.Encoding.Latin1.GetBytes(result));
				// Removes any NUL characters left in the decoded value.
				converted=converted.Replace("\0","");
                return converted;
			}
			else return null;
		}

		/// <summary>
		/// Holt einen Wert in Form eines byte-Arrays aus der INI-Datei
		/// </summary>
		/// <param name="AppName">
		/// Die 'Section' (Abschnitt) in der der Wert definiert ist
		/// </param>
		/// <param name="KeyName">Name des zu suchenden Wertes</param>
		/// <returns>byte-Array mit dem gesuchten Wert</returns>
		public byte[] GetStringAsByteArray(string AppName, string KeyName)
		{
			byte[] ByteArray = new byte[260];
			int Rc = Kernel32.GetPrivateProfileString(
				this.StringToByte(AppName),
				this.StringToByte(KeyName),
				null,
				ByteArray,
				ByteArray.Length,
				this.FullIniFile);
			// The raw buffer is returned whole, 260 bytes with NUL padding after the value, not
			// trimmed to Rc.
			if (Rc > 0) return ByteArray;
			else return null;
		}

		/// <summary>
		/// Holt einen Wert (int) aus der INI-Datei
		/// </summary>
		/// <param name="AppName">
		/// Die 'Section' (Abschnitt) in der der Wert definiert ist
		/// </param>
		/// <param name="KeyName">Name des zu suchenden Wertes</param>
		/// <returns>Wert</returns>
		public int GetInt(string AppName, string KeyName)
		{
			// A missing key or a value that is not a number yields the default 0, so 0 cannot be
			// told apart from absence.
			return Kernel32.GetPrivateProfileIntA(
				this.StringToByte(AppName),
				this.StringToByte(KeyName),
				0,
				this.FullIniFile);
		}

		/// <summary>
		/// Liefert die Namen der Sections (Abschnitte) der INI-Datei
		/// </summary>
		/// <returns>String-Array mit den Namen der Sections</returns>
		public string[] GetSectionNames()
		{
			// Section names arrive NUL-separated in a 2048-byte buffer; longer lists are
			// truncated.
			byte[] ByteArray = new byte[2048];
			int Rc = Kernel32.GetPrivateProfileSectionNames(
				ByteArray,
				ByteArray.Length,
				this.FullIniFile);
			if(Rc>0)
			{
				// The names are NUL-separated; each byte becomes a char of the same value, as in ByteToString.
				//die einzelnen sectionnames zu einem Stringarray umwandeln
				return System.Text.Encoding.Latin1.GetString(ByteArray, 0, Rc).TrimEnd('\0').Split('\0');
			}
			else return null;
		}

		/// <summary>
		/// Setzt einen Wert (string) in die INI-Datei
		/// </summary>
		/// <param name="AppName">
		/// Die 'Section' (Abschnitt) in der der Wert definiert ist
		/// </param>
		/// <param name="KeyName">Name des zu setzenden Wertes</param>
		/// <param name="Value">Der zu setzende Wert</param>
		/// <returns>einen bool-Wert(result) welcher angibt ob der Wert gesetzt werden konnte</returns>
		public bool SetString(string AppName, string KeyName, string Value)
		{
			return Kernel32.WritePrivateProfileStringA(
				this.StringToByte(AppName),
				this.StringToByte(KeyName),
				// Encoded with the charset's code page and escaped, as GetString unescapes and decodes it.
				this.StringToByte(System.Text.Encoding.Latin1.GetString(System.Text.Encoding.GetEncoding(
					this.GetCodePage(this.charset)).GetBytes(Value)).Replace("\\", "\\\\").Replace("\n", "\\n")),
				this.FullIniFile);
		}

		/// <summary>
		/// Setzt einen Wert (int) in die INI-Datei
		/// </summary>
		/// <param name="AppName">
		/// Die 'Section' (Abschnitt) in der der Wert definiert ist
		/// </param>
		/// <param name="KeyName">Name des zu setzenden Wertes</param>
		/// <param name="Value">Der zu setzende Wert</param>
		/// <returns>einen bool-Wert(result) welcher angibt ob der Wert gesetzt werden konnte</returns>
		public bool SetInt(string AppName, string KeyName, int Value)
		{
			return Kernel32.WritePrivateProfileStringA(
				this.StringToByte(AppName),
				this.StringToByte(KeyName),
				this.StringToByte(string.Format("{0}",Value)),
				this.FullIniFile);
		}
	}
}
