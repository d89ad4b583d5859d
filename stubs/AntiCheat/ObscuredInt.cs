// Replacement for Anti-Cheat Toolkit's ObscuredInt (CodeStage): an int kept in memory only xor-encrypted
// with a key; the key can be changed for new values (SetNewCryptoKey), applied to a value, or randomized.
namespace CodeStage.AntiCheat.ObscuredTypes
{
    public struct ObscuredInt
    {
        static int cryptoKey = 444444;
        static System.Random keys = new System.Random();

        int currentCryptoKey;
        int hiddenValue;

        ObscuredInt(int value)
        {
            currentCryptoKey = cryptoKey;
            hiddenValue = value ^ cryptoKey;
        }

        int decrypted { get { return hiddenValue ^ currentCryptoKey; } }

        public static void SetNewCryptoKey(int newKey) { cryptoKey = newKey; }

        public void ApplyNewCryptoKey()
        {
            if (currentCryptoKey == cryptoKey) return;
            int value = decrypted;
            currentCryptoKey = cryptoKey;
            hiddenValue = value ^ currentCryptoKey;
        }

        public void RandomizeCryptoKey()
        {
            int value = decrypted;
            currentCryptoKey = keys.Next(100000, 999999);
            hiddenValue = value ^ currentCryptoKey;
        }

        public static implicit operator ObscuredInt(int value) { return new ObscuredInt(value); }
        public static implicit operator int(ObscuredInt value) { return value.decrypted; }
        public override string ToString() { return decrypted.ToString(); }
    }
}
