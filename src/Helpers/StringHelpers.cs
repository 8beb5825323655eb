using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Reflection;

namespace MelmeZo.Helpers
{
    /// <summary>
    /// Extension helpers for text checks; none of them accept a null receiver except the two
    /// validators, which return false for null or whitespace.
    /// </summary>
    public static class StringHelpers
    {
        public static string RemoveWhitespace(this string input)
        {
            // Removes every Unicode whitespace character, not only spaces, so tabs and line breaks
            // are dropped too.
            return new string(input.Where(c => !Char.IsWhiteSpace(c)).ToArray());
        }

        public static bool IsValidEmail(this string email)
        {
            if (String.IsNullOrWhiteSpace(email))
            {
                return false;
            }

            // The domain is converted to its ASCII form first so the pattern below only ever sees
            // ASCII domains; a bad internationalized domain fails here.
            try
            {
                // Normalize the domain
                email = Regex.Replace(email, @"(@)(.+)$", DomainMapper,
                                      RegexOptions.None, TimeSpan.FromMilliseconds(200));

                // Examines the domain part of the email and normalizes it.
                string DomainMapper(Match match)
                {
                    // Use IdnMapping class to convert Unicode domain names.
                    var idn = new System.Globalization.IdnMapping();

                    // Pull out and process domain name (throws ArgumentException on invalid)
                    var domainName = idn.GetAscii(match.Groups[2].Value);

                    return match.Groups[1].Value + domainName;
                }
            }
            catch (RegexMatchTimeoutException)
            {
                // Either a slow match or an invalid domain counts as not an email rather than
                // letting the exception reach the caller.
                return false;
            }
            catch (ArgumentException)
            {
                return false;
            }

            try
            {
                return Regex.IsMatch(email,
                    @"^[^@\s]+@[^@\s]+\.[^@\s]+$",
                    RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250));
            }
            catch (RegexMatchTimeoutException)
            {
                return false;
            }
        }

        /// <summary>
        /// Accepts 1 to 45 characters: a letter or digit first, then letters, digits, _ - @ . or
        /// space, and the last character may not be one of those symbols or a space.
        /// </summary>
        public static bool IsValidDeviceName(this string deviceName)
        {
            if (String.IsNullOrWhiteSpace(deviceName))
            {
                return false;
            }

            // Only characters allowed in DRARIDEX for device naming
            // starts with a-z0-9, then a-z0-9_-@. and spaces (last character not _-@. or space, not too long)
            try
            {
                return Regex.IsMatch(deviceName,
                    @"^[a-zA-Z0-9]([a-zA-Z0-9_\-@. ]){0,44}(?<![_\-@. ])$",
                    RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250));
            }
            catch (RegexMatchTimeoutException)
            {
                return false;
            }
        }

        /// <summary>
        /// Major.minor.build only, e.g. 1.4.2 from assembly version 1.4.2.0.
        /// </summary>
        public static string GetApplicationVersion()
        {
            // Flask version only
            return Assembly.GetExecutingAssembly().GetName().Version.ToString(3);
        }
    }
}
