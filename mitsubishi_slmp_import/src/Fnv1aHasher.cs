internal sealed class Fnv1aHasher
{
    // Summary:
    //     Creates a hash code for the given string.
    //
    // Parameters:
    //   s:
    //     The contents of the string to be hashed.
    //
    // Returns:
    //     A 32-bit unsigned hash code calculated from the input System.String string.
    internal static uint ComputeStringHash(string s)
    {
        uint num = 0u;

        if (s != null)
        {
            #region Implementation
            // Null hashes to 0, while the empty string returns the offset basis unchanged.
            num = 2166136261u;

            for (int index = 0; index < s.Length; ++index)
                num = ((uint)s[index] ^ num) * 16777619u;
            #endregion
        }
        return num;
    }
}
