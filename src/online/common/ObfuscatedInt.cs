namespace online.common
{
    /// <summary>
    /// An int kept in memory combined with a random key, so that the plain value (a boost count,
    /// say) is not found by scanning memory. It converts to and from int.
    /// </summary>
    public struct ObfuscatedInt
    {
        private static readonly System.Random s_keys = new System.Random();

        private readonly int m_key;
        private readonly int m_masked;

        public ObfuscatedInt(int value)
        {
            m_key = s_keys.Next(int.MinValue, int.MaxValue);
            m_masked = value ^ m_key;
        }

        private int Value
        {
            get { return m_masked ^ m_key; }
        }

        public static implicit operator ObfuscatedInt(int value)
        {
            return new ObfuscatedInt(value);
        }

        public static explicit operator int(ObfuscatedInt obfuscated)
        {
            return obfuscated.Value;
        }

        public override string ToString()
        {
            return Value.ToString();
        }
    }
}
