namespace System;

/// <summary>
/// Extension class for System.Char
/// </summary>
public static class CharacterExtension
{
    /// <summary>
    /// Control characters are already rejected by char.IsControl, so tab, newline and carriage
    /// return here are only a second check.
    /// </summary>
    public static string InvalidCharacters = "<>:\"/\\|?*\t\n\r";

    /// <summary>
    /// Custom extension method on a string for checking if it contains invalid filename characters
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    /// <exception cref="NullReferenceException"></exception>
    public static bool FilenameInvalidCharacters(this string value)
    {
        // An empty string passes, since the loop never runs and it does not end with a space.
        if (value == null)
        {
            throw new NullReferenceException();
        }

        // Loop thru the characters
        foreach (char c in value)
        {
            // First check for whitespaces
            if (char.IsControl(c))
            {
                return true;
            }
            // Then check if invalid characters are present in the string
            if (InvalidCharacters.Contains(c))
            {
                return true;
            }
        }

        // On a space as last character
        if (value.EndsWith(" "))
            return true;

        // We are fine
        return false;
    }
}
