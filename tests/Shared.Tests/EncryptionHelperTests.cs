/*
 * Checks EncryptionHelper's symmetric round trip for each algorithm and its behaviour without a
 * key. It also checks that its hashes and digests match fixed values and keep non-ASCII text and
 * every byte.
 */
using MitaNix.Shared.Core;
using Xunit;

namespace MitaNix.Tests
{
    public class EncryptionHelperTests
    {
        [Theory]
        [InlineData(EncryptionHelper.SymmProvEnum.Rijndael)]
        [InlineData(EncryptionHelper.SymmProvEnum.RC2)]
        [InlineData(EncryptionHelper.SymmProvEnum.TripleDES)]
        [InlineData(EncryptionHelper.SymmProvEnum.DES)]
        public void EncryptedTextDecryptsBack(EncryptionHelper.SymmProvEnum algorithm)
        {
            var helper = new EncryptionHelper(algorithm, "a key longer than any algorithm takes", "vector");

            string encrypted = helper.Encrypt("Svc-Pa55word");

            Assert.NotEqual("Svc-Pa55word", encrypted);
            Assert.Equal("Svc-Pa55word", helper.Decrypt(encrypted));
            // A new helper with the same key and vector also decrypts the text, so the result
            // depends only on those inputs and not on the instance.
            Assert.Equal("Svc-Pa55word", new EncryptionHelper(algorithm, "a key longer than any algorithm takes", "vector").Decrypt(encrypted));
        }

        [Fact]
        public void WithoutKeyNothingIsEncrypted()
        {
            // Without a key, Encrypt returns an empty string rather than the text.
            Assert.Equal(string.Empty, new EncryptionHelper().Encrypt("text"));
        }

        [Fact]
        public void HashesAndDigestAreMd5()
        {
            var helper = new EncryptionHelper("key", "vector");

            // Fixed expected strings pin the hash, so a change of algorithm or text encoding fails
            // here.
            Assert.Equal("kAFQmDzST7DWlj99KOF/cg==", helper.HashBase64("abc"));
            // Decrypting and then hashing must give the same result as hashing the plain text, in
            // both the Base64 form and the plain form.
            Assert.Equal(helper.HashBase64("abc"), helper.DecryptToHashBase64(helper.Encrypt("abc")));
            Assert.Equal(helper.Hash("abc"), helper.DecryptToHash(helper.Encrypt("abc")));
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", helper.CreateMd5Hash("abc"));
            // With a key, the digest is the MD5 of the encrypted value with the salt on both
            // sides: "abc" with "salt" hashes the encryption of "saltabcsalt".
            Assert.Equal(helper.CreateMd5Hash(helper.Encrypt("saltabcsalt")), helper.GetDigest("abc", "salt"));
            // An empty value gives an empty digest whatever the salt.
            Assert.Equal(string.Empty, helper.GetDigest("", "salt"));
        }

        [Fact]
        public void NonAsciiTextAndEveryHashByteAreKept()
        {
            var helper = new EncryptionHelper("key", "vector");

            Assert.Equal("Pässwörd-€", helper.Decrypt(helper.Encrypt("Pässwörd-€")));
            // If ä and ö were encoded to the same byte, these two hashes would match.
            Assert.NotEqual(helper.HashBase64("Pässword"), helper.HashBase64("Pössword"));
            Assert.NotEqual(helper.Hash("Pa55word-61092"), helper.Hash("Pa55word-126283"));
        }

        [Fact]
        public void DigestWithoutKeyDiffersPerValue()
        {
            // Without a key Encrypt yields an empty string, so a digest built as in the keyed case
            // would be the same for both values. Here they must differ.
            Assert.NotEqual(new EncryptionHelper().GetDigest("abc", "salt"), new EncryptionHelper().GetDigest("abd", "salt"));
        }
    }
}
