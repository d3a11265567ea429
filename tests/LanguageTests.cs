/*
 * Tests LanguageData on translation files written to the temp folder, each under a fresh GUID name
 * so that no two loads share a file.
 */
using System;
using System.IO;
using MetadataPlugIn;
using Xunit;

public class LanguageTests
{
    static LanguageData Load(string text)
    {
        string folder = Path.GetTempPath();
        string file = Guid.NewGuid() + ".txt";
        File.WriteAllText(Path.Combine(folder, file), text);
        return new LanguageData(folder, file);
    }

    [Fact]
    public void ReadsTranslationsAndTheLanguage()
    {
        // The file has a comment line, escaped quotes and a tab, a trailing comment, a +
        // continuation, id 3 read as hex 0x409, and id 5 = 2 taking id 2's text. A cycle of such
        // references yields null.
        LanguageData data = Load("# English\n1 = \"Say \\\"a=b\\\"\\tnow\" # comment\n2 = \"Eng\" +\n  \"lish\"\n3 = \"409\"\n4 = \"en-US\"\n5 = 2\n");
        Assert.Equal("Say \"a=b\"\tnow", data.GetTranslation(1));
        Assert.Equal("English", data.GetTranslation(5));
        Assert.Equal("English", data.LanguageName);
        Assert.Equal(0x409, data.LanguageCode);
        Assert.Equal("en-US", data.LanguageIdentifier);
        Assert.Equal(-1, Load("2 = \"English\"\n").LanguageCode);
        Assert.Null(Load("1 = 2\n2 = 3\n3 = 1\n").GetTranslation(1));
    }

    [Fact]
    public void ReportsAMalformedFileWithItsLineNumber()
    {
        // The three files fail on a duplicate id, on text before the quote, and on a continued
        // line followed by a new id.
        Assert.EndsWith("line number 2", Assert.Throws<Exception>(() => Load("1 = \"a\"\n1 = \"b\"\n")).Message);
        Assert.Contains("text before the quoted translation", Assert.Throws<Exception>(() => Load("1 = x\"a\"\n")).Message);
        Assert.Contains("Text without ID in file", Assert.Throws<Exception>(() => Load("1 = \"a\" +\n2 = \"b\"\n")).Message);
    }
}
