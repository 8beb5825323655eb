/*
 * Pins the rules of the string extension methods: email validity, device-name validity and
 * whitespace removal.
 */
using MelmeZo.Helpers;

namespace MelmeZo.Tests;

public class StringHelpersTests
{
    /// <summary>
    /// A domain without a dot fails, a non-ASCII domain passes, and blank input fails.
    /// </summary>
    [Theory]
    [InlineData("someone@example.com", true)]
    [InlineData("user@bücher.de", true)]
    [InlineData("someone@example", false)]
    [InlineData("  ", false)]
    public void IsValidEmail(string email, bool valid)
    {
        Assert.Equal(valid, email.IsValidEmail());
    }

    [Theory]
    [InlineData("Desk PC-2", true)]
    [InlineData("-desk", false)]
    [InlineData("desk.", false)]
    [InlineData("desk#1", false)]
    [InlineData("", false)]
    public void IsValidDeviceName(string name, bool valid)
    {
        Assert.Equal(valid, name.IsValidDeviceName());
    }

    /// <summary>
    /// A device name of 45 characters is the longest accepted; 46 fails.
    /// </summary>
    [Fact]
    public void IsValidDeviceNameTakesAtMost45Characters()
    {
        Assert.True(new string('a', 45).IsValidDeviceName());
        Assert.False(new string('a', 46).IsValidDeviceName());
    }

    [Fact]
    public void RemoveWhitespaceDropsEveryKind()
    {
        // Tab, carriage return, newline and the non-breaking space U+00A0 must all go, not only
        // ASCII spaces.
        Assert.Equal("ABC123", " AB\tC\r\n12 3\u00A0".RemoveWhitespace());
    }
}
