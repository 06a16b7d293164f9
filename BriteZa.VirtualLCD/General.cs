/*
 * Builds random lowercase alphanumeric identifiers from one shared Random instance.
 */
using System;
using System.Xml.Serialization;

namespace BriteZa.VirtualLCD
{
    public static class General
    {
        private static string possibleChars = "abcdefghijklmnopqrstuvwxyz0123456789";
        private static char[] possibleCharsArray = possibleChars.ToCharArray();
        private static int possibleCharsAvailable = possibleChars.Length;
        private static Random random = new Random();

        public static string RandomString(int length)
        {
            char[] id = new char[length];
            // Fills the array from the last slot back to index 0. A length of 0 gives an empty
            // string, and a negative length throws when the array is created.
            while (length-- > 0)
            {
                id[length] = possibleChars[random.Next(possibleChars.Length)];
            }
            return new string(id);
        }
    }
}
