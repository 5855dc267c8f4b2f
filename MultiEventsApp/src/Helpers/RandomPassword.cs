using System;

namespace MultiEventsApp.Helpers
{
    /// <summary>
    /// Makes temporary passwords that pass the app's password rule: at least one capital and one
    /// digit among the requested number of characters.
    /// </summary>
    public static class RandomPassword
    {
        const string Capitals = "ABCDEFGHJKLMNPQRSTUVWXYZ";
        const string Digits = "23456789";
        const string Letters = "abcdefghijkmnopqrstuvwxyz";

        static readonly Random random = new Random();

        public static string Generate(int length)
        {
            char[] password = new char[length];
            for (int i = 0; i < length; i++)
            {
                string chars = i == 0 ? Capitals : i == 1 ? Digits : Letters + Capitals + Digits;
                password[i] = chars[random.Next(chars.Length)];
            }
            return new string(password);
        }
    }
}
