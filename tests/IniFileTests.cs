/*
 * Tests IniFile's public calls, each against a small INI file in its own temporary folder. xUnit
 * builds a new class instance per test, so the constructor creates a fresh folder and Dispose
 * deletes it afterwards. WriteIni writes text as Latin1 bytes, so each \xNN escape becomes exactly
 * one raw byte. This lets the tests check code-page decoding.
 */
using System;
using System.IO;
using System.Text;
using Xunit;

namespace IniIO.Tests
{
	/// <summary>
	/// Tests der öffentlichen Aufrufe von IniFile, je auf einer eigenen kleinen INI-Datei
	/// </summary>
	public class IniFileTests : IDisposable
	{
		/// <summary>
		/// The "N" format gives 32 hex digits without dashes, so folders of parallel test instances
		/// never collide
		/// </summary>
		private readonly string folder = Path.Combine(Path.GetTempPath(), "IniIO.Tests." + Guid.NewGuid().ToString("N"));

		public IniFileTests()
		{
			Directory.CreateDirectory(this.folder);
		}

		public void Dispose()
		{
			// Recursive, because tests leave test.ini or new.ini inside; a non-recursive delete
			// would throw on a non-empty folder
			Directory.Delete(this.folder, true);
		}

		/// <summary>
		/// Schreibt die Bytes als INI-Datei und liefert ihren Pfad
		/// </summary>
		private string WriteIni(byte[] content)
		{
			// Same file name on every call, so a second call in one test overwrites the first file
			string path = Path.Combine(this.folder, "test.ini");
			File.WriteAllBytes(path, content);
			return path;
		}

		private string WriteIni(string content)
		{
			// Latin1 maps each char from U+0000 to U+00FF to one byte of the same value
			return this.WriteIni(Encoding.Latin1.GetBytes(content));
		}

		[Fact]
		public void GetString_DecodesWithTheCharSetsCodePage()
		{
			IniFile ini = new IniFile(this.WriteIni("[s]\nk=\xE4\nj=\x82\xB6\x82\xE1\x82\xA0\n"));

			Assert.Equal("ä", ini.GetString("s", "k"));
			// The same byte 0xE4 now reads as "д", so the current charset decides how later reads
			// decode
			ini.SetCharSet(204);
			Assert.Equal("д", ini.GetString("s", "k"));
			ini.SetCharSet(128);
			Assert.Equal("じゃあ", ini.GetString("s", "j"));
		}

		[Fact]
		public void GetStringAsByteArray_ReturnsTheRawBuffer()
		{
			IniFile ini = new IniFile(this.WriteIni("[s]\nk=ab\xE4\n"));

			byte[] bytes = ini.GetStringAsByteArray("s", "k");

			// The whole fixed 260-byte buffer comes back, not just the three value bytes; the
			// value ends at the first zero byte
			Assert.Equal(260, bytes.Length);
			Assert.Equal(new byte[] { (byte)'a', (byte)'b', 0xE4, 0 }, bytes[..4]);
		}

		[Fact]
		public void GetInt_ReadsANumber_FromAPathSetAfterConstruction()
		{
			IniFile ini = new IniFile();
			// The path may be set after parameterless construction
			ini.SetComplettIniFilePath(this.WriteIni("[s]\nn=-42\n"));

			Assert.Equal(-42, ini.GetInt("s", "n"));
		}

		[Fact]
		public void GetSectionNames_ListsEverySection()
		{
			IniFile ini = new IniFile(this.WriteIni("; comment\n[first]\na=1\n\n[second]\n[third one]\nb=2"));

			Assert.Equal(new[] { "first", "second", "third one" }, ini.GetSectionNames());
		}

