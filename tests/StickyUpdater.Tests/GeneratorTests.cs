using System;
using System.IO;
using Xunit;

public class GeneratorTests
{
    [Fact]
    public void GetMD5ChecksumIsUpperCaseHexWithoutDashes()
    {
        string file = Path.GetTempFileName();
        File.WriteAllText(file, "abc");
        Assert.Equal("900150983CD24FB0D6963F7D28E17F72", KeyGenerator.GetMD5Checksum(file));
        File.Delete(file);
    }

    [Fact]
    public void GenerateKeyIsFirst16BytesOfSha256OfUtf8()
    {
        byte[] key = KeyGenerator.GenerateKey("pässword");
        Assert.Equal("34-78-26-7B-56-12-79-1B-40-98-89-06-B3-A7-89-7E", BitConverter.ToString(key));
    }

    [Fact]
    public void GenerateGivesLettersAndDigitsOfTheAskedLength()
    {
        Assert.Matches("^[A-Za-z0-9]{40}$", RandomStringGenerator.Generate(40));
    }
}