		[Fact]
		public void SetString_CreatesTheFileAndSection()
		{
			string path = Path.Combine(this.folder, "new.ini");
			IniFile ini = new IniFile(path);

			Assert.True(ini.SetString("s", "k", "hello world"));
			Assert.Equal("hello world", ini.GetString("s", "k"));
			// Writes "\n" line endings with no blanks around "="
			Assert.Equal("[s]\nk=hello world\n", File.ReadAllText(path));
			Assert.True(ini.SetString("s", "path", "C:\\new\\x\nnext line"));
			Assert.Equal("C:\\new\\x\nnext line", ini.GetString("s", "path"));
			ini.SetCharSet(204);
			Assert.True(ini.SetString("s", "ru", "Привет"));
			Assert.Equal("Привет", ini.GetString("s", "ru"));
		}

		[Fact]
		public void SetInt_WritesANumber()
		{
			IniFile ini = new IniFile(this.WriteIni("[s]\n"));

			Assert.True(ini.SetInt("s", "n", -17));
			Assert.Equal(-17, ini.GetInt("s", "n"));
		}

		[Fact]
		public void GetCodePage_MapsCharSets()
		{
			IniFile ini = new IniFile();

			Assert.Equal(1251, ini.GetCodePage(204));
			Assert.Equal(932, ini.GetCodePage(128));
			// A charset without a mapping falls back to 1252
			Assert.Equal(1252, ini.GetCodePage(77));
		}

		[Fact]
		public void MissingKeyOrFile_GivesNullOrZero()
		{
			IniFile ini = new IniFile(this.WriteIni("[s]\nk=1\n"));
			IniFile missing = new IniFile(Path.Combine(this.folder, "missing.ini"));

			// A missing key, section or file gives null for text and bytes and 0 for numbers
			Assert.Null(ini.GetString("s", "other"));
			Assert.Null(ini.GetString("other", "k"));
			Assert.Null(ini.GetStringAsByteArray("s", "other"));
			Assert.Equal(0, ini.GetInt("s", "other"));
			Assert.Null(missing.GetString("s", "k"));
			Assert.Null(missing.GetStringAsByteArray("s", "k"));
			Assert.Equal(0, missing.GetInt("s", "k"));
			// A missing file gives null here, not an empty array
			Assert.Null(missing.GetSectionNames());
		}

		[Fact]
		public void GetString_UnescapesQuotesAndLineBreaks()
		{
			// The file holds backslash-quote and backslash-n, which read back as a quote and a
			// newline
			IniFile ini = new IniFile(this.WriteIni("[s]\nk=say \\\"hi\\\"\\nbye\n"));

			Assert.Equal("say \"hi\"\nbye", ini.GetString("s", "k"));
		}

		[Fact]
		public void Lookup_IgnoresCaseAndBlanks_AndReadsTheLeadingNumber()
		{
			// The value splits at the first "=". The ";k" line is a comment, and k under [other]
			// belongs to another section.
			IniFile ini = new IniFile(this.WriteIni("[other]\nk=wrong\n;k=comment\n[ Main ]\r\n\tKey = a=b \r\nnum = +12px\nword=x12\n"));

			Assert.Equal("a=b", ini.GetString("main", "KEY"));
			// "+12px" yields its leading number 12, while "x12" yields 0
			Assert.Equal(12, ini.GetInt("MAIN", "num"));
			Assert.Equal(0, ini.GetInt("main", "word"));
		}

		[Fact]
		public void SetString_ReplacesAKeyAndKeepsTheOtherLines()
		{
			string path = this.WriteIni("; top\n[a]\nk=old\nx=1\n\n[b]\nk=keep");
			IniFile ini = new IniFile(path);

			Assert.True(ini.SetString("A", "K", "new"));
			Assert.True(ini.SetString("a", "y", "2"));
			Assert.True(ini.SetString("b", "z", "3"));

			// K keeps the caller's case. New keys go after the section's last key, before the
			// blank line, and the unterminated last line gains "\n".
			Assert.Equal("; top\n[a]\nK=new\nx=1\ny=2\n\n[b]\nk=keep\nz=3\n", File.ReadAllText(path));
		}

		[Fact]
		public void SetString_FailsWhenTheFolderIsMissing()
		{
			IniFile ini = new IniFile(Path.Combine(this.folder, "no", "such.ini"));

			// The missing folder is not created, so the write fails
			Assert.False(ini.SetString("s", "k", "v"));
		}
	}
}
